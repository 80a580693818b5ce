/*
 * Implements part of the help desk service. Most members are thin wrappers over DAO singletons for
 * incidents, assignments and incident templates. Around them sit lookups of work order types and
 * notes, preview report calls, knowledge-base search adapters and the component lifecycle hooks.
 * The wrappers share one error pattern: a BaseException-derived error is rethrown unchanged, and
 * any other exception is wrapped in a HelpDeskException, so callers only see that family.
 * HandleHealthItemStatusChanged turns a health item's move into the Error state into a stored
 * Incident and then logs it. OnInit and OnReinit share the _isInitialized flag, which decides
 * whether HelpDeskConfiguration is loaded again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using BrariVan.Business.Administration;
using BrariVan.Business.HelpDesk;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.BOM.SystemHealth;
using BrariVan.Core.BOM.SystemLog;
using BrariVan.Core.DAO.HelpDesk;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Localization;
using BrariVan.Core.Rules;
using BrariVan.Core.Security;
using BrariVan.Core.SessionManagement;
using BrariVan.Core.SystemHealth;
using BrariVan.Core.SystemLog;
using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.CommonResources;
using BrariVan.Utility.Common.Logging;
using BrariVan.Utility.Filter;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
    /// <summary>
    /// This class provides the implementation for all public HelpDesk methods.
    /// </summary>
    internal sealed partial class HelpDeskImpl : HelpDesk, IComponentImpl
    {
        #region Public methods

        /// <see cref="HelpDesk.GetAllWorkOrderSubTypeInfos"/>
        public override WorkOrderTypeInfoCollection GetAllWorkOrderSubTypeInfos(DBSession dbSession)
        {
            // The session is checked before the try block, so the assertion's own exception is not
            // caught below and is not wrapped as SubTypeInfoObjectsError.
            ValueUtility.AssertNotNullObject(DBSessionParamName, dbSession);

            try
            {
                // The DAO returns plain strings, and each one becomes a WorkOrderTypeInfo below.
                IList tempList = WorkOrderTypeDAO.Instance().GetAllSubTypes(dbSession);
                // The collection is created before the check, so a null or empty DAO result gives
                // back an empty collection rather than null.
                WorkOrderTypeInfoCollection collection = new WorkOrderTypeInfoCollection();
                if (tempList != null && tempList.Count > 0)
                {
                    // The string loop variable makes foreach cast every element; a non-string
                    // element throws InvalidCastException, which the general catch then wraps with
                    // SubTypeInfoObjectsError.
                    foreach (string stringItem in tempList)
                    {
                        WorkOrderTypeInfo infoItem = new WorkOrderTypeInfo(stringItem);
                        collection.Add(infoItem);
                    }
                }

                return collection;
            }
            catch (BaseException)
            {
                // A bare throw rethrows the BaseException-derived error as it is and keeps its
                // original stack trace.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is handed to a HelpDeskException tagged with
                // SubTypeInfoObjectsError, so the caller can tell which lookup failed.
                throw new HelpDeskException(ex, HelpDeskErrorCode.SubTypeInfoObjectsError);
            }
        }

        /// <see cref="HelpDesk.GetAllWorkOrderCategoryInfos"/>
        public override WorkOrderTypeInfoCollection GetAllWorkOrderCategoryInfos(DBSession dbSession)
        {
            // The check sits outside the try, as in the sub-type lookup, so a null session is not
            // reported as CategoryInfoObjectsError.
            ValueUtility.AssertNotNullObject(DBSessionParamName, dbSession);

            try
            {
                // Same steps as the sub-type lookup, except the strings come from GetAllCategories
                // and failures carry CategoryInfoObjectsError.
                IList tempList = WorkOrderTypeDAO.Instance().GetAllCategories(dbSession);
                WorkOrderTypeInfoCollection collection = new WorkOrderTypeInfoCollection();
                // A null or empty list skips the loop, and the empty collection created above is
                // returned.
                if (tempList != null && tempList.Count > 0)
                {
                    foreach (string stringItem in tempList)
                    {
                        WorkOrderTypeInfo infoItem = new WorkOrderTypeInfo(stringItem);
                        collection.Add(infoItem);
                    }
                }

                return collection;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Non-BaseException failures, including a bad cast of a list element, are wrapped
                // with the category error code.
                throw new HelpDeskException(ex, HelpDeskErrorCode.CategoryInfoObjectsError);
            }
        }

        #endregion

        #region Implementation of interface BrariVan.Utility.Common.Management.IComponentImpl

        /// <see cref="IComponentImpl.OnInit"/>
        public override void OnInit(object initData)
        {
            // The guard makes repeated OnInit calls cheap no-ops. OnReinit clears the flag first
            // when a reload is wanted.
            if (_isInitialized)
            {
                // already initialized
                return;
            }

            // The configuration singleton is fetched and then filled from HelpDesk.Configuration.
            // The flag is set only after both steps succeed, so if Initialize throws, the next
            // OnInit tries again.
            this.HelpDeskConfiguration = HelpDeskConfiguration.GetInstance();
            this.HelpDeskConfiguration.Initialize(HelpDesk.Configuration);

            _isInitialized = true;
        }

        /// <see cref="IComponentImpl.OnRegister"/>
        public override void OnRegister()
        {
        }

        /// <see cref="IComponentImpl.OnDispose"/>
        public override void OnDispose()
        {
        }

        /// <see cref="IComponentImpl.OnRelease"/>
        public override void OnRelease()
        {
        }

        #endregion

        #region Implementation of interface BrariVan.Core.SystemHealth.IHealthStatusObserver

        /// <see cref="IHealthStatusObserver.HandleHealthItemStatusChanged"/>
        public override void HandleHealthItemStatusChanged(DBSession dbSession, HealthItem healthItem, HealthStatusType oldStatusType)
        {
            // The default localizer supplies the note's format text, the localized health item
            // strings and the fallback technician below.
            ILocalizer localizer = Localization.GetDefaultLocalizer();
            SystemHealthWorkOrderGenerationConfiguration configuration = SystemHealth.ConfigurationManager.WorkOrderGenerationConfiguration;
            // A work order is made only on a transition into Error while generation is enabled.
            // For example, Warning to Error creates one incident, Error to Error creates none, and
            // nothing happens at all when generation is switched off.
            if (configuration.IsWorkOrderGenerationEnabled && oldStatusType != HealthStatusType.Error && healthItem.StatusType == HealthStatusType.Error)
            {
                // BuildWorkOrder fills a new Incident and its result is cast back to Incident. The
                // creator is the principal name of the session that reported the change.
                Incident newWorkOrder = (Incident)BuildWorkOrder(new Incident(), null, true);
                newWorkOrder.CreatedBy = new TechnicianInfo(dbSession.Credentials.PrincipalName);

                // append the issue description with the info about the health item
                IssueDescriptionWorkOrderNote note = new IssueDescriptionWorkOrderNote(dbSession.Credentials.PrincipalName);
                // Label 7298 gives a localized format string. string.Format below fills its
                // positions 0, 1 and 2 with the item name, the status description and the support
                // article URL.
                string issueDescriptionTextFormat = localizer.GetLabelLocalized(7298);
                string healthItemLocalizedName = Localization.GetLocalizedString(localizer, healthItem.LocalizedName);
                string healthItemStatusDescription = Localization.GetLocalizedString(localizer, healthItem.StatusDescription);

                string supportArticleUrl;
                // The SystemHealth service is created with the credentials from the current
                // context rather than the session, and it is disposed as soon as the URL has been
                // read.
                using (SystemHealth.SystemHealth systemHealthService = SystemHealthFactory.GetInstance(GetClientCredentialsFromContext()))
                {
                    supportArticleUrl = systemHealthService.GetHealthItemSupportArticleUrl(healthItem.Name);
                }

                // The formatted text goes into the issue description note, while the summary holds
                // only the status description.
                note.Text = string.Format(issueDescriptionTextFormat, healthItemLocalizedName, healthItemStatusDescription, supportArticleUrl);
                newWorkOrder.IssueDescriptionNotes.Add(note);
                newWorkOrder.Summary = healthItemStatusDescription;

                // Policy matching runs before the technician choice below. A technician named in
                // the generation configuration then replaces whatever is assigned at that point.
                HandlePolicyMatchingCriteriaChanged(dbSession, newWorkOrder);
                
                if (configuration.TechnicianInfo != null)
                {
                    newWorkOrder.AssignedTechnician = configuration.TechnicianInfo;
                }
                else
                {
                    LocalizedMetadata metadata;
                    // If no technician is configured, the default value of localizer metadata 1251
                    // is used as a technician name, but only when nothing is assigned yet and such
                    // a default exists.
                    if (newWorkOrder.AssignedTechnician == null && localizer.HasDefaultValue(1251, out metadata))
                    {
                        newWorkOrder.AssignedTechnician = new TechnicianInfo(metadata.Metadata.DefaultValue);
                    }
                }

                // Billing is calculated only when some technician ended up assigned, whether from
                // configuration, policy matching or the localizer default.
                if (newWorkOrder.AssignedTechnician != null)
                {
                    CalculateBilling(dbSession, newWorkOrder);
                }

                // The work order is persisted before either log call, so if persisting throws,
                // neither the log line nor the system log event is written.
                PersistWorkOrder(dbSession, newWorkOrder);

                Log.Info("Work order {0} generated for health item {1}.", newWorkOrder.Id, healthItem.Name);
                #region Generate System Log Event
                // An Information event is recorded under the help desk administrator, using label
                // ids 7326 and 7327 with the new work order id and the localized item name as
                // arguments.
                SystemLogHelper.Create(Context.HelpDeskAdministrator, EventType.Information, 
                    7326, 7327, newWorkOrder.Id.ToString(), healthItemLocalizedName);
                #endregion
            }
        }

        #endregion

        #region Ipcr methods

        /// <see cref="HelpDesk.FindWorkOrderDescription(DBSession,int)"/>
        public override WorkOrderNoteInfo FindWorkOrderDescription(DBSession dbSession, int workOrderId)
        {
            // This stays null when the query returns no rows, so callers must handle a work order
            // that has no notes.
            WorkOrderNoteInfo noteInfo = null;

            using (DataAccess da = DataAccessFactory.GetInstance())
            {
                // The filter keeps only notes of the given work order.
                IList parameters = new EqualParameter[]
                                       {
                                           Parameter.Equal("WorkOrderId", workOrderId)
                                       };
                // Rows are sorted by note type and then by creation date, both ascending. The
                // first row is therefore the earliest note of the lowest note type, and it is
                // taken as the description.
                IList sortFields = new Order[]
                                       {
                                           new Order("WorkOrderNoteType", "Ascending"),
                                           new Order("CreatedDate", "Ascending")
                                       };

                // The two trailing arguments bound which rows come back; only results[0] is read.
                IList results = da.RetrieveObjects(dbSession, typeof(WorkOrderNoteInfo), parameters, sortFields,
                                                   1, 1);
                if (results.Count > 0)
                {
                    // The element is cast to WorkOrderNoteInfo, which matches the type passed to
                    // RetrieveObjects.
                    noteInfo = (WorkOrderNoteInfo)results[0];
                }
            }

            return noteInfo;
        }

        /// <see cref="HelpDesk.FindLastWorkOrderNote(DBSession,int)"/>
        public override WorkOrderNoteInfo FindLastWorkOrderNote(DBSession dbSession, int workOrderId)
        {
            // Same query shape as FindWorkOrderDescription, but it returns the newest note of any
            // type.
            WorkOrderNoteInfo noteInfo = null;

            using (DataAccess da = DataAccessFactory.GetInstance())
            {
                IList parameters = new EqualParameter[]
                                       {
                                           Parameter.Equal("WorkOrderId", workOrderId)
                                       };
                // Sorting by creation date alone, descending, puts the latest note first. Note
                // type plays no part here, unlike in the description lookup.
                IList sortFields = new Order[]
                                       {
                                           new Order("CreatedDate", "Descending")
                                       };

                IList results = da.RetrieveObjects(dbSession, typeof(WorkOrderNoteInfo), parameters, sortFields,
                                                   1, 1);
                // An empty result leaves noteInfo null.
                if (results.Count > 0)
                {
                    noteInfo = (WorkOrderNoteInfo)results[0];
                }
            }

            return noteInfo;
        }

        /// <see cref="HelpDesk.VerifyOpenWorkOrderAction"/>
        public override bool VerifyOpenWorkOrderAction(DBSession dbSession, int workOrderId, out OpenWorkOrderFailureReason failureReason)
        {
            // The reason starts as None. At most one branch below sets it, and the method returns
            // true only if it is still None at the end.
            failureReason = OpenWorkOrderFailureReason.None;

            IdCollection ids = new IdCollection();
            ids.Add(workOrderId);
            // Permissions are fetched through the batch method with a one-element id collection,
            // so an empty result means no work order with that id was found.
            WorkOrderPermissionCollection permissions = GetWorkOrderPermissions(dbSession, ids);

            if (permissions.Count == 0)
            {
                // A missing work order is reported as not found before any permission check is
                // made.
                failureReason = OpenWorkOrderFailureReason.WorkOrderNotFound;
            }
            else if (!permissions[0].CanBeViewed)
            {                
                // The work order exists, but the caller's session may not view it.
                failureReason = OpenWorkOrderFailureReason.PermissionDenied;
            }
            else
            {
                // let's verify also if workorder is an incident type or assignment...
                WorkOrderInfo workOrder = GetWorkOrderInfo(dbSession, workOrderId);
                // Only incidents and assignments can be opened. Any other work order kind, or a
                // null returned by GetWorkOrderInfo, is reported as not found rather than as a
                // permission problem.
                if (!(workOrder is IncidentInfo) && !(workOrder is AssignmentInfo))
                {                    
                    failureReason = OpenWorkOrderFailureReason.WorkOrderNotFound;
                }
            }

            // Example: a viewable assignment leaves the reason at None and returns true; a
            // viewable work order of another kind returns false with WorkOrderNotFound.
            return (failureReason == OpenWorkOrderFailureReason.None);
        }

        /// <see cref="HelpDesk.GetWorkOrderPreview"/>
        public override string GetWorkOrderPreview(DBSession dbSession, int workOrderId)
        {
            // An Administration instance built from the session credentials renders the work order
            // preview through WorkOrderPreview.xsl, with the work order id as the report argument.
            // The instance is disposed once the string has been returned.
            using (Administration.Administration administration = AdministrationFactory.GetInstance(dbSession.Credentials))
            {
                return administration.GetPreviewReport(dbSession, "BrariVan.Application.TechnicianClient.PreviewPane",
                                              "helpDesk", "workOrderPreview", "WorkOrderPreview.xsl", workOrderId);
            }
        }

        /// <see cref="HelpDesk.GetSolutionPreview"/>
        public override string GetSolutionPreview(DBSession dbSession, int solutionId)
        {
            // Same call as the work order preview, but with the solution section, the
            // SolutionPreview.xsl stylesheet and the solution id.
            using (Administration.Administration administration = AdministrationFactory.GetInstance(dbSession.Credentials))
            {
                return administration.GetPreviewReport(dbSession, "BrariVan.Application.TechnicianClient.PreviewPane",
                                              "solution", "solutionPreview", "SolutionPreview.xsl", solutionId);
            }
        }

        /// <see cref="HelpDesk.SearchKnowledgeBase2"/>
        public override KnowledgeBaseSearchHandler SearchKnowledgeBase2(DBSession session, string searchTerms)
        {
            // Delegates to the SearchKnowledgeBase overload that takes the search terms, passing
            // true as its second argument.
            return SearchKnowledgeBase(searchTerms, true);
        }

        /// <see cref="HelpDesk.GetKnowledgeBaseSearchResults2"/>
        public override DataSet GetKnowledgeBaseSearchResults2(DBSession session, KnowledgeBaseSearchHandler searchHandler)
        {
            DataSet results = new DataSet();

            // The older result call's return value is cast to DataTable. When it is not null it
            // becomes the only table of a new DataSet.
            DataTable dataTable = (DataTable) GetKnowledgeBaseSearchResults(searchHandler);
            
            if (dataTable != null)
            {
                results.Tables.Add(dataTable);
            }

            // A null table still yields an empty DataSet, never null.
            return results;
        }

        /// <see cref="HelpDesk.GetEventPolicyAndSlaName"/>
        public override string GetEventPolicyAndSlaName(DBSession session, WorkOrder workOrder)
        {
            // An empty string is returned when the work order has no policy id or when the policy
            // cannot be loaded.
            string policyName = string.Empty;

            if (workOrder.PolicyId != null)
            {
                WorkOrderLifecyclePolicy policy = null;
                
                //policy is deleted?
                try
                {
                    // A separate HelpDesk instance is created from the session credentials and
                    // disposed after the lookup. The empty catch below swallows any exception from
                    // it, leaving policy null.
                    using (HelpDesk helpDesk = HelpDeskFactory.GetInstance(session.Credentials))
                    policy = helpDesk.GetWorkOrderLifecyclePolicy(session, workOrder.PolicyId);
                }
                catch { }

                if (policy != null)
                {
                    // Example: a policy named Gold whose SLA has the identifier SLA1 gives "Gold
                    // (SLA1)"; without an SLA the result is just "Gold".
                    policyName = policy.ServiceLevelAgreement != null
                        ? string.Format("{0} ({1})", policy.Name, policy.ServiceLevelAgreement.IdentifierName)
                        : policy.Name;
                }
            }

            return policyName;
        }

        #endregion

        #region Implementation of Component interface

        /// <see cref="IComponentImpl.CreationStrategyType"/>
        public InstanceCreationStrategyType CreationStrategyType
        {
            // Backed by _creationStrategyType. The setter is internal, so only code in this
            // assembly can change the strategy.
            get { return _creationStrategyType; } internal set { _creationStrategyType = value; }
        }

        /// <see cref="IComponentImpl.OnReinit"/>
        public override void OnReinit(object initData)
        {
            // InfoForce writes the message under the service logging category.
            Log.InfoForce(ServiceLoggingCategory, "Reinitializing HelpDesk Service...");

            // set the configuration back to null
            _isInitialized = false;

            // The flag was cleared just above, so OnInit reloads HelpDeskConfiguration with the
            // same initData.
            OnInit(initData);
        }

        #endregion

        #region Service Manager support for HelpDesk Engine

        /// <see cref="HelpDesk.Observer"/>
        public override AbstractHelpDeskObserver Observer
        {
            // Plain field access with no null check, so any observer, including null, can be
            // stored.
            [System.Diagnostics.DebuggerNonUserCode]
            get { return _observer; }
            [System.Diagnostics.DebuggerNonUserCode]
            set { _observer = value; }
        }

        /// <see cref="HelpDesk.Host"/>
        public override string Host
        {
            // Host always reads as "N/A", and values assigned to it are discarded.
            [System.Diagnostics.DebuggerNonUserCode]
            get { return "N/A"; }
            [System.Diagnostics.DebuggerNonUserCode]
            set { /* do nothing */ }
        }

        /// <see cref="HelpDesk.Port"/>
        [System.Diagnostics.DebuggerNonUserCode]
        public override int Port
        {
            // Port always reads as -1; the setter ignores its value.
            [System.Diagnostics.DebuggerNonUserCode]
            get { return -1; }
            [System.Diagnostics.DebuggerNonUserCode]
            set { /* do nothing */ }
        }
        #endregion

        #region Incident Support

        /// <summary>
        /// Deletes through the IncidentDAO singleton. Like every wrapper below, it rethrows
        /// BaseException errors as they are and wraps the rest using the HelpDeskException
        /// constructor that takes only the exception.
        /// </summary>
        public override void DeleteIncident(DBSession session, Incident o)
        {
            try
            {
                IncidentDAO.Instance().Delete(session, o);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Returns whatever the DAO's Retrieve gives for the id; no null check is added here.
        /// </summary>
        public override Incident GetIncident(DBSession session, object id)
        {
            try
            {
                return IncidentDAO.Instance().Retrieve(session, id);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// obtainLock is passed straight to the DAO's Retrieve overload, so whether a lock is taken
        /// is decided there.
        /// </summary>
        public override Incident GetIncident(DBSession session, object id, bool obtainLock)
        {
            try
            {
                return IncidentDAO.Instance().Retrieve(session, id, obtainLock);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// The DAO's boolean result is returned unchanged.
        /// </summary>
        public override bool LockIncident(DBSession session, Incident lockableObject)
        {
            try
            {
                return IncidentDAO.Instance().Lock(session, lockableObject);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Counterpart of LockIncident; the DAO's boolean result is returned as it is.
        /// </summary>
        public override bool UnlockIncident(DBSession session, Incident lockableObject)
        {
            try
            {
                return IncidentDAO.Instance().Unlock(session, lockableObject);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// The DAO turns the lightweight IncidentInfo into a full Incident.
        /// </summary>
        public override Incident Convert(DBSession session, IncidentInfo info)
        {
            try
            {
                return IncidentDAO.Instance().Convert(session, info);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// The count comes from the DAO for the given incident id.
        /// </summary>
        public override int GetAssignmentsCount(DBSession session, int incidentId)
        {
            try
            {
                return IncidentDAO.Instance().GetAssignmentsCount(session, incidentId);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Same as GetAssignmentsCount but uses the DAO's open-assignment count.
        /// </summary>
        public override int GetOpenAssignmentsCount(DBSession session, int incidentId)
        {
            try
            {
                return IncidentDAO.Instance().GetOpenAssignmentsCount(session, incidentId);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Returns the DAO's collection of the incident's open assignments.
        /// </summary>
        public override AssignmentCollection FindOpenAssignments(DBSession session, int incidentId)
        {
            try
            {
                return IncidentDAO.Instance().FindOpenAssignments(session, incidentId);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// The parameter is named parentId but is passed to the DAO in the same position as the
        /// incident id in the methods above.
        /// </summary>
        public override IList FindAssignmentSummaries(DBSession session, int parentId)
        {
            try
            {
                return IncidentDAO.Instance().FindAssignmentSummaries(session, parentId);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }
        #endregion

        #region Assignment Support

        /// <summary>
        /// Assignment wrappers mirror the incident ones but go through the AssignmentDAO singleton.
        /// </summary>
        public override void DeleteAssignment(DBSession session, Assignment o)
        {
            try
            {
                AssignmentDAO.Instance().Delete(session, o);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        public override Assignment GetAssignment(DBSession session, object id)
        {
            try
            {
                return AssignmentDAO.Instance().Retrieve(session, id);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// The lock flag is forwarded to the DAO's Retrieve overload, as in the incident version.
        /// </summary>
        public override Assignment GetAssignment(DBSession session, object id, bool obtainLock)
        {
            try
            {
                return AssignmentDAO.Instance().Retrieve(session, id, obtainLock);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        public override bool LockAssignment(DBSession session, Assignment lockableObject)
        {
            try
            {
                return AssignmentDAO.Instance().Lock(session, lockableObject);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// RetrieveInfo returns the lightweight AssignmentInfo rather than the full Assignment.
        /// </summary>
        public override AssignmentInfo GetAssignmentInfo(DBSession session, object id)
        {
            try
            {
                return AssignmentDAO.Instance().RetrieveInfo(session, id);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        public override bool UnlockAssignment(DBSession session, Assignment lockableObject)
        {
            try
            {
                return AssignmentDAO.Instance().Unlock(session, lockableObject);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Overload of Convert chosen by the AssignmentInfo argument type; it builds a full
        /// Assignment through the DAO.
        /// </summary>
        public override Assignment Convert(DBSession session, AssignmentInfo info)
        {
            try
            {
                return AssignmentDAO.Instance().Convert(session, info);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// The DAO's FindAll is scoped by the incident id.
        /// </summary>
        public override AssignmentCollection FindAllAssignments(DBSession session, int incidentId)
        {
            try
            {
                return AssignmentDAO.Instance().FindAll(session, incidentId);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Same scope as FindAllAssignments but returns info objects from FindAllInfos.
        /// </summary>
        public override AssignmentInfoCollection FindAllAssignmentInfos(DBSession session, int incidentId)
        {
            try
            {
                return AssignmentDAO.Instance().FindAllInfos(session, incidentId);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        #endregion

        #region Incident Template Support

        // create
        public override IncidentTemplate CreateIncidentTemplate(DBSession session, IncidentTemplate o)
        {
            try
            {
                // The object returned by CreateAndLoad is what goes back to the caller, not the
                // argument that was passed in.
                return IncidentTemplateDAO.Instance().CreateAndLoad(session, o);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        // persist
        public override void PersistIncidentTemplate(DBSession session, IncidentTemplate o)
        {
            try
            {
                // Persist returns nothing, so the caller keeps working with its own template
                // object.
                IncidentTemplateDAO.Instance().Persist(session, o);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        // delete
        public override void DeleteIncidentTemplate(DBSession session, IncidentTemplate o)
        {
            try
            {
                IncidentTemplateDAO.Instance().Delete(session, o);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        // retrieve
        public override IncidentTemplate GetIncidentTemplate(DBSession session, object id)
        {
            try
            {
                return IncidentTemplateDAO.Instance().Retrieve(session, id);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        // retrieve and lock
        public override IncidentTemplate GetIncidentTemplate(DBSession session, object id, bool obtainLock)
        {
            try
            {
                // obtainLock is forwarded to the DAO unchanged.
                return IncidentTemplateDAO.Instance().Retrieve(session, id, obtainLock);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        // retrieve Info
        public override IncidentTemplateInfo GetIncidentTemplateInfo(DBSession session, object id)
        {
            try
            {
                // RetrieveInfo returns the lightweight IncidentTemplateInfo rather than the full
                // template.
                return IncidentTemplateDAO.Instance().RetrieveInfo(session, id);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }
        
        // lock
        public override bool LockIncidentTemplate(DBSession session, IncidentTemplate lockableObject)
        {
            try
            {
                return IncidentTemplateDAO.Instance().Lock(session, lockableObject);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        // unlock
        public override bool UnlockIncidentTemplate(DBSession session, IncidentTemplate lockableObject)
        {
            try
            {
                return IncidentTemplateDAO.Instance().Unlock(session, lockableObject);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        // convert from Info to actual
        public override IncidentTemplate ConvertTemplate(DBSession session, IncidentTemplateInfo info)
        {
            try
            {
                // Named ConvertTemplate rather than Convert, and turns an IncidentTemplateInfo
                // into a full IncidentTemplate through the DAO.
                return IncidentTemplateDAO.Instance().Convert(session, info);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }
        
        // get all
        public override IncidentTemplateCollection GetAllIncidentTemplates(DBSession session)
        {
            try
            {
                // Returns full templates. GetAllIncidentTemplateInfos below returns the info form
                // through GetAllInfos.
                return IncidentTemplateDAO.Instance().GetAll(session);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        public override IncidentTemplateInfoCollection GetAllIncidentTemplateInfos(DBSession session)
        {
            try
            {
                return IncidentTemplateDAO.Instance().GetAllInfos(session);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        #endregion
    }
}
