/*
 * Declares the help desk component's contract as one abstract class. Its static members hold a
 * shared logging category and give access to the "HelpDesk" configuration section and to the
 * component's configuration objects. Its abstract members cover the five life-cycle hooks and the
 * operations on work orders, incidents, assignments, templates, solutions, knowledge base topics,
 * policies, notes, email monitoring and schedules. None of the static configuration members caches
 * anything: each read goes back to SystemSettings or to a Load method. Most operations take a
 * DBSession first, so they run inside a session the caller supplies. A few, such as
 * SearchKnowledgeBase and StopAndWaitForMailMonitorToCompleteIfRunning, take no session.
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
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.FileStorage;
using BrariVan.Core.Search;
using BrariVan.Framework.Component;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Business.HelpDesk
{
    /// <summary>
    /// The help desk component as its callers see it. HelpDeskFactory hands out a HelpDeskLocal; HelpDeskLocal,
    /// HelpDeskInterceptor and HelpDeskImpl each implement every operation.
    /// </summary>
    public abstract class HelpDesk : IDisposable
    {
        /// <summary>Name of the component's section in system.config (also read by HelpDesk.Configuration).</summary>
        internal const string ConfigurationSectionName = "HelpDesk";

        /// <summary>
        /// Created once, when the HelpDesk type is initialised, and shared by every instance of
        /// every deriving class. All of them therefore log under the single category named
        /// "HelpDesk".
        /// </summary>
        private static readonly LoggingCategory _serviceLoggingCategory = new LoggingCategory("HelpDesk");

        /// <summary>
        /// Protected, so only HelpDesk and the classes deriving from it can reach the category.
        /// Static, so static code in those classes can use it as well.
        /// </summary>
        protected static LoggingCategory ServiceLoggingCategory
        {
            get { return _serviceLoggingCategory; }
        }

        /// <summary>
        /// The "HelpDesk" section of system.config (WorkOrderCopyRangeMax, NumberOfWorkOrdersForBatchOperation).
        /// Read again on each access, so a reinitialised HelpDeskImpl sees the current file.
        /// </summary>
        public static ConfigurationSection Configuration
        {
            get { return SystemSettings.GetSection(ConfigurationSectionName); }
        }

        /// <summary>
        /// The component's configuration objects, reached as HelpDesk.ConfigurationManager.X (and, unqualified,
        /// from the classes deriving from HelpDesk).
        /// </summary>
        public static class ConfigurationManager
        {
            public static DeploymentSpecification DeploymentSpec
            {
                // Each read calls DeploymentSpecification.Load again. Whether two reads return the
                // same instance is up to Load, so a caller that needs several values from one
                // specification should keep the returned object.
                get { return DeploymentSpecification.Load(); }
            }

            public static EmailMonitorSettingsConfiguration EmailMonitorConfiguration
            {
                // The name is qualified from global:: because, inside this nested class, the plain
                // name ConfigurationManager means the nested class itself. Written that way,
                // ConfigurationManager.EmailMonitorConfiguration would call this same getter and
                // recurse until the stack overflowed. The full path reaches the namespace-level
                // ConfigurationManager instead.
                get { return global::BrariVan.Business.HelpDesk.ConfigurationManager.EmailMonitorConfiguration; }
            }

            public static NotesConfiguration NotesConfiguration
            {
                // The property has the same name as its type. C# lets a member access on such a
                // name bind to the type, so NotesConfiguration.Load() can reach a static Load on
                // NotesConfiguration without reading this property again. As with DeploymentSpec,
                // every read loads again.
                get { return NotesConfiguration.Load(); }
            }
        }

        /// <summary>
        /// Abstract in both directions, so each implementing class decides where the observer is
        /// kept and whether setting it has side effects.
        /// </summary>
        public abstract AbstractHelpDeskObserver Observer { get; set; }

        public abstract string Host { get; set; }

        /// <summary>
        /// Declared as an int, whereas InstanceInformation stores Port as a string. An
        /// implementation of GetInstanceInformation therefore has to format this value, for example
        /// 8080 becomes "8080", before passing it on.
        /// </summary>
        public abstract int Port { get; set; }

        /// <summary>
        /// InstanceInformation takes ten strings and keeps them unchanged. Its ToString joins
        /// ComponentName, ImplementationClass, InstanceType, Version and Host.
        /// </summary>
        public abstract InstanceInformation GetInstanceInformation();

        /// <summary>
        /// Abstract, so a using block around the HelpDesk handed out by HelpDeskFactory runs
        /// whatever HelpDeskLocal's Dispose does. The base class holds no resources of its own.
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// These five hooks match IComponentImpl's life-cycle methods one for one. HelpDesk does
        /// not itself declare IComponentImpl, though, and has no CreationStrategyType. The
        /// initialisation data is passed through untyped, as object.
        /// </summary>
        public abstract void OnInit(object initData);

        public abstract void OnReinit(object initData);

        public abstract void OnRegister();

        public abstract void OnDispose();

        public abstract void OnRelease();

        /// <summary>
        /// The lockWorkOrder flag chooses, per call, whether the work order is loaded with a lock.
        /// The two-argument overload below leaves that choice to the implementation.
        /// </summary>
        public abstract WorkOrder GetWorkOrder(DBSession session, int workOrderId, bool lockWorkOrder);
        public abstract WorkOrder GetWorkOrder(DBSession session, int workOrderId);
        /// <summary>
        /// Takes no DBSession, unlike most operations. The three-argument overload adds
        /// useMetadataDefaultValues; this overload leaves that choice to the implementation.
        /// </summary>
        public abstract WorkOrder BuildWorkOrder(WorkOrder workOrder, TechnicianInfo technicianInfo);
        public abstract WorkOrder BuildWorkOrder(WorkOrder workOrder, TechnicianInfo technicianInfo, bool useMetadataDefaultValues);
        /// <summary>
        /// Reports through its bool whether a status matching the localized name was applied to the
        /// work order.
        /// </summary>
        public abstract bool TrySetWorkOrderStatusByLocalizedName(DBSession session, WorkOrder workOrder, string localizedStatusName);
        /// <summary>
        /// The parameter name asks for a work order that is already locked, for example one
        /// returned by GetWorkOrder with lockWorkOrder true, or one passed to LockWorkOrder. The
        /// next overload omits the change management policy.
        /// </summary>
        public abstract void PersistWorkOrder(DBSession session, WorkOrder lockedWorkOrder, ChangeManagementPolicy changeManagementPolicy);
        public abstract void PersistWorkOrder(DBSession session, WorkOrder lockedWorkOrder);
        public abstract void DeleteWorkOrderType(DBSession dbSession, WorkOrderType workOrderType);
        /// <summary>
        /// Only this object-based overload accepts per-work-order change management policies. The
        /// id-based overload below has no such parameter. C# requires both out values to be
        /// assigned on every normal return, including a false one.
        /// </summary>
        public abstract bool TryCopyWorkOrder(DBSession session, WorkOrder sourceWorkOrder, int numberOfCopies, bool copyAssignments, bool copyAttachments, ChangeManagementPoliciesByWorkOrder changeManagementPoliciesByWorkOrder, out IdCollection newWorkOrderIds, out CopyWorkOrderResult copyWorkOrderResult);
        public abstract bool TryCopyWorkOrder(DBSession session, int workOrderId, int numberOfCopies, bool copyAssignments, bool copyAttachments, out IdCollection newWorkOrderIds, out CopyWorkOrderResult copyWorkOrderResult);
        /// <summary>
        /// The result comes back through outcome rather than as a return value, so a caller must
        /// inspect outcome to learn what was deleted.
        /// </summary>
        public abstract void DeleteWorkOrders(DBSession session, IdCollection workOrderIds, out DeleteWorkOrdersOutcome outcome);
        /// <summary>
        /// When acquireLockFirst is set, the ids that could not be locked are reported back through
        /// failedToLockIds. Callers can compare that list with workOrderIdsToDelete.
        /// </summary>
        public abstract void DeleteWorkOrdersInBatch(DBSession session, IdCollection workOrderIdsToDelete, bool acquireLockFirst, out IdCollection failedToLockIds);
        /// <summary>
        /// Takes only an assignment id and returns an Incident. Compare
        /// CreateIncidentFromAssignment, which takes an assignment that is already locked.
        /// </summary>
        public abstract Incident PromoteAssignment(DBSession session, int assignmentId);
        public abstract bool IsLastOpenAssignment(DBSession session, Assignment assignment);
        /// <summary>
        /// One of the few operations with no DBSession parameter. The result is the id list of the
        /// parent incident's open assignments.
        /// </summary>
        public abstract IdCollection GetAllOpenAssignmentIds(int parentIncidentId);
        /// <summary>
        /// The four ChangeWorkOrderStatus overloads form a two-by-two set. The work order comes
        /// either as a locked object or as an id, and the actor comes either as a Technician or as
        /// a TechnicianInfo. The completion date is nullable, so a caller can omit it.
        /// </summary>
        public abstract void ChangeWorkOrderStatus(DBSession session, WorkOrder lockedWorkOrder, Technician technician, WorkOrderStatus newStatus, WorkOrderNote note, DateTime? enteredCompletionDate);
        public abstract void ChangeWorkOrderStatus(DBSession session, int workOrderId, Technician technician, WorkOrderStatus newStatus, WorkOrderNote note, DateTime? enteredCompletionDate);
        public abstract void ChangeWorkOrderStatus(DBSession session, WorkOrder lockedWorkOrder, TechnicianInfo technicianInfo, WorkOrderStatus newStatus, WorkOrderNote note, DateTime? enteredCompletionDate);
        public abstract void ChangeWorkOrderStatus(DBSession session, int workOrderId, TechnicianInfo technicianInfo, WorkOrderStatus newStatus, WorkOrderNote note, DateTime? enteredCompletionDate);
        /// <summary>
        /// CloseIncident and CloseAssignment repeat the same two-by-two overload pattern as
        /// ChangeWorkOrderStatus, with the status, optional completion date and note passed
        /// through.
        /// </summary>
        public abstract void CloseIncident(DBSession session, Incident lockedIncident, WorkOrderStatus status, DateTime? enteredCompletionDate, Technician technician, WorkOrderNote note);
        public abstract void CloseIncident(DBSession session, int incidentId, WorkOrderStatus status, DateTime? enteredCompletionDate, Technician technician, WorkOrderNote note);
        public abstract void CloseIncident(DBSession session, Incident lockedIncident, WorkOrderStatus status, DateTime? enteredCompletionDate, TechnicianInfo technicianInfo, WorkOrderNote note);
        public abstract void CloseIncident(DBSession session, int incidentId, WorkOrderStatus status, DateTime? enteredCompletionDate, TechnicianInfo technicianInfo, WorkOrderNote note);
        /// <summary>
        /// The closeParent flag lets one call also close the assignment's parent incident. It
        /// exists only on the assignment overloads.
        /// </summary>
        public abstract void CloseAssignment(DBSession session, Assignment lockedAssignment, WorkOrderStatus status, DateTime? enteredCompletionDate, Technician technician, WorkOrderNote note, bool closeParent);
        public abstract void CloseAssignment(DBSession session, int assignmentId, WorkOrderStatus status, DateTime? enteredCompletionDate, Technician technician, WorkOrderNote note, bool closeParent);
        public abstract void CloseAssignment(DBSession session, Assignment lockedAssignment, WorkOrderStatus status, DateTime? enteredCompletionDate, TechnicianInfo technicianInfo, WorkOrderNote note, bool closeParent);
        public abstract void CloseAssignment(DBSession session, int assignmentId, WorkOrderStatus status, DateTime? enteredCompletionDate, TechnicianInfo technicianInfo, WorkOrderNote note, bool closeParent);
        /// <summary>
        /// The reopenAssignments flag extends the reopen to the incident's assignments.
        /// ReopenAssignment below has no counterpart flag for the parent.
        /// </summary>
        public abstract void ReopenIncident(DBSession session, Incident lockedIncident, WorkOrderStatus status, WorkOrderNote note, bool reopenAssignments);
        public abstract void ReopenIncident(DBSession session, int incidentId, WorkOrderStatus status, WorkOrderNote note, bool reopenAssignments);
        public abstract void ReopenAssignment(DBSession session, Assignment lockedAssignment, WorkOrderStatus status, WorkOrderNote note);
        public abstract void ReopenAssignment(DBSession session, int assignmentId, WorkOrderStatus status, WorkOrderNote note);
        /// <summary>
        /// Returns a text summary for the target incident. It can be shown before AssignToIncident,
        /// which takes several work order ids at once and returns an AssignToIncidentResult.
        /// </summary>
        public abstract string GetAssignToIncidentSummary(DBSession session, int incidentId);
        public abstract AssignToIncidentResult AssignToIncident(DBSession session, IdCollection workOrderIds, int parentIncidentId, TechnicianInfo technicianInfo);
        /// <summary>
        /// ConvertIncidentToAssignment and CreateIncidentFromAssignment move a work order between
        /// the incident and assignment forms. Each takes the source object in locked form.
        /// </summary>
        public abstract Assignment ConvertIncidentToAssignment(DBSession session, Incident lockedIncident, Incident parentIncident);
        public abstract Incident CreateIncidentFromAssignment(DBSession session, Assignment lockedAssignment);
        /// <summary>
        /// Takes no session; only the parent incident is given.
        /// </summary>
        public abstract Assignment BuildAssignment(Incident parentIncident);
        /// <summary>
        /// When applyAllTemplateFields is false, the implementation decides which template fields
        /// are applied.
        /// </summary>
        public abstract void ApplyIncidentTemplate(DBSession session, Incident lockedIncident, IncidentTemplate incidentTemplate, TechnicianInfo loggedInTechnician, bool applyAllTemplateFields);
        public abstract void PersistPendingAssignments(DBSession session, Incident lockedIncident);
        /// <summary>
        /// Billing can be calculated either from just the policy fields or from a locked WorkOrder.
        /// Many of the Handle overloads below follow the same two-form pattern.
        /// </summary>
        public abstract void CalculateBilling(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields);
        public abstract void CalculateBilling(DBSession session, WorkOrder lockedWorkOrder);
        /// <summary>
        /// The solution can be given by id or as a locked object.
        /// </summary>
        public abstract void DeleteSolution(DBSession session, int solutionId);
        public abstract void DeleteSolution(DBSession session, Solution lockedSolution);
        /// <summary>
        /// Each Handle…Changed pair accepts either a whole WorkOrder or only an
        /// IWorkOrderPolicyFields. A caller holding just the policy fields can therefore trigger
        /// the same handling.
        /// </summary>
        public abstract void HandleWorkOrderRequestorChanged(DBSession session, WorkOrder workOrder);
        public abstract void HandleWorkOrderRequestorChanged(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields);
        /// <summary>
        /// Only a WorkOrder form exists for this handler and for the hours and assignment billing
        /// handlers below.
        /// </summary>
        public abstract void HandleAssignedTechnicianChanged(DBSession session, WorkOrder workOrder);
        public abstract void HandleHoursChange(DBSession session, WorkOrder workOrder);
        public abstract void HandleAssignmentBillingChanged(DBSession session, WorkOrder workOrder);
        public abstract void HandleWorkOrderAssetChanged(DBSession session, WorkOrder workOrder);
        public abstract void HandleWorkOrderAssetChanged(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields);
        /// <summary>
        /// The caller passes in the department and department-number lookup collections alongside
        /// the new department, so the handler is given both lists.
        /// </summary>
        public abstract void HandleWorkOrderDepartmentChanged(DBSession session, WorkOrder workOrder, DepartmentInfo department, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos);
        public abstract void HandleWorkOrderDepartmentChanged(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields, DepartmentInfo department, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos);
        public abstract void HandleWorkOrderDepartmentNumberChanged(DBSession session, WorkOrder workOrder, DepartmentNumberInfo departmentNumberInfo, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos);
        public abstract void HandleWorkOrderDepartmentNumberChanged(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields, DepartmentNumberInfo departmentNumberInfo, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos);
        public abstract void HandlePriorityChanged(DBSession dbSession, WorkOrder workOrder);
        public abstract void HandlePriorityChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields);
        public abstract void HandleLocationChanged(DBSession dbSession, WorkOrder workOrder);
        public abstract void HandleLocationChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields);
        public abstract void HandleTypeChanged(DBSession dbSession, WorkOrder workOrder);
        public abstract void HandleTypeChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields);
        public abstract void HandleSubTypeChanged(DBSession dbSession, WorkOrder workOrder);
        public abstract void HandleSubTypeChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields);
        public abstract void HandleCategoryChanged(DBSession dbSession, WorkOrder workOrder);
        public abstract void HandleCategoryChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields);
        public abstract void HandleExpectedCompletionDateChanged(DBSession dbSession, WorkOrder workOrder);
        public abstract void HandleExpectedCompletionDateChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields);
        /// <summary>
        /// A general counterpart to the field-specific handlers above, again in WorkOrder and
        /// IWorkOrderPolicyFields forms.
        /// </summary>
        public abstract void HandlePolicyMatchingCriteriaChanged(DBSession dbSession, WorkOrder workOrder);
        public abstract void HandlePolicyMatchingCriteriaChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields);
        /// <summary>
        /// ExecuteWorkOrderLifecyclePolicy and ExecuteSkillRoutingPolicy take the whole WorkOrder;
        /// neither has an IWorkOrderPolicyFields overload.
        /// </summary>
        public abstract void ExecuteWorkOrderLifecyclePolicy(DBSession dbSession, WorkOrder workOrder);
        public abstract void ExecuteSkillRoutingPolicy(DBSession dbSession, WorkOrder workOrder);
        public abstract void RefreshWorkOrderNotes(DBSession dbSession, WorkOrder workOrder);
        public abstract bool IsValidTypeCombination(DBSession dbSession, WorkOrder workOrder);
        /// <summary>
        /// Builds a Message from a template for the given email note. GetManualNotificationTemplate
        /// below selects a template by recipient type.
        /// </summary>
        public abstract Message BuildManualNotificationMessageFromTemplate(DBSession session, WorkOrder workOrder, EmailMessageWorkOrderNote note);
        public abstract Template GetManualNotificationTemplate(DBSession session, RecipientType recipientType);
        public abstract void SendWorkOrderMessageNoteNotification(DBSession session, EmailMessageWorkOrderNote note);
        /// <summary>
        /// Search is done in two steps. SearchHelpDesk returns a SearchHandler, and
        /// GetHelpDeskSearchResults turns that handler into a DataSet. The incident and solution
        /// searches follow the same pattern.
        /// </summary>
        public abstract SearchHandler SearchHelpDesk(DBSession session, string searchTerms);
        public abstract DataSet GetHelpDeskSearchResults(DBSession session, SearchHandler searchHandler);
        public abstract SearchHandler SearchIncidents(DBSession session, string searchTerms);
        public abstract DataSet GetIncidentSearchResults(DBSession session, SearchHandler searchHandler);
        public abstract SearchHandler SearchSolutions(DBSession session, string searchTerms);
        public abstract DataSet GetSolutionSearchResults(DBSession session, SearchHandler searchHandler);
        /// <summary>
        /// Takes a SearchHandler like GetSolutionSearchResults but is a separate operation, for
        /// end-user results.
        /// </summary>
        public abstract DataSet GetEndUserSolutionSearchResults(DBSession session, SearchHandler searchHandler);
        /// <summary>
        /// Works on a whole topic and reports success with a bool.
        /// </summary>
        public abstract bool DeleteTopicsInBatch(DBSession dbSession, KnowledgeBaseType topic);
        /// <summary>
        /// Lists a topic's child topics and solutions as two separate id collections through out
        /// parameters. The bool tells whether the enumeration succeeded.
        /// </summary>
        public abstract bool EnumerateTopicsChildren(DBSession dbSession, KnowledgeBaseType topic, out IdCollection topics, out IdCollection solutions);
        /// <summary>
        /// The topic form returns a bool. The single-solution form below returns nothing.
        /// </summary>
        public abstract bool SetSolutionStateForTopic(DBSession dbSession, int topicId, SolutionStateType solutionStateType);
        public abstract void SetSolutionState(DBSession dbSession, int solutionId, SolutionStateType solutionStateType);
        /// <summary>
        /// Each manual message operation takes both the WorkOrder and a RequestForChange.
        /// </summary>
        public abstract void SendRequestorManualEmail(DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange);
        public abstract void SendTechnicianManualEmail(DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange);
        public abstract void SendTechnicianManualTextMessage(DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange);
        /// <summary>
        /// Attachments are addressed by owner id and attachment name, and their contents travel as
        /// FileContent.
        /// </summary>
        public abstract void AddWorkOrderAttachment(DBSession dbSession, int workOrderId, string attachmentName, FileContent fileContent);
        public abstract FileContent GetWorkOrderAttachment(DBSession dbSession, int workOrderId, string attachmentName);
        public abstract FileContent GetSolutionAttachment(DBSession dbSession, int solutionId, string attachmentName);
        /// <summary>
        /// Takes no session, only the incident and its assignments.
        /// </summary>
        public abstract void StoreAttachmentsFromTemplate(Incident incident, AssignmentCollection assignments);
        /// <summary>
        /// Lifecycle, skill routing and email request policies each have a Persist and Delete pair
        /// taking the policy object.
        /// </summary>
        public abstract void PersistWorkOrderLifecyclePolicy(DBSession dbSession, WorkOrderLifecyclePolicy workOrderLifecyclePolicy);
        public abstract void DeleteWorkOrderLifecyclePolicy(DBSession dbSession, WorkOrderLifecyclePolicy workOrderLifecyclePolicy);
        public abstract void PersistSkillRoutingPolicy(DBSession dbSession, SkillRoutingPolicy skillRoutingPolicy);
        public abstract void DeleteSkillRoutingPolicy(DBSession dbSession, SkillRoutingPolicy skillRoutingPolicy);
        /// <summary>
        /// Routing criteria are passed as plain strings. The matched technician comes back through
        /// the out parameter, and the bool tells whether one was found.
        /// </summary>
        public abstract bool TryGetSkillRoutingTechnician(DBSession dbSession, string requestor, string department, string location, string type, string subType, string category, string priority, out string skillRoutingTechnician);
        /// <summary>
        /// Takes the same seven criteria plus the work order's routing state: whether it is new and
        /// unsaved, whether routing has already run, the last routed technician and the assigned
        /// technician. From these it decides whether to apply routing and names the new technician.
        /// </summary>
        public abstract bool ShouldApplySkillRoutingPolicy(DBSession dbSession, string requestor, string department, string location, string type, string subType, string category, string priority, bool isWorkOrderNewAndUnsaved, bool hasSkillRoutingExecuted, string lastSkillRoutingTechnician, string assignedTechnician, out string newSkillRoutingTechnician);
        /// <summary>
        /// Nullable, so a caller must handle a null rate for a technician.
        /// </summary>
        public abstract double? GetTechnicianRate(DBSession session, TechnicianInfo technicianInfo);
        /// <summary>
        /// On a match, the conflicting policy is returned through duplicatePolicy.
        /// IsDuplicatePolicyName below checks only the name.
        /// </summary>
        public abstract bool IsDuplicatePolicyCriteria(DBSession dbSession, RulesPolicy policy, out RulesPolicy duplicatePolicy);
        public abstract bool IsDuplicatePolicyName(DBSession dbSession, RulesPolicy policy);
        /// <summary>
        /// Takes no session and returns untyped results; compare the session-taking
        /// SearchKnowledgeBase2 and GetKnowledgeBaseSearchResults2, which return a DataSet.
        /// </summary>
        public abstract KnowledgeBaseSearchHandler SearchKnowledgeBase(string searchTerms, bool isTechnician);
        public abstract object GetKnowledgeBaseSearchResults(KnowledgeBaseSearchHandler searchHandler);
        /// <summary>
        /// Reports through its bool whether a matching policy was found and returns that policy
        /// through the out parameter. ExecuteEmailRequestPolicy below takes only the message.
        /// </summary>
        public abstract bool TryGetPolicy(DBSession session, Message message, out EmailRequestPolicy matchingEmailRequestPolicy);
        public abstract void ExecuteEmailRequestPolicy(DBSession session, Message message);
        public abstract string BuildLocalizedEmailSummary(DBSession session, Message message);
        public abstract void CheckEmailRequestMessages(DBSession session);
        public abstract void PersistEmailRequestPolicy(DBSession session, EmailRequestPolicy emailRequestPolicy);
        public abstract void DeleteEmailRequestPolicy(DBSession session, EmailRequestPolicy emailRequestPolicy);
        /// <summary>
        /// Takes no parameters and no session.
        /// </summary>
        public abstract void StopAndWaitForMailMonitorToCompleteIfRunning();
        /// <summary>
        /// The offset is split into days, hours and minutes. shouldObeyOperatingSchedule chooses
        /// whether the operating schedule is taken into account when adding it.
        /// </summary>
        public abstract DateTime AddTimeToDateTime(DBSession dbSession, DateTime dateTime, int days, int hours, int minutes, bool shouldObeyOperatingSchedule);
        /// <summary>
        /// Parent types, subtypes and categories are three separate listings, all returned as
        /// WorkOrderTypeInfoCollection.
        /// </summary>
        public abstract WorkOrderTypeInfoCollection GetAllParentWorkOrderTypeInfos(DBSession dbSession);
        public abstract WorkOrderTypeInfoCollection GetAllWorkOrderSubTypeInfos(DBSession dbSession);
        public abstract WorkOrderTypeInfoCollection GetAllWorkOrderCategoryInfos(DBSession dbSession);
        /// <summary>
        /// Maps a set of work order ids to an IdCollection of parent incidents.
        /// </summary>
        public abstract IdCollection GetParentIncidents(DBSession session, IdCollection workOrderIds);
        public abstract void DeleteServiceLevelAgreement(DBSession dbSession, ServiceLevelAgreement serviceLevelAgreement);
        /// <summary>
        /// The previous status is passed as oldStatusType, so the handler can compare it with the
        /// health item's current status.
        /// </summary>
        public abstract void HandleHealthItemStatusChanged(DBSession dbSession, HealthItem healthItem, HealthStatusType oldStatusType);
        public abstract WorkOrderNoteInfo FindWorkOrderDescription(DBSession dbSession, int workOrderId);
        public abstract WorkOrderNoteInfo FindLastWorkOrderNote(DBSession dbSession, int workOrderId);
        /// <summary>
        /// The reason a work order cannot be opened comes back through failureReason. The bool
        /// tells whether opening is allowed.
        /// </summary>
        public abstract bool VerifyOpenWorkOrderAction(DBSession dbSession, int workOrderId, out OpenWorkOrderFailureReason failureReason);
        /// <summary>
        /// Work order and solution previews are returned as strings for an id.
        /// </summary>
        public abstract string GetWorkOrderPreview(DBSession dbSession, int workOrderId);
        public abstract string GetSolutionPreview(DBSession dbSession, int solutionId);
        public abstract KnowledgeBaseSearchHandler SearchKnowledgeBase2(DBSession session, string searchTerms);
        public abstract DataSet GetKnowledgeBaseSearchResults2(DBSession session, KnowledgeBaseSearchHandler searchHandler);
        /// <summary>
        /// Returns a single string naming the event policy and SLA for the work order.
        /// </summary>
        public abstract string GetEventPolicyAndSlaName(DBSession session, WorkOrder workOrder);
        /// <summary>
        /// The generic accessors that start here take ids typed as object, while most operations
        /// above take int ids. Delete takes the object, and Get comes with and without an
        /// obtainLock flag.
        /// </summary>
        public abstract void DeleteIncident(DBSession session, Incident o);
        public abstract Incident GetIncident(DBSession session, object id);
        public abstract Incident GetIncident(DBSession session, object id, bool obtainLock);
        /// <summary>
        /// Lock and Unlock report through their bool whether the lock change took effect.
        /// </summary>
        public abstract bool LockIncident(DBSession session, Incident lockableObject);
        public abstract bool UnlockIncident(DBSession session, Incident lockableObject);
        /// <summary>
        /// Convert is overloaded on the info type. Overload resolution picks the right overload
        /// from the static type of the argument, so a caller must pass the specific info type.
        /// </summary>
        public abstract Incident Convert(DBSession session, IncidentInfo info);
        /// <summary>
        /// GetAssignmentsCount and GetOpenAssignmentsCount count per incident id.
        /// FindOpenAssignments returns the open assignments themselves.
        /// </summary>
        public abstract int GetAssignmentsCount(DBSession session, int incidentId);
        public abstract int GetOpenAssignmentsCount(DBSession session, int incidentId);
        public abstract AssignmentCollection FindOpenAssignments(DBSession session, int incidentId);
        /// <summary>
        /// Returns an untyped IList for a parent id.
        /// </summary>
        public abstract IList FindAssignmentSummaries(DBSession session, int parentId);
        public abstract void DeleteAssignment(DBSession session, Assignment o);
        public abstract Assignment GetAssignment(DBSession session, object id);
        public abstract Assignment GetAssignment(DBSession session, object id, bool obtainLock);
        public abstract bool LockAssignment(DBSession session, Assignment lockableObject);
        /// <summary>
        /// Returns the lighter info form of an assignment rather than the full object.
        /// </summary>
        public abstract AssignmentInfo GetAssignmentInfo(DBSession session, object id);
        public abstract bool UnlockAssignment(DBSession session, Assignment lockableObject);
        public abstract Assignment Convert(DBSession session, AssignmentInfo info);
        public abstract AssignmentCollection FindAllAssignments(DBSession session, int incidentId);
        public abstract AssignmentInfoCollection FindAllAssignmentInfos(DBSession session, int incidentId);
        /// <summary>
        /// The Create methods return an IncidentTemplate, AssignmentTemplate and so on, so callers
        /// should use the returned object rather than the one passed in.
        /// </summary>
        public abstract IncidentTemplate CreateIncidentTemplate(DBSession session, IncidentTemplate o);
        public abstract void PersistIncidentTemplate(DBSession session, IncidentTemplate o);
        public abstract void DeleteIncidentTemplate(DBSession session, IncidentTemplate o);
        public abstract IncidentTemplate GetIncidentTemplate(DBSession session, object id);
        public abstract IncidentTemplate GetIncidentTemplate(DBSession session, object id, bool obtainLock);
        public abstract IncidentTemplateInfo GetIncidentTemplateInfo(DBSession session, object id);
        public abstract bool LockIncidentTemplate(DBSession session, IncidentTemplate lockableObject);
        public abstract bool UnlockIncidentTemplate(DBSession session, IncidentTemplate lockableObject);
        /// <summary>
        /// Named ConvertTemplate rather than Convert; its two overloads take the incident and
        /// assignment template info types.
        /// </summary>
        public abstract IncidentTemplate ConvertTemplate(DBSession session, IncidentTemplateInfo info);
        public abstract IncidentTemplateCollection GetAllIncidentTemplates(DBSession session);
        public abstract IncidentTemplateInfoCollection GetAllIncidentTemplateInfos(DBSession session);
        public abstract AssignmentTemplate CreateAssignmentTemplate(DBSession session, AssignmentTemplate o);
        public abstract void PersistAssignmentTemplate(DBSession session, AssignmentTemplate o);
        public abstract void DeleteAssignmentTemplate(DBSession session, AssignmentTemplate o);
        public abstract AssignmentTemplate GetAssignmentTemplate(DBSession session, object id);
        public abstract AssignmentTemplate GetAssignmentTemplate(DBSession session, object id, bool obtainLock);
        public abstract bool LockAssignmentTemplate(DBSession session, AssignmentTemplate lockableObject);
        public abstract bool UnlockAssignmentTemplate(DBSession session, AssignmentTemplate lockableObject);
        public abstract AssignmentTemplate ConvertTemplate(DBSession session, AssignmentTemplateInfo info);
        public abstract AssignmentTemplateCollection GetAllAssignmentTemplates(DBSession session);
        public abstract AssignmentTemplateInfoCollection GetAllAssignmentTemplateInfos(DBSession session);
        /// <summary>
        /// Lists the assignment templates belonging to one incident template.
        /// GetAssignmentTemplateCount and GetOpenAssignmentTemplateCount count them.
        /// </summary>
        public abstract AssignmentTemplateCollection FindAllAssignmentTemplates(DBSession session, int incidentTemplateId);
        public abstract int GetAssignmentTemplateCount(DBSession session, int incidentTemplateId);
        public abstract int GetOpenAssignmentTemplateCount(DBSession session, int incidentTemplateId);
        public abstract WorkOrderInfo GetWorkOrderInfo(DBSession session, object id);
        /// <summary>
        /// Takes an IdCollection and returns the infos for those ids in a single call.
        /// </summary>
        public abstract WorkOrderInfoCollection GetWorkOrderInfos(DBSession session, IdCollection ids);
        public abstract WorkOrder Convert(DBSession session, WorkOrderInfo info);
        public abstract bool LockWorkOrder(DBSession session, WorkOrder lockableObject);
        public abstract bool UnlockWorkOrder(DBSession session, WorkOrder lockableObject);
        /// <summary>
        /// GetAssignmentsForIncidentList and GetAssignmentsForTemplateList return untyped lists for
        /// a set of ids.
        /// </summary>
        public abstract IList GetAssignmentsForIncidentList(DBSession session, IdCollection ids);
        public abstract IList GetAssignmentsForTemplateList(DBSession session, IdCollection ids);
        /// <summary>
        /// The batch lock and unlock calls return an IdCollection; callers should read it to learn
        /// the per-id results.
        /// </summary>
        public abstract IdCollection BatchUnlockWorkOrders(DBSession session, IdCollection ids);
        public abstract IdCollection BatchLockWorkOrders(DBSession session, IdCollection ids);
        /// <summary>
        /// Permissions can be looked up for one id or for a set of ids.
        /// </summary>
        public abstract WorkOrderPermission GetWorkOrderPermission(DBSession session, object id);
        public abstract WorkOrderPermissionCollection GetWorkOrderPermissions(DBSession session, IdCollection ids);
        public abstract WorkOrderStatus GetWorkOrderStatus(DBSession session, object id);
        /// <summary>
        /// The closed and open statuses are looked up with only the session.
        /// </summary>
        public abstract WorkOrderStatus GetClosedWorkOrderStatus(DBSession session);
        public abstract WorkOrderStatus GetOpenWorkOrderStatus(DBSession session);
        public abstract WorkOrderType CreateWorkOrderType(DBSession session, WorkOrderType o);
        public abstract WorkOrderTypeCollection GetAllWorkOrderTypes(DBSession session);
        public abstract WorkOrderTypeInfoCollection GetAllWorkOrderTypeInfos(DBSession session);
        public abstract void PersistWorkOrderType(DBSession session, WorkOrderType o);
        public abstract WorkOrderType Convert(DBSession session, WorkOrderTypeInfo info);
        public abstract WorkOrderTypeInfo GetWorkOrderTypeInfo(DBSession session, object id);
        public abstract WorkOrderTypeCollection GetAllTypes(DBSession session);
        /// <summary>
        /// Finds types by name under a given parent. The null-parent variant below is for types
        /// that have no parent.
        /// </summary>
        public abstract WorkOrderTypeCollection FindWorkOrderTypesByNameAndParent(DBSession session, string name, object parent);
        public abstract WorkOrderTypeCollection FindWorkOrderTypesByNameAndNullParent(DBSession session, string name);
        /// <summary>
        /// Looks a type up by name alone, with no parent.
        /// </summary>
        public abstract WorkOrderType GetWorkOrderType(DBSession session, string name);
        public abstract Solution CreateSolution(DBSession session, Solution o);
        public abstract void PersistSolution(DBSession session, Solution o);
        public abstract Solution GetSolution(DBSession session, object id);
        public abstract Solution GetSolution(DBSession session, object id, bool obtainLock);
        public abstract SolutionInfo GetSolutionInfo(DBSession session, object id);
        public abstract Solution Convert(DBSession session, SolutionInfo info);
        public abstract SolutionInfoCollection GetAllSolutionInfos(DBSession session);
        public abstract SolutionCollection GetAllSolutions(DBSession session);
        /// <summary>
        /// Solutions follow the same Get, Lock and Unlock pattern as the other lockable entities.
        /// </summary>
        public abstract bool LockSolution(DBSession session, Solution lockableObject);
        public abstract bool UnlockSolution(DBSession session, Solution lockableObject);
        public abstract ServiceLevelAgreement CreateServiceLevelAgreement(DBSession session, ServiceLevelAgreement o);
        public abstract void PersistServiceLevelAgreement(DBSession session, ServiceLevelAgreement o);
        public abstract ServiceLevelAgreement GetServiceLevelAgreement(DBSession session, object id);
        public abstract ServiceLevelAgreement Convert(DBSession session, ServiceLevelAgreementInfo info);
        public abstract ServiceLevelAgreementCollection GetAllServiceLevelAgreements(DBSession session);
        public abstract ServiceLevelAgreementInfoCollection GetAllServiceLevelAgreementInfos(DBSession session);
        public abstract ServiceLevelAgreementInfo GetServiceLevelAgreementInfo(DBSession session, object id);
        /// <summary>
        /// Returns a collection, so a name lookup can yield more than one SLA.
        /// </summary>
        public abstract ServiceLevelAgreementCollection FindSlaByName(DBSession session, string slaName);
        public abstract KnowledgeBaseType CreateKnowledgeBaseType(DBSession session, KnowledgeBaseType o);
        public abstract void PersistKnowledgeBaseType(DBSession session, KnowledgeBaseType o);
        public abstract void DeleteKnowledgeBaseType(DBSession session, KnowledgeBaseType o);
        public abstract KnowledgeBaseType GetKnowledgeBaseType(DBSession session, object id);
        /// <summary>
        /// Knowledge base types have the full Create, Persist, Delete, Get, Convert and Lock set.
        /// </summary>
        public abstract KnowledgeBaseType GetKnowledgeBaseType(DBSession session, object id, bool obtainLock);
        public abstract KnowledgeBaseType Convert(DBSession session, KnowledgeBaseTypeInfo info);
        public abstract KnowledgeBaseTypeCollection GetAllKnowledgeBaseTypes(DBSession session);
        public abstract bool LockKnowledgeBaseType(DBSession session, KnowledgeBaseType lockableObject);
        public abstract bool UnlockKnowledgeBaseType(DBSession session, KnowledgeBaseType lockableObject);
        public abstract WorkOrderStatus CreateWorkOrderStatus(DBSession session, WorkOrderStatus o);
        public abstract WorkOrderStatusCollection GetAllWorkOrderStatuses(DBSession session);
        public abstract WorkOrderStatusInfoCollection GetAllWorkOrderStatusInfos(DBSession session);
        /// <summary>
        /// Lists only the parent statuses, separate from GetAllWorkOrderStatuses.
        /// </summary>
        public abstract WorkOrderStatusCollection GetAllWorkOrderStatusParents(DBSession session);
        public abstract void PersistWorkOrderStatus(DBSession session, WorkOrderStatus o);
        public abstract void DeleteWorkOrderStatus(DBSession session, WorkOrderStatus o);
        public abstract WorkOrderStatus Convert(DBSession session, WorkOrderStatusInfo info);
        public abstract WorkOrderStatusInfo GetWorkOrderStatusInfo(DBSession session, object id);
        /// <summary>
        /// Returns a collection for a name, so callers handle zero or several matches.
        /// </summary>
        public abstract WorkOrderStatusCollection FindWorkOrderStatusByName(DBSession session, string name);
        /// <summary>
        /// A lifecycle state is persisted and fetched by id; there is no Delete here.
        /// </summary>
        public abstract void PersistWorkOrderLifecycleState(DBSession session, WorkOrderLifecycleState o);
        public abstract WorkOrderLifecycleState GetWorkOrderLifecycleState(DBSession session, object id);
        public abstract WorkOrderLifecyclePolicy GetWorkOrderLifecyclePolicy(DBSession session, object id);
        public abstract WorkOrderLifecyclePolicyCollection GetAllWorkOrderLifecyclePolicies(DBSession session);
        public abstract SkillRoutingPolicy GetSkillRoutingPolicy(DBSession session, object id);
        /// <summary>
        /// GetAllAutoLogEntries returns every entry. GetAllWorkOrderAutoLogEntries below limits
        /// them to one work order id and returns a different collection type.
        /// </summary>
        public abstract WorkOrderAutoLogEntryCollection GetAllAutoLogEntries(DBSession session);
        public abstract AutoLogEntryCollection GetAllWorkOrderAutoLogEntries(DBSession session, int workOrderId);
        public abstract WorkOrderNote GetWorkOrderNote(DBSession session, object id);
        public abstract WorkOrderNoteCollection GetWorkOrderNotes(DBSession session, IdCollection ids);
        /// <summary>
        /// Takes only the session and returns the queued message notes.
        /// </summary>
        public abstract WorkOrderNoteCollection GetQueuedMessageNotes(DBSession session);
        /// <summary>
        /// General note categories have Create and Persist. The issue description, technician and
        /// resolution categories below each have Get, Convert, GetInfo, Find by name and Delete.
        /// </summary>
        public abstract WorkOrderNoteCategory CreateWorkOrderNoteCategory(DBSession session, WorkOrderNoteCategory o);
        public abstract void PersistWorkOrderNoteCategory(DBSession session, WorkOrderNoteCategory o);
        public abstract WorkOrderNoteCategoryCollection GetAllWorkOrderNoteCategories(DBSession session);
        public abstract WorkOrderNoteCategory GetWorkOrderNoteCategory(DBSession session, object id);
        public abstract WorkOrderNoteCategory Convert(DBSession session, WorkOrderNoteCategoryInfo info);
        public abstract WorkOrderNoteCategoryCollection FindWorkOrderNoteCategoriesByName(DBSession session, string desc);
        public abstract WorkOrderNoteCategoryInfo GetWorkOrderNoteCategoryInfo(DBSession session, object id);
        public abstract IssueDescriptionWorkOrderNoteCategoryCollection GetIssueDescriptionNoteCategories(DBSession session);
        public abstract IssueDescriptionWorkOrderNoteCategory Convert(DBSession session, IssueDescriptionWorkOrderNoteCategoryInfo info);
        public abstract IssueDescriptionWorkOrderNoteCategoryInfo GetIssueDescriptionNoteCategoryInfo(DBSession session, object id);
        public abstract IssueDescriptionWorkOrderNoteCategory GetIssueDescriptionNoteCategory(DBSession session, object id);
        public abstract IssueDescriptionWorkOrderNoteCategoryCollection FindIssueDescriptionWorkOrderNoteCategoriesByName(DBSession session, string desc);
        public abstract void DeleteIssueDescriptionWorkOrderNoteCategory(DBSession session, IssueDescriptionWorkOrderNoteCategory o);
        public abstract TechnicianWorkOrderNoteCategoryCollection GetTechnicianNoteCategories(DBSession session);
        public abstract TechnicianWorkOrderNoteCategory Convert(DBSession session, TechnicianWorkOrderNoteCategoryInfo info);
        public abstract TechnicianWorkOrderNoteCategoryInfo GetTechnicianNoteCategoryInfo(DBSession session, object id);
        public abstract TechnicianWorkOrderNoteCategory GetTechnicianNoteCategory(DBSession session, object id);
        public abstract TechnicianWorkOrderNoteCategoryCollection FindTechnicianWorkOrderNoteCategoriesByName(DBSession session, string desc);
        public abstract void DeleteTechnicianWorkOrderNoteCategory(DBSession session, TechnicianWorkOrderNoteCategory o);
        public abstract ResolutionWorkOrderNoteCategoryCollection GetResolutionNoteCategories(DBSession session);
        public abstract ResolutionWorkOrderNoteCategory Convert(DBSession session, ResolutionWorkOrderNoteCategoryInfo info);
        public abstract ResolutionWorkOrderNoteCategoryInfo GetResolutionNoteCategoryInfo(DBSession session, object id);
        public abstract ResolutionWorkOrderNoteCategory GetResolutionNoteCategory(DBSession session, object id);
        public abstract ResolutionWorkOrderNoteCategoryCollection FindResolutionWorkOrderNoteCategoriesByName(DBSession session, string desc);
        public abstract void DeleteResolutionWorkOrderNoteCategory(DBSession session, ResolutionWorkOrderNoteCategory o);
        /// <summary>
        /// Returns the asset info of a work order by id.
        /// </summary>
        public abstract WorkOrderAssetInfo GetWorkOrderAssetInfo(DBSession session, object id);
        public abstract EmailMonitorAddress GetEmailMonitorAddress(DBSession session, object id);
        public abstract EmailMonitorAddressInfo GetEmailMonitorAddressInfo(DBSession session, object id);
        public abstract EmailMonitorAddress Convert(DBSession session, EmailMonitorAddressInfo info);
        public abstract void PersistEmailMonitorAddress(DBSession session, EmailMonitorAddress o);
        public abstract void DeleteEmailMonitorAddress(DBSession session, EmailMonitorAddress o);
        public abstract EmailMonitorAddressCollection GetAllEmailMonitorAddresses(DBSession session);
        public abstract EmailMonitorAddressInfoCollection GetAllEmailMonitorAddressInfos(DBSession session);
        /// <summary>
        /// Email monitor addresses can be found by email address or by display name; both return
        /// collections.
        /// </summary>
        public abstract EmailMonitorAddressCollection FindEmailMonitorAddressesByEmailAddress(DBSession session, string emailAddress);
        public abstract EmailMonitorAddressCollection FindEmailMonitorAddressesByDisplayName(DBSession session, string name);
        public abstract EmailRequestPolicy GetEmailRequestPolicy(DBSession session, object id);
        public abstract EmailRequestPolicyCollection FindEmailRequestPoliciesByName(DBSession session, string policyName);
        /// <summary>
        /// Returns only the enabled email request policies, while FindEmailRequestPoliciesByName
        /// searches by name.
        /// </summary>
        public abstract EmailRequestPolicyCollection FindAllEnabledEmailRequestPolicies(DBSession session);
        /// <summary>
        /// Returns the master operating schedule using only the session.
        /// </summary>
        public abstract OperatingSchedule GetMasterSchedule(DBSession session);
        /// <summary>
        /// The recipient type is passed as an int here, while GetManualNotificationTemplate takes a
        /// RecipientType.
        /// </summary>
        public abstract Template GetTemplate(DBSession session, string templateName, int recipientType);
        public abstract RulesPolicyCollection FindRulesPolicies(DBSession session, string context, string name);
        /// <summary>
        /// The count takes no filter. GetTaskBrowseViews pages with pageSize and pageNum, and takes
        /// its filter parameters and sort orders as untyped lists.
        /// </summary>
        public abstract int GetTaskBrowseViewCount(DBSession session);
        public abstract IList GetTaskBrowseViews(DBSession session, IList parameters, IList orders, int pageSize, int pageNum);
        public abstract WorkOrderSchedule GetWorkOrderSchedule(DBSession session, object id);
        public abstract void DeleteWorkOrderSchedule(DBSession session, WorkOrderSchedule o);
        public abstract void PersistWorkOrderSchedule(DBSession session, WorkOrderSchedule o);
        /// <summary>
        /// Returns only enabled schedules. The single-schedule Get, Delete and Persist operations
        /// above work on any schedule.
        /// </summary>
        public abstract WorkOrderScheduleCollection GetAllEnabledWorkOrderSchedules(DBSession session);
    }
}
