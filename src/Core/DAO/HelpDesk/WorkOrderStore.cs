/*
 * Reads and writes work orders and templates of four kinds, kept in TASKS rows with their notes
 * (TASKNOTE), attachments (Attachment) and custom fields (TaskUserDefinedField). Load and Find
 * read the row through the session, then EnsureLoaded fills in related objects and children once.
 * Save writes the row and its children, adds an auto-log entry, and records a text snapshot of
 * everything it wrote. SavedStates holds that snapshot per instance and is shared by EnsureLoaded,
 * Save, Delete and CreateAndLoad. Save skips any existing work order whose snapshot has not
 * changed. The static constructor registers Save with DBSession as the saver for WorkOrder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Common;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.DAO.HelpDesk
{
    /// <summary>
    /// Loading, saving, locking and deleting of the work-order family (TASKS rows with their notes,
    /// attachments and custom fields), shared by the work order and template DAOs.
    /// </summary>
    internal static class WorkOrderStore
    {
        /// <summary>
        /// Values of TASKS.WorkOrderTypeId; TypeOfKind maps each one to the class that is loaded
        /// for it.
        /// </summary>
        internal const int IncidentKind = 0;
        internal const int AssignmentKind = 1;
        internal const int IncidentTemplateKind = 2;
        internal const int AssignmentTemplateKind = 3;

        // The state each work order was last loaded or saved with, so unchanged work orders are
        // not written again by SaveChanges (null: loaded, but its save was rolled back).
        private static readonly ConditionalWeakTable<WorkOrder, string> SavedStates = new ConditionalWeakTable<WorkOrder, string>();

        static WorkOrderStore()
        {
            // Runs the first time a static member other than a constant is used, so DBSession has
            // no WorkOrder saver before this class is touched.
            DBSession.RegisterSaver(typeof(WorkOrder), (session, entity) => Save(session, (WorkOrder)entity));
        }

        internal static Type TypeOfKind(int kind)
        {
            switch (kind)
            {
                case IncidentKind: return typeof(Incident);
                case AssignmentKind: return typeof(Assignment);
                case IncidentTemplateKind: return typeof(IncidentTemplate);
                case AssignmentTemplateKind: return typeof(AssignmentTemplate);
                // Any other value has no class, so callers get null.
                default: return null;
            }
        }

        internal static int ToId(object id)
        {
            if (id == null)
            {
                throw new ObjectNotFoundException("No work order id was given.");
            }
            // Values that are not IConvertible are converted through their text, so an id of any
            // type whose ToString gives "42" becomes 42.
            return Convert.ToInt32(id is IConvertible ? id : id.ToString(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// TASKS.WorkOrderTypeId of the row, or null when there is no such row.
        /// </summary>
        internal static int? GetKind(DBSession session, int id)
        {
            object value = session.Scalar("SELECT WorkOrderTypeId FROM TASKS WHERE WOID = @p0", id);
            if (value == null || value is DBNull)
            {
                return null;
            }
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The work order of that id if it is of one of the kinds; throws ObjectNotFoundException
        /// otherwise.
        /// </summary>
        internal static WorkOrder Load(DBSession session, object id, string entityName, params int[] kinds)
        {
            int workOrderId = ToId(id);
            int? kind = GetKind(session, workOrderId);
            // A row of a kind outside kinds is handled like a missing row, so the exception below
            // covers missing rows, wrong kinds, and a null result from session.Get.
            WorkOrder workOrder = kind != null && kinds.Contains(kind.Value) ? (WorkOrder)session.Get(TypeOfKind(kind.Value), workOrderId) : null;
            if (workOrder == null)
            {
                throw new ObjectNotFoundException(String.Format(CultureInfo.InvariantCulture, "{0} ID {1} was not found.", entityName, workOrderId));
            }
            EnsureLoaded(session, workOrder);
            return workOrder;
        }

        /// <summary>
        /// Rows of TASKS matching where, as work orders of type T with their children.
        /// </summary>
        internal static List<T> Find<T>(DBSession session, string where, params object[] args) where T : WorkOrder
        {
            List<T> workOrders = session.Query<T>(where, args);
            foreach (T workOrder in workOrders)
            {
                EnsureLoaded(session, workOrder);
            }
            return workOrders;
        }

        /// <summary>
        /// Loads the related objects and children of a work order read from its row (once).
        /// </summary>
        internal static void EnsureLoaded(DBSession session, WorkOrder workOrder)
        {
            string state;
            // Having an entry means this instance was already filled in; an entry set to null
            // after a rollback also counts, so children are never added twice.
            if (SavedStates.TryGetValue(workOrder, out state))
            {
                return;
            }
            if (workOrder.StatusId.HasValue)
            {
                try
                {
                    workOrder.Status = WorkOrderStatusDAO.Instance().Retrieve(session, workOrder.StatusId.Value);
                }
                catch (ObjectNotFoundException)
                {
                    // a deleted status leaves the work order without one
                }
            }
            if (workOrder.RequestorUserId.HasValue)
            {
                workOrder.Requestor.SetLoadedUser(session.Get<User>(workOrder.RequestorUserId.Value));
            }
            if (workOrder.SkillRoutingPolicyId.HasValue)
            {
                try
                {
                    workOrder.SetLoadedSkillRoutingPolicy(SkillRoutingPolicyDAO.Instance().Retrieve(session, workOrder.SkillRoutingPolicyId.Value));
                }
                catch (ObjectNotFoundException)
                {
                    // The policy no longer exists, so the dangling id is cleared instead of
                    // failing the whole load.
                    workOrder.SkillRoutingPolicyId = null;
                }
            }
            foreach (WorkOrderNote note in LoadNotes(session, workOrder.Id))
            {
                workOrder.AddNote(note);
            }
            workOrder.Attachments.AddRange(session.Query<WorkOrderAttachment>(
                "AttachmentOwnerTypeId = @p0 AND AttachmentOwnerId = @p1 ORDER BY AttachmentId", WorkOrderAttachment.WorkOrderOwnerType, workOrder.Id));
            DataTable fields = session.Select("SELECT FIELDTYPE, FIELDINDEX, VALUE FROM TaskUserDefinedField WHERE WOID = @p0", workOrder.Id);
            foreach (DataRow row in fields.Rows)
            {
                UserDefinedFieldType fieldType = (UserDefinedFieldType)Convert.ToInt32(row[0], CultureInfo.InvariantCulture);
                // The column holds text written by EncodeValue; DecodeValue turns it back into a
                // typed value, and the row's type and index pick the field slot.
                workOrder.UserDefinedFields[fieldType][Convert.ToInt32(row[1], CultureInfo.InvariantCulture)].Value = DecodeValue(row[2] as string);
            }
            workOrder.Invoice.LineItems[0].AcceptValues();
            // The snapshot is taken last so that everything loaded above counts as unchanged for
            // the next Save.
            SavedStates.AddOrUpdate(workOrder, GetState(workOrder));
        }

        /// <summary>
        /// The notes of a work order, each of its own kind, oldest first.
        /// </summary>
        internal static IEnumerable<WorkOrderNote> LoadNotes(DBSession session, int workOrderId)
        {
            List<WorkOrderNote> notes = new List<WorkOrderNote>();
            // Each note type is read as its own class by its NOTETYPE code (0 to 3), then all are
            // merged.
            notes.AddRange(session.Query<IssueDescriptionWorkOrderNote>("WOID = @p0 AND NOTETYPE = 0", workOrderId));
            notes.AddRange(session.Query<TechnicianWorkOrderNote>("WOID = @p0 AND NOTETYPE = 1", workOrderId));
            notes.AddRange(session.Query<ResolutionWorkOrderNote>("WOID = @p0 AND NOTETYPE = 2", workOrderId));
            notes.AddRange(session.Query<EmailMessageWorkOrderNote>("WOID = @p0 AND NOTETYPE = 3", workOrderId));
            foreach (WorkOrderNote note in notes)
            {
                note.ResetUITemporaryProperties();
            }
            // Ties on CreatedDate are broken by Id, so the order stays stable between loads.
            return notes.OrderBy(n => n.CreatedDate).ThenBy(n => n.Id).ToList();
        }

        /// <summary>
        /// Inserts or updates the work order row, then its notes, attachments and custom fields.
        /// A work order unchanged since it was loaded or saved is not written.
        /// </summary>
        internal static void Save(DBSession session, WorkOrder workOrder)
        {
            DateTime now = DateTime.Now;
            // An Id of 0 marks a work order that has no row yet; new work orders are always
            // written.
            bool isNew = workOrder.Id == 0;
            if (isNew)
            {
                if (workOrder.CreatedDate == null)
                {
                    workOrder.CreatedDate = now;
                }
                if (workOrder.Requestor.EnteredDate == null)
                {
                    workOrder.Requestor.EnteredDate = now;
                }
                if (workOrder.LastModifiedDate == default(DateTime))
                {
                    workOrder.LastModifiedDate = now;
                }
            }
            // The name is resolved to an id before the snapshot, so renaming the technician counts
            // as a change; an unknown name clears the id.
            workOrder.AssignedTechnicianId = FindTechnicianId(session, workOrder.AssignedTechnicianName);

            string state = GetState(workOrder);
            string savedState;
            // A work order with no snapshot (never loaded here) or a null one (its save was rolled
            // back) is written again.
            if (!isNew && SavedStates.TryGetValue(workOrder, out savedState) && savedState == state)
            {
                return;
            }

            session.Save(workOrder);
            // The id is final only after session.Save, so this must come before the children are
            // given their owner id.
            workOrder.NotifyIdChanged();

            foreach (WorkOrderNote note in workOrder.AllNotes)
            {
                note.WorkOrderId = workOrder.Id;
                session.Save(note);
            }

            // The first two values are the owner type and work order id (@p0, @p1); the id of each
            // attachment saved below is added after them.
            List<object> keep = new List<object> { WorkOrderAttachment.WorkOrderOwnerType, workOrder.Id };
            foreach (BaseAttachment attachment in workOrder.Attachments)
            {
                attachment.AttachmentOwnerTypeId = WorkOrderAttachment.WorkOrderOwnerType;
                attachment.AttachmentOwnerId = workOrder.Id;
                attachment.URI = BaseAttachment.BuildURI(workOrder.Id, attachment.Name);
                session.Save(attachment);
                keep.Add(attachment.Id);
            }
            // With three attachments keep holds five values, and NOT IN gets placeholders for the
            // last three; with none, the clause is dropped and every attachment row of the work
            // order is deleted.
            string kept = keep.Count > 2 ? " AND AttachmentId NOT IN (" + DatabaseDialectHelper.Parameters(2, keep.Count - 2) + ")" : String.Empty;
            session.Execute("DELETE FROM Attachment WHERE AttachmentOwnerTypeId = @p0 AND AttachmentOwnerId = @p1" + kept, keep.ToArray());

            // Custom fields are replaced as a whole set: all rows go first, then one row is
            // inserted for each current value.
            session.Execute("DELETE FROM TaskUserDefinedField WHERE WOID = @p0", workOrder.Id);
            foreach (Tuple<UserDefinedFieldType, int, object> field in workOrder.UserDefinedFields.Values)
            {
                session.Execute("INSERT INTO TaskUserDefinedField (WOID, FIELDTYPE, FIELDINDEX, VALUE) VALUES (@p0, @p1, @p2, @p3)",
                    workOrder.Id, (int)field.Item1, field.Item2, EncodeValue(field.Item3));
            }

            WorkOrderAutoLogEntry entry = new WorkOrderAutoLogEntry();
            entry.WorkOrderId = workOrder.Id;
            entry.EntryDate = now;
            entry.LoggedBy = session.Credentials == null ? null : session.Credentials.FullName;
            entry.ActivityType = isNew ? WorkOrderAutoLogEntry.Created : WorkOrderAutoLogEntry.Modified;
            entry.Activity = session.AutoLogActivity == null ? null : session.AutoLogActivity.ToString();
            // For example, an Incident with id 12 saved for the first time gives "Incident 12
            // created.".
            entry.Description = String.Format(CultureInfo.InvariantCulture, "{0} {1} {2}.", workOrder.GetType().Name, workOrder.Id, isNew ? "created" : "modified");
            session.Save(entry);
            session.Detach(entry);

            // The snapshot is taken again because the id and child owner fields set above are part
            // of it.
            SavedStates.AddOrUpdate(workOrder, GetState(workOrder));
            // Rolled back: loaded still, but no longer saved.
            session.OnRollback(() => SavedStates.AddOrUpdate(workOrder, null));
        }

        /// <summary>
        /// Deletes a work order with its notes, attachment rows and (through the TASKS trigger)
        /// custom fields.
        /// </summary>
        internal static void Delete(DBSession session, WorkOrder workOrder)
        {
            // Notes and attachment rows are removed by SQL first, and their tracked objects are
            // then detached from the session.
            session.Execute("DELETE FROM TASKNOTE WHERE WOID = @p0", workOrder.Id);
            session.Execute("DELETE FROM Attachment WHERE AttachmentOwnerTypeId = @p0 AND AttachmentOwnerId = @p1", WorkOrderAttachment.WorkOrderOwnerType, workOrder.Id);
            foreach (WorkOrderNote note in workOrder.AllNotes)
            {
                session.Detach(note);
            }
            foreach (BaseAttachment attachment in workOrder.Attachments)
            {
                session.Detach(attachment);
            }
            session.Remove(workOrder);
            // The instance loses its snapshot, so EnsureLoaded would treat it as not loaded.
            SavedStates.Remove(workOrder);
        }

        /// <summary>
        /// Inserts a new work order and returns it reloaded from its row (with its new id); it
        /// stays tracked, so later changes are saved with the session.
        /// </summary>
        internal static T CreateAndLoad<T>(DBSession session, T workOrder) where T : WorkOrder
        {
            // Only unsaved work orders (Id 0) are accepted, so Save below always takes the insert
            // path.
            if (workOrder.Id != 0)
            {
                throw new ArgumentException(workOrder.GetType().Name + " " + workOrder.Id + " already exists.", "workOrder");
            }
            Save(session, workOrder);
            session.Refresh(workOrder);
            // The snapshot is retaken after Refresh, so the values read back from the row are the
            // baseline for the next Save.
            SavedStates.AddOrUpdate(workOrder, GetState(workOrder));
            return workOrder;
        }

        /// <summary>
        /// The TASKS columns ToInfo reads: id, kind, summary and parent.
        /// </summary>
        internal const string InfoRowSelect = "SELECT WOID, WorkOrderTypeId, SUMMARY, PARENTWOID FROM TASKS";

        /// <summary>
        /// The ids among ids that have a row of one of the kinds, with their kind, summary and
        /// parent, in the order of ids.
        /// </summary>
        internal static List<DataRow> FindRows(DBSession session, IEnumerable<int> ids, params int[] kinds)
        {
            // Duplicates are removed first, so each id gets one placeholder; an empty list returns
            // before any query is built.
            List<int> idList = ids.Distinct().ToList();
            List<DataRow> rows = new List<DataRow>();
            if (idList.Count == 0)
            {
                return rows;
            }
            DataTable table = session.Select(
                InfoRowSelect + " WHERE WOID IN (" + DatabaseDialectHelper.Parameters(0, idList.Count) + ")",
                idList.Cast<object>().ToArray());
            Dictionary<int, DataRow> byId = new Dictionary<int, DataRow>();
            foreach (DataRow row in table.Rows)
            {
                // Rows of other kinds are dropped here, so they are treated like missing ids.
                if (kinds.Contains(Convert.ToInt32(row[1], CultureInfo.InvariantCulture)))
                {
                    byId[Convert.ToInt32(row[0], CultureInfo.InvariantCulture)] = row;
                }
            }
            // Walking idList restores the caller's order: for ids 5, 3, 5, 9 where 9 has no
            // matching row, the result is the rows for 5 and 3.
            foreach (int id in idList)
            {
                DataRow row;
                if (byId.TryGetValue(id, out row))
                {
                    rows.Add(row);
                }
            }
            return rows;
        }

        internal static WorkOrderInfo ToInfo(DataRow row)
        {
            int kind = Convert.ToInt32(row[1], CultureInfo.InvariantCulture);
            WorkOrderInfo info;
            // Only the assignment kind carries a parent; every other kind, template kinds
            // included, becomes an IncidentInfo.
            if (kind == AssignmentKind)
            {
                AssignmentInfo assignmentInfo = new AssignmentInfo();
                // A NULL parent column becomes 0.
                assignmentInfo.ParentIncidentId = row[3] is DBNull ? 0 : Convert.ToInt32(row[3], CultureInfo.InvariantCulture);
                info = assignmentInfo;
            }
            else
            {
                info = new IncidentInfo();
            }
            info.Id = Convert.ToInt32(row[0], CultureInfo.InvariantCulture);
            info.Summary = row[2] as string;
            return info;
        }

        internal static IdCollection SelectIds(DBSession session, string sql, params object[] args)
        {
            IdCollection ids = new IdCollection();
            foreach (DataRow row in session.Select(sql, args).Rows)
            {
                // NULLs in the first column are skipped, so the collection may hold fewer ids than
                // the query returned rows.
                if (!(row[0] is DBNull))
                {
                    ids.Add(Convert.ToInt32(row[0], CultureInfo.InvariantCulture));
                }
            }
            return ids;
        }

        private static int? FindTechnicianId(DBSession session, string name)
        {
            // A null or empty name gives null without querying.
            if (String.IsNullOrEmpty(name))
            {
                return null;
            }
            // The name is matched regardless of case; when no row matches, the result is null.
            object id = session.Scalar("SELECT WS_NUM FROM WORKSTAT WHERE NAME = @p0 COLLATE NOCASE", name);
            return id == null || id is DBNull ? (int?)null : Convert.ToInt32(id, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Everything Save writes, as text: the mapped columns of the work order, its notes (in a
        /// fixed order, so sorting them for display is no change) and attachments, and the custom
        /// fields.
        /// </summary>
        private static string GetState(WorkOrder workOrder)
        {
            StringBuilder state = new StringBuilder();
            AppendColumns(state, workOrder);
            // Each note is rendered separately and the texts are sorted ordinally, so the order of
            // notes in the list never changes the snapshot.
            foreach (string note in workOrder.AllNotes.Select(note => AppendColumns(new StringBuilder("|N"), note).ToString()).OrderBy(note => note, StringComparer.Ordinal))
            {
                state.Append(note);
            }
            // Attachments are taken in list order, so reordering them counts as a change.
            foreach (BaseAttachment attachment in workOrder.Attachments)
            {
                state.Append("|A");
                AppendColumns(state, attachment);
            }
            foreach (Tuple<UserDefinedFieldType, int, object> field in workOrder.UserDefinedFields.Values)
            {
                state.Append("|U").Append((int)field.Item1).Append(':').Append(field.Item2).Append('=').Append(EncodeValue(field.Item3));
            }
            return state.ToString();
        }

        private static StringBuilder AppendColumns(StringBuilder state, object entity)
        {
            foreach (ColumnMap column in EntityMap.For(entity.GetType()).Columns)
            {
                // Lock columns are left out, so a change to only those columns does not make the
                // work order look changed.
                if (!column.IsLock)
                {
                    state.Append(column.Name).Append('=').Append(Convert.ToString(column.GetDbValue(entity), CultureInfo.InvariantCulture)).Append(';');
                }
            }
            return state;
        }

        /// <summary>
        /// A custom field value as stored text: a type letter, ':' and the invariant text.
        /// </summary>
        private static string EncodeValue(object value)
        {
            // The first character names the type and decides what DecodeValue gives back: 7
            // becomes "I:7", 2.5m becomes "N:2.5", true becomes "B:1".
            if (value is DateTime)
            {
                return "D:" + ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            }
            if (value is int || value is long || value is short)
            {
                return "I:" + Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (value is double || value is float || value is decimal)
            {
                // Decimal and float values go through double, so they decode as double.
                return "N:" + Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
            }
            if (value is bool)
            {
                return "B:" + ((bool)value ? "1" : "0");
            }
            // Anything else is stored as its invariant text; null becomes "S:", which decodes to
            // an empty string.
            return "S:" + Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object DecodeValue(string text)
        {
            // Text without a letter-and-colon prefix is returned unchanged.
            if (text == null || text.Length < 2 || text[1] != ':')
            {
                return text;
            }
            string value = text.Substring(2);
            switch (text[0])
            {
                case 'D':
                    return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                case 'I':
                    // Long and short values were written with the same letter, so they come back
                    // as Int32.
                    return Int32.Parse(value, CultureInfo.InvariantCulture);
                case 'N':
                    return Double.Parse(value, CultureInfo.InvariantCulture);
                case 'B':
                    return value == "1";
                default:
                    // An unknown type letter returns the text after the colon.
                    return value;
            }
        }
    }
}
