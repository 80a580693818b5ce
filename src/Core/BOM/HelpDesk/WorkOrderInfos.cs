using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Core.BOM.Common;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.BOM.HelpDesk
{
    /// <summary>
    /// A file attached to a work order (Attachment row with AttachmentOwnerTypeId 3).
    /// </summary>
    public class WorkOrderAttachment : BaseAttachment
    {
        public const int WorkOrderOwnerType = 3;

        public WorkOrderAttachment()
        {
            AttachmentOwnerTypeId = WorkOrderOwnerType;
        }
    }

    /// <summary>
    /// A light summary of a work order: IncidentInfo or AssignmentInfo.
    /// </summary>
    public abstract class WorkOrderInfo
    {
        public int Id { get; internal set; }

        public string Summary { get; internal set; }
    }

    public class IncidentInfo : WorkOrderInfo
    {
    }

    public class AssignmentInfo : WorkOrderInfo
    {
        public int ParentIncidentId { get; internal set; }
    }

    public class WorkOrderInfoCollection : List<WorkOrderInfo>
    {
    }

    public class AssignmentInfoCollection : List<AssignmentInfo>
    {
    }

    public class AssignmentCollection : List<Assignment>
    {
    }

    public class IncidentTemplateCollection : List<IncidentTemplate>
    {
    }

    public class AssignmentTemplateCollection : List<AssignmentTemplate>
    {
    }

    /// <summary>
    /// Id and name of a template.
    /// </summary>
    public abstract class WorkOrderTemplateInfo
    {
        public int Id { get; internal set; }

        public string TemplateName { get; internal set; }
    }

    public class IncidentTemplateInfo : WorkOrderTemplateInfo
    {
    }

    public class AssignmentTemplateInfo : WorkOrderTemplateInfo
    {
        public int ParentIncidentTemplateId { get; internal set; }
    }

    public class IncidentTemplateInfoCollection : List<IncidentTemplateInfo>
    {
    }

    public class AssignmentTemplateInfoCollection : List<AssignmentTemplateInfo>
    {
    }

    /// <summary>
    /// What the caller may do with one work order.
    /// </summary>
    public class WorkOrderPermission
    {
        public WorkOrderPermission(int id, bool canBeViewed, bool canBeModified, bool canBeDeleted)
        {
            Id = id;
            CanBeViewed = canBeViewed;
            CanBeModified = canBeModified;
            CanBeDeleted = canBeDeleted;
        }

        /// <summary>
        /// The work order id.
        /// </summary>
        public int Id { get; private set; }

        public bool CanBeViewed { get; private set; }

        public bool CanBeModified { get; private set; }

        public bool CanBeDeleted { get; private set; }
    }

    public class WorkOrderPermissionCollection : List<WorkOrderPermission>
    {
        /// <summary>
        /// The permission of that work order, or null when it is not in the collection.
        /// </summary>
        public WorkOrderPermission FindByWorkOrderId(int workOrderId)
        {
            return this.FirstOrDefault(p => p.Id == workOrderId);
        }
    }

    /// <summary>
    /// Outcome of copying a work order.
    /// </summary>
    public enum CopyWorkOrderResultType
    {
        None = 0,
        WorkOrderNotLockable,
        WorkOrderNotModifable,
        ParentIncidentNotLockable,
        ParentIncidentClosed
    }

    public class CopyWorkOrderResult
    {
        public CopyWorkOrderResultType CopyWorkOrderResultType { get; set; }

        /// <summary>
        /// The source work order when it could not be locked.
        /// </summary>
        public WorkOrder UnlockableSourceWorkOrder { get; set; }

        /// <summary>
        /// The parent incident of an assignment source when it could not be locked.
        /// </summary>
        public Incident UnlockableParentIncident { get; set; }
    }

    public enum DeleteWorkOrderFailureReason
    {
        None = 0,
        WorkOrderNotFound,
        PermissionDenied,
        WorkOrderLocked
    }

    /// <summary>
    /// Per work order id, why it was not deleted (None when it was).
    /// </summary>
    public class DeleteWorkOrdersOutcome : Dictionary<int, DeleteWorkOrderFailureReason>
    {
    }

    public enum OpenWorkOrderFailureReason
    {
        None = 0,
        WorkOrderNotFound,
        PermissionDenied
    }

    /// <summary>
    /// The ids AssignToIncident left open, modified, or could not lock.
    /// </summary>
    public class AssignToIncidentResult
    {
        public AssignToIncidentResult()
        {
            OpenWorkOrders = new IdCollection();
            ModifiedWorkOrders = new IdCollection();
            LockedWorkOrders = new IdCollection();
        }

        public IdCollection OpenWorkOrders { get; private set; }

        public IdCollection ModifiedWorkOrders { get; private set; }

        public IdCollection LockedWorkOrders { get; private set; }
    }

    /// <summary>
    /// An automatic change-log entry of a work order.
    /// </summary>
    [Table("WorkOrderAutoLogEntry")]
    public class WorkOrderAutoLogEntry : AutoLogEntry
    {
        public const int Created = 0;
        public const int Modified = 1;

        [Column("AutoLogEntryId", Key = true)]
        public int Id { get; set; }

        [Column("WOID")]
        public int WorkOrderId { get; set; }

        [Column("ENTRYDATE")]
        public DateTime EntryDate { get; set; }

        [Column("LOGGEDBY")]
        public string LoggedBy { get; set; }

        /// <summary>
        /// Created or Modified.
        /// </summary>
        [Column("ACTIVITYTYPE")]
        public int ActivityType { get; set; }

        /// <summary>
        /// The auto-log scope the entry was written in (DBSession.BeginAutoLogActivity), or null.
        /// </summary>
        [Column("ACTIVITY")]
        public string Activity { get; set; }

        [Column("DESCRIPTION")]
        public string Description { get; set; }
    }

    public class WorkOrderAutoLogEntryCollection : AutoLogEntryCollection
    {
    }

    /// <summary>
    /// The asset a work order refers to.
    /// </summary>
    public class WorkOrderAssetInfo
    {
        public int? AssetId { get; internal set; }

        public string AssetName { get; internal set; }
    }
}

namespace BrariVan.Core.BOM.View
{
    using System;
    using BrariVan.Core.DataAccess;

    /// <summary>
    /// One row of the work order browse view vtasks_browse.
    /// </summary>
    [Table("vtasks_browse")]
    public class TaskBrowseView
    {
        [Column("WOID", Key = true)]
        public int Id { get; set; }

        [Column("PARENTWOID")]
        public int? ParentWorkOrderId { get; set; }

        [Column("WorkOrderTypeId")]
        public int WorkOrderTypeId { get; set; }

        [Column("SUMMARY")]
        public string Summary { get; set; }

        [Column("TECHNICIAN")]
        public string Technician { get; set; }

        [Column("REQUESTOR")]
        public string Requestor { get; set; }

        [Column("STATUS")]
        public string Status { get; set; }

        [Column("PRIORITY")]
        public string Priority { get; set; }

        [Column("OPENDATE")]
        public DateTime? OpenDate { get; set; }

        [Column("COMPLETED")]
        public DateTime? CompletedDate { get; set; }

        [Column("EXPECTEDCOMPLETIONDATE")]
        public DateTime? ExpectedCompletionDate { get; set; }

        [Column("LOCKEDBY")]
        public string LockedBy { get; set; }
    }
}
