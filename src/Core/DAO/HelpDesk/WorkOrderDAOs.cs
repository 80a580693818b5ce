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
    /// Work orders of the given kinds (TASKS.WorkOrderTypeId): retrieve, save and delete with their
    /// notes, attachments and custom fields; lock and unlock as DAOBase does.
    /// </summary>
    public abstract class WorkOrderDAOBase<T> : DAOBase<T> where T : WorkOrder
    {
        private readonly int[] _kinds;

        protected WorkOrderDAOBase(params int[] kinds)
        {
            _kinds = kinds;
        }

        public override T Retrieve(DBSession session, object id)
        {
            T workOrder = (T)WorkOrderStore.Load(session, id, typeof(T).Name, _kinds);
            workOrder.LockedBy = session.ReadLockHolder(workOrder);
            return workOrder;
        }

        /// <summary>
        /// Inserts or updates the work order with its notes, attachments and custom fields; a new
        /// work order has its id afterwards.
        /// </summary>
        public override void Persist(DBSession session, T workOrder)
        {
            WorkOrderStore.Save(session, workOrder);
        }

        public override void Delete(DBSession session, T workOrder)
        {
            WorkOrderStore.Delete(session, workOrder);
        }

        /// <summary>
        /// The info of the work order (IncidentInfo or AssignmentInfo); throws ObjectNotFoundException
        /// for an id of any other kind.
        /// </summary>
        protected WorkOrderInfo RetrieveRowInfo(DBSession session, object id)
        {
            int workOrderId = WorkOrderStore.ToId(id);
            List<DataRow> rows = WorkOrderStore.FindRows(session, new[] { workOrderId }, _kinds);
            if (rows.Count == 0)
            {
                throw new ObjectNotFoundException(String.Format(CultureInfo.InvariantCulture, "{0} ID {1} was not found.", typeof(T).Name, workOrderId));
            }
            return WorkOrderStore.ToInfo(rows[0]);
        }
    }

    /// <summary>
    /// Work orders of one kind, created through their DAO.
    /// </summary>
    public abstract class WorkOrderKindDAOBase<T> : WorkOrderDAOBase<T> where T : WorkOrder
    {
        protected WorkOrderKindDAOBase(int kind) : base(kind)
        {
        }

        public T CreateAndLoad(DBSession session, T workOrder)
        {
            return WorkOrderStore.CreateAndLoad(session, workOrder);
        }

        /// <summary>
        /// Locks the work order of that id; wasAlreadyLockedBySelf tells whether the session's owner
        /// held the lock already.
        /// </summary>
        protected bool LockById(DBSession session, int id, ref bool wasAlreadyLockedBySelf)
        {
            T workOrder = Retrieve(session, id);
            bool locked = Lock(session, workOrder);
            wasAlreadyLockedBySelf = workOrder.WasAlreadyLockedBySelf;
            return locked;
        }
    }

    /// <summary>
    /// Work orders of either kind: Retrieve gives an Incident or an Assignment by
    /// TASKS.WorkOrderTypeId. Also the batch lock operations over TASKS.LOCKEDBY.
    /// </summary>
    public class WorkOrderDAO : WorkOrderDAOBase<WorkOrder>
    {
        private static readonly WorkOrderDAO _instance = new WorkOrderDAO();

        private WorkOrderDAO() : base(WorkOrderStore.IncidentKind, WorkOrderStore.AssignmentKind)
        {
        }

        public static WorkOrderDAO Instance()
        {
            return _instance;
        }

        /// <summary>
        /// IncidentInfo or AssignmentInfo of the work order; throws ObjectNotFoundException for
        /// any other id.
        /// </summary>
        public WorkOrderInfo RetrieveInfo(DBSession session, object id)
        {
            return RetrieveRowInfo(session, id);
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
        /// Locks the work order of that id; readOnly is true when another owner holds it.
        /// </summary>
        public bool Lock(DBSession session, int id, out bool readOnly)
        {
            WorkOrder workOrder = Retrieve(session, id);
            bool locked = Lock(session, workOrder);
            readOnly = !locked;
            return locked;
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
                "SELECT PARENTWOID FROM TASKS WHERE WorkOrderTypeId = @p0 AND WOID IN (" + DatabaseDialectHelper.Parameters(1, ids.Count) + ") ORDER BY WOID",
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
                "SELECT WOID, PARENTWOID FROM TASKS WHERE WorkOrderTypeId = @p0 AND PARENTWOID IN (" + DatabaseDialectHelper.Parameters(1, parentIds.Count) + ") ORDER BY WOID",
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
                "SELECT WOID FROM TASKS WHERE " + condition + " AND WOID IN (" + DatabaseDialectHelper.Parameters(1, ids.Count) + ") ORDER BY WOID",
                args);
        }
    }

    /// <summary>
    /// Incidents (TASKS rows with WorkOrderTypeId 0) and their assignments.
    /// </summary>
    public class IncidentDAO : WorkOrderKindDAOBase<Incident>
    {
        internal const string OpenCondition = "COMPFLAG IS NULL AND COMPLETED IS NULL";
        private static readonly IncidentDAO _instance = new IncidentDAO();

        private IncidentDAO() : base(WorkOrderStore.IncidentKind)
        {
        }

        public static IncidentDAO Instance()
        {
            return _instance;
        }

        public Incident Convert(DBSession session, IncidentInfo info)
        {
            return Retrieve(session, info.Id);
        }

        /// <summary>
        /// Deletes the incident with its assignments.
        /// </summary>
        public override void Delete(DBSession session, Incident incident)
        {
            foreach (Assignment assignment in AssignmentDAO.Instance().FindAll(session, incident.Id))
            {
                WorkOrderStore.Delete(session, assignment);
            }
            base.Delete(session, incident);
        }

        /// <summary>
        /// Locks the incident of that id; wasAlreadyLockedBySelf tells whether the session's owner
        /// held the lock already.
        /// </summary>
        public bool Lock(DBSession session, int id, ref bool wasAlreadyLockedBySelf)
        {
            return LockById(session, id, ref wasAlreadyLockedBySelf);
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
    public class AssignmentDAO : WorkOrderKindDAOBase<Assignment>
    {
        private static readonly AssignmentDAO _instance = new AssignmentDAO();

        private AssignmentDAO() : base(WorkOrderStore.AssignmentKind)
        {
        }

        public static AssignmentDAO Instance()
        {
            return _instance;
        }

        public AssignmentInfo RetrieveInfo(DBSession session, object id)
        {
            return (AssignmentInfo)RetrieveRowInfo(session, id);
        }

        public Assignment Convert(DBSession session, AssignmentInfo info)
        {
            return Retrieve(session, info.Id);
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
            AssignmentInfoCollection infos = new AssignmentInfoCollection();
            DataTable table = session.Select(WorkOrderStore.InfoRowSelect + " WHERE PARENTWOID = @p0 AND WorkOrderTypeId = @p1 ORDER BY WOID",
                incidentId, WorkOrderStore.AssignmentKind);
            foreach (DataRow row in table.Rows)
            {
                infos.Add((AssignmentInfo)WorkOrderStore.ToInfo(row));
            }
            return infos;
        }

        public bool Lock(DBSession session, int id, ref bool wasAlreadyLockedBySelf)
        {
            return LockById(session, id, ref wasAlreadyLockedBySelf);
        }
    }

    /// <summary>
    /// Incident templates (TASKS rows with WorkOrderTypeId 2).
    /// </summary>
    public class IncidentTemplateDAO : WorkOrderKindDAOBase<IncidentTemplate>
    {
        private static readonly IncidentTemplateDAO _instance = new IncidentTemplateDAO();

        private IncidentTemplateDAO() : base(WorkOrderStore.IncidentTemplateKind)
        {
        }

        public static IncidentTemplateDAO Instance()
        {
            return _instance;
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

        /// <summary>
        /// Deletes the template with its assignment templates.
        /// </summary>
        public override void Delete(DBSession session, IncidentTemplate template)
        {
            foreach (AssignmentTemplate assignmentTemplate in AssignmentTemplateDAO.Instance().FindAllAssignmentTemplates(session, template.Id))
            {
                WorkOrderStore.Delete(session, assignmentTemplate);
            }
            base.Delete(session, template);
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
                    "WorkOrderTypeId = @p0 AND WOID IN (" + DatabaseDialectHelper.Parameters(1, ids.Count) + ") ORDER BY WOID", args));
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
    }

    /// <summary>
    /// Assignment templates (TASKS rows with WorkOrderTypeId 3, the incident template in PARENTWOID).
    /// </summary>
    public class AssignmentTemplateDAO : WorkOrderKindDAOBase<AssignmentTemplate>
    {
        private static readonly AssignmentTemplateDAO _instance = new AssignmentTemplateDAO();

        private AssignmentTemplateDAO() : base(WorkOrderStore.AssignmentTemplateKind)
        {
        }

        public static AssignmentTemplateDAO Instance()
        {
            return _instance;
        }

        public AssignmentTemplate Convert(DBSession session, AssignmentTemplateInfo info)
        {
            return Retrieve(session, info.Id);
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
            return IncidentDAO.Count(session, "PARENTWOID = @p0 AND WorkOrderTypeId = @p1 AND " + IncidentDAO.OpenCondition,
                incidentTemplateId, WorkOrderStore.AssignmentTemplateKind);
        }
    }
}
