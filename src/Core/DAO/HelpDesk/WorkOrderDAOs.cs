using System;
using System.Collections;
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
    /// Work orders of either kind: Retrieve gives an Incident or an Assignment by
    /// TASKS.WorkOrderTypeId. Also the batch lock operations over TASKS.LOCKEDBY.
    /// </summary>
    public class WorkOrderDAO
    {
        private const string EntityName = "WorkOrder";
        private static readonly WorkOrderDAO _instance = new WorkOrderDAO();

        private WorkOrderDAO()
        {
        }

        public static WorkOrderDAO Instance()
        {
            return _instance;
        }

        public WorkOrder Retrieve(DBSession session, object id)
        {
            return WorkOrderStore.Retrieve(session, id, false, EntityName, WorkOrderStore.IncidentKind, WorkOrderStore.AssignmentKind);
        }

        public WorkOrder Retrieve(DBSession session, object id, bool obtainLock)
        {
            return WorkOrderStore.Retrieve(session, id, obtainLock, EntityName, WorkOrderStore.IncidentKind, WorkOrderStore.AssignmentKind);
        }

        /// <summary>
        /// IncidentInfo or AssignmentInfo of the work order; throws ObjectNotFoundException for
        /// any other id.
        /// </summary>
        public WorkOrderInfo RetrieveInfo(DBSession session, object id)
        {
            int workOrderId = WorkOrderStore.ToId(id);
            List<DataRow> rows = WorkOrderStore.FindRows(session, new[] { workOrderId }, WorkOrderStore.IncidentKind, WorkOrderStore.AssignmentKind);
            if (rows.Count == 0)
            {
                throw new ObjectNotFoundException(String.Format(CultureInfo.InvariantCulture, "WorkOrder ID {0} was not found.", workOrderId));
            }
            return WorkOrderStore.ToInfo(rows[0]);
        }

        public WorkOrderInfoCollection GetInfos(DBSession session, IdCollection ids)
        {
            WorkOrderInfoCollection infos = new WorkOrderInfoCollection();
            foreach (DataRow row in WorkOrderStore.FindRows(session, ids, WorkOrderStore.IncidentKind, WorkOrderStore.AssignmentKind))
            {
                infos.Add(WorkOrderStore.ToInfo(row));
            }
            return infos;
        }

        public WorkOrder Convert(DBSession session, WorkOrderInfo info)
        {
            return Retrieve(session, info.Id);
        }

        /// <summary>
        /// Inserts or updates the work order with its notes, attachments and custom fields; a new
        /// work order has its id afterwards.
        /// </summary>
        public void Persist(DBSession session, WorkOrder workOrder)
        {
            WorkOrderStore.Save(session, workOrder);
        }

        public bool Lock(DBSession session, WorkOrder workOrder)
        {
            return WorkOrderStore.Lock(session, workOrder);
        }

        /// <summary>
        /// Locks the work order of that id; readOnly is true when another owner holds it.
        /// </summary>
        public bool Lock(DBSession session, int id, out bool readOnly)
        {
            WorkOrder workOrder = Retrieve(session, id);
            bool locked = WorkOrderStore.Lock(session, workOrder);
            readOnly = !locked;
            return locked;
        }

        public bool Unlock(DBSession session, WorkOrder workOrder)
        {
            return WorkOrderStore.Unlock(session, workOrder);
        }

        /// <summary>
        /// object[] { assignment id, incident id } for every assignment of the given incidents.
        /// </summary>
        public IList FindAssignmentsForIncidentList(DBSession session, IdCollection ids)
        {
            return FindChildren(session, ids, WorkOrderStore.AssignmentKind);
        }

        /// <summary>
        /// object[] { assignment template id, incident template id } for every assignment template
        /// of the given incident templates.
        /// </summary>
        public IList FindAssignmentsForTemplateList(DBSession session, IdCollection ids)
        {
            return FindChildren(session, ids, WorkOrderStore.AssignmentTemplateKind);
        }

        /// <summary>
        /// The parent incident ids of the assignments among ids (repeats possible).
        /// </summary>
        public IdCollection FindIncidentsForAssignmentList(DBSession session, IdCollection ids)
        {
            if (ids.Count == 0)
            {
                return new IdCollection();
            }
            object[] args = new object[] { WorkOrderStore.AssignmentKind }.Concat(ids.Cast<object>()).ToArray();
            return WorkOrderStore.SelectIds(session,
                "SELECT PARENTWOID FROM TASKS WHERE WorkOrderTypeId = @p0 AND WOID IN (" + WorkOrderStore.Parameters(1, ids.Count) + ") ORDER BY WOID",
                args);
        }

        /// <summary>
        /// The ids among ids that lockedBy can not lock, because another owner holds them.
        /// </summary>
        public IdCollection GetUnlockableWorkOrderIds(DBSession session, IdCollection ids, string lockedBy)
        {
            return SelectByLock(session, ids, "LOCKEDBY IS NOT NULL AND LOCKEDBY <> '' AND LOCKEDBY <> @p0", lockedBy);
        }

        /// <summary>
        /// The ids among ids that lockedBy holds.
        /// </summary>
        public IdCollection GetWorkOrderIdsLockedByUser(DBSession session, IdCollection ids, string lockedBy)
        {
            return SelectByLock(session, ids, "LOCKEDBY = @p0", lockedBy);
        }

        /// <summary>
        /// Locks each work order for the session's owner; returns the ids that could not be locked.
        /// </summary>
        public IdCollection BatchLock(DBSession session, IdCollection ids)
        {
            IdCollection failedIds = new IdCollection();
            BatchLock(session, ids, ref failedIds);
            return failedIds;
        }

        /// <summary>
        /// Locks each work order for the session's owner; adds the ids that could not be locked to
        /// failedIds.
        /// </summary>
        public void BatchLock(DBSession session, IdCollection ids, ref IdCollection failedIds)
        {
            if (failedIds == null)
            {
                failedIds = new IdCollection();
            }
            string owner = session.LockOwner;
            foreach (int id in ids)
            {
                int changed = session.Execute(
                    "UPDATE TASKS SET LOCKEDBY = @p0 WHERE WOID = @p1 AND (LOCKEDBY IS NULL OR LOCKEDBY = '' OR LOCKEDBY = @p0)", owner, id);
                if (changed == 0)
                {
                    failedIds.Add(id);
                }
            }
        }

        /// <summary>
        /// Releases the session owner's lock on each work order; returns the ids not unlocked.
        /// </summary>
        public IdCollection BatchUnlock(DBSession session, IdCollection ids)
        {
            IdCollection failedIds = new IdCollection();
            BatchUnlock(session, ids, ref failedIds);
            return failedIds;
        }

        /// <summary>
        /// Releases the session owner's lock on each work order; adds the ids another owner holds
        /// to failedIds (a work order already unlocked or deleted has no lock left to release).
        /// </summary>
        public void BatchUnlock(DBSession session, IdCollection ids, ref IdCollection failedIds)
        {
            if (failedIds == null)
            {
                failedIds = new IdCollection();
            }
            string owner = session.LockOwner;
            foreach (int id in ids)
            {
                int changed = session.Execute("UPDATE TASKS SET LOCKEDBY = NULL WHERE WOID = @p0 AND LOCKEDBY = @p1", id, owner);
                if (changed == 0 && GetUnlockableWorkOrderIds(session, new IdCollection { id }, owner).Count > 0)
                {
                    failedIds.Add(id);
                }
            }
        }

        private static IList FindChildren(DBSession session, IdCollection parentIds, int childKind)
        {
            ArrayList children = new ArrayList();
            if (parentIds.Count == 0)
            {
                return children;
            }
            object[] args = new object[] { childKind }.Concat(parentIds.Cast<object>()).ToArray();
            DataTable table = session.Select(
                "SELECT WOID, PARENTWOID FROM TASKS WHERE WorkOrderTypeId = @p0 AND PARENTWOID IN (" + WorkOrderStore.Parameters(1, parentIds.Count) + ") ORDER BY WOID",
                args);
            foreach (DataRow row in table.Rows)
            {
                children.Add(new object[] { global::System.Convert.ToInt32(row[0], CultureInfo.InvariantCulture), global::System.Convert.ToInt32(row[1], CultureInfo.InvariantCulture) });
            }
            return children;
        }

        private static IdCollection SelectByLock(DBSession session, IdCollection ids, string condition, string lockedBy)
        {
            if (ids.Count == 0)
            {
                return new IdCollection();
            }
            object[] args = new object[] { lockedBy }.Concat(ids.Cast<object>()).ToArray();
            return WorkOrderStore.SelectIds(session,
                "SELECT WOID FROM TASKS WHERE " + condition + " AND WOID IN (" + WorkOrderStore.Parameters(1, ids.Count) + ") ORDER BY WOID",
                args);
        }
    }

    /// <summary>
    /// Incidents (TASKS rows with WorkOrderTypeId 0) and their assignments.
    /// </summary>
    public class IncidentDAO
    {
        private const string EntityName = "Incident";
        private const string OpenCondition = "COMPFLAG IS NULL AND COMPLETED IS NULL";
        private static readonly IncidentDAO _instance = new IncidentDAO();

        private IncidentDAO()
        {
        }

        public static IncidentDAO Instance()
        {
            return _instance;
        }

        public Incident Retrieve(DBSession session, object id)
        {
            return (Incident)WorkOrderStore.Retrieve(session, id, false, EntityName, WorkOrderStore.IncidentKind);
        }

        public Incident Retrieve(DBSession session, object id, bool obtainLock)
        {
            return (Incident)WorkOrderStore.Retrieve(session, id, obtainLock, EntityName, WorkOrderStore.IncidentKind);
        }

        public Incident Convert(DBSession session, IncidentInfo info)
        {
            return Retrieve(session, info.Id);
        }

        public Incident CreateAndLoad(DBSession session, Incident incident)
        {
            return WorkOrderStore.CreateAndLoad(session, incident);
        }

        public void Persist(DBSession session, Incident incident)
        {
            WorkOrderStore.Save(session, incident);
        }

        /// <summary>
        /// Deletes the incident with its assignments.
        /// </summary>
        public void Delete(DBSession session, Incident incident)
        {
            foreach (Assignment assignment in AssignmentDAO.Instance().FindAll(session, incident.Id))
            {
                WorkOrderStore.Delete(session, assignment);
            }
            WorkOrderStore.Delete(session, incident);
        }

        public bool Lock(DBSession session, Incident incident)
        {
            return WorkOrderStore.Lock(session, incident);
        }

        /// <summary>
        /// Locks the incident of that id; wasAlreadyLockedBySelf tells whether the session's owner
        /// held the lock already.
        /// </summary>
        public bool Lock(DBSession session, int id, ref bool wasAlreadyLockedBySelf)
        {
            Incident incident = Retrieve(session, id);
            bool locked = WorkOrderStore.Lock(session, incident);
            wasAlreadyLockedBySelf = incident.WasAlreadyLockedBySelf;
            return locked;
        }

        public bool Unlock(DBSession session, Incident incident)
        {
            return WorkOrderStore.Unlock(session, incident);
        }

        public int GetAssignmentsCount(DBSession session, int incidentId)
        {
            return Count(session, "PARENTWOID = @p0 AND WorkOrderTypeId = @p1", incidentId, WorkOrderStore.AssignmentKind);
        }

        public int GetOpenAssignmentsCount(DBSession session, int incidentId)
        {
            return Count(session, "PARENTWOID = @p0 AND WorkOrderTypeId = @p1 AND " + OpenCondition, incidentId, WorkOrderStore.AssignmentKind);
        }

        public IdCollection FindOpenAssignmentIds(DBSession session, int parentIncidentId)
        {
            return WorkOrderStore.SelectIds(session,
                "SELECT WOID FROM TASKS WHERE PARENTWOID = @p0 AND WorkOrderTypeId = @p1 AND " + OpenCondition + " ORDER BY WOID",
                parentIncidentId, WorkOrderStore.AssignmentKind);
        }

        public AssignmentCollection FindOpenAssignments(DBSession session, int incidentId)
        {
            AssignmentCollection assignments = new AssignmentCollection();
            assignments.AddRange(WorkOrderStore.Find<Assignment>(session,
                "PARENTWOID = @p0 AND WorkOrderTypeId = @p1 AND " + OpenCondition + " ORDER BY WOID", incidentId, WorkOrderStore.AssignmentKind));
            return assignments;
        }

        /// <summary>
        /// AssignmentInfo of each assignment of the incident.
        /// </summary>
        public IList FindAssignmentSummaries(DBSession session, int parentId)
        {
            return AssignmentDAO.Instance().FindAllInfos(session, parentId);
        }

        internal static int Count(DBSession session, string where, params object[] args)
        {
            return global::System.Convert.ToInt32(session.Scalar("SELECT COUNT(*) FROM TASKS WHERE " + where, args), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Assignments (TASKS rows with WorkOrderTypeId 1, the incident in PARENTWOID).
    /// </summary>
    public class AssignmentDAO
    {
        private const string EntityName = "Assignment";
        private static readonly AssignmentDAO _instance = new AssignmentDAO();

        private AssignmentDAO()
        {
        }

        public static AssignmentDAO Instance()
        {
            return _instance;
        }

        public Assignment Retrieve(DBSession session, object id)
        {
            return (Assignment)WorkOrderStore.Retrieve(session, id, false, EntityName, WorkOrderStore.AssignmentKind);
        }

        public Assignment Retrieve(DBSession session, object id, bool obtainLock)
        {
            return (Assignment)WorkOrderStore.Retrieve(session, id, obtainLock, EntityName, WorkOrderStore.AssignmentKind);
        }

        public AssignmentInfo RetrieveInfo(DBSession session, object id)
        {
            int assignmentId = WorkOrderStore.ToId(id);
            List<DataRow> rows = WorkOrderStore.FindRows(session, new[] { assignmentId }, WorkOrderStore.AssignmentKind);
            if (rows.Count == 0)
            {
                throw new ObjectNotFoundException(String.Format(CultureInfo.InvariantCulture, "Assignment ID {0} was not found.", assignmentId));
            }
            return (AssignmentInfo)WorkOrderStore.ToInfo(rows[0]);
        }

        public Assignment Convert(DBSession session, AssignmentInfo info)
        {
            return Retrieve(session, info.Id);
        }

        public Assignment CreateAndLoad(DBSession session, Assignment assignment)
        {
            return WorkOrderStore.CreateAndLoad(session, assignment);
        }

        public void Persist(DBSession session, Assignment assignment)
        {
            WorkOrderStore.Save(session, assignment);
        }

        public void Delete(DBSession session, Assignment assignment)
        {
            WorkOrderStore.Delete(session, assignment);
        }

        public AssignmentCollection FindAll(DBSession session, int incidentId)
        {
            AssignmentCollection assignments = new AssignmentCollection();
            assignments.AddRange(WorkOrderStore.Find<Assignment>(session,
                "PARENTWOID = @p0 AND WorkOrderTypeId = @p1 ORDER BY WOID", incidentId, WorkOrderStore.AssignmentKind));
            return assignments;
        }

        public AssignmentInfoCollection FindAllInfos(DBSession session, int incidentId)
        {
            IdCollection ids = WorkOrderStore.SelectIds(session,
                "SELECT WOID FROM TASKS WHERE PARENTWOID = @p0 AND WorkOrderTypeId = @p1 ORDER BY WOID", incidentId, WorkOrderStore.AssignmentKind);
            AssignmentInfoCollection infos = new AssignmentInfoCollection();
            foreach (DataRow row in WorkOrderStore.FindRows(session, ids, WorkOrderStore.AssignmentKind))
            {
                infos.Add((AssignmentInfo)WorkOrderStore.ToInfo(row));
            }
            return infos;
        }

        public bool Lock(DBSession session, Assignment assignment)
        {
            return WorkOrderStore.Lock(session, assignment);
        }

        public bool Lock(DBSession session, int id, ref bool wasAlreadyLockedBySelf)
        {
            Assignment assignment = Retrieve(session, id);
            bool locked = WorkOrderStore.Lock(session, assignment);
            wasAlreadyLockedBySelf = assignment.WasAlreadyLockedBySelf;
            return locked;
        }

        public bool Unlock(DBSession session, Assignment assignment)
        {
            return WorkOrderStore.Unlock(session, assignment);
        }
    }

    /// <summary>
    /// Incident templates (TASKS rows with WorkOrderTypeId 2).
    /// </summary>
    public class IncidentTemplateDAO
    {
        private const string EntityName = "IncidentTemplate";
        private static readonly IncidentTemplateDAO _instance = new IncidentTemplateDAO();

        private IncidentTemplateDAO()
        {
        }

        public static IncidentTemplateDAO Instance()
        {
            return _instance;
        }

        public IncidentTemplate Retrieve(DBSession session, object id)
        {
            return (IncidentTemplate)WorkOrderStore.Retrieve(session, id, false, EntityName, WorkOrderStore.IncidentTemplateKind);
        }

        public IncidentTemplate Retrieve(DBSession session, object id, bool obtainLock)
        {
            return (IncidentTemplate)WorkOrderStore.Retrieve(session, id, obtainLock, EntityName, WorkOrderStore.IncidentTemplateKind);
        }

        public IncidentTemplateInfo RetrieveInfo(DBSession session, object id)
        {
            IncidentTemplate template = Retrieve(session, id);
            IncidentTemplateInfo info = new IncidentTemplateInfo();
            info.Id = template.Id;
            info.TemplateName = template.TemplateName;
            return info;
        }

        public IncidentTemplate Convert(DBSession session, IncidentTemplateInfo info)
        {
            return Retrieve(session, info.Id);
        }

        public IncidentTemplate CreateAndLoad(DBSession session, IncidentTemplate template)
        {
            return WorkOrderStore.CreateAndLoad(session, template);
        }

        public void Persist(DBSession session, IncidentTemplate template)
        {
            WorkOrderStore.Save(session, template);
        }

        /// <summary>
        /// Deletes the template with its assignment templates.
        /// </summary>
        public void Delete(DBSession session, IncidentTemplate template)
        {
            foreach (AssignmentTemplate assignmentTemplate in AssignmentTemplateDAO.Instance().FindAllAssignmentTemplates(session, template.Id))
            {
                WorkOrderStore.Delete(session, assignmentTemplate);
            }
            WorkOrderStore.Delete(session, template);
        }

        /// <summary>
        /// The templates of the given ids that exist.
        /// </summary>
        public IncidentTemplateCollection Find(DBSession session, IdCollection ids)
        {
            IncidentTemplateCollection templates = new IncidentTemplateCollection();
            if (ids.Count > 0)
            {
                object[] args = new object[] { WorkOrderStore.IncidentTemplateKind }.Concat(ids.Cast<object>()).ToArray();
                templates.AddRange(WorkOrderStore.Find<IncidentTemplate>(session,
                    "WorkOrderTypeId = @p0 AND WOID IN (" + WorkOrderStore.Parameters(1, ids.Count) + ") ORDER BY WOID", args));
            }
            return templates;
        }

        public IncidentTemplateCollection GetAll(DBSession session)
        {
            IncidentTemplateCollection templates = new IncidentTemplateCollection();
            templates.AddRange(WorkOrderStore.Find<IncidentTemplate>(session, "WorkOrderTypeId = @p0 ORDER BY TEMPLATENAME, WOID", WorkOrderStore.IncidentTemplateKind));
            return templates;
        }

        public IncidentTemplateInfoCollection GetAllInfos(DBSession session)
        {
            IncidentTemplateInfoCollection infos = new IncidentTemplateInfoCollection();
            DataTable table = session.Select("SELECT WOID, TEMPLATENAME FROM TASKS WHERE WorkOrderTypeId = @p0 ORDER BY TEMPLATENAME, WOID", WorkOrderStore.IncidentTemplateKind);
            foreach (DataRow row in table.Rows)
            {
                IncidentTemplateInfo info = new IncidentTemplateInfo();
                info.Id = global::System.Convert.ToInt32(row[0], CultureInfo.InvariantCulture);
                info.TemplateName = row[1] as string;
                infos.Add(info);
            }
            return infos;
        }

        public bool Lock(DBSession session, IncidentTemplate template)
        {
            return WorkOrderStore.Lock(session, template);
        }

        public bool Unlock(DBSession session, IncidentTemplate template)
        {
            return WorkOrderStore.Unlock(session, template);
        }
    }

    /// <summary>
    /// Assignment templates (TASKS rows with WorkOrderTypeId 3, the incident template in PARENTWOID).
    /// </summary>
    public class AssignmentTemplateDAO
    {
        private const string EntityName = "AssignmentTemplate";
        private static readonly AssignmentTemplateDAO _instance = new AssignmentTemplateDAO();

        private AssignmentTemplateDAO()
        {
        }

        public static AssignmentTemplateDAO Instance()
        {
            return _instance;
        }

        public AssignmentTemplate Retrieve(DBSession session, object id)
        {
            return (AssignmentTemplate)WorkOrderStore.Retrieve(session, id, false, EntityName, WorkOrderStore.AssignmentTemplateKind);
        }

        public AssignmentTemplate Retrieve(DBSession session, object id, bool obtainLock)
        {
            return (AssignmentTemplate)WorkOrderStore.Retrieve(session, id, obtainLock, EntityName, WorkOrderStore.AssignmentTemplateKind);
        }

        public AssignmentTemplate Convert(DBSession session, AssignmentTemplateInfo info)
        {
            return Retrieve(session, info.Id);
        }

        public AssignmentTemplate CreateAndLoad(DBSession session, AssignmentTemplate template)
        {
            return WorkOrderStore.CreateAndLoad(session, template);
        }

        public void Persist(DBSession session, AssignmentTemplate template)
        {
            WorkOrderStore.Save(session, template);
        }

        public void Delete(DBSession session, AssignmentTemplate template)
        {
            WorkOrderStore.Delete(session, template);
        }

        /// <summary>
        /// The assignment templates of an incident template (empty when it has none).
        /// </summary>
        public AssignmentTemplateCollection FindAllAssignmentTemplates(DBSession session, int incidentTemplateId)
        {
            AssignmentTemplateCollection templates = new AssignmentTemplateCollection();
            templates.AddRange(WorkOrderStore.Find<AssignmentTemplate>(session,
                "PARENTWOID = @p0 AND WorkOrderTypeId = @p1 ORDER BY WOID", incidentTemplateId, WorkOrderStore.AssignmentTemplateKind));
            return templates;
        }

        public AssignmentTemplateCollection GetAll(DBSession session)
        {
            AssignmentTemplateCollection templates = new AssignmentTemplateCollection();
            templates.AddRange(WorkOrderStore.Find<AssignmentTemplate>(session, "WorkOrderTypeId = @p0 ORDER BY WOID", WorkOrderStore.AssignmentTemplateKind));
            return templates;
        }

        public AssignmentTemplateInfoCollection GetAllInfos(DBSession session)
        {
            AssignmentTemplateInfoCollection infos = new AssignmentTemplateInfoCollection();
            DataTable table = session.Select("SELECT WOID, TEMPLATENAME, PARENTWOID FROM TASKS WHERE WorkOrderTypeId = @p0 ORDER BY WOID", WorkOrderStore.AssignmentTemplateKind);
            foreach (DataRow row in table.Rows)
            {
                AssignmentTemplateInfo info = new AssignmentTemplateInfo();
                info.Id = global::System.Convert.ToInt32(row[0], CultureInfo.InvariantCulture);
                info.TemplateName = row[1] as string;
                info.ParentIncidentTemplateId = row[2] is DBNull ? 0 : global::System.Convert.ToInt32(row[2], CultureInfo.InvariantCulture);
                infos.Add(info);
            }
            return infos;
        }

        public int GetAssignmentTemplateCount(DBSession session, int incidentTemplateId)
        {
            return IncidentDAO.Count(session, "PARENTWOID = @p0 AND WorkOrderTypeId = @p1", incidentTemplateId, WorkOrderStore.AssignmentTemplateKind);
        }

        /// <summary>
        /// Assignment templates of the incident template that are not marked completed.
        /// </summary>
        public int GetOpenAssignmentTemplateCount(DBSession session, int incidentTemplateId)
        {
            return IncidentDAO.Count(session, "PARENTWOID = @p0 AND WorkOrderTypeId = @p1 AND COMPFLAG IS NULL AND COMPLETED IS NULL",
                incidentTemplateId, WorkOrderStore.AssignmentTemplateKind);
        }

        public bool Lock(DBSession session, AssignmentTemplate template)
        {
            return WorkOrderStore.Lock(session, template);
        }

        public bool Unlock(DBSession session, AssignmentTemplate template)
        {
            return WorkOrderStore.Unlock(session, template);
        }
    }
}
