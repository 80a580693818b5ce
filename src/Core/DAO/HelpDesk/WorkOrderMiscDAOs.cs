using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Linq;
using BrariVan.Business.HelpDesk;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Security;

namespace BrariVan.Core.DAO.HelpDesk
{
    /// <summary>
    /// What the session's user may do with work orders (incidents and assignments): every
    /// existing one may be viewed; modifying and deleting need the help desk rights. Component
    /// sessions may do everything.
    /// </summary>
    public class WorkOrderPermissionDAO
    {
        private static readonly WorkOrderPermissionDAO _instance = new WorkOrderPermissionDAO();

        private WorkOrderPermissionDAO()
        {
        }

        public static WorkOrderPermissionDAO Instance()
        {
            return _instance;
        }

        public WorkOrderPermission Retrieve(DBSession session, object id)
        {
            int workOrderId = WorkOrderStore.ToId(id);
            WorkOrderPermissionCollection permissions = Get(session, new IdCollection { workOrderId });
            if (permissions.Count == 0)
            {
                throw new ObjectNotFoundException(String.Format(CultureInfo.InvariantCulture, "WorkOrder ID {0} was not found.", workOrderId));
            }
            return permissions[0];
        }

        /// <summary>
        /// One permission per existing work order among ids, in the order of ids.
        /// </summary>
        public WorkOrderPermissionCollection Get(DBSession session, IdCollection ids)
        {
            SecurityCredentials credentials = session.Credentials;
            bool isComponent = credentials != null && credentials.IsComponent;
            bool canModify = isComponent || UserSecurity.IsAuthorized(credentials, HelpDeskSecurableOperations.ModifyWorkOrder, SecurableOperationPermission.Use);
            bool canDelete = isComponent || UserSecurity.IsAuthorized(credentials, HelpDeskSecurableOperations.DeleteWorkOrder, SecurableOperationPermission.Use);
            WorkOrderPermissionCollection permissions = new WorkOrderPermissionCollection();
            foreach (DataRow row in WorkOrderStore.FindRows(session, ids, WorkOrderStore.IncidentKind, WorkOrderStore.AssignmentKind))
            {
                permissions.Add(new WorkOrderPermission(Convert.ToInt32(row[0], CultureInfo.InvariantCulture), true, canModify, canDelete));
            }
            return permissions;
        }
    }

    /// <summary>
    /// The automatic change-log entries written when work orders are saved.
    /// </summary>
    public class WorkOrderAutoLogEntryDAO
    {
        private static readonly WorkOrderAutoLogEntryDAO _instance = new WorkOrderAutoLogEntryDAO();

        private WorkOrderAutoLogEntryDAO()
        {
        }

        public static WorkOrderAutoLogEntryDAO Instance()
        {
            return _instance;
        }

        public WorkOrderAutoLogEntryCollection GetAll(DBSession session)
        {
            WorkOrderAutoLogEntryCollection entries = new WorkOrderAutoLogEntryCollection();
            entries.AddRange(session.Query<WorkOrderAutoLogEntry>("ORDER BY ENTRYDATE, AutoLogEntryId"));
            return entries;
        }

        public AutoLogEntryCollection GetByWorkOrderId(DBSession session, int workOrderId)
        {
            AutoLogEntryCollection entries = new AutoLogEntryCollection();
            entries.AddRange(session.Query<WorkOrderAutoLogEntry>("WOID = @p0 ORDER BY ENTRYDATE, AutoLogEntryId", workOrderId));
            return entries;
        }
    }

    /// <summary>
    /// The asset a work order refers to.
    /// </summary>
    public class WorkOrderAssetInfoDAO
    {
        private static readonly WorkOrderAssetInfoDAO _instance = new WorkOrderAssetInfoDAO();

        private WorkOrderAssetInfoDAO()
        {
        }

        public static WorkOrderAssetInfoDAO Instance()
        {
            return _instance;
        }

        /// <summary>
        /// The asset of the work order with that id (AssetId null when it has none).
        /// </summary>
        public WorkOrderAssetInfo Retrieve(DBSession session, object id)
        {
            int workOrderId = WorkOrderStore.ToId(id);
            DataTable table = session.Select(
                "SELECT t.ASSETID, a.NAME FROM TASKS t LEFT JOIN ASSET a ON a.ASSETID = t.ASSETID WHERE t.WOID = @p0", workOrderId);
            if (table.Rows.Count == 0)
            {
                throw new ObjectNotFoundException(String.Format(CultureInfo.InvariantCulture, "WorkOrder ID {0} was not found.", workOrderId));
            }
            DataRow row = table.Rows[0];
            WorkOrderAssetInfo info = new WorkOrderAssetInfo();
            info.AssetId = row[0] is DBNull ? (int?)null : Convert.ToInt32(row[0], CultureInfo.InvariantCulture);
            info.AssetName = row[1] as string;
            return info;
        }
    }
}

namespace BrariVan.Core.DAO.View
{
    using BrariVan.Core.BOM.View;
    using BrariVan.Core.DataAccess;

    /// <summary>
    /// Pages of the work order browse view vtasks_browse.
    /// </summary>
    public class TaskBrowseViewDAO
    {
        private static readonly TaskBrowseViewDAO _instance = new TaskBrowseViewDAO();

        private TaskBrowseViewDAO()
        {
        }

        public static TaskBrowseViewDAO Instance()
        {
            return _instance;
        }

        public int GetCount(DBSession session)
        {
            return global::System.Convert.ToInt32(session.Scalar("SELECT COUNT(*) FROM vtasks_browse"), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// TaskBrowseView rows matching the filter parameters, in the given order, page pageNum
        /// (from 1) of pageSize rows.
        /// </summary>
        public IList Retrieve(DBSession session, IList parameters, IList orders, int pageSize, int pageNum)
        {
            using (BrariVan.Core.DataAccess.DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                return dataAccess.RetrieveObjects(session, typeof(TaskBrowseView), parameters, orders, pageSize, pageNum);
            }
        }
    }
}
