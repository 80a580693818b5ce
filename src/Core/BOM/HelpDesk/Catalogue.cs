using System;
using System.Collections.Generic;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.BOM.HelpDesk
{
    /// <summary>
    /// The kind of a work order status. ChangeToOpenStatus and ChangeToClosedStatus are the names the
    /// reopen and close checks use for Open and Closed; they are the same values.
    /// </summary>
    public enum WorkOrderSystemStatus
    {
        Open = 0,
        Closed = 1,
        Archived = 2,
        ChangeToOpenStatus = Open,
        ChangeToClosedStatus = Closed
    }

    /// <summary>
    /// A work order status (table WorkOrderStatus). A status without parent is a top-level status
    /// (parentable); only choosable statuses are offered for work orders.
    /// </summary>
    [Table("WorkOrderStatus")]
    public class WorkOrderStatus
    {
        public WorkOrderStatus()
        {
            IsChoosable = true;
        }

        [Column("WorkOrderStatusId", Key = true)]
        public int Id { get; set; }

        [Column("NAME")]
        public string Name { get; set; }

        [Column("SYSTEMSTATUS")]
        public WorkOrderSystemStatus SystemStatus { get; set; }

        [Column("PARENTSTATUSID")]
        public int? ParentStatusId { get; set; }

        [Column("ISCHOOSABLE")]
        public bool IsChoosable { get; set; }

        /// <summary>
        /// The status GetOpenStatus/GetClosedStatus return for its system status.
        /// </summary>
        [Column("ISDEFAULT")]
        public bool IsDefault { get; set; }

        /// <summary>
        /// Status names are stored in the user's language, so the stored name is the localized one.
        /// </summary>
        public string LocalizedName
        {
            get { return Name; }
        }
    }

    public class WorkOrderStatusCollection : List<WorkOrderStatus>
    {
    }

    public class WorkOrderStatusInfo
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }

    public class WorkOrderStatusInfoCollection : List<WorkOrderStatusInfo>
    {
    }

    /// <summary>
    /// A node of the type tree (table WorkOrderType): a top-level type, its subtypes (Refinements)
    /// and their categories. Parent and Refinements are filled by WorkOrderTypeDAO.
    /// </summary>
    [Table("WorkOrderType")]
    public class WorkOrderType
    {
        private WorkOrderType _parent;
        private WorkOrderTypeCollection _refinements = new WorkOrderTypeCollection();

        [Column("WorkOrderTypeNodeId", Key = true)]
        public int Id { get; set; }

        [Column("NAME")]
        public string Name { get; set; }

        [Column("PARENTID")]
        public int? ParentId { get; set; }

        public WorkOrderType Parent
        {
            get { return _parent; }
            set
            {
                _parent = value;
                ParentId = value == null ? (int?)null : value.Id;
            }
        }

        public WorkOrderTypeCollection Refinements
        {
            get { return _refinements; }
        }

        /// <summary>
        /// Links the loaded parent node without touching ParentId.
        /// </summary>
        internal void LinkParent(WorkOrderType parent)
        {
            _parent = parent;
        }
    }

    public class WorkOrderTypeCollection : List<WorkOrderType>
    {
        /// <summary>
        /// Finds the type with the given name (case-insensitive); leaves workOrderType as it is when
        /// there is none.
        /// </summary>
        public bool TryGet(string name, ref WorkOrderType workOrderType)
        {
            foreach (WorkOrderType type in this)
            {
                if (String.Equals(type.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    workOrderType = type;
                    return true;
                }
            }
            return false;
        }
    }

    public class WorkOrderTypeInfo
    {
        public WorkOrderTypeInfo(string name)
        {
            Name = name;
        }

        public int Id { get; set; }

        public string Name { get; set; }
    }

    public class WorkOrderTypeInfoCollection : List<WorkOrderTypeInfo>
    {
    }

    /// <summary>
    /// A knowledge-base topic (table KBTYPES); KnowledgeBaseTypes holds its child topics, filled by
    /// KnowledgeBaseTypeDAO.
    /// </summary>
    [Table("KBTYPES")]
    public class KnowledgeBaseType : LockableBusinessObject
    {
        private KnowledgeBaseTypeCollection _knowledgeBaseTypes = new KnowledgeBaseTypeCollection();

        [Column("KB_TYPEID", Key = true)]
        public int Id { get; set; }

        [Column("PARENT_KB_TYPEID")]
        public int? ParentId { get; set; }

        [Column("NAME")]
        public string Name { get; set; }

        public KnowledgeBaseTypeCollection KnowledgeBaseTypes
        {
            get { return _knowledgeBaseTypes; }
        }
    }

    public class KnowledgeBaseTypeCollection : List<KnowledgeBaseType>
    {
    }

    public class KnowledgeBaseTypeInfo
    {
        public int Id { get; set; }
    }

    /// <summary>
    /// Visibility of a solution (SOLUTION.SolutionVisibilityTypeId); 0 is public.
    /// </summary>
    public enum SolutionStateType
    {
        Public = 0,
        Private = 1
    }

    /// <summary>
    /// A knowledge-base solution (table SOLUTION) filed under a topic.
    /// </summary>
    [Table("SOLUTION")]
    public class Solution : LockableBusinessObject
    {
        [Column("SOLUTIONID", Key = true)]
        public int Id { get; set; }

        [Column("KB_TYPEID")]
        public int? KnowledgeBaseTypeId { get; set; }

        [Column("SolutionVisibilityTypeId")]
        public SolutionStateType State { get; set; }

        [Column("LASTUPDATED")]
        public DateTime? LastUpdatedDate { get; set; }

        [Column("TITLE")]
        public string Title { get; set; }

        [Column("SOLUTIONTEXT")]
        public string Text { get; set; }
    }

    public class SolutionCollection : List<Solution>
    {
    }

    public class SolutionInfo
    {
        public int Id { get; set; }

        public string Title { get; set; }
    }

    public class SolutionInfoCollection : List<SolutionInfo>
    {
    }

    /// <summary>
    /// A service level agreement (table ServiceLevelAgreement); IdentifierName is what work orders
    /// show as their SLA name. Its documents live in file storage "ServiceLevelAgreementsRepository".
    /// </summary>
    [Table("ServiceLevelAgreement")]
    public class ServiceLevelAgreement
    {
        [Column("ServiceLevelAgreementId", Key = true)]
        public int Id { get; set; }

        [Column("IDENTIFIERNAME")]
        public string IdentifierName { get; set; }

        [Column("NAME")]
        public string Name { get; set; }
    }

    public class ServiceLevelAgreementCollection : List<ServiceLevelAgreement>
    {
    }

    public class ServiceLevelAgreementInfo
    {
        public int Id { get; set; }

        public string IdentifierName { get; set; }
    }

    public class ServiceLevelAgreementInfoCollection : List<ServiceLevelAgreementInfo>
    {
    }

    /// <summary>
    /// A mailbox the e-mail monitor reads requests from (table EmailMonitorAddress).
    /// </summary>
    [Table("EmailMonitorAddress")]
    public class EmailMonitorAddress
    {
        [Column("EmailMonitorAddressId", Key = true)]
        public int Id { get; set; }

        [Column("EMAILADDRESS")]
        public string EmailAddress { get; set; }

        [Column("DISPLAYNAME")]
        public string DisplayName { get; set; }
    }

    public class EmailMonitorAddressCollection : List<EmailMonitorAddress>
    {
    }

    public class EmailMonitorAddressInfo
    {
        public int Id { get; set; }

        public string EmailAddress { get; set; }

        public string DisplayName { get; set; }
    }

    public class EmailMonitorAddressInfoCollection : List<EmailMonitorAddressInfo>
    {
    }
}
