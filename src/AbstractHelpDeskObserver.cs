/*
 * Defines an observer base with a PreX and a PostX virtual method for each help desk operation,
 * and for each overload of one; a subclass overrides just the hooks it needs. The class has no
 * fields and no abstract members, so it holds no state and imposes no call order of its own. Hooks
 * return void and receive the operation's inputs, not its return value. Where an operation has out
 * results, the Pre hook declares them out and the Post hook mostly takes them by ref, which lets
 * an override read and replace them. Overloads are separate virtual methods, so covering an
 * operation means overriding each of its signatures.
 */
using System;
using System.Collections;
using System.Data;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.ChangeManagement;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.BOM.SystemHealth;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.FileStorage;
using BrariVan.Core.Search;
using BrariVan.Framework.Component;

namespace BrariVan.Business.HelpDesk
{
    /// <summary>
    /// Hooks HelpDeskLocal calls before (Pre) and after (Post) each operation, with the operation's
    /// arguments. Every hook does nothing unless a subclass overrides it; out arguments of Pre hooks are
    /// set to their default and then overwritten by the operation itself.
    /// </summary>
    public abstract class AbstractHelpDeskObserver
    {
        /// <summary>
        /// The Pre and Post hooks of one operation take identical parameter lists. Only the id and
        /// the lock flag are passed, not the loaded work order, so a Post override has no argument
        /// that holds the result.
        /// </summary>
        public virtual void PreGetWorkOrder(DBSession session, int workOrderId, bool lockWorkOrder) { }
        public virtual void PostGetWorkOrder(DBSession session, int workOrderId, bool lockWorkOrder) { }
        /// <summary>
        /// This separate pair serves the overload without a lock flag. C# binds an override to one
        /// exact signature, so overriding the three-argument hooks leaves these two as no-ops; an
        /// observer that wants both forms overrides both pairs.
        /// </summary>
        public virtual void PreGetWorkOrder(DBSession session, int workOrderId) { }
        public virtual void PostGetWorkOrder(DBSession session, int workOrderId) { }
        /// <summary>
        /// The build hooks take no DBSession, unlike most hooks here, so an override has no session
        /// argument to query through.
        /// </summary>
        public virtual void PreBuildWorkOrder(WorkOrder workOrder, TechnicianInfo technicianInfo) { }
        public virtual void PostBuildWorkOrder(WorkOrder workOrder, TechnicianInfo technicianInfo) { }
        /// <summary>
        /// This overload adds useMetadataDefaultValues and is a distinct virtual method from the
        /// two-argument pair above.
        /// </summary>
        public virtual void PreBuildWorkOrder(WorkOrder workOrder, TechnicianInfo technicianInfo, bool useMetadataDefaultValues) { }
        public virtual void PostBuildWorkOrder(WorkOrder workOrder, TechnicianInfo technicianInfo, bool useMetadataDefaultValues) { }
        /// <summary>
        /// localizedStatusName is an immutable string passed by value, so an override can read it
        /// but cannot change the name the operation uses.
        /// </summary>
        public virtual void PreTrySetWorkOrderStatusByLocalizedName(DBSession session, WorkOrder workOrder, string localizedStatusName) { }
        public virtual void PostTrySetWorkOrderStatusByLocalizedName(DBSession session, WorkOrder workOrder, string localizedStatusName) { }
        /// <summary>
        /// This persist overload carries a ChangeManagementPolicy; its hooks are distinct from the
        /// two-argument pair that follows.
        /// </summary>
        public virtual void PrePersistWorkOrder(DBSession session, WorkOrder lockedWorkOrder, ChangeManagementPolicy changeManagementPolicy) { }
        public virtual void PostPersistWorkOrder(DBSession session, WorkOrder lockedWorkOrder, ChangeManagementPolicy changeManagementPolicy) { }
        /// <summary>
        /// The example program's PersistWorkOrder calls pass just a session and the incident, which
        /// is the parameter shape of this pair.
        /// </summary>
        public virtual void PrePersistWorkOrder(DBSession session, WorkOrder lockedWorkOrder) { }
        public virtual void PostPersistWorkOrder(DBSession session, WorkOrder lockedWorkOrder) { }
        /// <summary>
        /// Hooks in this class name the session parameter either session or dbSession; only
        /// parameter types matter for overriding, not names.
        /// </summary>
        public virtual void PreDeleteWorkOrderType(DBSession dbSession, WorkOrderType workOrderType) { }
        public virtual void PostDeleteWorkOrderType(DBSession dbSession, WorkOrderType workOrderType) { }
        /// <summary>
        /// C# requires every out parameter to be assigned before the method returns, so this body
        /// sets both results to default: null for reference types and the zero value for value
        /// types. An override must assign both as well, or it will not compile.
        /// </summary>
        public virtual void PreTryCopyWorkOrder(DBSession session, WorkOrder sourceWorkOrder, int numberOfCopies, bool copyAssignments, bool copyAttachments, ChangeManagementPoliciesByWorkOrder changeManagementPoliciesByWorkOrder, out IdCollection newWorkOrderIds, out CopyWorkOrderResult copyWorkOrderResult)
        {
            newWorkOrderIds = default;
            copyWorkOrderResult = default;
        }
        /// <summary>
        /// The Post side takes the same two results by ref, so an override can read them and can
        /// also assign new values that the caller's variables then hold. Leaving them untouched
        /// hands them back as they arrived.
        /// </summary>
        public virtual void PostTryCopyWorkOrder(DBSession session, WorkOrder sourceWorkOrder, int numberOfCopies, bool copyAssignments, bool copyAttachments, ChangeManagementPoliciesByWorkOrder changeManagementPoliciesByWorkOrder, ref IdCollection newWorkOrderIds, ref CopyWorkOrderResult copyWorkOrderResult) { }
        /// <summary>
        /// This id-based copy overload has no ChangeManagementPoliciesByWorkOrder argument.
        /// numberOfCopies and the two copy flags are value copies that a hook cannot change for the
        /// caller.
        /// </summary>
        public virtual void PreTryCopyWorkOrder(DBSession session, int workOrderId, int numberOfCopies, bool copyAssignments, bool copyAttachments, out IdCollection newWorkOrderIds, out CopyWorkOrderResult copyWorkOrderResult)
        {
            newWorkOrderIds = default;
            copyWorkOrderResult = default;
        }
        public virtual void PostTryCopyWorkOrder(DBSession session, int workOrderId, int numberOfCopies, bool copyAssignments, bool copyAttachments, ref IdCollection newWorkOrderIds, ref CopyWorkOrderResult copyWorkOrderResult) { }
        /// <summary>
        /// outcome is set to default(DeleteWorkOrdersOutcome), whatever that is for its type; the
        /// ref Post hook below is where an override can read or replace it.
        /// </summary>
        public virtual void PreDeleteWorkOrders(DBSession session, IdCollection workOrderIds, out DeleteWorkOrdersOutcome outcome)
        {
            outcome = default;
        }
        public virtual void PostDeleteWorkOrders(DBSession session, IdCollection workOrderIds, ref DeleteWorkOrdersOutcome outcome) { }
        /// <summary>
        /// failedToLockIds starts as default, which is null if IdCollection is a class.
        /// acquireLockFirst arrives by value, so a Pre override can see whether locking was asked
        /// for but cannot switch it.
        /// </summary>
        public virtual void PreDeleteWorkOrdersInBatch(DBSession session, IdCollection workOrderIdsToDelete, bool acquireLockFirst, out IdCollection failedToLockIds)
        {
            failedToLockIds = default;
        }
        public virtual void PostDeleteWorkOrdersInBatch(DBSession session, IdCollection workOrderIdsToDelete, bool acquireLockFirst, ref IdCollection failedToLockIds) { }
        /// <summary>
        /// Only the assignment id is passed besides the session; the promoted assignment itself is
        /// not among the arguments.
        /// </summary>
        public virtual void PrePromoteAssignment(DBSession session, int assignmentId) { }
        public virtual void PostPromoteAssignment(DBSession session, int assignmentId) { }
        /// <summary>
        /// Like every hook without an out or ref parameter, these return void and receive nothing
        /// for the operation's result, so they cannot change what the operation returns.
        /// </summary>
        public virtual void PreIsLastOpenAssignment(DBSession session, Assignment assignment) { }
        public virtual void PostIsLastOpenAssignment(DBSession session, Assignment assignment) { }
        /// <summary>
        /// Unlike its neighbours, this pair takes no DBSession, only the parent incident id.
        /// </summary>
        public virtual void PreGetAllOpenAssignmentIds(int parentIncidentId) { }
        public virtual void PostGetAllOpenAssignmentIds(int parentIncidentId) { }
        /// <summary>
        /// Status changes come in four overloads: a locked WorkOrder or an int id, crossed with a
        /// Technician or a TechnicianInfo. Each is its own virtual method, so an observer that must
        /// see every status change overrides all four Pre hooks and all four Post hooks.
        /// enteredCompletionDate is nullable and may arrive as null.
        /// </summary>
        public virtual void PreChangeWorkOrderStatus(DBSession session, WorkOrder lockedWorkOrder, Technician technician, WorkOrderStatus newStatus, WorkOrderNote note, DateTime? enteredCompletionDate) { }
        public virtual void PostChangeWorkOrderStatus(DBSession session, WorkOrder lockedWorkOrder, Technician technician, WorkOrderStatus newStatus, WorkOrderNote note, DateTime? enteredCompletionDate) { }
        public virtual void PreChangeWorkOrderStatus(DBSession session, int workOrderId, Technician technician, WorkOrderStatus newStatus, WorkOrderNote note, DateTime? enteredCompletionDate) { }
        public virtual void PostChangeWorkOrderStatus(DBSession session, int workOrderId, Technician technician, WorkOrderStatus newStatus, WorkOrderNote note, DateTime? enteredCompletionDate) { }
        public virtual void PreChangeWorkOrderStatus(DBSession session, WorkOrder lockedWorkOrder, TechnicianInfo technicianInfo, WorkOrderStatus newStatus, WorkOrderNote note, DateTime? enteredCompletionDate) { }
        public virtual void PostChangeWorkOrderStatus(DBSession session, WorkOrder lockedWorkOrder, TechnicianInfo technicianInfo, WorkOrderStatus newStatus, WorkOrderNote note, DateTime? enteredCompletionDate) { }
        public virtual void PreChangeWorkOrderStatus(DBSession session, int workOrderId, TechnicianInfo technicianInfo, WorkOrderStatus newStatus, WorkOrderNote note, DateTime? enteredCompletionDate) { }
        public virtual void PostChangeWorkOrderStatus(DBSession session, int workOrderId, TechnicianInfo technicianInfo, WorkOrderStatus newStatus, WorkOrderNote note, DateTime? enteredCompletionDate) { }
        /// <summary>
        /// CloseIncident repeats the same four-way split as ChangeWorkOrderStatus, with the note
        /// moved to the last parameter.
        /// </summary>
        public virtual void PreCloseIncident(DBSession session, Incident lockedIncident, WorkOrderStatus status, DateTime? enteredCompletionDate, Technician technician, WorkOrderNote note) { }
        public virtual void PostCloseIncident(DBSession session, Incident lockedIncident, WorkOrderStatus status, DateTime? enteredCompletionDate, Technician technician, WorkOrderNote note) { }
        public virtual void PreCloseIncident(DBSession session, int incidentId, WorkOrderStatus status, DateTime? enteredCompletionDate, Technician technician, WorkOrderNote note) { }
        public virtual void PostCloseIncident(DBSession session, int incidentId, WorkOrderStatus status, DateTime? enteredCompletionDate, Technician technician, WorkOrderNote note) { }
        public virtual void PreCloseIncident(DBSession session, Incident lockedIncident, WorkOrderStatus status, DateTime? enteredCompletionDate, TechnicianInfo technicianInfo, WorkOrderNote note) { }
        public virtual void PostCloseIncident(DBSession session, Incident lockedIncident, WorkOrderStatus status, DateTime? enteredCompletionDate, TechnicianInfo technicianInfo, WorkOrderNote note) { }
        /// <summary>
        /// The example program closes its incident through this shape: an int id, the closed
        /// status, DateTime.Now as the completion date, a TechnicianInfo and a null note. Overrides
        /// here must therefore cope with note being null.
        /// </summary>
        public virtual void PreCloseIncident(DBSession session, int incidentId, WorkOrderStatus status, DateTime? enteredCompletionDate, TechnicianInfo technicianInfo, WorkOrderNote note) { }
        public virtual void PostCloseIncident(DBSession session, int incidentId, WorkOrderStatus status, DateTime? enteredCompletionDate, TechnicianInfo technicianInfo, WorkOrderNote note) { }
        /// <summary>
        /// The assignment close hooks mirror the incident ones and add closeParent, a flag passed
        /// by value.
        /// </summary>
        public virtual void PreCloseAssignment(DBSession session, Assignment lockedAssignment, WorkOrderStatus status, DateTime? enteredCompletionDate, Technician technician, WorkOrderNote note, bool closeParent) { }
        public virtual void PostCloseAssignment(DBSession session, Assignment lockedAssignment, WorkOrderStatus status, DateTime? enteredCompletionDate, Technician technician, WorkOrderNote note, bool closeParent) { }
        public virtual void PreCloseAssignment(DBSession session, int assignmentId, WorkOrderStatus status, DateTime? enteredCompletionDate, Technician technician, WorkOrderNote note, bool closeParent) { }
        public virtual void PostCloseAssignment(DBSession session, int assignmentId, WorkOrderStatus status, DateTime? enteredCompletionDate, Technician technician, WorkOrderNote note, bool closeParent) { }
        public virtual void PreCloseAssignment(DBSession session, Assignment lockedAssignment, WorkOrderStatus status, DateTime? enteredCompletionDate, TechnicianInfo technicianInfo, WorkOrderNote note, bool closeParent) { }
        public virtual void PostCloseAssignment(DBSession session, Assignment lockedAssignment, WorkOrderStatus status, DateTime? enteredCompletionDate, TechnicianInfo technicianInfo, WorkOrderNote note, bool closeParent) { }
        public virtual void PreCloseAssignment(DBSession session, int assignmentId, WorkOrderStatus status, DateTime? enteredCompletionDate, TechnicianInfo technicianInfo, WorkOrderNote note, bool closeParent) { }
        public virtual void PostCloseAssignment(DBSession session, int assignmentId, WorkOrderStatus status, DateTime? enteredCompletionDate, TechnicianInfo technicianInfo, WorkOrderNote note, bool closeParent) { }
        /// <summary>
        /// Reopen hooks take a status and a note but no technician or completion date;
        /// reopenAssignments is a plain bool copy.
        /// </summary>
        public virtual void PreReopenIncident(DBSession session, Incident lockedIncident, WorkOrderStatus status, WorkOrderNote note, bool reopenAssignments) { }
        public virtual void PostReopenIncident(DBSession session, Incident lockedIncident, WorkOrderStatus status, WorkOrderNote note, bool reopenAssignments) { }
        public virtual void PreReopenIncident(DBSession session, int incidentId, WorkOrderStatus status, WorkOrderNote note, bool reopenAssignments) { }
        public virtual void PostReopenIncident(DBSession session, int incidentId, WorkOrderStatus status, WorkOrderNote note, bool reopenAssignments) { }
        /// <summary>
        /// Assignment reopen has only the object and id overloads, with no Technician or
        /// TechnicianInfo variants.
        /// </summary>
        public virtual void PreReopenAssignment(DBSession session, Assignment lockedAssignment, WorkOrderStatus status, WorkOrderNote note) { }
        public virtual void PostReopenAssignment(DBSession session, Assignment lockedAssignment, WorkOrderStatus status, WorkOrderNote note) { }
        public virtual void PreReopenAssignment(DBSession session, int assignmentId, WorkOrderStatus status, WorkOrderNote note) { }
        public virtual void PostReopenAssignment(DBSession session, int assignmentId, WorkOrderStatus status, WorkOrderNote note) { }
        /// <summary>
        /// The summary pair takes a single incident id, while AssignToIncident takes an
        /// IdCollection of work orders plus the target parent id.
        /// </summary>
        public virtual void PreGetAssignToIncidentSummary(DBSession session, int incidentId) { }
        public virtual void PostGetAssignToIncidentSummary(DBSession session, int incidentId) { }
        public virtual void PreAssignToIncident(DBSession session, IdCollection workOrderIds, int parentIncidentId, TechnicianInfo technicianInfo) { }
        public virtual void PostAssignToIncident(DBSession session, IdCollection workOrderIds, int parentIncidentId, TechnicianInfo technicianInfo) { }
        /// <summary>
        /// Both incidents are passed as objects, lockedIncident and parentIncident; the reverse
        /// pair, CreateIncidentFromAssignment, gets only the assignment besides the session.
        /// </summary>
        public virtual void PreConvertIncidentToAssignment(DBSession session, Incident lockedIncident, Incident parentIncident) { }
        public virtual void PostConvertIncidentToAssignment(DBSession session, Incident lockedIncident, Incident parentIncident) { }
        public virtual void PreCreateIncidentFromAssignment(DBSession session, Assignment lockedAssignment) { }
        public virtual void PostCreateIncidentFromAssignment(DBSession session, Assignment lockedAssignment) { }
        /// <summary>
        /// BuildAssignment hooks get only the parent incident, with no session.
        /// </summary>
        public virtual void PreBuildAssignment(Incident parentIncident) { }
        public virtual void PostBuildAssignment(Incident parentIncident) { }
        /// <summary>
        /// The template, the incident and the technician are objects, while applyAllTemplateFields
        /// is a bool copy the hook can read but not change.
        /// </summary>
        public virtual void PreApplyIncidentTemplate(DBSession session, Incident lockedIncident, IncidentTemplate incidentTemplate, TechnicianInfo loggedInTechnician, bool applyAllTemplateFields) { }
        public virtual void PostApplyIncidentTemplate(DBSession session, Incident lockedIncident, IncidentTemplate incidentTemplate, TechnicianInfo loggedInTechnician, bool applyAllTemplateFields) { }
        public virtual void PrePersistPendingAssignments(DBSession session, Incident lockedIncident) { }
        public virtual void PostPersistPendingAssignments(DBSession session, Incident lockedIncident) { }
        /// <summary>
        /// Billing has two overloads, one on IWorkOrderPolicyFields and one on a locked WorkOrder.
        /// Each pair is its own override, so handling both kinds of argument means overriding both.
        /// </summary>
        public virtual void PreCalculateBilling(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields) { }
        public virtual void PostCalculateBilling(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields) { }
        public virtual void PreCalculateBilling(DBSession session, WorkOrder lockedWorkOrder) { }
        public virtual void PostCalculateBilling(DBSession session, WorkOrder lockedWorkOrder) { }
        public virtual void PreDeleteSolution(DBSession session, int solutionId) { }
        public virtual void PostDeleteSolution(DBSession session, int solutionId) { }
        public virtual void PreDeleteSolution(DBSession session, Solution lockedSolution) { }
        public virtual void PostDeleteSolution(DBSession session, Solution lockedSolution) { }
        /// <summary>
        /// Each Handle...Changed operation below has a WorkOrder overload, and most also have one
        /// on IWorkOrderPolicyFields. An observer tracking one field overrides both to cover either
        /// argument kind.
        /// </summary>
        public virtual void PreHandleWorkOrderRequestorChanged(DBSession session, WorkOrder workOrder) { }
        public virtual void PostHandleWorkOrderRequestorChanged(DBSession session, WorkOrder workOrder) { }
        public virtual void PreHandleWorkOrderRequestorChanged(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields) { }
        public virtual void PostHandleWorkOrderRequestorChanged(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields) { }
        /// <summary>
        /// Assigned technician, hours and assignment billing changes have only the WorkOrder
        /// overload; none of these three has an IWorkOrderPolicyFields variant.
        /// </summary>
        public virtual void PreHandleAssignedTechnicianChanged(DBSession session, WorkOrder workOrder) { }
        public virtual void PostHandleAssignedTechnicianChanged(DBSession session, WorkOrder workOrder) { }
        public virtual void PreHandleHoursChange(DBSession session, WorkOrder workOrder) { }
        public virtual void PostHandleHoursChange(DBSession session, WorkOrder workOrder) { }
        public virtual void PreHandleAssignmentBillingChanged(DBSession session, WorkOrder workOrder) { }
        public virtual void PostHandleAssignmentBillingChanged(DBSession session, WorkOrder workOrder) { }
        public virtual void PreHandleWorkOrderAssetChanged(DBSession session, WorkOrder workOrder) { }
        public virtual void PostHandleWorkOrderAssetChanged(DBSession session, WorkOrder workOrder) { }
        public virtual void PreHandleWorkOrderAssetChanged(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields) { }
        public virtual void PostHandleWorkOrderAssetChanged(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields) { }
        /// <summary>
        /// Department change hooks also receive the departmentInfos and departmentNumberInfos
        /// collections alongside the chosen DepartmentInfo, in both the WorkOrder and the
        /// IWorkOrderPolicyFields overloads.
        /// </summary>
        public virtual void PreHandleWorkOrderDepartmentChanged(DBSession session, WorkOrder workOrder, DepartmentInfo department, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos) { }
        public virtual void PostHandleWorkOrderDepartmentChanged(DBSession session, WorkOrder workOrder, DepartmentInfo department, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos) { }
        public virtual void PreHandleWorkOrderDepartmentChanged(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields, DepartmentInfo department, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos) { }
        public virtual void PostHandleWorkOrderDepartmentChanged(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields, DepartmentInfo department, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos) { }
        /// <summary>
        /// The department number variant takes a DepartmentNumberInfo in place of the
        /// DepartmentInfo, followed by the same two collections.
        /// </summary>
        public virtual void PreHandleWorkOrderDepartmentNumberChanged(DBSession session, WorkOrder workOrder, DepartmentNumberInfo departmentNumberInfo, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos) { }
        public virtual void PostHandleWorkOrderDepartmentNumberChanged(DBSession session, WorkOrder workOrder, DepartmentNumberInfo departmentNumberInfo, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos) { }
        public virtual void PreHandleWorkOrderDepartmentNumberChanged(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields, DepartmentNumberInfo departmentNumberInfo, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos) { }
        public virtual void PostHandleWorkOrderDepartmentNumberChanged(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields, DepartmentNumberInfo departmentNumberInfo, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos) { }
        /// <summary>
        /// The same WorkOrder and IWorkOrderPolicyFields overload pairs repeat for priority,
        /// location, type, subtype, category, expected completion date and policy matching
        /// criteria.
        /// </summary>
        public virtual void PreHandlePriorityChanged(DBSession dbSession, WorkOrder workOrder) { }
        public virtual void PostHandlePriorityChanged(DBSession dbSession, WorkOrder workOrder) { }
        public virtual void PreHandlePriorityChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields) { }
        public virtual void PostHandlePriorityChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields) { }
        public virtual void PreHandleLocationChanged(DBSession dbSession, WorkOrder workOrder) { }
        public virtual void PostHandleLocationChanged(DBSession dbSession, WorkOrder workOrder) { }
        public virtual void PreHandleLocationChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields) { }
        public virtual void PostHandleLocationChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields) { }
        public virtual void PreHandleTypeChanged(DBSession dbSession, WorkOrder workOrder) { }
        public virtual void PostHandleTypeChanged(DBSession dbSession, WorkOrder workOrder) { }
        public virtual void PreHandleTypeChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields) { }
        public virtual void PostHandleTypeChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields) { }
        public virtual void PreHandleSubTypeChanged(DBSession dbSession, WorkOrder workOrder) { }
        public virtual void PostHandleSubTypeChanged(DBSession dbSession, WorkOrder workOrder) { }
        public virtual void PreHandleSubTypeChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields) { }
        public virtual void PostHandleSubTypeChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields) { }
        public virtual void PreHandleCategoryChanged(DBSession dbSession, WorkOrder workOrder) { }
        public virtual void PostHandleCategoryChanged(DBSession dbSession, WorkOrder workOrder) { }
        public virtual void PreHandleCategoryChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields) { }
        public virtual void PostHandleCategoryChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields) { }
        public virtual void PreHandleExpectedCompletionDateChanged(DBSession dbSession, WorkOrder workOrder) { }
        public virtual void PostHandleExpectedCompletionDateChanged(DBSession dbSession, WorkOrder workOrder) { }
        public virtual void PreHandleExpectedCompletionDateChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields) { }
        public virtual void PostHandleExpectedCompletionDateChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields) { }
        public virtual void PreHandlePolicyMatchingCriteriaChanged(DBSession dbSession, WorkOrder workOrder) { }
        public virtual void PostHandlePolicyMatchingCriteriaChanged(DBSession dbSession, WorkOrder workOrder) { }
        public virtual void PreHandlePolicyMatchingCriteriaChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields) { }
        public virtual void PostHandlePolicyMatchingCriteriaChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields) { }
        /// <summary>
        /// The policy execution hooks take a session and a WorkOrder, with no
        /// IWorkOrderPolicyFields overload.
        /// </summary>
        public virtual void PreExecuteWorkOrderLifecyclePolicy(DBSession dbSession, WorkOrder workOrder) { }
        public virtual void PostExecuteWorkOrderLifecyclePolicy(DBSession dbSession, WorkOrder workOrder) { }
        public virtual void PreExecuteSkillRoutingPolicy(DBSession dbSession, WorkOrder workOrder) { }
        public virtual void PostExecuteSkillRoutingPolicy(DBSession dbSession, WorkOrder workOrder) { }
        /// <summary>
        /// These two pairs receive the session and the work order; what the operations compute is
        /// not passed to either hook.
        /// </summary>
        public virtual void PreRefreshWorkOrderNotes(DBSession dbSession, WorkOrder workOrder) { }
        public virtual void PostRefreshWorkOrderNotes(DBSession dbSession, WorkOrder workOrder) { }
        public virtual void PreIsValidTypeCombination(DBSession dbSession, WorkOrder workOrder) { }
        public virtual void PostIsValidTypeCombination(DBSession dbSession, WorkOrder workOrder) { }
        /// <summary>
        /// The manual notification pairs cover building a message from a template for one work
        /// order and note, fetching a template by RecipientType, and sending a note's notification.
        /// </summary>
        public virtual void PreBuildManualNotificationMessageFromTemplate(DBSession session, WorkOrder workOrder, EmailMessageWorkOrderNote note) { }
        public virtual void PostBuildManualNotificationMessageFromTemplate(DBSession session, WorkOrder workOrder, EmailMessageWorkOrderNote note) { }
        public virtual void PreGetManualNotificationTemplate(DBSession session, RecipientType recipientType) { }
        public virtual void PostGetManualNotificationTemplate(DBSession session, RecipientType recipientType) { }
        public virtual void PreSendWorkOrderMessageNoteNotification(DBSession session, EmailMessageWorkOrderNote note) { }
        public virtual void PostSendWorkOrderMessageNoteNotification(DBSession session, EmailMessageWorkOrderNote note) { }
        /// <summary>
        /// Search hooks come in two kinds, those given the raw searchTerms string and those given a
        /// SearchHandler. They are separate virtual methods, each a no-op until overridden.
        /// </summary>
        public virtual void PreSearchHelpDesk(DBSession session, string searchTerms) { }
        public virtual void PostSearchHelpDesk(DBSession session, string searchTerms) { }
        public virtual void PreGetHelpDeskSearchResults(DBSession session, SearchHandler searchHandler) { }
        public virtual void PostGetHelpDeskSearchResults(DBSession session, SearchHandler searchHandler) { }
        public virtual void PreSearchIncidents(DBSession session, string searchTerms) { }
        public virtual void PostSearchIncidents(DBSession session, string searchTerms) { }
        public virtual void PreGetIncidentSearchResults(DBSession session, SearchHandler searchHandler) { }
        public virtual void PostGetIncidentSearchResults(DBSession session, SearchHandler searchHandler) { }
        public virtual void PreSearchSolutions(DBSession session, string searchTerms) { }
        public virtual void PostSearchSolutions(DBSession session, string searchTerms) { }
        public virtual void PreGetSolutionSearchResults(DBSession session, SearchHandler searchHandler) { }
        public virtual void PostGetSolutionSearchResults(DBSession session, SearchHandler searchHandler) { }
        public virtual void PreGetEndUserSolutionSearchResults(DBSession session, SearchHandler searchHandler) { }
        public virtual void PostGetEndUserSolutionSearchResults(DBSession session, SearchHandler searchHandler) { }
        /// <summary>
        /// Knowledge base topics reach the batch delete and the child enumeration hooks as
        /// KnowledgeBaseType objects.
        /// </summary>
        public virtual void PreDeleteTopicsInBatch(DBSession dbSession, KnowledgeBaseType topic) { }
        public virtual void PostDeleteTopicsInBatch(DBSession dbSession, KnowledgeBaseType topic) { }
        /// <summary>
        /// The enumeration yields two id collections, topics and solutions; both are defaulted here
        /// and exposed by ref to the Post hook below.
        /// </summary>
        public virtual void PreEnumerateTopicsChildren(DBSession dbSession, KnowledgeBaseType topic, out IdCollection topics, out IdCollection solutions)
        {
            topics = default;
            solutions = default;
        }
        public virtual void PostEnumerateTopicsChildren(DBSession dbSession, KnowledgeBaseType topic, ref IdCollection topics, ref IdCollection solutions) { }
        /// <summary>
        /// Solution state can be set per topic id or per solution id, and solutionStateType is
        /// passed by value in both cases.
        /// </summary>
        public virtual void PreSetSolutionStateForTopic(DBSession dbSession, int topicId, SolutionStateType solutionStateType) { }
        public virtual void PostSetSolutionStateForTopic(DBSession dbSession, int topicId, SolutionStateType solutionStateType) { }
        public virtual void PreSetSolutionState(DBSession dbSession, int solutionId, SolutionStateType solutionStateType) { }
        public virtual void PostSetSolutionState(DBSession dbSession, int solutionId, SolutionStateType solutionStateType) { }
        /// <summary>
        /// The three manual-send pairs share one signature, a work order plus a RequestForChange,
        /// and differ only in name.
        /// </summary>
        public virtual void PreSendRequestorManualEmail(DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange) { }
        public virtual void PostSendRequestorManualEmail(DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange) { }
        public virtual void PreSendTechnicianManualEmail(DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange) { }
        public virtual void PostSendTechnicianManualEmail(DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange) { }
        public virtual void PreSendTechnicianManualTextMessage(DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange) { }
        public virtual void PostSendTechnicianManualTextMessage(DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange) { }
        /// <summary>
        /// Attachment hooks address a work order or solution by int id and the attachment by name;
        /// the add pair is the one that receives the FileContent.
        /// </summary>
        public virtual void PreAddWorkOrderAttachment(DBSession dbSession, int workOrderId, string attachmentName, FileContent fileContent) { }
        public virtual void PostAddWorkOrderAttachment(DBSession dbSession, int workOrderId, string attachmentName, FileContent fileContent) { }
        public virtual void PreGetWorkOrderAttachment(DBSession dbSession, int workOrderId, string attachmentName) { }
        public virtual void PostGetWorkOrderAttachment(DBSession dbSession, int workOrderId, string attachmentName) { }
        public virtual void PreGetSolutionAttachment(DBSession dbSession, int solutionId, string attachmentName) { }
        public virtual void PostGetSolutionAttachment(DBSession dbSession, int solutionId, string attachmentName) { }
        /// <summary>
        /// This pair has no session argument and sees the incident and an AssignmentCollection.
        /// </summary>
        public virtual void PreStoreAttachmentsFromTemplate(Incident incident, AssignmentCollection assignments) { }
        public virtual void PostStoreAttachmentsFromTemplate(Incident incident, AssignmentCollection assignments) { }
        /// <summary>
        /// The persist and delete hooks for the two policy kinds receive the session and the policy
        /// object.
        /// </summary>
        public virtual void PrePersistWorkOrderLifecyclePolicy(DBSession dbSession, WorkOrderLifecyclePolicy workOrderLifecyclePolicy) { }
        public virtual void PostPersistWorkOrderLifecyclePolicy(DBSession dbSession, WorkOrderLifecyclePolicy workOrderLifecyclePolicy) { }
        public virtual void PreDeleteWorkOrderLifecyclePolicy(DBSession dbSession, WorkOrderLifecyclePolicy workOrderLifecyclePolicy) { }
        public virtual void PostDeleteWorkOrderLifecyclePolicy(DBSession dbSession, WorkOrderLifecyclePolicy workOrderLifecyclePolicy) { }
        public virtual void PrePersistSkillRoutingPolicy(DBSession dbSession, SkillRoutingPolicy skillRoutingPolicy) { }
        public virtual void PostPersistSkillRoutingPolicy(DBSession dbSession, SkillRoutingPolicy skillRoutingPolicy) { }
        public virtual void PreDeleteSkillRoutingPolicy(DBSession dbSession, SkillRoutingPolicy skillRoutingPolicy) { }
        public virtual void PostDeleteSkillRoutingPolicy(DBSession dbSession, SkillRoutingPolicy skillRoutingPolicy) { }
        /// <summary>
        /// The seven routing criteria arrive as strings. The chosen technician comes back as an out
        /// string, which this body sets to default, meaning null.
        /// </summary>
        public virtual void PreTryGetSkillRoutingTechnician(DBSession dbSession, string requestor, string department, string location, string type, string subType, string category, string priority, out string skillRoutingTechnician)
        {
            skillRoutingTechnician = default;
        }
        public virtual void PostTryGetSkillRoutingTechnician(DBSession dbSession, string requestor, string department, string location, string type, string subType, string category, string priority, ref string skillRoutingTechnician) { }
        /// <summary>
        /// Besides the seven criteria, this takes two bool flags and the last routed and currently
        /// assigned technician names. The out newSkillRoutingTechnician starts as null here, and
        /// the Post hook can replace it by ref.
        /// </summary>
        public virtual void PreShouldApplySkillRoutingPolicy(DBSession dbSession, string requestor, string department, string location, string type, string subType, string category, string priority, bool isWorkOrderNewAndUnsaved, bool hasSkillRoutingExecuted, string lastSkillRoutingTechnician, string assignedTechnician, out string newSkillRoutingTechnician)
        {
            newSkillRoutingTechnician = default;
        }
        public virtual void PostShouldApplySkillRoutingPolicy(DBSession dbSession, string requestor, string department, string location, string type, string subType, string category, string priority, bool isWorkOrderNewAndUnsaved, bool hasSkillRoutingExecuted, string lastSkillRoutingTechnician, string assignedTechnician, ref string newSkillRoutingTechnician) { }
        /// <summary>
        /// The rate hooks get the session and the technician; the rate itself is not passed to the
        /// Post hook.
        /// </summary>
        public virtual void PreGetTechnicianRate(DBSession session, TechnicianInfo technicianInfo) { }
        public virtual void PostGetTechnicianRate(DBSession session, TechnicianInfo technicianInfo) { }
        /// <summary>
        /// The duplicate check by criteria reports the matching policy through an out RulesPolicy,
        /// reset to null here; the name check below has no such parameter.
        /// </summary>
        public virtual void PreIsDuplicatePolicyCriteria(DBSession dbSession, RulesPolicy policy, out RulesPolicy duplicatePolicy)
        {
            duplicatePolicy = default;
        }
        public virtual void PostIsDuplicatePolicyCriteria(DBSession dbSession, RulesPolicy policy, ref RulesPolicy duplicatePolicy) { }
        public virtual void PreIsDuplicatePolicyName(DBSession dbSession, RulesPolicy policy) { }
        public virtual void PostIsDuplicatePolicyName(DBSession dbSession, RulesPolicy policy) { }
        /// <summary>
        /// These knowledge base search hooks take no DBSession; PreSearchKnowledgeBase2 and
        /// PreGetKnowledgeBaseSearchResults2 further down are separate methods that do.
        /// </summary>
        public virtual void PreSearchKnowledgeBase(string searchTerms, bool isTechnician) { }
        public virtual void PostSearchKnowledgeBase(string searchTerms, bool isTechnician) { }
        public virtual void PreGetKnowledgeBaseSearchResults(KnowledgeBaseSearchHandler searchHandler) { }
        public virtual void PostGetKnowledgeBaseSearchResults(KnowledgeBaseSearchHandler searchHandler) { }
        /// <summary>
        /// The out EmailRequestPolicy is set to null here and handed to the Post hook by ref
        /// alongside the same Message.
        /// </summary>
        public virtual void PreTryGetPolicy(DBSession session, Message message, out EmailRequestPolicy matchingEmailRequestPolicy)
        {
            matchingEmailRequestPolicy = default;
        }
        public virtual void PostTryGetPolicy(DBSession session, Message message, ref EmailRequestPolicy matchingEmailRequestPolicy) { }
        /// <summary>
        /// The remaining email request hooks receive a Message, except the message check, which
        /// takes just the session.
        /// </summary>
        public virtual void PreExecuteEmailRequestPolicy(DBSession session, Message message) { }
        public virtual void PostExecuteEmailRequestPolicy(DBSession session, Message message) { }
        public virtual void PreBuildLocalizedEmailSummary(DBSession session, Message message) { }
        public virtual void PostBuildLocalizedEmailSummary(DBSession session, Message message) { }
        public virtual void PreCheckEmailRequestMessages(DBSession session) { }
        public virtual void PostCheckEmailRequestMessages(DBSession session) { }
        public virtual void PrePersistEmailRequestPolicy(DBSession session, EmailRequestPolicy emailRequestPolicy) { }
        public virtual void PostPersistEmailRequestPolicy(DBSession session, EmailRequestPolicy emailRequestPolicy) { }
        public virtual void PreDeleteEmailRequestPolicy(DBSession session, EmailRequestPolicy emailRequestPolicy) { }
        public virtual void PostDeleteEmailRequestPolicy(DBSession session, EmailRequestPolicy emailRequestPolicy) { }
        /// <summary>
        /// This pair takes no parameters at all.
        /// </summary>
        public virtual void PreStopAndWaitForMailMonitorToCompleteIfRunning() { }
        public virtual void PostStopAndWaitForMailMonitorToCompleteIfRunning() { }
        /// <summary>
        /// DateTime and the three ints are value types passed by value, so a Pre override cannot
        /// shift the base time or the offsets. The Post hook does not see the computed result.
        /// </summary>
        public virtual void PreAddTimeToDateTime(DBSession dbSession, DateTime dateTime, int days, int hours, int minutes, bool shouldObeyOperatingSchedule) { }
        public virtual void PostAddTimeToDateTime(DBSession dbSession, DateTime dateTime, int days, int hours, int minutes, bool shouldObeyOperatingSchedule) { }
        /// <summary>
        /// The GetAll pairs for parent types, subtypes and categories take only the session.
        /// </summary>
        public virtual void PreGetAllParentWorkOrderTypeInfos(DBSession dbSession) { }
        public virtual void PostGetAllParentWorkOrderTypeInfos(DBSession dbSession) { }
        public virtual void PreGetAllWorkOrderSubTypeInfos(DBSession dbSession) { }
        public virtual void PostGetAllWorkOrderSubTypeInfos(DBSession dbSession) { }
        public virtual void PreGetAllWorkOrderCategoryInfos(DBSession dbSession) { }
        public virtual void PostGetAllWorkOrderCategoryInfos(DBSession dbSession) { }
        /// <summary>
        /// The parent lookup works on a batch IdCollection of work order ids.
        /// </summary>
        public virtual void PreGetParentIncidents(DBSession session, IdCollection workOrderIds) { }
        public virtual void PostGetParentIncidents(DBSession session, IdCollection workOrderIds) { }
        public virtual void PreDeleteServiceLevelAgreement(DBSession dbSession, ServiceLevelAgreement serviceLevelAgreement) { }
        public virtual void PostDeleteServiceLevelAgreement(DBSession dbSession, ServiceLevelAgreement serviceLevelAgreement) { }
        /// <summary>
        /// The hooks get the HealthItem and the previous HealthStatusType; no separate new-status
        /// argument is passed.
        /// </summary>
        public virtual void PreHandleHealthItemStatusChanged(DBSession dbSession, HealthItem healthItem, HealthStatusType oldStatusType) { }
        public virtual void PostHandleHealthItemStatusChanged(DBSession dbSession, HealthItem healthItem, HealthStatusType oldStatusType) { }
        /// <summary>
        /// The description and last-note lookups pass a work order id besides the session.
        /// </summary>
        public virtual void PreFindWorkOrderDescription(DBSession dbSession, int workOrderId) { }
        public virtual void PostFindWorkOrderDescription(DBSession dbSession, int workOrderId) { }
        public virtual void PreFindLastWorkOrderNote(DBSession dbSession, int workOrderId) { }
        public virtual void PostFindLastWorkOrderNote(DBSession dbSession, int workOrderId) { }
        /// <summary>
        /// Pre sets failureReason to default: the zero value if OpenWorkOrderFailureReason is an
        /// enum or struct, and null if it is a class.
        /// </summary>
        public virtual void PreVerifyOpenWorkOrderAction(DBSession dbSession, int workOrderId, out OpenWorkOrderFailureReason failureReason)
        {
            failureReason = default;
        }
        public virtual void PostVerifyOpenWorkOrderAction(DBSession dbSession, int workOrderId, out OpenWorkOrderFailureReason failureReason)
        {
            failureReason = default;
        }
        /// <summary>
        /// The preview hooks take a work order id or a solution id.
        /// </summary>
        public virtual void PreGetWorkOrderPreview(DBSession dbSession, int workOrderId) { }
        public virtual void PostGetWorkOrderPreview(DBSession dbSession, int workOrderId) { }
        public virtual void PreGetSolutionPreview(DBSession dbSession, int solutionId) { }
        public virtual void PostGetSolutionPreview(DBSession dbSession, int solutionId) { }
        /// <summary>
        /// These are session-taking counterparts of the earlier sessionless knowledge base search
        /// hooks, and they drop the isTechnician flag.
        /// </summary>
        public virtual void PreSearchKnowledgeBase2(DBSession session, string searchTerms) { }
        public virtual void PostSearchKnowledgeBase2(DBSession session, string searchTerms) { }
        public virtual void PreGetKnowledgeBaseSearchResults2(DBSession session, KnowledgeBaseSearchHandler searchHandler) { }
        public virtual void PostGetKnowledgeBaseSearchResults2(DBSession session, KnowledgeBaseSearchHandler searchHandler) { }
        /// <summary>
        /// The names looked up for the work order are not among the arguments of the Post hook.
        /// </summary>
        public virtual void PreGetEventPolicyAndSlaName(DBSession session, WorkOrder workOrder) { }
        public virtual void PostGetEventPolicyAndSlaName(DBSession session, WorkOrder workOrder) { }
        /// <summary>
        /// From here on, the hooks shadow per-entity data access for incidents, assignments,
        /// templates, solutions and other help desk types. The shapes are create, persist, delete,
        /// get with and without obtainLock, lock, unlock, and Convert from an Info type.
        /// </summary>
        public virtual void PreDeleteIncident(DBSession session, Incident o) { }
        public virtual void PostDeleteIncident(DBSession session, Incident o) { }
        /// <summary>
        /// Ids are typed object, so an int id arrives boxed. An override comparing two ids should
        /// use Equals or unbox first, because == between two object references compares identity,
        /// not the number.
        /// </summary>
        public virtual void PreGetIncident(DBSession session, object id) { }
        public virtual void PostGetIncident(DBSession session, object id) { }
        /// <summary>
        /// This is the obtainLock overload. The example program reloads its incident with true
        /// before adding a note, and later reads it back without the flag, in the shape of the pair
        /// above.
        /// </summary>
        public virtual void PreGetIncident(DBSession session, object id, bool obtainLock) { }
        public virtual void PostGetIncident(DBSession session, object id, bool obtainLock) { }
        /// <summary>
        /// The lock and unlock hooks receive the object itself, named lockableObject, rather than
        /// an id.
        /// </summary>
        public virtual void PreLockIncident(DBSession session, Incident lockableObject) { }
        public virtual void PostLockIncident(DBSession session, Incident lockableObject) { }
        public virtual void PreUnlockIncident(DBSession session, Incident lockableObject) { }
        public virtual void PostUnlockIncident(DBSession session, Incident lockableObject) { }
        /// <summary>
        /// PreConvert and PostConvert are overloaded across many Info types in this class and told
        /// apart only by the type of info. Overriding the IncidentInfo one leaves all the others as
        /// no-ops.
        /// </summary>
        public virtual void PreConvert(DBSession session, IncidentInfo info) { }
        public virtual void PostConvert(DBSession session, IncidentInfo info) { }
        /// <summary>
        /// The count and find hooks for assignments take the incident id; the count or list
        /// produced is not passed back.
        /// </summary>
        public virtual void PreGetAssignmentsCount(DBSession session, int incidentId) { }
        public virtual void PostGetAssignmentsCount(DBSession session, int incidentId) { }
        public virtual void PreGetOpenAssignmentsCount(DBSession session, int incidentId) { }
        public virtual void PostGetOpenAssignmentsCount(DBSession session, int incidentId) { }
        public virtual void PreFindOpenAssignments(DBSession session, int incidentId) { }
        public virtual void PostFindOpenAssignments(DBSession session, int incidentId) { }
        /// <summary>
        /// This pair names its id parentId rather than incidentId.
        /// </summary>
        public virtual void PreFindAssignmentSummaries(DBSession session, int parentId) { }
        public virtual void PostFindAssignmentSummaries(DBSession session, int parentId) { }
        /// <summary>
        /// The assignment data access hooks follow the same delete, get, lock, info, unlock and
        /// convert shapes as the incident ones above.
        /// </summary>
        public virtual void PreDeleteAssignment(DBSession session, Assignment o) { }
        public virtual void PostDeleteAssignment(DBSession session, Assignment o) { }
        public virtual void PreGetAssignment(DBSession session, object id) { }
        public virtual void PostGetAssignment(DBSession session, object id) { }
        public virtual void PreGetAssignment(DBSession session, object id, bool obtainLock) { }
        public virtual void PostGetAssignment(DBSession session, object id, bool obtainLock) { }
        public virtual void PreLockAssignment(DBSession session, Assignment lockableObject) { }
        public virtual void PostLockAssignment(DBSession session, Assignment lockableObject) { }
        public virtual void PreGetAssignmentInfo(DBSession session, object id) { }
        public virtual void PostGetAssignmentInfo(DBSession session, object id) { }
        public virtual void PreUnlockAssignment(DBSession session, Assignment lockableObject) { }
        public virtual void PostUnlockAssignment(DBSession session, Assignment lockableObject) { }
        public virtual void PreConvert(DBSession session, AssignmentInfo info) { }
        public virtual void PostConvert(DBSession session, AssignmentInfo info) { }
        /// <summary>
        /// FindAllAssignments and FindAllAssignmentInfos both take the incident id but are separate
        /// pairs.
        /// </summary>
        public virtual void PreFindAllAssignments(DBSession session, int incidentId) { }
        public virtual void PostFindAllAssignments(DBSession session, int incidentId) { }
        public virtual void PreFindAllAssignmentInfos(DBSession session, int incidentId) { }
        public virtual void PostFindAllAssignmentInfos(DBSession session, int incidentId) { }
        /// <summary>
        /// The template hooks add Create and Persist pairs, which the incident and assignment
        /// groups above lack.
        /// </summary>
        public virtual void PreCreateIncidentTemplate(DBSession session, IncidentTemplate o) { }
        public virtual void PostCreateIncidentTemplate(DBSession session, IncidentTemplate o) { }
        public virtual void PrePersistIncidentTemplate(DBSession session, IncidentTemplate o) { }
        public virtual void PostPersistIncidentTemplate(DBSession session, IncidentTemplate o) { }
        public virtual void PreDeleteIncidentTemplate(DBSession session, IncidentTemplate o) { }
        public virtual void PostDeleteIncidentTemplate(DBSession session, IncidentTemplate o) { }
        public virtual void PreGetIncidentTemplate(DBSession session, object id) { }
        public virtual void PostGetIncidentTemplate(DBSession session, object id) { }
        public virtual void PreGetIncidentTemplate(DBSession session, object id, bool obtainLock) { }
        public virtual void PostGetIncidentTemplate(DBSession session, object id, bool obtainLock) { }
        public virtual void PreGetIncidentTemplateInfo(DBSession session, object id) { }
        public virtual void PostGetIncidentTemplateInfo(DBSession session, object id) { }
        public virtual void PreLockIncidentTemplate(DBSession session, IncidentTemplate lockableObject) { }
        public virtual void PostLockIncidentTemplate(DBSession session, IncidentTemplate lockableObject) { }
        public virtual void PreUnlockIncidentTemplate(DBSession session, IncidentTemplate lockableObject) { }
        public virtual void PostUnlockIncidentTemplate(DBSession session, IncidentTemplate lockableObject) { }
        /// <summary>
        /// The template conversion hooks are named ConvertTemplate rather than Convert and are
        /// overloaded on IncidentTemplateInfo and AssignmentTemplateInfo.
        /// </summary>
        public virtual void PreConvertTemplate(DBSession session, IncidentTemplateInfo info) { }
        public virtual void PostConvertTemplate(DBSession session, IncidentTemplateInfo info) { }
        public virtual void PreGetAllIncidentTemplates(DBSession session) { }
        public virtual void PostGetAllIncidentTemplates(DBSession session) { }
        public virtual void PreGetAllIncidentTemplateInfos(DBSession session) { }
        public virtual void PostGetAllIncidentTemplateInfos(DBSession session) { }
        /// <summary>
        /// The assignment template hooks mirror most of the incident template set.
        /// </summary>
        public virtual void PreCreateAssignmentTemplate(DBSession session, AssignmentTemplate o) { }
        public virtual void PostCreateAssignmentTemplate(DBSession session, AssignmentTemplate o) { }
        public virtual void PrePersistAssignmentTemplate(DBSession session, AssignmentTemplate o) { }
        public virtual void PostPersistAssignmentTemplate(DBSession session, AssignmentTemplate o) { }
        public virtual void PreDeleteAssignmentTemplate(DBSession session, AssignmentTemplate o) { }
        public virtual void PostDeleteAssignmentTemplate(DBSession session, AssignmentTemplate o) { }
        public virtual void PreGetAssignmentTemplate(DBSession session, object id) { }
        public virtual void PostGetAssignmentTemplate(DBSession session, object id) { }
        public virtual void PreGetAssignmentTemplate(DBSession session, object id, bool obtainLock) { }
        public virtual void PostGetAssignmentTemplate(DBSession session, object id, bool obtainLock) { }
        public virtual void PreLockAssignmentTemplate(DBSession session, AssignmentTemplate lockableObject) { }
        public virtual void PostLockAssignmentTemplate(DBSession session, AssignmentTemplate lockableObject) { }
        public virtual void PreUnlockAssignmentTemplate(DBSession session, AssignmentTemplate lockableObject) { }
        public virtual void PostUnlockAssignmentTemplate(DBSession session, AssignmentTemplate lockableObject) { }
        public virtual void PreConvertTemplate(DBSession session, AssignmentTemplateInfo info) { }
        public virtual void PostConvertTemplate(DBSession session, AssignmentTemplateInfo info) { }
        public virtual void PreGetAllAssignmentTemplates(DBSession session) { }
        public virtual void PostGetAllAssignmentTemplates(DBSession session) { }
        public virtual void PreGetAllAssignmentTemplateInfos(DBSession session) { }
        public virtual void PostGetAllAssignmentTemplateInfos(DBSession session) { }
        /// <summary>
        /// These lookups are keyed by the incident template id.
        /// </summary>
        public virtual void PreFindAllAssignmentTemplates(DBSession session, int incidentTemplateId) { }
        public virtual void PostFindAllAssignmentTemplates(DBSession session, int incidentTemplateId) { }
        public virtual void PreGetAssignmentTemplateCount(DBSession session, int incidentTemplateId) { }
        public virtual void PostGetAssignmentTemplateCount(DBSession session, int incidentTemplateId) { }
        public virtual void PreGetOpenAssignmentTemplateCount(DBSession session, int incidentTemplateId) { }
        public virtual void PostGetOpenAssignmentTemplateCount(DBSession session, int incidentTemplateId) { }
        /// <summary>
        /// Single-id hooks take an object id and batch hooks an IdCollection; the single and batch
        /// forms are distinct overrides.
        /// </summary>
        public virtual void PreGetWorkOrderInfo(DBSession session, object id) { }
        public virtual void PostGetWorkOrderInfo(DBSession session, object id) { }
        public virtual void PreGetWorkOrderInfos(DBSession session, IdCollection ids) { }
        public virtual void PostGetWorkOrderInfos(DBSession session, IdCollection ids) { }
        public virtual void PreConvert(DBSession session, WorkOrderInfo info) { }
        public virtual void PostConvert(DBSession session, WorkOrderInfo info) { }
        public virtual void PreLockWorkOrder(DBSession session, WorkOrder lockableObject) { }
        public virtual void PostLockWorkOrder(DBSession session, WorkOrder lockableObject) { }
        public virtual void PreUnlockWorkOrder(DBSession session, WorkOrder lockableObject) { }
        public virtual void PostUnlockWorkOrder(DBSession session, WorkOrder lockableObject) { }
        public virtual void PreGetAssignmentsForIncidentList(DBSession session, IdCollection ids) { }
        public virtual void PostGetAssignmentsForIncidentList(DBSession session, IdCollection ids) { }
        public virtual void PreGetAssignmentsForTemplateList(DBSession session, IdCollection ids) { }
        public virtual void PostGetAssignmentsForTemplateList(DBSession session, IdCollection ids) { }
        /// <summary>
        /// Batch lock and unlock take an IdCollection, unlike the single-object LockWorkOrder and
        /// UnlockWorkOrder hooks above.
        /// </summary>
        public virtual void PreBatchUnlockWorkOrders(DBSession session, IdCollection ids) { }
        public virtual void PostBatchUnlockWorkOrders(DBSession session, IdCollection ids) { }
        public virtual void PreBatchLockWorkOrders(DBSession session, IdCollection ids) { }
        public virtual void PostBatchLockWorkOrders(DBSession session, IdCollection ids) { }
        /// <summary>
        /// Permission hooks come as a pair for a single object id and a pair for a batch
        /// IdCollection.
        /// </summary>
        public virtual void PreGetWorkOrderPermission(DBSession session, object id) { }
        public virtual void PostGetWorkOrderPermission(DBSession session, object id) { }
        public virtual void PreGetWorkOrderPermissions(DBSession session, IdCollection ids) { }
        public virtual void PostGetWorkOrderPermissions(DBSession session, IdCollection ids) { }
        public virtual void PreGetWorkOrderStatus(DBSession session, object id) { }
        public virtual void PostGetWorkOrderStatus(DBSession session, object id) { }
        /// <summary>
        /// The example program fetches the closed status through the matching operation and passes
        /// it straight to CloseIncident.
        /// </summary>
        public virtual void PreGetClosedWorkOrderStatus(DBSession session) { }
        public virtual void PostGetClosedWorkOrderStatus(DBSession session) { }
        public virtual void PreGetOpenWorkOrderStatus(DBSession session) { }
        public virtual void PostGetOpenWorkOrderStatus(DBSession session) { }
        /// <summary>
        /// The work order type hooks cover create and persist with the object, GetAll in object and
        /// Info form, and per-id Info lookup.
        /// </summary>
        public virtual void PreCreateWorkOrderType(DBSession session, WorkOrderType o) { }
        public virtual void PostCreateWorkOrderType(DBSession session, WorkOrderType o) { }
        public virtual void PreGetAllWorkOrderTypes(DBSession session) { }
        public virtual void PostGetAllWorkOrderTypes(DBSession session) { }
        public virtual void PreGetAllWorkOrderTypeInfos(DBSession session) { }
        public virtual void PostGetAllWorkOrderTypeInfos(DBSession session) { }
        public virtual void PrePersistWorkOrderType(DBSession session, WorkOrderType o) { }
        public virtual void PostPersistWorkOrderType(DBSession session, WorkOrderType o) { }
        public virtual void PreConvert(DBSession session, WorkOrderTypeInfo info) { }
        public virtual void PostConvert(DBSession session, WorkOrderTypeInfo info) { }
        public virtual void PreGetWorkOrderTypeInfo(DBSession session, object id) { }
        public virtual void PostGetWorkOrderTypeInfo(DBSession session, object id) { }
        public virtual void PreGetAllTypes(DBSession session) { }
        public virtual void PostGetAllTypes(DBSession session) { }
        /// <summary>
        /// parent is typed object; the companion NullParent pair takes only the name.
        /// </summary>
        public virtual void PreFindWorkOrderTypesByNameAndParent(DBSession session, string name, object parent) { }
        public virtual void PostFindWorkOrderTypesByNameAndParent(DBSession session, string name, object parent) { }
        public virtual void PreFindWorkOrderTypesByNameAndNullParent(DBSession session, string name) { }
        public virtual void PostFindWorkOrderTypesByNameAndNullParent(DBSession session, string name) { }
        /// <summary>
        /// This GetWorkOrderType overload takes a name string, not an id.
        /// </summary>
        public virtual void PreGetWorkOrderType(DBSession session, string name) { }
        public virtual void PostGetWorkOrderType(DBSession session, string name) { }
        /// <summary>
        /// The solution hooks follow the create, persist, get, info, convert, get-all, lock and
        /// unlock pattern; the delete hooks for solutions appear earlier as DeleteSolution, with an
        /// id or a locked Solution.
        /// </summary>
        public virtual void PreCreateSolution(DBSession session, Solution o) { }
        public virtual void PostCreateSolution(DBSession session, Solution o) { }
        public virtual void PrePersistSolution(DBSession session, Solution o) { }
        public virtual void PostPersistSolution(DBSession session, Solution o) { }
        public virtual void PreGetSolution(DBSession session, object id) { }
        public virtual void PostGetSolution(DBSession session, object id) { }
        public virtual void PreGetSolution(DBSession session, object id, bool obtainLock) { }
        public virtual void PostGetSolution(DBSession session, object id, bool obtainLock) { }
        public virtual void PreGetSolutionInfo(DBSession session, object id) { }
        public virtual void PostGetSolutionInfo(DBSession session, object id) { }
        public virtual void PreConvert(DBSession session, SolutionInfo info) { }
        public virtual void PostConvert(DBSession session, SolutionInfo info) { }
        public virtual void PreGetAllSolutionInfos(DBSession session) { }
        public virtual void PostGetAllSolutionInfos(DBSession session) { }
        public virtual void PreGetAllSolutions(DBSession session) { }
        public virtual void PostGetAllSolutions(DBSession session) { }
        public virtual void PreLockSolution(DBSession session, Solution lockableObject) { }
        public virtual void PostLockSolution(DBSession session, Solution lockableObject) { }
        public virtual void PreUnlockSolution(DBSession session, Solution lockableObject) { }
        public virtual void PostUnlockSolution(DBSession session, Solution lockableObject) { }
        /// <summary>
        /// The SLA hooks have no lock or unlock pairs, and FindSlaByName takes a name string.
        /// </summary>
        public virtual void PreCreateServiceLevelAgreement(DBSession session, ServiceLevelAgreement o) { }
        public virtual void PostCreateServiceLevelAgreement(DBSession session, ServiceLevelAgreement o) { }
        public virtual void PrePersistServiceLevelAgreement(DBSession session, ServiceLevelAgreement o) { }
        public virtual void PostPersistServiceLevelAgreement(DBSession session, ServiceLevelAgreement o) { }
        public virtual void PreGetServiceLevelAgreement(DBSession session, object id) { }
        public virtual void PostGetServiceLevelAgreement(DBSession session, object id) { }
        public virtual void PreConvert(DBSession session, ServiceLevelAgreementInfo info) { }
        public virtual void PostConvert(DBSession session, ServiceLevelAgreementInfo info) { }
        public virtual void PreGetAllServiceLevelAgreements(DBSession session) { }
        public virtual void PostGetAllServiceLevelAgreements(DBSession session) { }
        public virtual void PreGetAllServiceLevelAgreementInfos(DBSession session) { }
        public virtual void PostGetAllServiceLevelAgreementInfos(DBSession session) { }
        public virtual void PreGetServiceLevelAgreementInfo(DBSession session, object id) { }
        public virtual void PostGetServiceLevelAgreementInfo(DBSession session, object id) { }
        public virtual void PreFindSlaByName(DBSession session, string slaName) { }
        public virtual void PostFindSlaByName(DBSession session, string slaName) { }
        /// <summary>
        /// The knowledge base type hooks include the obtainLock overload of get and a lock and
        /// unlock pair.
        /// </summary>
        public virtual void PreCreateKnowledgeBaseType(DBSession session, KnowledgeBaseType o) { }
        public virtual void PostCreateKnowledgeBaseType(DBSession session, KnowledgeBaseType o) { }
        public virtual void PrePersistKnowledgeBaseType(DBSession session, KnowledgeBaseType o) { }
        public virtual void PostPersistKnowledgeBaseType(DBSession session, KnowledgeBaseType o) { }
        public virtual void PreDeleteKnowledgeBaseType(DBSession session, KnowledgeBaseType o) { }
        public virtual void PostDeleteKnowledgeBaseType(DBSession session, KnowledgeBaseType o) { }
        public virtual void PreGetKnowledgeBaseType(DBSession session, object id) { }
        public virtual void PostGetKnowledgeBaseType(DBSession session, object id) { }
        public virtual void PreGetKnowledgeBaseType(DBSession session, object id, bool obtainLock) { }
        public virtual void PostGetKnowledgeBaseType(DBSession session, object id, bool obtainLock) { }
        public virtual void PreConvert(DBSession session, KnowledgeBaseTypeInfo info) { }
        public virtual void PostConvert(DBSession session, KnowledgeBaseTypeInfo info) { }
        public virtual void PreGetAllKnowledgeBaseTypes(DBSession session) { }
        public virtual void PostGetAllKnowledgeBaseTypes(DBSession session) { }
        public virtual void PreLockKnowledgeBaseType(DBSession session, KnowledgeBaseType lockableObject) { }
        public virtual void PostLockKnowledgeBaseType(DBSession session, KnowledgeBaseType lockableObject) { }
        public virtual void PreUnlockKnowledgeBaseType(DBSession session, KnowledgeBaseType lockableObject) { }
        public virtual void PostUnlockKnowledgeBaseType(DBSession session, KnowledgeBaseType lockableObject) { }
        /// <summary>
        /// The status hooks include GetAllWorkOrderStatusParents, which, like the other GetAll
        /// pairs, takes only the session.
        /// </summary>
        public virtual void PreCreateWorkOrderStatus(DBSession session, WorkOrderStatus o) { }
        public virtual void PostCreateWorkOrderStatus(DBSession session, WorkOrderStatus o) { }
        public virtual void PreGetAllWorkOrderStatuses(DBSession session) { }
        public virtual void PostGetAllWorkOrderStatuses(DBSession session) { }
        public virtual void PreGetAllWorkOrderStatusInfos(DBSession session) { }
        public virtual void PostGetAllWorkOrderStatusInfos(DBSession session) { }
        public virtual void PreGetAllWorkOrderStatusParents(DBSession session) { }
        public virtual void PostGetAllWorkOrderStatusParents(DBSession session) { }
        public virtual void PrePersistWorkOrderStatus(DBSession session, WorkOrderStatus o) { }
        public virtual void PostPersistWorkOrderStatus(DBSession session, WorkOrderStatus o) { }
        public virtual void PreDeleteWorkOrderStatus(DBSession session, WorkOrderStatus o) { }
        public virtual void PostDeleteWorkOrderStatus(DBSession session, WorkOrderStatus o) { }
        public virtual void PreConvert(DBSession session, WorkOrderStatusInfo info) { }
        public virtual void PostConvert(DBSession session, WorkOrderStatusInfo info) { }
        public virtual void PreGetWorkOrderStatusInfo(DBSession session, object id) { }
        public virtual void PostGetWorkOrderStatusInfo(DBSession session, object id) { }
        public virtual void PreFindWorkOrderStatusByName(DBSession session, string name) { }
        public virtual void PostFindWorkOrderStatusByName(DBSession session, string name) { }
        /// <summary>
        /// Lifecycle state has persist and get hooks; lifecycle and skill routing policies have
        /// get-by-id hooks, and lifecycle policies also have a GetAll pair.
        /// </summary>
        public virtual void PrePersistWorkOrderLifecycleState(DBSession session, WorkOrderLifecycleState o) { }
        public virtual void PostPersistWorkOrderLifecycleState(DBSession session, WorkOrderLifecycleState o) { }
        public virtual void PreGetWorkOrderLifecycleState(DBSession session, object id) { }
        public virtual void PostGetWorkOrderLifecycleState(DBSession session, object id) { }
        public virtual void PreGetWorkOrderLifecyclePolicy(DBSession session, object id) { }
        public virtual void PostGetWorkOrderLifecyclePolicy(DBSession session, object id) { }
        public virtual void PreGetAllWorkOrderLifecyclePolicies(DBSession session) { }
        public virtual void PostGetAllWorkOrderLifecyclePolicies(DBSession session) { }
        public virtual void PreGetSkillRoutingPolicy(DBSession session, object id) { }
        public virtual void PostGetSkillRoutingPolicy(DBSession session, object id) { }
        /// <summary>
        /// The auto log hooks cover all entries, or those of one work order by int id.
        /// </summary>
        public virtual void PreGetAllAutoLogEntries(DBSession session) { }
        public virtual void PostGetAllAutoLogEntries(DBSession session) { }
        public virtual void PreGetAllWorkOrderAutoLogEntries(DBSession session, int workOrderId) { }
        public virtual void PostGetAllWorkOrderAutoLogEntries(DBSession session, int workOrderId) { }
        /// <summary>
        /// Notes are accessed by a single object id or a batch IdCollection; GetQueuedMessageNotes
        /// takes only the session.
        /// </summary>
        public virtual void PreGetWorkOrderNote(DBSession session, object id) { }
        public virtual void PostGetWorkOrderNote(DBSession session, object id) { }
        public virtual void PreGetWorkOrderNotes(DBSession session, IdCollection ids) { }
        public virtual void PostGetWorkOrderNotes(DBSession session, IdCollection ids) { }
        public virtual void PreGetQueuedMessageNotes(DBSession session) { }
        public virtual void PostGetQueuedMessageNotes(DBSession session) { }
        /// <summary>
        /// These are the general note category hooks. The three specialised category kinds below
        /// each get a list, convert, info, get, find-by-name and delete pair.
        /// </summary>
        public virtual void PreCreateWorkOrderNoteCategory(DBSession session, WorkOrderNoteCategory o) { }
        public virtual void PostCreateWorkOrderNoteCategory(DBSession session, WorkOrderNoteCategory o) { }
        public virtual void PrePersistWorkOrderNoteCategory(DBSession session, WorkOrderNoteCategory o) { }
        public virtual void PostPersistWorkOrderNoteCategory(DBSession session, WorkOrderNoteCategory o) { }
        public virtual void PreGetAllWorkOrderNoteCategories(DBSession session) { }
        public virtual void PostGetAllWorkOrderNoteCategories(DBSession session) { }
        public virtual void PreGetWorkOrderNoteCategory(DBSession session, object id) { }
        public virtual void PostGetWorkOrderNoteCategory(DBSession session, object id) { }
        public virtual void PreConvert(DBSession session, WorkOrderNoteCategoryInfo info) { }
        public virtual void PostConvert(DBSession session, WorkOrderNoteCategoryInfo info) { }
        /// <summary>
        /// The name search passes its string as desc.
        /// </summary>
        public virtual void PreFindWorkOrderNoteCategoriesByName(DBSession session, string desc) { }
        public virtual void PostFindWorkOrderNoteCategoriesByName(DBSession session, string desc) { }
        public virtual void PreGetWorkOrderNoteCategoryInfo(DBSession session, object id) { }
        public virtual void PostGetWorkOrderNoteCategoryInfo(DBSession session, object id) { }
        public virtual void PreGetIssueDescriptionNoteCategories(DBSession session) { }
        public virtual void PostGetIssueDescriptionNoteCategories(DBSession session) { }
        public virtual void PreConvert(DBSession session, IssueDescriptionWorkOrderNoteCategoryInfo info) { }
        public virtual void PostConvert(DBSession session, IssueDescriptionWorkOrderNoteCategoryInfo info) { }
        public virtual void PreGetIssueDescriptionNoteCategoryInfo(DBSession session, object id) { }
        public virtual void PostGetIssueDescriptionNoteCategoryInfo(DBSession session, object id) { }
        public virtual void PreGetIssueDescriptionNoteCategory(DBSession session, object id) { }
        public virtual void PostGetIssueDescriptionNoteCategory(DBSession session, object id) { }
        public virtual void PreFindIssueDescriptionWorkOrderNoteCategoriesByName(DBSession session, string desc) { }
        public virtual void PostFindIssueDescriptionWorkOrderNoteCategoriesByName(DBSession session, string desc) { }
        public virtual void PreDeleteIssueDescriptionWorkOrderNoteCategory(DBSession session, IssueDescriptionWorkOrderNoteCategory o) { }
        public virtual void PostDeleteIssueDescriptionWorkOrderNoteCategory(DBSession session, IssueDescriptionWorkOrderNoteCategory o) { }
        public virtual void PreGetTechnicianNoteCategories(DBSession session) { }
        public virtual void PostGetTechnicianNoteCategories(DBSession session) { }
        public virtual void PreConvert(DBSession session, TechnicianWorkOrderNoteCategoryInfo info) { }
        public virtual void PostConvert(DBSession session, TechnicianWorkOrderNoteCategoryInfo info) { }
        public virtual void PreGetTechnicianNoteCategoryInfo(DBSession session, object id) { }
        public virtual void PostGetTechnicianNoteCategoryInfo(DBSession session, object id) { }
        public virtual void PreGetTechnicianNoteCategory(DBSession session, object id) { }
        public virtual void PostGetTechnicianNoteCategory(DBSession session, object id) { }
        public virtual void PreFindTechnicianWorkOrderNoteCategoriesByName(DBSession session, string desc) { }
        public virtual void PostFindTechnicianWorkOrderNoteCategoriesByName(DBSession session, string desc) { }
        public virtual void PreDeleteTechnicianWorkOrderNoteCategory(DBSession session, TechnicianWorkOrderNoteCategory o) { }
        public virtual void PostDeleteTechnicianWorkOrderNoteCategory(DBSession session, TechnicianWorkOrderNoteCategory o) { }
        public virtual void PreGetResolutionNoteCategories(DBSession session) { }
        public virtual void PostGetResolutionNoteCategories(DBSession session) { }
        public virtual void PreConvert(DBSession session, ResolutionWorkOrderNoteCategoryInfo info) { }
        public virtual void PostConvert(DBSession session, ResolutionWorkOrderNoteCategoryInfo info) { }
        public virtual void PreGetResolutionNoteCategoryInfo(DBSession session, object id) { }
        public virtual void PostGetResolutionNoteCategoryInfo(DBSession session, object id) { }
        public virtual void PreGetResolutionNoteCategory(DBSession session, object id) { }
        public virtual void PostGetResolutionNoteCategory(DBSession session, object id) { }
        public virtual void PreFindResolutionWorkOrderNoteCategoriesByName(DBSession session, string desc) { }
        public virtual void PostFindResolutionWorkOrderNoteCategoriesByName(DBSession session, string desc) { }
        public virtual void PreDeleteResolutionWorkOrderNoteCategory(DBSession session, ResolutionWorkOrderNoteCategory o) { }
        public virtual void PostDeleteResolutionWorkOrderNoteCategory(DBSession session, ResolutionWorkOrderNoteCategory o) { }
        public virtual void PreGetWorkOrderAssetInfo(DBSession session, object id) { }
        public virtual void PostGetWorkOrderAssetInfo(DBSession session, object id) { }
        /// <summary>
        /// The email monitor address hooks include two find pairs, one taking an email address
        /// string and one a display name string.
        /// </summary>
        public virtual void PreGetEmailMonitorAddress(DBSession session, object id) { }
        public virtual void PostGetEmailMonitorAddress(DBSession session, object id) { }
        public virtual void PreGetEmailMonitorAddressInfo(DBSession session, object id) { }
        public virtual void PostGetEmailMonitorAddressInfo(DBSession session, object id) { }
        public virtual void PreConvert(DBSession session, EmailMonitorAddressInfo info) { }
        public virtual void PostConvert(DBSession session, EmailMonitorAddressInfo info) { }
        public virtual void PrePersistEmailMonitorAddress(DBSession session, EmailMonitorAddress o) { }
        public virtual void PostPersistEmailMonitorAddress(DBSession session, EmailMonitorAddress o) { }
        public virtual void PreDeleteEmailMonitorAddress(DBSession session, EmailMonitorAddress o) { }
        public virtual void PostDeleteEmailMonitorAddress(DBSession session, EmailMonitorAddress o) { }
        public virtual void PreGetAllEmailMonitorAddresses(DBSession session) { }
        public virtual void PostGetAllEmailMonitorAddresses(DBSession session) { }
        public virtual void PreGetAllEmailMonitorAddressInfos(DBSession session) { }
        public virtual void PostGetAllEmailMonitorAddressInfos(DBSession session) { }
        public virtual void PreFindEmailMonitorAddressesByEmailAddress(DBSession session, string emailAddress) { }
        public virtual void PostFindEmailMonitorAddressesByEmailAddress(DBSession session, string emailAddress) { }
        public virtual void PreFindEmailMonitorAddressesByDisplayName(DBSession session, string name) { }
        public virtual void PostFindEmailMonitorAddressesByDisplayName(DBSession session, string name) { }
        /// <summary>
        /// Email request policies are looked up by id, by name, and as the enabled set with only
        /// the session.
        /// </summary>
        public virtual void PreGetEmailRequestPolicy(DBSession session, object id) { }
        public virtual void PostGetEmailRequestPolicy(DBSession session, object id) { }
        public virtual void PreFindEmailRequestPoliciesByName(DBSession session, string policyName) { }
        public virtual void PostFindEmailRequestPoliciesByName(DBSession session, string policyName) { }
        public virtual void PreFindAllEnabledEmailRequestPolicies(DBSession session) { }
        public virtual void PostFindAllEnabledEmailRequestPolicies(DBSession session) { }
        /// <summary>
        /// GetTemplate takes recipientType as a plain int, while the manual notification hooks
        /// earlier take the RecipientType type.
        /// </summary>
        public virtual void PreGetMasterSchedule(DBSession session) { }
        public virtual void PostGetMasterSchedule(DBSession session) { }
        public virtual void PreGetTemplate(DBSession session, string templateName, int recipientType) { }
        public virtual void PostGetTemplate(DBSession session, string templateName, int recipientType) { }
        /// <summary>
        /// The rules policy search takes two strings, context and name.
        /// </summary>
        public virtual void PreFindRulesPolicies(DBSession session, string context, string name) { }
        public virtual void PostFindRulesPolicies(DBSession session, string context, string name) { }
        public virtual void PreGetTaskBrowseViewCount(DBSession session) { }
        public virtual void PostGetTaskBrowseViewCount(DBSession session) { }
        /// <summary>
        /// The browse view hooks receive the raw parameters and orders lists plus pageSize and
        /// pageNum. The lists are non-generic IList, so a hook reading them must cast each element.
        /// </summary>
        public virtual void PreGetTaskBrowseViews(DBSession session, IList parameters, IList orders, int pageSize, int pageNum) { }
        public virtual void PostGetTaskBrowseViews(DBSession session, IList parameters, IList orders, int pageSize, int pageNum) { }
        /// <summary>
        /// The work order schedule hooks cover get by id, delete and persist with the object, and
        /// the enabled set with just the session.
        /// </summary>
        public virtual void PreGetWorkOrderSchedule(DBSession session, object id) { }
        public virtual void PostGetWorkOrderSchedule(DBSession session, object id) { }
        public virtual void PreDeleteWorkOrderSchedule(DBSession session, WorkOrderSchedule o) { }
        public virtual void PostDeleteWorkOrderSchedule(DBSession session, WorkOrderSchedule o) { }
        public virtual void PrePersistWorkOrderSchedule(DBSession session, WorkOrderSchedule o) { }
        public virtual void PostPersistWorkOrderSchedule(DBSession session, WorkOrderSchedule o) { }
        public virtual void PreGetAllEnabledWorkOrderSchedules(DBSession session) { }
        public virtual void PostGetAllEnabledWorkOrderSchedules(DBSession session) { }
    }
}
