using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Billings;
using BrariVan.Core.BOM.Common;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.BOM.HelpDesk
{
    /// <summary>
    /// A work order: one row of TASKS. WorkOrderTypeId tells the kind: 0 incident, 1 assignment,
    /// 2 incident template, 3 assignment template. Notes (TASKNOTE), attachments (Attachment) and
    /// custom fields (TaskUserDefinedField) are loaded and saved with it by WorkOrderDAO; invoice
    /// line item 0 is stored in the TASKS row itself.
    /// </summary>
    [Table("TASKS")]
    public abstract class WorkOrder : LockableBusinessObject
    {
        /// <summary>
        /// Second-level indices of the custom field groups of UserDefinedFields.
        /// </summary>
        public static class EFieldIndex
        {
            /// <summary>
            /// Indices restart at 0 in each group, so PickList1 and DateTime1 are both 0; they only
            /// mean something under a type, e.g.
            /// UserDefinedFields[UserDefinedFieldType.DateTime][EFieldIndex.DateTime2] is index 1
            /// of the DateTime group.
            /// </summary>
            public const int PickList1 = 0;
            public const int PickList2 = 1;
            public const int PickList3 = 2;
            public const int PickList4 = 3;
            public const int PickList5 = 4;
            public const int PickList6 = 5;
            public const int PickList7 = 6;
            public const int PickList8 = 7;
            public const int DateTime1 = 0;
            public const int DateTime2 = 1;
            public const int DateTime3 = 2;
            public const int DateTime4 = 3;
            public const int SingleLine1 = 0;
            public const int SingleLine2 = 1;
            public const int SingleLine3 = 2;
            public const int SingleLine4 = 3;
            public const int SingleLine5 = 4;
            public const int SingleLine6 = 5;
            public const int Number1 = 0;
            public const int Integer1 = 0;
        }

        /// <summary>
        /// Complete writes this value, but IsClosed treats any non-empty CompletionFlag as closed,
        /// not only this one.
        /// </summary>
        internal const string CompletedFlag = "Y";

        /// <summary>
        /// These owned parts are readonly and built here, so the column wrapper properties below
        /// can dereference them without null checks.
        /// </summary>
        private readonly WorkOrderRequestor _requestor = new WorkOrderRequestor();
        private readonly WorkOrderInvoice _invoice = new WorkOrderInvoice();
        private readonly UserDefinedFieldCollection _userDefinedFields = new UserDefinedFieldCollection();
        private readonly List<BaseAttachment> _attachments = new List<BaseAttachment>();
        private readonly WorkOrderNoteList<IssueDescriptionWorkOrderNote> _issueDescriptionNotes;
        private readonly WorkOrderNoteList<TechnicianWorkOrderNote> _technicianNotes;
        private readonly WorkOrderNoteList<ResolutionWorkOrderNote> _resolutionNotes;
        private readonly WorkOrderNoteList<EmailMessageWorkOrderNote> _messageNotes;
        private readonly WorkOrderNoteList<WorkOrderNote> _issueDescriptionAndTechnicianNotes;
        private WorkOrderStatus _status;
        private int? _statusId;
        private SkillRoutingPolicy _skillRoutingPolicy;
        private int? _skillRoutingPolicyId;

        protected WorkOrder()
        {
            // Each typed note list gets this work order as owner.
            _issueDescriptionNotes = new WorkOrderNoteList<IssueDescriptionWorkOrderNote>(this);
            _technicianNotes = new WorkOrderNoteList<TechnicianWorkOrderNote>(this);
            _resolutionNotes = new WorkOrderNoteList<ResolutionWorkOrderNote>(this);
            _messageNotes = new WorkOrderNoteList<EmailMessageWorkOrderNote>(this);
            // The combined list gets no owner; it is only a view that the
            // IssueDescriptionAndTechnicianNotes getter refills on every read.
            _issueDescriptionAndTechnicianNotes = new WorkOrderNoteList<WorkOrderNote>(null);
            // One timestamp is used so a new work order's creation, modification and requestor
            // entered dates are equal.
            DateTime now = DateTime.Now;
            CreatedDate = now;
            LastModifiedDate = now;
            _requestor.EnteredDate = now;
        }

        /// <summary>
        /// TASKS.WorkOrderTypeId of this kind of work order.
        /// </summary>
        protected abstract int Kind { get; }

        [Column("WOID", Key = true)]
        public int Id { get; set; }

        [Column("WorkOrderTypeId")]
        public int WorkOrderTypeId
        {
            // The getter always reports the subclass's Kind and the setter discards its value, so
            // loading a row can never change what kind of work order this object is.
            get { return Kind; }
            set { }
        }

        [Column("SUMMARY")]
        public string Summary { get; set; }

        public WorkOrderStatus Status
        {
            get { return _status; }
            set
            {
                // Setting the status object keeps _statusId in step; a null status leaves the id
                // null.
                _status = value;
                _statusId = value == null ? (int?)null : value.Id;
            }
        }

        [Column("WorkOrderStatusId")]
        public int? StatusId
        {
            get { return _statusId; }
            set
            {
                _statusId = value;
                // A cached status whose Id differs from the new value is dropped so Status never
                // returns a stale object. Example: with a status of Id 4 loaded, StatusId = 4
                // keeps it, StatusId = 5 makes Status null until something sets it again.
                if (_status != null && _status.Id != value)
                {
                    _status = null;
                }
            }
        }

        public TechnicianInfo AssignedTechnician { get; set; }

        [Column("TECHNICIANNAME")]
        public string AssignedTechnicianName
        {
            get { return AssignedTechnician == null ? null : AssignedTechnician.Name; }
            // Null and empty both map to a null object, so writing "" reads back as null; a
            // non-empty name builds a new TechnicianInfo from the name alone. The other
            // name-backed wrappers below follow the same pattern.
            set { AssignedTechnician = String.IsNullOrEmpty(value) ? null : new TechnicianInfo(value); }
        }

        /// <summary>
        /// The assigned technician's WORKSTAT id, resolved from the name when the work order is saved.
        /// </summary>
        [Column("WS_NUM")]
        public int? AssignedTechnicianId { get; set; }

        [Column("ASSIGNEDDATE")]
        public DateTime? AssignedDate { get; set; }

        public TechnicianInfo CreatedBy { get; set; }

        [Column("CREATEDBY")]
        public string CreatedByName
        {
            get { return CreatedBy == null ? null : CreatedBy.Name; }
            set { CreatedBy = String.IsNullOrEmpty(value) ? null : new TechnicianInfo(value); }
        }

        [Column("OPENDATE")]
        public DateTime? CreatedDate { get; set; }

        public TechnicianInfo LastModifiedBy { get; set; }

        [Column("LASTMODIFIEDBY")]
        public string LastModifiedByName
        {
            get { return LastModifiedBy == null ? null : LastModifiedBy.Name; }
            set { LastModifiedBy = String.IsNullOrEmpty(value) ? null : new TechnicianInfo(value); }
        }

        [Column("LASTMODIFIED")]
        public DateTime LastModifiedDate { get; set; }

        [Column("EXPECTEDCOMPLETIONDATE")]
        public DateTime? ExpectedCompletionDate { get; set; }

        [Column("ENTEREDCOMPLETIONDATE")]
        public DateTime? EnteredCompletionDate { get; set; }

        [Column("COMPFLAG")]
        public string CompletionFlag { get; set; }

        [Column("COMPLETED")]
        public DateTime? CompletedDate { get; set; }

        public bool IsClosed
        {
            // Either a completion date or a non-empty flag is enough, so a row carrying only one
            // of them still counts as closed.
            get { return CompletedDate != null || !String.IsNullOrEmpty(CompletionFlag); }
        }

        public WorkOrderTypeInfo Type { get; set; }

        [Column("TYPENAME")]
        public string TypeName
        {
            get { return Type == null ? null : Type.Name; }
            set { Type = String.IsNullOrEmpty(value) ? null : new WorkOrderTypeInfo(value); }
        }

        public WorkOrderTypeInfo SubType { get; set; }

        [Column("SUBTYPENAME")]
        public string SubTypeName
        {
            get { return SubType == null ? null : SubType.Name; }
            set { SubType = String.IsNullOrEmpty(value) ? null : new WorkOrderTypeInfo(value); }
        }

        public WorkOrderTypeInfo Category { get; set; }

        [Column("CATEGORYNAME")]
        public string CategoryName
        {
            get { return Category == null ? null : Category.Name; }
            set { Category = String.IsNullOrEmpty(value) ? null : new WorkOrderTypeInfo(value); }
        }

        public PriorityInfo Priority { get; set; }

        [Column("PRIORITY")]
        public string PriorityName
        {
            get { return Priority == null ? null : Priority.Name; }
            set { Priority = String.IsNullOrEmpty(value) ? null : new PriorityInfo(value); }
        }

        public WorkOrderRequestor Requestor
        {
            get { return _requestor; }
        }

        [Column("USERID")]
        public int? RequestorUserId
        {
            // Writes only the requestor's UserId; the User object stays whatever was last set or
            // loaded.
            get { return _requestor.UserId; }
            set { _requestor.UserId = value; }
        }

        [Column("REQUESTORNAME")]
        public string RequestorName
        {
            get { return _requestor.Name; }
            set { _requestor.Name = value; }
        }

        [Column("REQUESTORPHONE")]
        public string RequestorPhoneNumber
        {
            // Phone and ReplyBack are created by the requestor's constructor and have private
            // setters, so they are never null here.
            get { return _requestor.Phone.Number; }
            set { _requestor.Phone.Number = value; }
        }

        [Column("REQUESTOREXT")]
        public string RequestorPhoneExtension
        {
            get { return _requestor.Phone.Extension; }
            set { _requestor.Phone.Extension = value; }
        }

        [Column("REPLYBACKADDRESS")]
        public string RequestorReplyBackAddress
        {
            get { return _requestor.ReplyBack.Address; }
            set { _requestor.ReplyBack.Address = value; }
        }

        [Column("REQUESTORENTERED")]
        public DateTime? RequestorEnteredDate
        {
            get { return _requestor.EnteredDate; }
            set { _requestor.EnteredDate = value; }
        }

        [Column("ASSETID")]
        public int? AssetId { get; set; }

        public WorkOrderInvoice Invoice
        {
            get { return _invoice; }
        }

        [Column("HOURS")]
        public double? LineItemHours
        {
            // All LineItem* wrappers go through LineItems[0]; the invoice starts with that
            // element, and if it were removed these accessors would throw
            // ArgumentOutOfRangeException.
            get { return _invoice.LineItems[0].Hours; }
            set { _invoice.LineItems[0].Hours = value; }
        }

        [Column("RATE")]
        public double? LineItemRate
        {
            get { return _invoice.LineItems[0].Rate; }
            set { _invoice.LineItems[0].Rate = value; }
        }

        [Column("CHARGE")]
        public double? LineItemCharge
        {
            get { return _invoice.LineItems[0].Charge; }
            set { _invoice.LineItems[0].Charge = value; }
        }

        [Column("LOCATION")]
        public string LineItemLocationName
        {
            // A missing location yields null rather than throwing; setting null or "" clears it.
            get { return _invoice.LineItems[0].Location == null ? null : _invoice.LineItems[0].Location.Name; }
            set { _invoice.LineItems[0].Location = String.IsNullOrEmpty(value) ? null : new LocationInfo(value); }
        }

        [Column("DEPARTMENT")]
        public string LineItemDepartmentName
        {
            get { return _invoice.LineItems[0].Department == null ? null : _invoice.LineItems[0].Department.Name; }
            set { _invoice.LineItems[0].Department = String.IsNullOrEmpty(value) ? null : new DepartmentInfo(value); }
        }

        [Column("DEPARTMENTNUMBER")]
        public string LineItemDepartmentNumber
        {
            get { return _invoice.LineItems[0].DepartmentNumber == null ? null : _invoice.LineItems[0].DepartmentNumber.Number; }
            set { _invoice.LineItems[0].DepartmentNumber = String.IsNullOrEmpty(value) ? null : new DepartmentNumberInfo(value); }
        }

        [Column("NOTIFICATIONFROMADDRESS")]
        public string NotificationFromAddress { get; set; }

        [Column("NOTIFICATIONCCADDRESS")]
        public string NotificationCcAddress { get; set; }

        [Column("NOTIFICATIONBCCADDRESS")]
        public string NotificationBccAddress { get; set; }

        [Column("PolicyId")]
        public int? PolicyId { get; set; }

        [Column("WorkOrderLifecyclePolicyName")]
        public string WorkOrderLifecyclePolicyName { get; set; }

        [Column("SLAName")]
        public string SLAName { get; set; }

        /// <summary>
        /// These policy and alarm dates are plain stored values: nothing in this class computes
        /// them, and Complete, Reopen and ForceReopen leave them unchanged.
        /// </summary>
        [Column("PolicyDueDate")]
        public DateTime? PolicyDueDate { get; set; }

        [Column("PolicyPendingDueAlarmDate")]
        public DateTime? PolicyPendingDueAlarmDate { get; set; }

        [Column("PolicyOverdueAlarmDate")]
        public DateTime? PolicyOverdueAlarmDate { get; set; }

        [Column("ExpectedCompletionPendingDueAlarmDate")]
        public DateTime? ExpectedCompletionPendingDueAlarmDate { get; set; }

        [Column("ExpectedCompletionOverdueAlarmDate")]
        public DateTime? ExpectedCompletionOverdueAlarmDate { get; set; }

        /// <summary>
        /// The skill routing policy last applied (null when none matched).
        /// </summary>
        public SkillRoutingPolicy SkillRoutingPolicy
        {
            // Read-only; it changes only through SetSkillRoutingPolicy,
            // SetLoadedSkillRoutingPolicy, the id setter below (which can clear it) or cloning.
            get { return _skillRoutingPolicy; }
        }

        [Column("SkillRoutingPolicyId")]
        public int? SkillRoutingPolicyId
        {
            get { return _skillRoutingPolicyId; }
            set
            {
                _skillRoutingPolicyId = value;
                // Same rule as StatusId: a cached policy whose Id no longer matches is dropped, a
                // matching one is kept.
                if (_skillRoutingPolicy != null && _skillRoutingPolicy.Id != value)
                {
                    _skillRoutingPolicy = null;
                }
            }
        }

        /// <summary>
        /// The name of the technician skill routing assigned last.
        /// </summary>
        [Column("SkillRoutingTechnician")]
        public string SkillRoutingTechnician { get; set; }

        [Column("HasSkillRoutingExecuted")]
        public bool HasSkillRoutingExecuted { get; set; }

        /// <summary>
        /// Skill routing may still assign the technician: nobody is assigned, or the assigned
        /// technician is the one skill routing chose last.
        /// </summary>
        public bool CanSkillRoutingAutoApply
        {
            // Compares the stored names, not technician objects, so it works on a freshly loaded
            // row.
            get { return CanSkillRoutingAutoApplyToWorkOrder(SkillRoutingTechnician, AssignedTechnicianName); }
        }

        public static bool CanSkillRoutingAutoApplyToWorkOrder(string lastSkillRoutingTechnician, string assignedTechnician)
        {
            // Empty or null assignment always allows routing. Otherwise the names must match
            // ignoring case: last "Tech A" and assigned "TECH A" gives true, last null and
            // assigned "Tech A" gives false.
            if (String.IsNullOrEmpty(assignedTechnician))
            {
                return true;
            }
            return String.Equals(lastSkillRoutingTechnician, assignedTechnician, StringComparison.OrdinalIgnoreCase);
        }

        public void SetSkillRoutingPolicy(SkillRoutingPolicy policy, TechnicianInfo technician)
        {
            // Policy, id and technician name are set together so they agree; a null policy clears
            // the id. AssignedTechnician and HasSkillRoutingExecuted are not touched.
            _skillRoutingPolicy = policy;
            _skillRoutingPolicyId = policy == null ? (int?)null : policy.Id;
            SkillRoutingTechnician = technician == null ? null : technician.Name;
        }

        /// <summary>
        /// The skill routing policy loaded for SkillRoutingPolicyId.
        /// </summary>
        internal void SetLoadedSkillRoutingPolicy(SkillRoutingPolicy policy)
        {
            // Sets only the object and not the id; the caller passes the policy matching
            // SkillRoutingPolicyId, and no check is made here.
            _skillRoutingPolicy = policy;
        }

        public UserDefinedFieldCollection UserDefinedFields
        {
            get { return _userDefinedFields; }
        }

        public List<BaseAttachment> Attachments
        {
            get { return _attachments; }
        }

        public WorkOrderNoteList<IssueDescriptionWorkOrderNote> IssueDescriptionNotes
        {
            get { return _issueDescriptionNotes; }
        }

        public WorkOrderNoteList<TechnicianWorkOrderNote> TechnicianNotes
        {
            get { return _technicianNotes; }
        }

        public WorkOrderNoteList<ResolutionWorkOrderNote> ResolutionNotes
        {
            get { return _resolutionNotes; }
        }

        internal WorkOrderNoteList<EmailMessageWorkOrderNote> MessageNotes
        {
            get { return _messageNotes; }
        }

        /// <summary>
        /// The issue description and technician notes together, in the order last applied to
        /// this list.
        /// </summary>
        public WorkOrderNoteList<WorkOrderNote> IssueDescriptionAndTechnicianNotes
        {
            get
            {
                // Refilled on every read from issue description notes followed by technician
                // notes, each in its list's order; how the list arranges them after that is left
                // to Reload.
                _issueDescriptionAndTechnicianNotes.Reload(_issueDescriptionNotes.Cast<WorkOrderNote>().Concat(_technicianNotes));
                return _issueDescriptionAndTechnicianNotes;
            }
        }

        internal IEnumerable<WorkOrderNote> AllNotes
        {
            get
            {
                // Lazy concatenation in a fixed order: issue description, technician, resolution,
                // then message notes; it reflects the lists at enumeration time.
                return _issueDescriptionNotes.Cast<WorkOrderNote>().Concat(_technicianNotes).Concat(_resolutionNotes).Concat(_messageNotes);
            }
        }

        /// <summary>
        /// Adds a note to the collection of its kind; a null note is ignored.
        /// </summary>
        public void AddNote(WorkOrderNote note)
        {
            if (note == null)
            {
                return;
            }
            // The first matching type check wins; a note of any other WorkOrderNote type is
            // rejected with ArgumentException rather than dropped.
            if (note is IssueDescriptionWorkOrderNote)
            {
                _issueDescriptionNotes.Add((IssueDescriptionWorkOrderNote)note);
            }
            else if (note is TechnicianWorkOrderNote)
            {
                _technicianNotes.Add((TechnicianWorkOrderNote)note);
            }
            else if (note is ResolutionWorkOrderNote)
            {
                _resolutionNotes.Add((ResolutionWorkOrderNote)note);
            }
            else if (note is EmailMessageWorkOrderNote)
            {
                _messageNotes.Add((EmailMessageWorkOrderNote)note);
            }
            else
            {
                throw new ArgumentException("Unknown kind of work order note: " + note.GetType().Name, "note");
            }
        }

        /// <summary>
        /// True until the work order has been inserted.
        /// </summary>
        public bool IsWorkOrderNewAndUnsaved
        {
            // Id 0 is the unsaved marker; once an insert assigns the id, NotifyIdChanged has to be
            // called so owned records follow.
            get { return Id == 0; }
        }

        /// <summary>
        /// The policy-matching and billing view of this work order.
        /// </summary>
        public IWorkOrderPolicyFields WorkOrderPolicyFieldsWrapper
        {
            get { return new WorkOrderPolicyFieldsWrapper(this); }
        }

        /// <summary>
        /// Publishes the id (assigned on insert) to the owned notes and attachments.
        /// </summary>
        public void NotifyIdChanged()
        {
            // Covers all four note lists through AllNotes; notes or attachments added later keep
            // their old owner id until this is called again.
            foreach (WorkOrderNote note in AllNotes)
            {
                note.WorkOrderId = Id;
            }
            foreach (BaseAttachment attachment in _attachments)
            {
                attachment.AttachmentOwnerId = Id;
            }
        }

        /// <summary>
        /// Closes the work order with the given (closed) status.
        /// </summary>
        public void Complete(WorkOrderStatus status, TechnicianInfo technician)
        {
            // One timestamp serves both CompletedDate and LastModifiedDate. The status is not
            // checked, EnteredCompletionDate is left as is, and a null technician keeps the
            // previous LastModifiedBy.
            DateTime now = DateTime.Now;
            Status = status;
            CompletionFlag = CompletedFlag;
            CompletedDate = now;
            if (technician != null)
            {
                LastModifiedBy = technician;
            }
            LastModifiedDate = now;
        }

        /// <summary>
        /// Reopens a closed work order with the given (open) status; an open work order only
        /// takes the status.
        /// </summary>
        public void Reopen(WorkOrderStatus status)
        {
            Status = status;
            // Only a closed order is cleared, so reopening an open one changes the status but not
            // LastModifiedDate.
            if (IsClosed)
            {
                ClearCompletion();
            }
        }

        /// <summary>
        /// Sets the (open) status and clears every completion value, whatever the current state.
        /// </summary>
        public void ForceReopen(WorkOrderStatus status)
        {
            Status = status;
            // Clears unconditionally, so LastModifiedDate is stamped even when the order was
            // already open.
            ClearCompletion();
        }

        private void ClearCompletion()
        {
            // Removes the flag and both completion dates so IsClosed becomes false;
            // ExpectedCompletionDate and the policy dates are kept, and LastModifiedBy is not
            // changed.
            CompletionFlag = null;
            CompletedDate = null;
            EnteredCompletionDate = null;
            LastModifiedDate = DateTime.Now;
        }

        /// <summary>
        /// The policy query of the given field values.
        /// </summary>
        public static PolicyQuery CreatePolicyQuery(string requestor, string department, string location, string type, string subType, string category, string priority)
        {
            // Always seven elements in this fixed order. Example: only type "Hardware" given
            // builds a Type element carrying that value and six elements built with the field name
            // only.
            List<MatchCriteriaElement> elements = new List<MatchCriteriaElement>
            {
                CreateCriteriaElement("Requestor", requestor),
                CreateCriteriaElement("Department", department),
                CreateCriteriaElement("Location", location),
                CreateCriteriaElement("Type", type),
                CreateCriteriaElement("SubType", subType),
                CreateCriteriaElement("Category", category),
                CreateCriteriaElement("Priority", priority)
            };
            return new PolicyQuery(elements);
        }

        private static MatchCriteriaElement CreateCriteriaElement(string field, string value)
        {
            // Null and empty values both take the single-argument constructor; a value takes the
            // (field, true, value) one.
            return String.IsNullOrEmpty(value) ? new ExactMatchCriteriaElement(field) : new ExactMatchCriteriaElement(field, true, value);
        }

        /// <summary>
        /// A new, unsaved copy of this work order (same kind, id 0, no lock holder of its own
        /// yet: LockedBy is copied and reset by the caller). Notes and attachments are copied
        /// as new, unsaved records when the flags are set.
        /// </summary>
        public object Clone(bool cloneNotes, bool cloneAttachments)
        {
            // The true argument lets Activator use a non-public parameterless constructor, so each
            // concrete subclass needs one. The fresh instance gets its own lists, requestor,
            // invoice and new timestamps; MemberwiseCloneInto then overwrites the copied values,
            // while Id stays 0, leaving the copy unsaved.
            WorkOrder copy = (WorkOrder)MemberwiseCloneInto((WorkOrder)Activator.CreateInstance(GetType(), true));
            if (cloneNotes)
            {
                foreach (WorkOrderNote note in AllNotes)
                {
                    // Each note is cloned as a new record and routed through the copy's AddNote,
                    // so it lands in the matching list of the copy.
                    copy.AddNote(note.CloneAsNew());
                }
            }
            if (cloneAttachments)
            {
                foreach (BaseAttachment attachment in _attachments)
                {
                    // Every attachment, whatever its runtime type, becomes a WorkOrderAttachment
                    // with only these six values; its owner id stays unset until NotifyIdChanged
                    // runs on the saved copy.
                    WorkOrderAttachment attachmentCopy = new WorkOrderAttachment();
                    attachmentCopy.Name = attachment.Name;
                    attachmentCopy.Size = attachment.Size;
                    attachmentCopy.CreatedBy = attachment.CreatedBy;
                    attachmentCopy.CreationDate = attachment.CreationDate;
                    attachmentCopy.LastModifiedBy = attachment.LastModifiedBy;
                    attachmentCopy.LastModifiedDate = attachment.LastModifiedDate;
                    copy._attachments.Add(attachmentCopy);
                }
            }
            return copy;
        }

        /// <summary>
        /// Copies the row values, requestor, invoice line and custom fields into target.
        /// </summary>
        protected virtual WorkOrder MemberwiseCloneInto(WorkOrder target)
        {
            target.Summary = Summary;
            // Status is set first and then _statusId is overwritten with the source's raw id, so
            // the copy keeps exactly the source's status and id pair.
            target.Status = Status;
            target._statusId = _statusId;
            // Technician, type, category and priority objects are shared by reference, not
            // duplicated.
            target.AssignedTechnician = AssignedTechnician;
            target.AssignedDate = AssignedDate;
            target.CreatedBy = CreatedBy;
            target.CreatedDate = CreatedDate;
            target.LastModifiedBy = LastModifiedBy;
            target.LastModifiedDate = LastModifiedDate;
            target.ExpectedCompletionDate = ExpectedCompletionDate;
            target.EnteredCompletionDate = EnteredCompletionDate;
            target.CompletionFlag = CompletionFlag;
            target.CompletedDate = CompletedDate;
            target.Type = Type;
            target.SubType = SubType;
            target.Category = Category;
            target.Priority = Priority;
            // Requestor and line item values are copied into the target's own objects, so later
            // edits on one side do not reach the other.
            _requestor.CopyTo(target._requestor);
            target.AssetId = AssetId;
            _invoice.LineItems[0].CopyTo(target._invoice.LineItems[0]);
            target.NotificationFromAddress = NotificationFromAddress;
            target.NotificationCcAddress = NotificationCcAddress;
            target.NotificationBccAddress = NotificationBccAddress;
            target.PolicyId = PolicyId;
            target.WorkOrderLifecyclePolicyName = WorkOrderLifecyclePolicyName;
            target.SLAName = SLAName;
            target.PolicyDueDate = PolicyDueDate;
            target.PolicyPendingDueAlarmDate = PolicyPendingDueAlarmDate;
            target.PolicyOverdueAlarmDate = PolicyOverdueAlarmDate;
            target.ExpectedCompletionPendingDueAlarmDate = ExpectedCompletionPendingDueAlarmDate;
            target.ExpectedCompletionOverdueAlarmDate = ExpectedCompletionOverdueAlarmDate;
            // Skill routing state is copied through the fields, bypassing the id setter's mismatch
            // check.
            target._skillRoutingPolicy = _skillRoutingPolicy;
            target._skillRoutingPolicyId = _skillRoutingPolicyId;
            target.SkillRoutingTechnician = SkillRoutingTechnician;
            target.HasSkillRoutingExecuted = HasSkillRoutingExecuted;
            target.LockedBy = LockedBy;
            // Id, AssignedTechnicianId, notes, attachments and an incident's pending assignments
            // are not copied here; Clone handles notes and attachments.
            _userDefinedFields.CopyTo(target._userDefinedFields);
            return target;
        }
    }

    /// <summary>
    /// An incident (ticket): WorkOrderTypeId 0, its own parent in PARENTWOID.
    /// </summary>
    public class Incident : WorkOrder
    {
        /// <summary>
        /// Not copied by MemberwiseCloneInto, so a cloned incident starts with an empty collection.
        /// </summary>
        private readonly AssignmentCollection _pendingAssignments = new AssignmentCollection();

        protected override int Kind
        {
            get { return 0; }
        }

        /// <summary>
        /// New assignments waiting for PersistPendingAssignments (not stored with the incident).
        /// </summary>
        public AssignmentCollection PendingAssignments
        {
            get { return _pendingAssignments; }
        }
    }

    /// <summary>
    /// An assignment (task) of an incident: WorkOrderTypeId 1, the incident in PARENTWOID.
    /// </summary>
    public class Assignment : WorkOrder
    {
        protected override int Kind
        {
            get { return 1; }
        }

        [Column("PARENTWOID")]
        public int ParentIncidentId { get; set; }

        /// <summary>
        /// The cast holds because Clone builds target from GetType(); the subclass copies its own
        /// column first, then the base copies the shared values.
        /// </summary>
        protected override WorkOrder MemberwiseCloneInto(WorkOrder target)
        {
            ((Assignment)target).ParentIncidentId = ParentIncidentId;
            return base.MemberwiseCloneInto(target);
        }
    }

    /// <summary>
    /// A template work orders are created from.
    /// </summary>
    public abstract class WorkOrderTemplate : WorkOrder
    {
        [Column("TEMPLATENAME")]
        public string TemplateName { get; set; }

        /// <summary>
        /// Runs between subclass and base in the chain, e.g. AssignmentTemplate, then this, then
        /// WorkOrder.
        /// </summary>
        protected override WorkOrder MemberwiseCloneInto(WorkOrder target)
        {
            ((WorkOrderTemplate)target).TemplateName = TemplateName;
            return base.MemberwiseCloneInto(target);
        }
    }

    /// <summary>
    /// Template of an incident (WorkOrderTypeId 2); its assignment templates point to it.
    /// </summary>
    public class IncidentTemplate : WorkOrderTemplate
    {
        protected override int Kind
        {
            get { return 2; }
        }
    }

    /// <summary>
    /// Template of an assignment of an incident template (WorkOrderTypeId 3).
    /// </summary>
    public class AssignmentTemplate : WorkOrderTemplate
    {
        protected override int Kind
        {
            get { return 3; }
        }

        [Column("PARENTWOID")]
        public int ParentIncidentTemplateId { get; set; }

        /// <summary>
        /// ParentIncidentTemplateId uses the same PARENTWOID column as Assignment.ParentIncidentId.
        /// </summary>
        protected override WorkOrder MemberwiseCloneInto(WorkOrder target)
        {
            ((AssignmentTemplate)target).ParentIncidentTemplateId = ParentIncidentTemplateId;
            return base.MemberwiseCloneInto(target);
        }
    }

    /// <summary>
    /// The person a work order is for.
    /// </summary>
    public class WorkOrderRequestor
    {
        /// <summary>
        /// Cached user object; the User setter keeps UserId in step, while SetLoadedUser sets only
        /// the object.
        /// </summary>
        private User _user;

        public WorkOrderRequestor()
        {
            Phone = new RequestorPhone();
            ReplyBack = new ReplyBackAddress();
        }

        public User User
        {
            get { return _user; }
            set
            {
                _user = value;
                // Clearing User also clears UserId.
                UserId = value == null ? (int?)null : value.Id;
            }
        }

        /// <summary>
        /// Only code in this assembly sets UserId directly, e.g. through the RequestorUserId column
        /// wrapper.
        /// </summary>
        internal int? UserId { get; set; }

        public string Name { get; set; }

        public DateTime? EnteredDate { get; set; }

        public RequestorPhone Phone { get; private set; }

        public ReplyBackAddress ReplyBack { get; private set; }

        internal void SetLoadedUser(User user)
        {
            _user = user;
        }

        internal void CopyTo(WorkOrderRequestor target)
        {
            // The user object is shared by reference; phone and reply-back values go into the
            // target's own objects.
            target._user = _user;
            target.UserId = UserId;
            target.Name = Name;
            target.EnteredDate = EnteredDate;
            target.Phone.Number = Phone.Number;
            target.Phone.Extension = Phone.Extension;
            target.ReplyBack.Address = ReplyBack.Address;
        }
    }

    public class RequestorPhone
    {
        public string Number { get; set; }

        public string Extension { get; set; }
    }

    public class ReplyBackAddress
    {
        public string Address { get; set; }
    }

    /// <summary>
    /// A billing line of a work order; only line 0 exists. Original* hold the values the work
    /// order was loaded with, so a changed line can be told apart.
    /// </summary>
    public class WorkOrderLineItem
    {
        public double? Hours { get; set; }

        public double? Rate { get; set; }

        public double? Charge { get; set; }

        public LocationInfo Location { get; set; }

        public DepartmentInfo Department { get; set; }

        public DepartmentNumberInfo DepartmentNumber { get; set; }

        /// <summary>
        /// Only AcceptValues sets these; they are null on a new line item.
        /// </summary>
        public double? OriginalHours { get; private set; }

        public double? OriginalRate { get; private set; }

        public double? OriginalCharge { get; private set; }

        /// <summary>
        /// Takes the current values as the loaded ones.
        /// </summary>
        internal void AcceptValues()
        {
            // After this a line compares equal to its originals until Hours, Rate or Charge
            // changes.
            OriginalHours = Hours;
            OriginalRate = Rate;
            OriginalCharge = Charge;
        }

        /// <summary>
        /// Original* are not copied, so a cloned line reports null originals until AcceptValues
        /// runs on it.
        /// </summary>
        internal void CopyTo(WorkOrderLineItem target)
        {
            target.Hours = Hours;
            target.Rate = Rate;
            target.Charge = Charge;
            target.Location = Location;
            target.Department = Department;
            target.DepartmentNumber = DepartmentNumber;
        }
    }

    /// <summary>
    /// Kinds and groups of custom fields: UserDefinedFields[kind or group][index].
    /// </summary>
    public enum UserDefinedFieldType
    {
        /// <summary>
        /// Values 0 to 4 are field kinds and 10 onward are groups; both serve as the first index of
        /// UserDefinedFields.
        /// </summary>
        PickList = 0,
        DateTime = 1,
        SingleLineText = 2,
        Number = 3,
        Integer = 4,
        TICKET = 10,
        ASSIGNMENT = 11,
        INVOICE = 12,
        WORKAROUND = 13,
        PENDING = 14,
        ExtendedUDF = 20,
        WebUDF = 21,
        InitiatorUDF = 22,
        RequestorUDF = 23,
        InvoiceUDF = 24
    }

    /// <summary>
    /// One custom field value (string, DateTime, double, int or null).
    /// </summary>
    public class UserDefinedField
    {
        public object Value { get; set; }
    }

    /// <summary>
    /// The custom fields of one kind or group, by index (created on first use).
    /// </summary>
    public class UserDefinedFieldGroup
    {
        /// <summary>
        /// Sorted, so Fields enumerates in ascending index order.
        /// </summary>
        private readonly SortedDictionary<int, UserDefinedField> _fields = new SortedDictionary<int, UserDefinedField>();

        public UserDefinedField this[int index]
        {
            get
            {
                // Negative indices throw ArgumentOutOfRangeException; any other index is accepted.
                if (index < 0)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                UserDefinedField field;
                // Reading a missing index adds an empty field. Example: group[3] on an empty group
                // adds key 3 with Value null, which the collection's Values enumeration later
                // skips.
                if (!_fields.TryGetValue(index, out field))
                {
                    field = new UserDefinedField();
                    _fields.Add(index, field);
                }
                return field;
            }
        }

        internal IEnumerable<KeyValuePair<int, UserDefinedField>> Fields
        {
            get { return _fields; }
        }
    }

    /// <summary>
    /// The custom fields of a work order (table TaskUserDefinedField).
    /// </summary>
    public class UserDefinedFieldCollection
    {
        /// <summary>
        /// Keyed by enum, so groups enumerate in numeric order, kinds before groups.
        /// </summary>
        private readonly SortedDictionary<UserDefinedFieldType, UserDefinedFieldGroup> _groups = new SortedDictionary<UserDefinedFieldType, UserDefinedFieldGroup>();

        public UserDefinedFieldGroup this[UserDefinedFieldType fieldType]
        {
            get
            {
                UserDefinedFieldGroup group;
                // Reading an unknown type adds an empty group, so plain lookups also add entries.
                if (!_groups.TryGetValue(fieldType, out group))
                {
                    group = new UserDefinedFieldGroup();
                    _groups.Add(fieldType, group);
                }
                return group;
            }
        }

        /// <summary>
        /// (field type, index, value) of every field that has a value.
        /// </summary>
        internal IEnumerable<Tuple<UserDefinedFieldType, int, object>> Values
        {
            get
            {
                foreach (KeyValuePair<UserDefinedFieldType, UserDefinedFieldGroup> group in _groups)
                {
                    foreach (KeyValuePair<int, UserDefinedField> indexedField in group.Value.Fields)
                    {
                        // Null values are skipped, so fields created only by reads never appear;
                        // results come out by type, then index.
                        if (indexedField.Value.Value != null)
                        {
                            yield return Tuple.Create(group.Key, indexedField.Key, indexedField.Value.Value);
                        }
                    }
                }
            }
        }

        internal void CopyTo(UserDefinedFieldCollection target)
        {
            foreach (Tuple<UserDefinedFieldType, int, object> value in Values)
            {
                // Writes through the target's indexers, creating its groups and fields as needed;
                // target values absent from the source remain.
                target[value.Item1][value.Item2].Value = value.Item3;
            }
        }
    }
}

namespace BrariVan.Core.BOM.Billings
{
    using BrariVan.Core.BOM.HelpDesk;

    /// <summary>
    /// The invoice of a work order: one line item, stored in the work order's row.
    /// </summary>
    public class WorkOrderInvoice
    {
        /// <summary>
        /// Starts with one line item, which the work order's LineItem* column wrappers rely on.
        /// </summary>
        private readonly List<WorkOrderLineItem> _lineItems = new List<WorkOrderLineItem> { new WorkOrderLineItem() };

        public IList<WorkOrderLineItem> LineItems
        {
            get { return _lineItems; }
        }
    }
}
