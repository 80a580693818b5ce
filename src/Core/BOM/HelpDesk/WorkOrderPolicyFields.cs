/*
 * Lets policy code read and set a work order's matching and billing fields through one interface,
 * and builds the query that policies are matched against. The wrapper holds no state of its own:
 * every getter reads the wrapped work order and every setter writes to it at once, so a policy's
 * change is seen by the next call without a separate save step. Billing, department and location
 * values live on the first invoice line item, pending assignments exist only on incidents, and the
 * policy query combines the requestor name with the work order's department, location, type,
 * subtype, category and priority names.
 */
using System;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Rules;

namespace BrariVan.Core.BOM.HelpDesk
{
    /// <summary>
    /// The fields of a work order that policies match on and set, and its billing values (line
    /// item 0).
    /// </summary>
    public interface IWorkOrderPolicyFields
    {
        int WorkOrderId { get; }

        Type WorkOrderType { get; }

        bool IsWorkOrderNewAndUnsaved { get; }

        DateTime? CreatedDate { get; }

        TechnicianInfo AssignedTechnician { get; set; }

        int? AssetId { get; set; }

        string RequestorName { get; }

        User RequestorUser { set; }

        UserWithInvoiceInfo RequestorUserWithInvoiceInfo { get; }

        string RequestorPhoneNumber { set; }

        LocationInfo Location { set; }

        DepartmentInfo Department { get; set; }

        DepartmentNumberInfo DepartmentNumber { get; set; }

        double? Rate { get; set; }

        double? Hours { get; set; }

        double? Charge { get; set; }

        AssignmentCollection PendingAssignments { get; }

        int? PolicyId { get; set; }

        string WorkOrderLifecyclePolicyName { set; }

        string SLAName { set; }

        DateTime? PolicyDueDate { get; set; }

        DateTime? PolicyPendingDueAlarmDate { set; }

        DateTime? PolicyOverdueAlarmDate { set; }

        DateTime? ExpectedCompletionDate { get; set; }

        DateTime? ExpectedCompletionPendingDueAlarmDate { set; }

        DateTime? ExpectedCompletionOverdueAlarmDate { set; }

        bool HasSkillRoutingExecuted { get; set; }

        bool CanSkillRoutingAutoApply { get; }

        void SetSkillRoutingPolicy(SkillRoutingPolicy policy, TechnicianInfo technician);

        PolicyQuery GetPolicyQuery();
    }

    /// <summary>
    /// IWorkOrderPolicyFields over a work order object; changes go straight to the work order.
    /// </summary>
    public class WorkOrderPolicyFieldsWrapper : IWorkOrderPolicyFields
    {
        /// <summary>
        /// One shared empty collection, returned by every wrapper whose work order is not an
        /// Incident, so those callers get an empty list rather than null.
        /// </summary>
        private static readonly AssignmentCollection NoAssignments = new AssignmentCollection();
        private readonly WorkOrder _workOrder;

        public WorkOrderPolicyFieldsWrapper(WorkOrder workOrder)
        {
            _workOrder = workOrder;
        }

        /// <summary>
        /// The requestor's full user record.
        /// </summary>
        public User User
        {
            // Returns the requestor's user exactly as stored, which can be null, as the check in
            // RequestorName shows.
            get { return _workOrder.Requestor.User; }
        }

        public int WorkOrderId
        {
            get { return _workOrder.Id; }
        }

        public Type WorkOrderType
        {
            get { return _workOrder.GetType(); }
        }

        public bool IsWorkOrderNewAndUnsaved
        {
            get { return _workOrder.IsWorkOrderNewAndUnsaved; }
        }

        public DateTime? CreatedDate
        {
            get { return _workOrder.CreatedDate; }
        }

        public TechnicianInfo AssignedTechnician
        {
            get { return _workOrder.AssignedTechnician; }
            set { _workOrder.AssignedTechnician = value; }
        }

        public int? AssetId
        {
            get { return _workOrder.AssetId; }
            set { _workOrder.AssetId = value; }
        }

        public string RequestorName
        {
            // A requestor linked to a user gives that user's FullName; with no linked user, the
            // requestor's own Name is used instead.
            get { return _workOrder.Requestor.User != null ? _workOrder.Requestor.User.FullName : _workOrder.Requestor.Name; }
        }

        public User RequestorUser
        {
            set { _workOrder.Requestor.User = value; }
        }

        public UserWithInvoiceInfo RequestorUserWithInvoiceInfo
        {
            get { return _workOrder.Requestor.User; }
        }

        public string RequestorPhoneNumber
        {
            // Writes into the requestor's existing Phone object, so Requestor.Phone must not be
            // null when a policy sets the number.
            set { _workOrder.Requestor.Phone.Number = value; }
        }

        public LocationInfo Location
        {
            // Location can only be written here; the location name used for matching comes from
            // the work order's LineItemLocationName in GetPolicyQuery.
            set { LineItem.Location = value; }
        }

        public DepartmentInfo Department
        {
            get { return LineItem.Department; }
            set { LineItem.Department = value; }
        }

        public DepartmentNumberInfo DepartmentNumber
        {
            get { return LineItem.DepartmentNumber; }
            set { LineItem.DepartmentNumber = value; }
        }

        public double? Rate
        {
            get { return LineItem.Rate; }
            set { LineItem.Rate = value; }
        }

        public double? Hours
        {
            get { return LineItem.Hours; }
            set { LineItem.Hours = value; }
        }

        public double? Charge
        {
            get { return LineItem.Charge; }
            set { LineItem.Charge = value; }
        }

        public AssignmentCollection PendingAssignments
        {
            get
            {
                // Only Incident work orders carry pending assignments; every other type yields the
                // shared empty NoAssignments list.
                Incident incident = _workOrder as Incident;
                return incident != null ? incident.PendingAssignments : NoAssignments;
            }
        }

        public int? PolicyId
        {
            get { return _workOrder.PolicyId; }
            set { _workOrder.PolicyId = value; }
        }

        public string WorkOrderLifecyclePolicyName
        {
            set { _workOrder.WorkOrderLifecyclePolicyName = value; }
        }

        public string SLAName
        {
            set { _workOrder.SLAName = value; }
        }

        public DateTime? PolicyDueDate
        {
            get { return _workOrder.PolicyDueDate; }
            set { _workOrder.PolicyDueDate = value; }
        }

        public DateTime? PolicyPendingDueAlarmDate
        {
            set { _workOrder.PolicyPendingDueAlarmDate = value; }
        }

        public DateTime? PolicyOverdueAlarmDate
        {
            set { _workOrder.PolicyOverdueAlarmDate = value; }
        }

        public DateTime? ExpectedCompletionDate
        {
            get { return _workOrder.ExpectedCompletionDate; }
            set { _workOrder.ExpectedCompletionDate = value; }
        }

        public DateTime? ExpectedCompletionPendingDueAlarmDate
        {
            set { _workOrder.ExpectedCompletionPendingDueAlarmDate = value; }
        }

        public DateTime? ExpectedCompletionOverdueAlarmDate
        {
            set { _workOrder.ExpectedCompletionOverdueAlarmDate = value; }
        }

        public bool HasSkillRoutingExecuted
        {
            get { return _workOrder.HasSkillRoutingExecuted; }
            set { _workOrder.HasSkillRoutingExecuted = value; }
        }

        public bool CanSkillRoutingAutoApply
        {
            get { return _workOrder.CanSkillRoutingAutoApply; }
        }

        public void SetSkillRoutingPolicy(SkillRoutingPolicy policy, TechnicianInfo technician)
        {
            // Technician assignment and any bookkeeping for the chosen skill-routing policy are
            // left to the work order itself.
            _workOrder.SetSkillRoutingPolicy(policy, technician);
        }

        public PolicyQuery GetPolicyQuery()
        {
            // The arguments follow CreatePolicyQuery's parameter order. The requestor goes through
            // RequestorName, so policies match a linked user's full name rather than the
            // requestor's stored name.
            return WorkOrder.CreatePolicyQuery(
                RequestorName,
                _workOrder.LineItemDepartmentName,
                _workOrder.LineItemLocationName,
                _workOrder.TypeName,
                _workOrder.SubTypeName,
                _workOrder.CategoryName,
                _workOrder.PriorityName);
        }

        /// <summary>
        /// Every billing, department and location member resolves through here on each access, so
        /// the invoice must already hold at least one line item. Later line items are never read or
        /// written.
        /// </summary>
        private WorkOrderLineItem LineItem
        {
            get { return _workOrder.Invoice.LineItems[0]; }
        }
    }
}
