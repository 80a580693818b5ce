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
            if (ids.Count == 0)
            {
                return new WorkOrderNoteCollection();
            }
            return Load(session, "TaskNoteId IN (" + WorkOrderStore.Parameters(0, ids.Count) + ")", ids.Cast<object>().ToArray());
        }

        /// <summary>
        /// The e-mail/text message notes still waiting to be sent, oldest first.
        /// </summary>
        public WorkOrderNoteCollection GetQueuedMessageNotes(DBSession session)
        {
            return Load(session, "NOTETYPE = 3 AND (MESSAGENOTESTATE IS NULL OR MESSAGENOTESTATE = @p0)", (int)MessageNoteState.Queued);
        }

        private static WorkOrderNoteCollection Load(DBSession session, string where, params object[] args)
        {
            DataTable table = session.Select("SELECT TaskNoteId, WOID FROM TASKNOTE WHERE " + where + " ORDER BY CREATEDDATE, TaskNoteId", args);
            WorkOrderNoteCollection notes = new WorkOrderNoteCollection();
            foreach (DataRow row in table.Rows)
            {
                int noteId = Convert.ToInt32(row[0], CultureInfo.InvariantCulture);
                int workOrderId = Convert.ToInt32(row[1], CultureInfo.InvariantCulture);
                WorkOrder workOrder;
                try
                {
                    workOrder = WorkOrderStore.Load(session, workOrderId, "WorkOrder",
                        WorkOrderStore.IncidentKind, WorkOrderStore.AssignmentKind, WorkOrderStore.IncidentTemplateKind, WorkOrderStore.AssignmentTemplateKind);
                }
                catch (ObjectNotFoundException)
                {
                    // a note left behind by a deleted work order
                    continue;
                }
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
    internal static class NoteCategoryStore
    {
        internal static string KindCondition<TCategory>() where TCategory : WorkOrderNoteCategory, new()
        {
            return typeof(TCategory) == typeof(WorkOrderNoteCategory) ? "1 = 1" : "NOTETYPE = " + new TCategory().NoteType.ToString(CultureInfo.InvariantCulture);
        }

        internal static TCategory Retrieve<TCategory>(DBSession session, object id) where TCategory : WorkOrderNoteCategory, new()
        {
            int categoryId = WorkOrderStore.ToId(id);
            TCategory category = session.Query<TCategory>(KindCondition<TCategory>() + " AND WorkOrderNoteCategoryId = @p0", categoryId).FirstOrDefault();
            if (category == null)
            {
                throw new ObjectNotFoundException(String.Format(CultureInfo.InvariantCulture, "{0} ID {1} was not found.", typeof(TCategory).Name, categoryId));
            }
            return category;
        }

        internal static List<TCategory> GetAll<TCategory>(DBSession session) where TCategory : WorkOrderNoteCategory, new()
        {
            return session.Query<TCategory>(KindCondition<TCategory>() + " ORDER BY NAME, WorkOrderNoteCategoryId");
        }

        internal static List<TCategory> FindByName<TCategory>(DBSession session, string name) where TCategory : WorkOrderNoteCategory, new()
        {
            return session.Query<TCategory>(KindCondition<TCategory>() + " AND NAME = @p0 COLLATE NOCASE ORDER BY WorkOrderNoteCategoryId", name);
        }

        internal static void Delete(DBSession session, WorkOrderNoteCategory category)
        {
            session.Execute("UPDATE TASKNOTE SET CATEGORYID = NULL WHERE CATEGORYID = @p0", category.Id);
            session.Remove(category);
        }
    }

    public class WorkOrderNoteCategoryDAO
    {
        private static readonly WorkOrderNoteCategoryDAO _instance = new WorkOrderNoteCategoryDAO();

        private WorkOrderNoteCategoryDAO()
        {
        }

        public static WorkOrderNoteCategoryDAO Instance()
        {
            return _instance;
        }

        public WorkOrderNoteCategory Retrieve(DBSession session, object id)
        {
            return NoteCategoryStore.Retrieve<WorkOrderNoteCategory>(session, id);
        }

        public WorkOrderNoteCategoryInfo RetrieveInfo(DBSession session, object id)
        {
            WorkOrderNoteCategory category = Retrieve(session, id);
            return new WorkOrderNoteCategoryInfo(category.Id, category.Name);
        }

        public WorkOrderNoteCategory Convert(DBSession session, WorkOrderNoteCategoryInfo info)
        {
            return Retrieve(session, info.Id);
        }

        public WorkOrderNoteCategory CreateAndLoad(DBSession session, WorkOrderNoteCategory category)
        {
            if (category.Id != 0)
            {
                throw new ArgumentException("WorkOrderNoteCategory " + category.Id + " already exists.", "category");
            }
            session.Save(category);
            session.Refresh(category);
            return category;
        }

        public void Persist(DBSession session, WorkOrderNoteCategory category)
        {
            session.Save(category);
        }

        public WorkOrderNoteCategoryCollection GetAll(DBSession session)
        {
            WorkOrderNoteCategoryCollection categories = new WorkOrderNoteCategoryCollection();
            categories.AddRange(NoteCategoryStore.GetAll<WorkOrderNoteCategory>(session));
            return categories;
        }

        public WorkOrderNoteCategoryCollection FindWorkOrderNoteCategoriesByName(DBSession session, string name)
        {
            WorkOrderNoteCategoryCollection categories = new WorkOrderNoteCategoryCollection();
            categories.AddRange(NoteCategoryStore.FindByName<WorkOrderNoteCategory>(session, name));
            return categories;
        }
    }

    public class IssueDescriptionWorkOrderNoteCategoryDAO
    {
        private static readonly IssueDescriptionWorkOrderNoteCategoryDAO _instance = new IssueDescriptionWorkOrderNoteCategoryDAO();

        private IssueDescriptionWorkOrderNoteCategoryDAO()
        {
        }

        public static IssueDescriptionWorkOrderNoteCategoryDAO Instance()
        {
            return _instance;
        }

        public IssueDescriptionWorkOrderNoteCategory Retrieve(DBSession session, object id)
        {
            return NoteCategoryStore.Retrieve<IssueDescriptionWorkOrderNoteCategory>(session, id);
        }

        public IssueDescriptionWorkOrderNoteCategoryInfo RetrieveInfo(DBSession session, object id)
        {
            IssueDescriptionWorkOrderNoteCategory category = Retrieve(session, id);
            return new IssueDescriptionWorkOrderNoteCategoryInfo(category.Id, category.Name);
        }

        public IssueDescriptionWorkOrderNoteCategory Convert(DBSession session, IssueDescriptionWorkOrderNoteCategoryInfo info)
        {
            return Retrieve(session, info.Id);
        }

        public IssueDescriptionWorkOrderNoteCategoryCollection GetAll(DBSession session)
        {
            IssueDescriptionWorkOrderNoteCategoryCollection categories = new IssueDescriptionWorkOrderNoteCategoryCollection();
            categories.AddRange(NoteCategoryStore.GetAll<IssueDescriptionWorkOrderNoteCategory>(session));
            return categories;
        }

        public IssueDescriptionWorkOrderNoteCategoryCollection FindIssueDescriptionWorkOrderNoteCategoriesByName(DBSession session, string name)
        {
            IssueDescriptionWorkOrderNoteCategoryCollection categories = new IssueDescriptionWorkOrderNoteCategoryCollection();
            categories.AddRange(NoteCategoryStore.FindByName<IssueDescriptionWorkOrderNoteCategory>(session, name));
            return categories;
        }

        public void Delete(DBSession session, IssueDescriptionWorkOrderNoteCategory category)
        {
            NoteCategoryStore.Delete(session, category);
        }
    }

    public class TechnicianWorkOrderNoteCategoryDAO
    {
        private static readonly TechnicianWorkOrderNoteCategoryDAO _instance = new TechnicianWorkOrderNoteCategoryDAO();

        private TechnicianWorkOrderNoteCategoryDAO()
        {
        }

        public static TechnicianWorkOrderNoteCategoryDAO Instance()
        {
            return _instance;
        }

        public TechnicianWorkOrderNoteCategory Retrieve(DBSession session, object id)
        {
            return NoteCategoryStore.Retrieve<TechnicianWorkOrderNoteCategory>(session, id);
        }

        public TechnicianWorkOrderNoteCategoryInfo RetrieveInfo(DBSession session, object id)
        {
            TechnicianWorkOrderNoteCategory category = Retrieve(session, id);
            return new TechnicianWorkOrderNoteCategoryInfo(category.Id, category.Name);
        }

        public TechnicianWorkOrderNoteCategory Convert(DBSession session, TechnicianWorkOrderNoteCategoryInfo info)
        {
            return Retrieve(session, info.Id);
        }

        public TechnicianWorkOrderNoteCategoryCollection GetAll(DBSession session)
        {
            TechnicianWorkOrderNoteCategoryCollection categories = new TechnicianWorkOrderNoteCategoryCollection();
            categories.AddRange(NoteCategoryStore.GetAll<TechnicianWorkOrderNoteCategory>(session));
            return categories;
        }

        public TechnicianWorkOrderNoteCategoryCollection FindTechnicianWorkOrderNoteCategoriesByName(DBSession session, string name)
        {
            TechnicianWorkOrderNoteCategoryCollection categories = new TechnicianWorkOrderNoteCategoryCollection();
            categories.AddRange(NoteCategoryStore.FindByName<TechnicianWorkOrderNoteCategory>(session, name));
            return categories;
        }

        public void Delete(DBSession session, TechnicianWorkOrderNoteCategory category)
        {
            NoteCategoryStore.Delete(session, category);
        }
    }

    public class ResolutionWorkOrderNoteCategoryDAO
    {
        private static readonly ResolutionWorkOrderNoteCategoryDAO _instance = new ResolutionWorkOrderNoteCategoryDAO();

        private ResolutionWorkOrderNoteCategoryDAO()
        {
        }

        public static ResolutionWorkOrderNoteCategoryDAO Instance()
        {
            return _instance;
        }

        public ResolutionWorkOrderNoteCategory Retrieve(DBSession session, object id)
        {
            return NoteCategoryStore.Retrieve<ResolutionWorkOrderNoteCategory>(session, id);
        }

        public ResolutionWorkOrderNoteCategoryInfo RetrieveInfo(DBSession session, object id)
        {
            ResolutionWorkOrderNoteCategory category = Retrieve(session, id);
            return new ResolutionWorkOrderNoteCategoryInfo(category.Id, category.Name);
        }

        public ResolutionWorkOrderNoteCategory Convert(DBSession session, ResolutionWorkOrderNoteCategoryInfo info)
        {
            return Retrieve(session, info.Id);
        }

        public ResolutionWorkOrderNoteCategoryCollection GetAll(DBSession session)
        {
            ResolutionWorkOrderNoteCategoryCollection categories = new ResolutionWorkOrderNoteCategoryCollection();
            categories.AddRange(NoteCategoryStore.GetAll<ResolutionWorkOrderNoteCategory>(session));
            return categories;
        }

        public ResolutionWorkOrderNoteCategoryCollection FindResolutionWorkOrderNoteCategoriesByName(DBSession session, string name)
        {
            ResolutionWorkOrderNoteCategoryCollection categories = new ResolutionWorkOrderNoteCategoryCollection();
            categories.AddRange(NoteCategoryStore.FindByName<ResolutionWorkOrderNoteCategory>(session, name));
            return categories;
        }

        public void Delete(DBSession session, ResolutionWorkOrderNoteCategory category)
        {
            NoteCategoryStore.Delete(session, category);
        }
    }
}
