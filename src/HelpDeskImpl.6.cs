#region using

using System;
using System.Data;
using System.IO;
using System.Linq;

using BrariVan.Business.Administration;
using BrariVan.Business.ChangeManagement;
using BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.ChangeManagement;
using BrariVan.Core.BOM.Common;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Configuration;
using BrariVan.Core.DAO.Administration;
using BrariVan.Core.DAO.HelpDesk;
using BrariVan.Core.DataAccess;
using BrariVan.Core.FileStorage;
using BrariVan.Core.Licensing;
using BrariVan.Core.Localization;
using BrariVan.Core.Rules;
using BrariVan.Core.Search;
using BrariVan.Core.Security;
using BrariVan.Core.SessionManagement;
using BrariVan.Core.SystemNotification;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;

#endregion

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
    /// <summary>
    /// An implementation of the HelpDesk interface.
    /// </summary>
    internal sealed partial class HelpDeskImpl : HelpDesk
    {
        #region Permission

        /// <summary>
        /// A new, unsaved work order needs the add permission. Any other work order needs the
        /// modify permission.
        /// </summary>
        private void ValidateModifyWorkOrderPermission(DBSession session, WorkOrder workOrder)
        {
            if (workOrder.IsWorkOrderNewAndUnsaved)
            {
                UserSecurity.AssertSecurableOperation(session.Credentials, HelpDeskSecurableOperations.AddWorkOrder);
            }
            else
            {
                UserSecurity.AssertSecurableOperation(session.Credentials, HelpDeskSecurableOperations.ModifyWorkOrder);
            }
        }

        /// <summary>
        /// Returns true when no type is given, or when some type in the collection has the same
        /// name and a parent whose name matches parentInfo. A null parentInfo throws as soon as a
        /// candidate with a parent is compared.
        /// </summary>
        private bool ValidateParent(WorkOrderTypeCollection typeCollection, WorkOrderTypeInfo typeInfo, WorkOrderTypeInfo parentInfo)
        {
            // allow no type
            if (typeInfo == null)
            {
                return true;
            }

            foreach (WorkOrderType workOrderType in typeCollection)
            {
                if (workOrderType.Name == typeInfo.Name && workOrderType.Parent != null && workOrderType.Parent.Name == parentInfo.Name)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Notification

        /// <summary>
        /// Returns null when the note is an e-mail whose recipient type is neither Requestor nor
        /// AssignedTechnician.
        /// </summary>
        public override Message BuildManualNotificationMessageFromTemplate(DBSession session, WorkOrder workOrder, EmailMessageWorkOrderNote note)
        {
            Message message = null;

            // change management may vary message placeholders depending on whether we are dealing with an incident or request for change
            using (DBSession dbSession = session.Connect())
            {
                RequestForChange requestForChange;
                using (ChangeManagement.ChangeManagement changeManagement = ChangeManagementFactory.GetInstance(dbSession.Credentials))
                {
                    // The out value is used only to pick change-management placeholders. It is
                    // passed on to the builders even when the work order is not change controlled.
                    changeManagement.IsChangeControlled(dbSession, workOrder.Id, out requestForChange);
                }

                if (note.IsTextMessage)
                {
                    message = HelpDeskNotifier.BuildAssignedTechnicianManualTextMessage(dbSession, workOrder, requestForChange);
                }
                else
                {
                    switch (note.RecipientType)
                    {
                        case RecipientType.Requestor:
                            message = HelpDeskNotifier.BuildRequestorManualEmailMessage(dbSession, workOrder, requestForChange);
                            break;
                        case RecipientType.AssignedTechnician:
                            message = HelpDeskNotifier.BuildAssignedTechnicianManualEmailMessage(dbSession, workOrder, requestForChange);
                            break;
                    }

                }

            }

            return message;
        }

        /// <summary>
        /// Manual notifications use the "ManualNotification" template for the given recipient.
        /// Change management is the exception below.
        /// </summary>
        public override Template GetManualNotificationTemplate(DBSession session, RecipientType recipientType)
        {
            Template template;

            var notificationTemplateConfiguration = Administration.Administration.ConfigurationManager.GetNotificationTemplateConfiguration(session);

            // check for the special case of change management
            if (recipientType == RecipientType.ChangeManagement)
            {
                // always use requestor template for change management
                template = notificationTemplateConfiguration.GetTemplate("ManualRequestForChange", RecipientType.Requestor);
            }
            else
            {
                template = notificationTemplateConfiguration.GetTemplate("ManualNotification", recipientType);
            }

            return template;
        }

        public override void SendWorkOrderMessageNoteNotification(DBSession session, EmailMessageWorkOrderNote note)
        {
            // Exactly one decorator wraps the base builder. HTML is used for e-mail, truncation
            // for text messages.
            MessageBuilder builder = new ECMMessageBuilder(session, note);

            // serve up HTML for emails, truncation for text messages
            if (!note.IsTextMessage)
            {
                builder = new HtmlDecorator(builder);
            }
            else
            {
                // limit text message body to 160 characters
                const int MaximumBodyLength = 160;
                builder = new TruncationDecorator(builder, MaximumBodyLength);
            }

            Message mailMessage = builder.BuildMessage();
            // The reference ties the sent message back to the note's parent work order.
            mailMessage.AddReference(NotificationReferenceType.WorkOrder, note.Parent.Id);
            Email.Send(mailMessage);
        }

        #endregion

        #region Search

        /// <summary>
        /// Returns a SearchHandler object initialized for the indices and 
        /// the search resrults of the help desk.
        /// </summary>
        /// <param name="session">The session in which the SearchHandler object is returned.</param>
        /// <param name="searchTerms">The terms with which to search the indices.</param>
        /// <returns>A reference to ab object of type SearchHandler.</returns>
        public override SearchHandler SearchHelpDesk(DBSession session, string searchTerms)
        {
            ValueUtility.AssertNotNullObject("session", session);

            return new SearchHandler(session.Credentials)
            {
                SearchName = HelpDeskSearchName,
                SearchTerms = searchTerms
            };
        }
        
        /// <summary>
        /// Returns the help desk search results for the incidents and the 
        /// notes which match the help desk search handler given.
        /// </summary>
        /// <param name="session">The session in which the search results are returned.</param>
        /// <param name="searchHandler">The search handler that encapsulates the criteria for search.</param>
        /// <returns>A reference to an object of type DataSet.</returns>
        public override DataSet GetHelpDeskSearchResults(DBSession session, SearchHandler searchHandler)
        {
            DataSet dataSetResults = new DataSet();

            using (Search search = SearchFactory.GetInstance(session.Credentials))
            {
                string queryResults = null;
                // "-1" stands in for each result set with no matches, so the IN lists in the
                // formatted query are never empty. The SQL stays valid and the empty set matches
                // no rows.
                string noteResults = "-1";
                string technicianResults = "-1";
                string requestorResults = "-1";
                string workOrderStatusResults = "-1";
                string incidentResults = "-1";

                if (searchHandler.Results.ContainsKey("TaskNote"))
                {
                    noteResults = GetIdSearchString(searchHandler.Results["TaskNote"].Identifiers);
                }

                if (searchHandler.Results.ContainsKey("WORKSTAT"))
                {
                    technicianResults = GetIdSearchString(searchHandler.Results["WORKSTAT"].Identifiers);
                }

                if (searchHandler.Results.ContainsKey("TIUSER"))
                {
                    requestorResults = GetIdSearchString(searchHandler.Results["TIUSER"].Identifiers);
                }

                if (searchHandler.Results.ContainsKey("WorkOrderStatus"))
                {
                    workOrderStatusResults = GetIdSearchString(searchHandler.Results["WorkOrderStatus"].Identifiers);
                }

                if (searchHandler.Results.ContainsKey("TASKS"))
                {
                    incidentResults = GetIdSearchString(searchHandler.Results["TASKS"].Identifiers);
                }

                
                // The argument order must match the placeholders {0} to {4} in
                // HelpDeskSearchResultsQueryString: notes, technicians, requestors, statuses, then
                // incidents.
                queryResults = string.Format(
                    HelpDeskSearchResultsQueryString,
                    noteResults,
                    technicianResults,
                    requestorResults,
                    workOrderStatusResults,
                    incidentResults);


                using (DataAccess da = DataAccessFactory.GetInstance())
                {
                    dataSetResults = da.ExecuteSQLQueryAsDataSet(session, queryResults, "VTASKS_BROWSE", true);
                }

            }

            return dataSetResults;
        }

        /// <summary>
        /// Returns a SearchHandler object initialized for the incidents index and 
        /// the search resrults of the help desk
        /// </summary>
        /// <param name="session">The session in which the SearchHandler object is returned.</param>
        /// <param name="searchTerms">The terms with which to search the indices.</param>
        /// <returns>A reference to ab object of type SearchHandler.</returns>
        public override SearchHandler SearchIncidents(DBSession session, string searchTerms)
        {
            ValueUtility.AssertNotNullObject("session", session);

            return new SearchHandler(session.Credentials)
            {
                SearchPrefix = IncidentSearchPrefix,
                SearchName = HelpDeskSearchName,
                SearchTerms = searchTerms
            };
        }

        /// <summary>
        /// Returns the help desk search results for the incidents and the 
        /// notes which match the help desk search handler given.
        /// </summary>
        /// <param name="session">The session in which the search results are returned.</param>
        /// <param name="searchHandler">The search handler that encapsulates the criteria for search.</param>
        /// <returns>A reference to an object of type DataSet.</returns>
        public override DataSet GetIncidentSearchResults(DBSession session, SearchHandler searchHandler)
        {
            DataSet dataSetResults = new DataSet();

            using (Search search = SearchFactory.GetInstance(session.Credentials))
            {
                // This data set is replaced by the query below, so only the VTASKS_BROWSE rows
                // found by incident id are returned.
                dataSetResults = search.GetSearchResultsAsDataSet(session.Credentials, searchHandler.Results);
            }

            using (Search search = SearchFactory.GetInstance(session.Credentials))
            {
                string incidentResults = "-1";

                if (searchHandler.Results.ContainsKey("TASKS"))
                {
                    incidentResults = GetIdSearchString(searchHandler.Results["TASKS"].Identifiers);
                }

                // Run a query against the database to get the rest of the columns that view 
                // VTASKS_BROWSE has filled in.
                string queryResults = string.Format(IncidentSearchResultsQueryString, incidentResults);
                using (DataAccess da = DataAccessFactory.GetInstance())
                {
                    dataSetResults = da.ExecuteSQLQueryAsDataSet(session, queryResults, "VTASKS_BROWSE", true);
                }
            }

            return dataSetResults;
        }

        /// <summary>
        /// Returns a SearchHandler object initialized for the indices and
        /// the search resrults of the solution
        /// </summary>
        /// <param name="session">The session in which the SearchHandler object is returned.</param>
        /// <param name="searchTerms">The terms with which to search the indices.</param>
        /// <returns>A reference to ab object of type SearchHandler.</returns>
        public override SearchHandler SearchSolutions(DBSession session, string searchTerms)
        {
            ValueUtility.AssertNotNullObject("session", session);

            return new SearchHandler(session.Credentials)
            {
                SearchName = SolutionSearchName,
                SearchTerms = searchTerms
            };
        }

        /// <summary>
        /// Returns the solutions search results for the solutions which match the soluttion search 
        /// handler given. The solution search is initiated by a technician user when he/she selects
        /// to search for a solution from the main view (not in an incident context window i.e. while  
        /// working with an incident).
        /// </summary>
        /// <param name="session">The session in which the search results are returned.</param>
        /// <param name="searchHandler">The search handler that encapsulates the criteria for search.</param>
        /// <returns>A reference to an object of type DataSet.</returns>
        public override DataSet GetSolutionSearchResults(DBSession session, SearchHandler searchHandler)
        {
            return GetSolutionSearchResults(session, searchHandler, false);
        }

        /// <summary>
        /// Returns the solutions search results for the solutions which match the solution search 
        /// handler given. The solution search is initiated by an end user when he/she is trying to
        /// solve an issue via either the search or browse functionality from the session. Hence, the sql
        /// string used to fetch the solutions excludes private solutions (as a security measure).
        /// </summary>
        /// <param name="session">The session in which the search results are returned.</param>
        /// <param name="searchHandler">The search handler that encapsulates the criteria for search.</param>
        /// <returns>A reference to an object of type DataSet.</returns>
        public override DataSet GetEndUserSolutionSearchResults(DBSession session, SearchHandler searchHandler)
        {
            return GetSolutionSearchResults(session, searchHandler, true);
        }


        /// <summary>
        /// A common method to handle solution search.
        /// </summary>
        /// <param name="session">The session in which the search results are returned.</param>
        /// <param name="searchHandler">The search handler that encapsulates the criteria for search.</param>
        /// <param name="excludePrivate">Flag that indicates whether only public solutions should be
        /// returned in search results.</param>
        /// <returns>A reference to an object of type DataSet.</returns>
        private DataSet GetSolutionSearchResults(DBSession session, SearchHandler searchHandler, bool excludePrivate)
        {
            DataSet dataSetResults = new DataSet();

            using (Search search = SearchFactory.GetInstance(session.Credentials))
            {
                string solutionResults = "-1";
                string kbResults = "-1";

                if (searchHandler.Results.ContainsKey(SolutionTable))
                {
                    solutionResults = GetIdSearchString(searchHandler.Results[SolutionTable].Identifiers);
                }

                if (searchHandler.Results.ContainsKey(KnowledgeBaseTypeTable))
                {
                    kbResults = GetIdSearchString(searchHandler.Results[KnowledgeBaseTypeTable].Identifiers);
                }

                // Run a query against the database to get the rest of the columns of the 
                // SOLUTION table.
                string queryResults = string.Format(
                    excludePrivate ? PublicSolutionSearchResultsQueryString : SolutionSearchResultsQueryString, 
                    solutionResults,
                    kbResults);

                using (DataAccess da = DataAccessFactory.GetInstance())
                {
                    dataSetResults = da.ExecuteSQLQueryAsDataSet(session, queryResults, SolutionTable, true);
                }
            }

            return dataSetResults;        
        }

        /// <summary>
        /// Sets the state for a topic i.e. its visibility and also updates all the solutions for the given topic.
        /// </summary>
        /// <param name="dbSession">The database session.</param>
        /// <param name="topicId">The id of the knowledge base topic for which the state is being set.</param>
        /// <param name="solutionStateType">The state of the topic.</param>
        /// <returns>True if the visibility was set successfully for the given topic AND all its solutions, false, otherwise.</returns>
        public override bool SetSolutionStateForTopic(DBSession dbSession, int topicId, SolutionStateType solutionStateType)
        {
            ValueUtility.AssertNotNullObject("dbSession", dbSession);

            int expectedSolutionUpdateCount = SolutionDAO.Instance().GetSolutionCountForStateUpdate(
                dbSession,
                topicId,
                (int)solutionStateType);

            // Only solutions not already in the target state and with a null COMPFLAG are touched,
            // so running it twice changes nothing the second time. The values are formatted
            // straight into the SQL, which is acceptable only because the state and topic id are
            // integers.
            string updateStatement = string.Format(
                "UPDATE SOLUTION SET SOLUTIONVISIBILITYTYPEID = {0}, LASTUPDATED = {1} WHERE KB_TYPEID = {2} AND SOLUTIONVISIBILITYTYPEID != {0} AND COMPFLAG IS NULL",
                (int)solutionStateType, DatabaseDialectHelper.GetSqlDateString(DateTime.Now), topicId);

            using (DataAccess dao = DataAccessFactory.GetInstance())
            {
                int actualSolutionUpdateCount = dao.BatchUpdate(
                    dbSession,
                    updateStatement,
                    typeof(BrariVan.Core.BOM.HelpDesk.Solution));

                // Success means the rows changed equal the count taken just before. Any solution
                // changed between the count and the update, or a difference between the two
                // filters, makes this return false even though the update has already run.
                return actualSolutionUpdateCount == expectedSolutionUpdateCount;
            }
        }

        /// <summary>
        /// Sets the state for a solution i.e. its visibility.
        /// </summary>
        /// <param name="dbSession">The database session.</param>
        /// <param name="solutionId">The id of the solution for which the state is being set.</param>
        /// <param name="solutionStateType">The state of the solution.</param>
        public override void SetSolutionState(DBSession dbSession, int solutionId, SolutionStateType solutionStateType)
        {
            ValueUtility.AssertNotNullObject("dbSession", dbSession);

            Solution solution = GetSolution(dbSession, solutionId, true);

            // WasLocked will be false if someone else updated it immediately prior to our locking it.  We should
            // barf since it was already saved and the locking will throw.
            if (solution.WasAlreadyLockedBySelf || !solution.WasLocked)
            {
                throw new HelpDeskException(
                    DataAccessErrorCode.EntityLockError,
                    Localization.GetDefaultLocalizer().GetLabelLocalized((int)LabelIndex.Solution),
                    solutionId,
                    solution.LockedBy);
            }

            solution.State = solutionStateType;
            solution.LastUpdatedDate = DateTime.Now;

            // Check that the unlock is successful
            if (!UnlockSolution(dbSession, solution))
            {
                throw new HelpDeskException(
                    DataAccessErrorCode.EntityUnlockError,
                    Localization.GetDefaultLocalizer().GetLabelLocalized((int)LabelIndex.Solution),
                    solution.Id);
            }
        }

        /// <summary>
        /// Delete all topics and child topics as a batch.
        /// </summary>
        /// <param name="dbSession">The database session.</param>
        /// <param name="topic">The topic.</param>
        public override bool DeleteTopicsInBatch(DBSession dbSession, KnowledgeBaseType topic)
        {
            ValueUtility.AssertNotNullObject("dbSession", dbSession);
            ValueUtility.AssertNotNullObject("topic", topic);

            UserSecurity.AssertSecurableOperation(GetClientCredentialsFromContext(), HelpDeskSecurableOperations.DeleteTopic);

            IdCollection topics = new IdCollection();
            // Collect the ids of the topic and all its children first. The solutions are then
            // looked up by that id list, so they are known before anything is deleted.
            EnumTopic(topic, topics);
            IdCollection solutions = EnumSolutions(dbSession, topics.ToString());

            return PerformDelete(dbSession, topics, solutions);
        }

        /// <summary>
        /// Enumerate a topic and its child topic and solution in an IdCollections.
        /// </summary>
        /// <param name="dbSession">The database session.</param>
        /// <param name="topic">The topic to enumerate.</param>
        /// <param name="topics">The id collection for topics.</param>
        /// <param name="solutions">The id collection for solutions.</param>
        /// <returns>True if any topic or solution is enumerated.</returns>
        public override bool EnumerateTopicsChildren(DBSession dbSession, KnowledgeBaseType topic, out IdCollection topics, out IdCollection solutions)
        {
            ValueUtility.AssertNotNullObject("dbSession", dbSession);
            ValueUtility.AssertNotNullObject("topic", topic);

            topics = new IdCollection();
            EnumTopic(topic, topics);
            solutions = EnumSolutions(dbSession, topics.ToString());

            // True when the walk found any topic or solution. This depends on what EnumTopic adds
            // for the given topic itself.
            return topics.Count > 0 || solutions.Count > 0;
        }

        #endregion

        #region Manual Notifications

        /// <summary>
        /// Used to send a work order email to the requestor.
        /// </summary>
        /// <param name="dbSession">The database session.</param>
        /// <param name="workOrder">The work order for which the email needs to be sent.</param>
        /// <param name="requestForChange">The request for change.</param>
        public override void SendRequestorManualEmail(
            DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange)
        {
            ValueUtility.AssertNotNullObject("dbSession", dbSession);
            ValueUtility.AssertNotNullObject("workOrder", workOrder);

            HelpDeskNotifier.SendRequestorManualEmail(dbSession, workOrder, requestForChange);
        }

        /// <summary>
        /// Used to send a work order email to the technician.
        /// </summary>
        /// <param name="dbSession">The database session.</param>
        /// <param name="workOrder">The work order for which the email needs to be sent.</param>
        /// <param name="requestForChange">The request for change.</param>
        public override void SendTechnicianManualEmail(
            DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange)
        {
            ValueUtility.AssertNotNullObject("dbSession", dbSession);
            ValueUtility.AssertNotNullObject("workOrder", workOrder);

            HelpDeskNotifier.SendAssignedTechnicianManualEmail(dbSession, workOrder, requestForChange);
        }

        /// <summary>
        /// Used to send a work order text message to the technician.
        /// </summary>
        /// <param name="dbSession">The database session.</param>
        /// <param name="workOrder">The work order for which the text message needs to be sent.</param>
        /// <param name="requestForChange">The request for change.</param>
        public override void SendTechnicianManualTextMessage(
            DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange)
        {
            ValueUtility.AssertNotNullObject("dbSession", dbSession);
            ValueUtility.AssertNotNullObject("workOrder", workOrder);

            HelpDeskNotifier.SendAssignedTechnicianManualTextMessage(dbSession, workOrder, requestForChange);
        }

        #endregion Manual Notifications

        #region storage management

        /// <summary>
        /// Stores the given attachment on the given filesystem.
        /// </summary>
        /// <param name="dbSession">Database session in which this method is invoked.</param>
        /// <param name="workOrderId">The id for the work order owning the attachment.</param>
        /// <param name="attachmentName">Name of the attachment.</param> 
        /// <param name="fileContent">Attachment to be stored.</param>
        public override void AddWorkOrderAttachment(
            DBSession dbSession, int workOrderId, string attachmentName, FileContent fileContent)
        {
            // Work order attachments are stored in the "IncidentRepository" store. Solution
            // attachments are read from "SolutionsRepository".
            using (FileStorage fileStorage = FileStorageFactory.GetInstance(dbSession.Credentials))
            {
                string attachmentlocation = GetAttachmentLocation(workOrderId, attachmentName);
                fileStorage.Create(fileContent, "IncidentRepository", attachmentlocation);
            }
        }

        /// <summary>
        /// Gets the given attachment from the given filesystem.
        /// </summary>
        /// <param name="dbSession">Database session in which this method is invoked.</param>
        /// <param name="workOrderId">The id for the work order owning the attachment.</param>
        /// <param name="attachmentName">Name of the attachment (represents filename).</param> 
        /// <returns>Returns a FileContent object representation of the attachment.</returns>
        public override FileContent GetWorkOrderAttachment(DBSession dbSession, int workOrderId, string attachmentName)
        {
            FileContent fileContent = null;
            using (FileStorage fileStorage = FileStorageFactory.GetInstance(dbSession.Credentials))
            {
                string attachmentlocation = GetAttachmentLocation(workOrderId, attachmentName);
                fileContent = fileStorage.Get("IncidentRepository", attachmentlocation);
            }

            return fileContent;
        }

        /// <summary>
        /// Gets the given attachment from the given file system.
        /// </summary>
        /// <param name="dbSession">The session in which this method is called.</param>
        /// <param name="solutionId">The ID of the solution that owns the attachment.</param>
        /// <param name="attachmentName">Name of the attachment (represents filename).</param> 
        /// <returns>Returns a FileContent object representation of the attachment.</returns>
        public override FileContent GetSolutionAttachment(DBSession dbSession, int solutionId, string attachmentName)
        {
            FileContent fileContent = null;
            using (FileStorage fileStorage = FileStorageFactory.GetInstance(dbSession.Credentials))
            {
                string attachmentlocation = GetAttachmentLocation(solutionId, attachmentName);
                fileContent = fileStorage.Get("SolutionsRepository", attachmentlocation);
            }

            return fileContent;
        }

        /// <summary>
        /// Builds the storage location of an attachment below the folder of its owner.
        /// </summary>
        /// <param name="ownerId">The id of the owner of the attachment.</param>
        /// <param name="attachmentName">Name of the attachment.</param>
        /// <returns>The location of the attachment relative to the repository.</returns>
        private static string GetAttachmentLocation(int ownerId, string attachmentName)
        {
            // Reject a name that is rooted or has any path segment made only of two or more dots
            // (after trimming spaces), so the combined location cannot climb out of the owner's
            // folder. For example "..\x.txt", " .. /x" and "C:\x" throw, while "a.b.txt" and "."
            // pass.
            if (attachmentName != null &&
                (Path.IsPathRooted(attachmentName) ||
                 attachmentName.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                     .Select(segment => segment.Trim())
                     .Any(segment => segment.Length > 1 && segment.TrimEnd('.').Length == 0)))
            {
                throw new ArgumentException("The attachment name must stay within the folder of its owner.", "attachmentName");
            }

            // Attachments live under a folder named after the owner id, so work order 42 with
            // "log.txt" gives "42\log.txt" inside the repository. A null name is not rejected
            // above, and what Path.Combine does with it is not checked here.
            return Path.Combine(ownerId.ToString(), attachmentName);
        }

        #endregion

        #region template management

        /// <summary>
        /// Keep attachments from templates after an incident has been instantiated.
        /// </summary>
        /// <param name="incident">The incident containing the attachments.</param>
        /// <param name="assignments">The task assignments.</param>
        public override void StoreAttachmentsFromTemplate(Incident incident, AssignmentCollection assignments)
        {
            // A single storage instance serves every copy. Either argument may be null, and that
            // part is skipped.
            using (FileStorage fileStorage = FileStorageFactory.GetInstance(GetClientCredentialsFromContext()))
            {
                if (incident != null)
                {
                    foreach (BaseAttachment attachment in incident.Attachments)
                    {
                        StoreAttachmentFromTemplate(fileStorage, attachment);
                    }
                }

                if (assignments != null)
                {
                    foreach (Assignment taskAssignment in assignments)
                    {
                        foreach (BaseAttachment attachment in taskAssignment.Attachments)
                        {
                            StoreAttachmentFromTemplate(fileStorage, attachment);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keep an attachment from a templates after an incident has been instantiated.
        /// </summary>
        /// <param name="fileStorage">The file storage instance.</param>
        /// <param name="attachment">The attachment to be transferred.</param>
        private static void StoreAttachmentFromTemplate(FileStorage fileStorage, BaseAttachment attachment)
        {
            // Only attachments that still carry a source URI are copied. Clearing the URI after a
            // successful copy means a second call skips them.
            if (!string.IsNullOrEmpty(attachment.CopyFromURI))
            {
                try
                {
                    fileStorage.Copy(
                        "IncidentRepository",
                        FileStoragePath.GetFileStoragePath(attachment.CopyFromURI),
                        FileStoragePath.GetFileStoragePath(attachment.AttachmentOwnerId, string.Empty));
                    attachment.IsCopied = false;
                    attachment.CopyFromURI = null;
                }
                catch (Exception e)
                {
                    // A failed copy is logged and not rethrown, so the other attachments still get
                    // copied. This attachment keeps its CopyFromURI.
                    Log.Error(e, "Failed to copy attachment file {0} from {1} to work order {2}", attachment.Name, attachment.CopyFromURI, attachment.AttachmentOwnerId);
                }
            }
        }

        #endregion

        #region Work order lifecycle and skill routing management

        /// <summary>
        /// Persists the work order lifecycle escalation policy object.
        /// </summary>
        /// <param name="dbSession">Database session in which this method is invoked.</param>
        /// <param name="workOrderLifecyclePolicy">The work order lifecycle policy to persist.</param>         
        public override void PersistWorkOrderLifecyclePolicy(DBSession dbSession, WorkOrderLifecyclePolicy workOrderLifecyclePolicy)
        {
            PersistWorkOrderPolicy(dbSession, workOrderLifecyclePolicy);
        }

        /// <summary>
        /// Deletes the persisted work order lifecycle escalation policy object.
        /// </summary>
        /// <param name="dbSession">Database session in which this method is invoked.</param>
        /// <param name="workOrderLifecyclePolicy">The work order lifecycle policy to delete.</param>             
        public override void DeleteWorkOrderLifecyclePolicy(DBSession dbSession, WorkOrderLifecyclePolicy workOrderLifecyclePolicy)
        {
            DeleteWorkOrderPolicy(dbSession, workOrderLifecyclePolicy);
        }

        /// <summary>
        /// Persists the skill routing policy object.
        /// </summary>
        /// <param name="dbSession">Database session in which this method is invoked.</param>
        /// <param name="skillRoutingPolicy">The skill routing policy to persist.</param>         
        public override void PersistSkillRoutingPolicy(DBSession dbSession, SkillRoutingPolicy skillRoutingPolicy)
        {
            PersistWorkOrderPolicy(dbSession, skillRoutingPolicy);
        }

        /// <summary>
        /// Deletes the persisted skill routing policy object.
        /// </summary>
        /// <param name="dbSession">Database session in which this method is invoked.</param>
        /// <param name="skillRoutingPolicy">The skill routing policy to delete.</param>             
        public override void DeleteSkillRoutingPolicy(DBSession dbSession, SkillRoutingPolicy skillRoutingPolicy)
        {
            DeleteWorkOrderPolicy(dbSession, skillRoutingPolicy);
        }

        /// <summary>
        /// Determine if an applicable skill routing technician exists for the given criteria.
        /// </summary>
        /// <param name="dbSession">Database session in which this method is invoked.</param>
        /// <param name="requestor">The requestor name.</param>
        /// <param name="department">The department name.</param>
        /// <param name="location">The location name.</param>
        /// <param name="type">The work order type name.</param>
        /// <param name="subType">The work order subtype name.</param>
        /// <param name="category">The work order category name.</param>
        /// <param name="priority">The work order priority.</param>
        /// <param name="skillRoutingTechnician">The skill routing technician, if any.</param>
        /// <returns>True if a skill routing policy is found.</returns>
        public override bool TryGetSkillRoutingTechnician(
            DBSession dbSession,
            string requestor,
            string department,
            string location,
            string type,
            string subType,
            string category,
            string priority,
            out string skillRoutingTechnician)
        {
            // Returns false, with a null name, when no policy matches, the policy has no
            // technician, or the technician is not found.
            bool isSkillRoutingTechnicianFound = false;
            skillRoutingTechnician = null;

            using (Rules rules = RulesFactory.GetInstance(dbSession.Credentials))
            {
                // heed any skill routing policies
                PolicyQuery policyQuery = WorkOrder.CreatePolicyQuery(
                    requestor,
                    department,
                    location,
                    type,
                    subType,
                    category,
                    priority);

                // retrieve the skill routing policy for the criteria (if it exists)
                RulesPolicy rulesPolicy;
                bool isPolicyFound = rules.TryGetPolicy(dbSession, "SkillRouting", policyQuery, out rulesPolicy);
                if (isPolicyFound)
                {
                    // The "SkillRouting" policy set is expected to hold only SkillRoutingPolicy
                    // objects. Anything else throws here.
                    var skillRoutingPolicy = (SkillRoutingPolicy)rulesPolicy;

                    // resolve the technician
                    if (skillRoutingPolicy.TechnicianId.HasValue)
                    {
                        using (var administration = AdministrationFactory.GetInstance(dbSession.Credentials))
                        {
                            TechnicianInfo technicianInfo = null;
                            try
                            {
                                technicianInfo = TechnicianDAO.Instance().RetrieveInfo(dbSession, skillRoutingPolicy.TechnicianId);
                                skillRoutingTechnician = technicianInfo.Name;
                                isSkillRoutingTechnicianFound = true;
                            }
                            catch (ObjectNotFoundException ex)
                            {
                                Log.Error(ex, "Could not retrieve the technician with ID {0}.", skillRoutingPolicy.TechnicianId);
                            }
                        }
                    }
                }
            }

            return isSkillRoutingTechnicianFound;
        }

        /// <summary>
        /// Determines whether the skill routing policy, if it exists for the given criteria, should
        /// be applied. Also returns any skill routing technician to which we should assign the work order.
        /// </summary>
        /// <param name="dbSession">Database session in which this method is invoked.</param>
        /// <param name="requestor">The requestor name.</param>
        /// <param name="department">The department name.</param>
        /// <param name="location">The location name.</param>
        /// <param name="type">The work order type name.</param>
        /// <param name="subType">The work order subtype name.</param>
        /// <param name="category">The work order category name.</param>
        /// <param name="priority">The work order priority.</param>
        /// <param name="isWorkOrderNewAndUnsaved">Flag indicating whether the work order has already been saved or not.</param>
        /// <param name="hasSkillRoutingExecuted">Whether the skill routing policy has already executed at least once.</param>
        /// <param name="lastSkillRoutingTechnician">The technician previously assigned to the work order by skill routing.</param>
        /// <param name="assignedTechnician">The name of the technician is currently assigned to the work order.</param>
        /// <param name="newSkillRoutingTechnician">The skill routing technician, if any, to which we should assign the work order.</param>
        /// <returns>True if the skill routing policy has been found and it should be applied, false, otherwise.</returns>
        public override bool ShouldApplySkillRoutingPolicy(
            DBSession dbSession,
            string requestor,
            string department,
            string location,
            string type,
            string subType,
            string category,
            string priority,
            bool isWorkOrderNewAndUnsaved,
            bool hasSkillRoutingExecuted,
            string lastSkillRoutingTechnician,
            string assignedTechnician,
            out string newSkillRoutingTechnician)
        {
            bool shouldApplyPolicy = false;
            newSkillRoutingTechnician = null;

            using (Rules rules = RulesFactory.GetInstance(dbSession.Credentials))
            {
                // build the policy query from the given criteria
                PolicyQuery policyQuery = WorkOrder.CreatePolicyQuery(
                    requestor,
                    department,
                    location,
                    type,
                    subType,
                    category,
                    priority);

                // retrieve the skill routing policy for the criteria (if it exists)
                RulesPolicy rulesPolicy;
                bool isPolicyFound = rules.TryGetPolicy(dbSession, "SkillRouting", policyQuery, out rulesPolicy);
                if (isPolicyFound)
                {
                    var skillRoutingPolicy = (SkillRoutingPolicy)rulesPolicy;

                    // check if we are responsible for auto-applying a skill routing policy
                    bool canSkillRoutingAutoApplyToWorkOrder = WorkOrder.CanSkillRoutingAutoApplyToWorkOrder(
                        lastSkillRoutingTechnician,
                        assignedTechnician);

                    // check if we should apply the skill routing policy
                    TechnicianInfo skillRoutingTechnician = null;
                    shouldApplyPolicy = SkillRoutingContextAuthority.ShouldApplySkillRoutingPolicy(
                        dbSession,
                        skillRoutingPolicy,
                        hasSkillRoutingExecuted,
                        canSkillRoutingAutoApplyToWorkOrder,
                        isWorkOrderNewAndUnsaved,
                        out skillRoutingTechnician);

                    // return the new skill routing technician
                    if (skillRoutingTechnician != null)
                    {
                        newSkillRoutingTechnician = skillRoutingTechnician.Name;
                    }
                }
            }

            return shouldApplyPolicy;
        }

        /// <summary>
        /// Determines whether or not the policy criteria is a duplicate. The
        /// duplicate policy is returned by reference if it exists.
        /// </summary>
        /// <param name="dbSession">The database session.</param>
        /// <param name="policy">The policy to check.</param>
        /// <param name="duplicatePolicy">The duplicate policy.</param>
        /// <returns>True if a duplicate exists, false, otherwise.</returns>
        public override bool IsDuplicatePolicyCriteria(DBSession dbSession, RulesPolicy policy, out RulesPolicy duplicatePolicy)
        {
            ValueUtility.AssertNotNullObject("dbSession", dbSession);
            ValueUtility.AssertNotNullObject("policy", policy);

            bool isDuplicate = false;

            using (Rules rules = RulesFactory.GetInstance(dbSession.Credentials))
            {
                isDuplicate = rules.IsDuplicatePolicyCriteria(dbSession, policy, out duplicatePolicy);
            }

            return isDuplicate;
        }

        /// <summary>
        /// Determines whether onr not the policy name is a duplicate.
        /// </summary>
        /// <param name="dbSession">The database session.</param>
        /// <param name="policy">The policy to check.</param>
        /// <returns>True if the name is a duplicate, false, otherwise.</returns>
        public override bool IsDuplicatePolicyName(DBSession dbSession, RulesPolicy policy)
        {
            ValueUtility.AssertNotNullObject("dbSession", dbSession);
            ValueUtility.AssertNotNullObject("policy", policy);

            bool isDuplicate = false;

            using (Rules rules = RulesFactory.GetInstance(dbSession.Credentials))
            {
                isDuplicate = rules.IsDuplicatePolicyName(dbSession, policy);
            }

            return isDuplicate;
        }

        #endregion Work order lifecycle and skill routing management

        #region knowledge base search

        public override KnowledgeBaseSearchHandler SearchKnowledgeBase(string searchTerms, bool isTechnician)
        {
            KnowledgeBaseSearchHandler searchHandler = new KnowledgeBaseSearchHandler();

            // check the license
            using (Licensing license = LicensingFactory.GetInstance(GetComponentCredentials()))
            {
                var licence = license.GetLicense();
                // Both the audience item (technician or end user) and the subscription must be
                // licensed.
                if (!licence.IsItemLicensed(isTechnician ? LicenseItemName.KnowledgeBaseForTechnicians : LicenseItemName.KnowledgeBaseEndUsers) ||
                    !licence.IsItemLicensed(LicenseItemName.KnowledgeBaseSubscription))
                {
                    throw new HelpDeskException(HelpDeskErrorCode.NoKnowledgeBaseLicenseError);
                }

                string kbUserName = licence.SerialNumber;

                // separate technician and subscriber contexts by postfixing 
                // the serial number end user sessions with "SS", since this is not
                // a valid variable type "V" character for SSO context
                if (!isTechnician)
                {
                    // The serial number is the knowledge base user name. End-user sessions get
                    // "SS" appended so the two contexts stay apart.
                    kbUserName += "SS";
                }

                searchHandler.KnowledgeBaseUserName = kbUserName;
            }

            searchHandler.SearchName = KnowledgeBaseSearchName;
            searchHandler.SearchTerms = searchTerms;
            
            return searchHandler;
        }

        public override object GetKnowledgeBaseSearchResults(KnowledgeBaseSearchHandler searchHandler)
        {
            return searchHandler.KnowledgeBaseSearchResults;
        }

        #endregion knowledge base search

        #region calendar

        /// <summary>
        /// The days, hours and minutes are added by HelpDeskCalendar. When
        /// shouldObeyOperatingSchedule is set, the operating schedule decides how they are counted.
        /// </summary>
        public override DateTime AddTimeToDateTime(DBSession dbSession, DateTime dateTime, int days, int hours, int minutes, bool shouldObeyOperatingSchedule)
        {
            ValueUtility.AssertNotNullObject("dbSession", dbSession);

            // add the time
            HelpDeskCalendar calendar = new HelpDeskCalendar(dbSession.Credentials);
            DateTime newDateTime = calendar.Add(dateTime, days, hours, minutes, shouldObeyOperatingSchedule);

            return newDateTime;
        }

        #endregion calendar

        #region email management

        /// <summary>
        /// Retrieves the specific policy associated with the message, if any.
        /// </summary>
        /// <param name="session">The database session.</param>
        /// <param name="message">The message structure.</param>
        /// <param name="matchingEmailRequestPolicy">The matching email policy.</param>
        /// <returns>True if the matching policy is found, false otherwise.</returns>
        public override bool TryGetPolicy(DBSession session, Message message, out EmailRequestPolicy matchingEmailRequestPolicy)
        {
            ValueUtility.AssertNotNullObject("session", session);
            ValueUtility.AssertNotNullObject("message", message);

            bool foundMatchingPolicy = false;

            using (Rules rules = RulesFactory.GetInstance(session.Credentials))
            {
                PolicyQuery policyQuery = GetPolicyQuery(session, message);

                RulesPolicy matchingPolicy = null;
                foundMatchingPolicy = rules.TryGetPolicy(session, "EmailRequestManagement", policyQuery, out matchingPolicy);

                // Any policy in the "EmailRequestManagement" set must be an EmailRequestPolicy.
                // When nothing matches, the out value is whatever TryGetPolicy left in
                // matchingPolicy.
                matchingEmailRequestPolicy = (EmailRequestPolicy)matchingPolicy;
            }

            return foundMatchingPolicy;
        }

        #endregion email management
    }
}
