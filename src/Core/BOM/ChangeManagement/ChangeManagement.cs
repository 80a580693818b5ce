using System;
using System.Collections.Generic;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.BOM.ChangeManagement
{
    /// <summary>
    /// A change management policy (table ChangeManagementPolicy): work orders that match its
    /// criteria are put under change control by a request for change. A criterion left empty
    /// matches every work order; policies are tried in MATCHINGORDINAL order.
    /// </summary>
    [Table("ChangeManagementPolicy")]
    public class ChangeManagementPolicy
    {
        [Column("ChangeManagementPolicyId", Key = true)]
        public int Id { get; set; }

        [Column("NAME")]
        public string Name { get; set; }

        [Column("ISENABLED")]
        public bool IsEnabled { get; set; }

        [Column("MATCHINGORDINAL")]
        public int MatchingOrdinal { get; set; }

        /// <summary>TASKS.WorkOrderTypeId the policy applies to (0 incidents, 1 assignments); null = both.</summary>
        [Column("WORKORDERTYPEID")]
        public int? WorkOrderTypeId { get; set; }

        [Column("TYPENAME")]
        public string TypeName { get; set; }

        [Column("SUBTYPENAME")]
        public string SubTypeName { get; set; }

        [Column("CATEGORYNAME")]
        public string CategoryName { get; set; }

        [Column("PRIORITYNAME")]
        public string PriorityName { get; set; }
    }

    public enum RequestForChangeStatusType
    {
        NotRequested = 0,
        Requested = 1,
        Approved = 2,
        Rejected = 3,
        Cancelled = 4
    }

    /// <summary>
    /// A request for change (table CHANGEREQUEST) that holds a work order under change control.
    /// Decisions on it are rows of table Decision.
    /// </summary>
    [Table("CHANGEREQUEST")]
    public class RequestForChange
    {
        [Column("ChangeRequestId", Key = true)]
        public int Id { get; set; }

        [Column("WOID")]
        public int WorkOrderId { get; set; }

        [Column("ChangeManagementPolicyId")]
        public int? PolicyId { get; set; }

        [Column("STATUS")]
        public RequestForChangeStatusType Status { get; set; }

        [Column("REQUESTEDBY")]
        public string RequestedBy { get; set; }

        [Column("REQUESTEDDATE")]
        public DateTime? RequestedDate { get; set; }

        [Column("CLOSEDDATE")]
        public DateTime? ClosedDate { get; set; }

        /// <summary>True once the request was approved or rejected.</summary>
        public bool IsDecided
        {
            get { return Status == RequestForChangeStatusType.Approved || Status == RequestForChangeStatusType.Rejected; }
        }
    }

    /// <summary>
    /// The change management policy found for each source work order of a copy. Work orders
    /// with an id are the same key whichever instance holds them.
    /// </summary>
    public class ChangeManagementPoliciesByWorkOrder : Dictionary<WorkOrder, ChangeManagementPolicy>
    {
        public ChangeManagementPoliciesByWorkOrder()
            : base(new WorkOrderKeyComparer())
        {
        }

        private class WorkOrderKeyComparer : IEqualityComparer<WorkOrder>
        {
            public bool Equals(WorkOrder x, WorkOrder y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }
                if (x == null || y == null)
                {
                    return false;
                }
                return x.Id > 0 && x.Id == y.Id;
            }

            public int GetHashCode(WorkOrder obj)
            {
                return obj.Id > 0 ? obj.Id : System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
