/*
 * Loads work order notes and note categories. WorkOrderNoteDAO selects matching note ids with
 * their work order ids from TASKNOTE, loads each owning work order through WorkOrderStore, and
 * returns the note instance found in that work order's AllNotes, skipping rows whose work order or
 * note cannot be found. NoteCategoryDAOBase builds every category query from a kind condition that
 * takes NOTETYPE as parameter @p0, with any further parameters numbered from @p1. Each subclass is
 * a singleton reached through Instance() and fixes the category type, the info factory and which
 * of create, save or delete it offers. Deleting a category first detaches its notes, then removes
 * the row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.DAO.HelpDesk
{
    /// <summary>
    /// Work order notes. A note is returned as the instance held by its (loaded) work order, so
    /// Parent is set and the note is saved with the work order.
    /// </summary>
    public class WorkOrderNoteDAO
    {
        private static readonly WorkOrderNoteDAO _instance = new WorkOrderNoteDAO();

        private WorkOrderNoteDAO()
        {
        }

        public static WorkOrderNoteDAO Instance()
        {
            return _instance;
        }

        public WorkOrderNote Retrieve(DBSession session, object id)
        {
            int noteId = WorkOrderStore.ToId(id);
            // Load returns an empty collection when no row has this id, when the note's work order
            // cannot be loaded, or when that work order no longer lists the note; all three end in
            // the exception below.
            WorkOrderNoteCollection notes = Load(session, "TaskNoteId = @p0", noteId);
            if (notes.Count == 0)
            {
                throw new ObjectNotFoundException(String.Format(CultureInfo.InvariantCulture, "WorkOrderNote ID {0} was not found.", noteId));
            }
            return notes[0];
        }

        /// <summary>
        /// The notes of the given ids that exist.
        /// </summary>
        public WorkOrderNoteCollection Get(DBSession session, IdCollection ids)
        {
            // An empty IN list would not be valid SQL, so no query is run. The placeholders are
            // numbered from 0 because the ids are the only arguments.
            if (ids.Count == 0)
            {
                return new WorkOrderNoteCollection();
            }
            return Load(session, "TaskNoteId IN (" + DatabaseDialectHelper.Parameters(0, ids.Count) + ")", ids.Cast<object>().ToArray());
        }

        /// <summary>
        /// The e-mail/text message notes still waiting to be sent, oldest first.
        /// </summary>
        public WorkOrderNoteCollection GetQueuedMessageNotes(DBSession session)
        {
            // A null MESSAGENOTESTATE counts as queued, as does the Queued value. The oldest-first
            // order comes from Load.
            return Load(session, "NOTETYPE = 3 AND (MESSAGENOTESTATE IS NULL OR MESSAGENOTESTATE = @p0)", (int)MessageNoteState.Queued);
        }

        private static WorkOrderNoteCollection Load(DBSession session, string where, params object[] args)
        {
            // TaskNoteId breaks ties between notes that share a CREATEDDATE, so the order is
            // stable.
            DataTable table = session.Select("SELECT TaskNoteId, WOID FROM TASKNOTE WHERE " + where + " ORDER BY CREATEDDATE, TaskNoteId", args);
            WorkOrderNoteCollection notes = new WorkOrderNoteCollection();
            foreach (DataRow row in table.Rows)
            {
                int noteId = Convert.ToInt32(row[0], CultureInfo.InvariantCulture);
                int workOrderId = Convert.ToInt32(row[1], CultureInfo.InvariantCulture);
                WorkOrder workOrder;
                try
                {
                    // The whole work order is loaded for every row. All four work order kinds are
                    // accepted, so notes on templates are found as well as notes on incidents and
                    // assignments.
                    workOrder = WorkOrderStore.Load(session, workOrderId, "WorkOrder",
                        WorkOrderStore.IncidentKind, WorkOrderStore.AssignmentKind, WorkOrderStore.IncidentTemplateKind, WorkOrderStore.AssignmentTemplateKind);
                }
                catch (ObjectNotFoundException)
                {
                    // a note left behind by a deleted work order
                    continue;
                }
                // The note handed back is the work order's own instance, not one built from the
                // TASKNOTE row. A row whose id the work order does not list is dropped silently.
                WorkOrderNote note = workOrder.AllNotes.FirstOrDefault(n => n.Id == noteId);
                if (note != null)
                {
                    notes.Add(note);
                }
            }
            return notes;
        }
    }

    /// <summary>
    /// Note categories (table WorkOrderNoteCategory) of one kind of note, or of every kind when
    /// TCategory is WorkOrderNoteCategory itself.
    /// </summary>
    public abstract class NoteCategoryDAOBase<TCategory, TInfo, TCollection>
        where TCategory : WorkOrderNoteCategory, new()
        where TInfo : WorkOrderNoteCategoryInfo
        where TCollection : List<TCategory>, new()
    {
        /// <summary>
        /// Builds a TInfo from a category's id and name. A generic type parameter cannot be
        /// constructed with arguments, so each subclass passes its info constructor as a lambda.
        /// </summary>
        private readonly Func<int, string, TInfo> _newInfo;

        protected NoteCategoryDAOBase(Func<int, string, TInfo> newInfo)
        {
            _newInfo = newInfo;
        }

        public TCategory Retrieve(DBSession session, object id)
        {
            int categoryId = WorkOrderStore.ToId(id);
            // NoteType() is always passed as @p0, even when KindCondition does not use it, so the
            // category id is @p1 in both forms. A category of another kind yields null here and so
            // the exception below.
            TCategory category = session.Query<TCategory>(KindCondition() + " AND WorkOrderNoteCategoryId = @p1", NoteType(), categoryId).FirstOrDefault();
            if (category == null)
            {
                throw new ObjectNotFoundException(String.Format(CultureInfo.InvariantCulture, "{0} ID {1} was not found.", typeof(TCategory).Name, categoryId));
            }
            return category;
        }

        public TInfo RetrieveInfo(DBSession session, object id)
        {
            TCategory category = Retrieve(session, id);
            return _newInfo(category.Id, category.Name);
        }

        public TCategory Convert(DBSession session, TInfo info)
        {
            return Retrieve(session, info.Id);
        }

        public TCollection GetAll(DBSession session)
        {
            TCollection categories = new TCollection();
            // Ordered by name, with the id breaking ties between equal names.
            categories.AddRange(session.Query<TCategory>(KindCondition() + " ORDER BY NAME, WorkOrderNoteCategoryId", NoteType()));
            return categories;
        }

        protected TCollection FindByName(DBSession session, string name)
        {
            TCollection categories = new TCollection();
            // COLLATE NOCASE compares the name ignoring case. Every match is returned, ordered by
            // id.
            categories.AddRange(session.Query<TCategory>(KindCondition() + " AND NAME = @p1 COLLATE NOCASE ORDER BY WorkOrderNoteCategoryId", NoteType(), name));
            return categories;
        }

        /// <summary>
        /// Deletes the category; the notes filed under it are left without a category.
        /// </summary>
        protected static void DeleteCategory(DBSession session, TCategory category)
        {
            // CATEGORYID is cleared before the category is removed, so no note keeps pointing at a
            // deleted row. The update does not filter on note kind and clears every note that
            // references this id.
            session.Execute("UPDATE TASKNOTE SET CATEGORYID = NULL WHERE CATEGORYID = @p0", category.Id);
            session.Remove(category);
        }

        /// <summary>
        /// The categories of this kind: NOTETYPE is parameter @p0 (every kind for WorkOrderNoteCategory).
        /// </summary>
        private static string KindCondition()
        {
            // "1 = 1" keeps the " AND ..." suffixes appended by the callers valid when no kind
            // filter applies.
            return typeof(TCategory) == typeof(WorkOrderNoteCategory) ? "1 = 1" : "NOTETYPE = @p0";
        }

        private static int NoteType()
        {
            // A new TCategory is created only to read the NoteType its type sets; this is why
            // TCategory carries the new() constraint.
            return new TCategory().NoteType;
        }
    }

    /// <summary>
    /// Categories of every note kind, because KindCondition is "1 = 1" for this type. This DAO
    /// creates and saves categories.
    /// </summary>
    public class WorkOrderNoteCategoryDAO : NoteCategoryDAOBase<WorkOrderNoteCategory, WorkOrderNoteCategoryInfo, WorkOrderNoteCategoryCollection>
    {
        private static readonly WorkOrderNoteCategoryDAO _instance = new WorkOrderNoteCategoryDAO();

        private WorkOrderNoteCategoryDAO() : base((id, name) => new WorkOrderNoteCategoryInfo(id, name))
        {
        }

        public static WorkOrderNoteCategoryDAO Instance()
        {
            return _instance;
        }

        public WorkOrderNoteCategory CreateAndLoad(DBSession session, WorkOrderNoteCategory category)
        {
            // A nonzero Id marks a category that is already stored; for example, Id 5 throws
            // "WorkOrderNoteCategory 5 already exists.".
            if (category.Id != 0)
            {
                throw new ArgumentException("WorkOrderNoteCategory " + category.Id + " already exists.", "category");
            }
            session.Save(category);
            // The same instance that was saved is refreshed and returned to the caller.
            session.Refresh(category);
            return category;
        }

        public void Persist(DBSession session, WorkOrderNoteCategory category)
        {
            // Unlike CreateAndLoad, Save is called here without any check on Id.
            session.Save(category);
        }

        public WorkOrderNoteCategoryCollection FindWorkOrderNoteCategoriesByName(DBSession session, string name)
        {
            return FindByName(session, name);
        }
    }

    /// <summary>
    /// Only categories whose NOTETYPE equals the value an IssueDescriptionWorkOrderNoteCategory
    /// reports; Delete detaches the notes before removing the row.
    /// </summary>
    public class IssueDescriptionWorkOrderNoteCategoryDAO : NoteCategoryDAOBase<IssueDescriptionWorkOrderNoteCategory, IssueDescriptionWorkOrderNoteCategoryInfo, IssueDescriptionWorkOrderNoteCategoryCollection>
    {
        private static readonly IssueDescriptionWorkOrderNoteCategoryDAO _instance = new IssueDescriptionWorkOrderNoteCategoryDAO();

        private IssueDescriptionWorkOrderNoteCategoryDAO() : base((id, name) => new IssueDescriptionWorkOrderNoteCategoryInfo(id, name))
        {
        }

        public static IssueDescriptionWorkOrderNoteCategoryDAO Instance()
        {
            return _instance;
        }

        public IssueDescriptionWorkOrderNoteCategoryCollection FindIssueDescriptionWorkOrderNoteCategoriesByName(DBSession session, string name)
        {
            return FindByName(session, name);
        }

        public void Delete(DBSession session, IssueDescriptionWorkOrderNoteCategory category)
        {
            DeleteCategory(session, category);
        }
    }

    /// <summary>
    /// Only categories whose NOTETYPE equals the value a TechnicianWorkOrderNoteCategory reports;
    /// find and delete work as in the issue description DAO.
    /// </summary>
    public class TechnicianWorkOrderNoteCategoryDAO : NoteCategoryDAOBase<TechnicianWorkOrderNoteCategory, TechnicianWorkOrderNoteCategoryInfo, TechnicianWorkOrderNoteCategoryCollection>
    {
        private static readonly TechnicianWorkOrderNoteCategoryDAO _instance = new TechnicianWorkOrderNoteCategoryDAO();

        private TechnicianWorkOrderNoteCategoryDAO() : base((id, name) => new TechnicianWorkOrderNoteCategoryInfo(id, name))
        {
        }

        public static TechnicianWorkOrderNoteCategoryDAO Instance()
        {
            return _instance;
        }

        public TechnicianWorkOrderNoteCategoryCollection FindTechnicianWorkOrderNoteCategoriesByName(DBSession session, string name)
        {
            return FindByName(session, name);
        }

        public void Delete(DBSession session, TechnicianWorkOrderNoteCategory category)
        {
            DeleteCategory(session, category);
        }
    }

    /// <summary>
    /// Only categories whose NOTETYPE equals the value a ResolutionWorkOrderNoteCategory reports;
    /// find and delete work as in the issue description DAO.
    /// </summary>
    public class ResolutionWorkOrderNoteCategoryDAO : NoteCategoryDAOBase<ResolutionWorkOrderNoteCategory, ResolutionWorkOrderNoteCategoryInfo, ResolutionWorkOrderNoteCategoryCollection>
    {
        private static readonly ResolutionWorkOrderNoteCategoryDAO _instance = new ResolutionWorkOrderNoteCategoryDAO();

        private ResolutionWorkOrderNoteCategoryDAO() : base((id, name) => new ResolutionWorkOrderNoteCategoryInfo(id, name))
        {
        }

        public static ResolutionWorkOrderNoteCategoryDAO Instance()
        {
            return _instance;
        }

        public ResolutionWorkOrderNoteCategoryCollection FindResolutionWorkOrderNoteCategoriesByName(DBSession session, string name)
        {
            return FindByName(session, name);
        }

        public void Delete(DBSession session, ResolutionWorkOrderNoteCategory category)
        {
            DeleteCategory(session, category);
        }
    }
}
