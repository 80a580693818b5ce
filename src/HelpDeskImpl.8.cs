/*
 * Private helpers of the help desk component for deleting knowledge-base topics and their
 * solutions, copying work orders, locking work orders in batches before deletion, copying and
 * deleting attachment files, saving or removing work-order policies, and building small id and
 * address strings. Topic deletion runs in order: EnumTopic gathers a topic subtree, EnumSolutions
 * finds the solutions under those topics, and PerformDelete locks both sets and deletes them in
 * batch statements. Copying also runs in order: CanCopyWorkOrder locks and checks the source, and
 * for an assignment its parent incident, then hands that locked parent to CopyWorkOrder.
 * CopyWorkOrder saves the clones, recurses into assignments, copies files once at the end and
 * releases the parent lock in its finally block. LockWorkOrdersInBatchForDelete works out, through
 * WorkOrderDAO queries, which selected work orders, parent incidents and related assignments count
 * as locked for a delete.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Security.Principal;
using System.Text;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.ChangeManagement;
using BrariVan.Core.BOM.Common;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Inventory;
using BrariVan.Core.Credential;
using BrariVan.Core.DAO;
using BrariVan.Core.DAO.ChangeManagement;
using BrariVan.Core.DAO.Administration;
using BrariVan.Core.DAO.HelpDesk;
using BrariVan.Core.DAO.System;
using BrariVan.Core.DataAccess;
using BrariVan.Core.FileStorage;
using BrariVan.Core.Localization;
using BrariVan.Core.Rules;
using BrariVan.Core.SessionManagement;
using BrariVan.Core.Search;
using BrariVan.Core.SystemNotification;
using BrariVan.Core.Licensing;
using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;
using BrariVan.Core.SystemLog;
using BrariVan.Core.Configuration;
using BrariVan.Core.Security;
using BrariVan.Utility.Encryption;
using BrariVan.Business.HelpDesk.Resources;
using BrariVan.Core.SystemHealth;
using BrariVan.Business.HelpDesk.HelpDeskImpl.Exceptions;
using BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle;
using BrariVan.Utility.Filter;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
	internal sealed partial class HelpDeskImpl : HelpDesk, IComponentImpl, IFrameworkComponent
	{
        #region PerformDelete

        /// <summary>
        /// Returns false and leaves nothing deleted when any topic or solution cannot be locked;
        /// returns true only when the delete counts match the input counts exactly. Throws
        /// HelpDeskException when they differ.
        /// </summary>
        private bool PerformDelete(DBSession dbSession, IdCollection topics, IdCollection solutions)
        {
            // Both counters are declared outside the try so the count checks after the catch can
            // read them.
            int topicsDeleted = 0;
            int solutionsDeleted = 0;
            try
            {
                // BatchLock returns the ids it reports as problematic. Those ids are removed from
                // topics before unlocking, so BatchUnlock only touches ids that were not reported
                // back.
                IdCollection problematicParentTopics = KnowledgeBaseTypeDAO.Instance().BatchLock(dbSession, topics);
                RemoveLockedItems(problematicParentTopics, topics);
                if (problematicParentTopics.Count > 0)
                {
                    KnowledgeBaseTypeDAO.Instance().BatchUnlock(dbSession, topics);
                    return false;
                }
                // The topic statement is formatted before the solutions are locked. It uses the
                // collection's string form as the single format argument.
                string queryTopic = String.Format(DeleteTopicsInBatchSQL, topics);
                string querySolution = null;
                IdCollection problematicSolution;
                // With no solutions, querySolution stays null, no solution lock is taken, and the
                // second batch update is skipped.
                if (solutions.Count > 0)
                {
                    problematicSolution = SolutionDAO.Instance().BatchLock(dbSession, solutions);
                    RemoveLockedItems(problematicSolution, solutions);
                    if (problematicSolution.Count > 0)
                    {
                        // Both lock sets are released here, because the topic lock taken above is
                        // still held.
                        SolutionDAO.Instance().BatchUnlock(dbSession, solutions);
                        KnowledgeBaseTypeDAO.Instance().BatchUnlock(dbSession, topics);
                        return false;
                    }
                    querySolution = String.Format(DeleteSolutionsInBatchSQL, solutions);
                }
                using (DataAccess dataAccess = DataAccessFactory.GetInstance())
                {
                    // BatchUpdate returns the affected row count, which is compared with the id
                    // counts below. For example, 5 topics with 4 deleted throws with arguments "5"
                    // and "4".
                    topicsDeleted = dataAccess.BatchUpdate(dbSession, queryTopic, typeof(KnowledgeBaseType));
                    if (!String.IsNullOrEmpty(querySolution))
                    {
                        solutionsDeleted = dataAccess.BatchUpdate(dbSession, querySolution, typeof(Solution));
                    }
                }
                if(Log.IsDebugLoggingEnabled)
                {
                    Log.Debug(String.Format(
                        "{0} KnowledgeBaseType(s) and {1} Solutions deleted as part of KnowledgeBaseType deletion batch.", 
                        topicsDeleted, 
                        solutionsDeleted));
                }
            }
            catch
            {
                // Any failure while locking or deleting releases both lock sets before the
                // exception is rethrown unchanged.
                SolutionDAO.Instance().BatchUnlock(dbSession, solutions);
                KnowledgeBaseTypeDAO.Instance().BatchUnlock(dbSession, topics);
                throw;
            }
            // These checks run after the try, so a count mismatch is not routed through the catch
            // above.
            if (topicsDeleted != topics.Count)
            {
                throw new HelpDeskException(HelpDeskErrorCode.UnexpectedBatchTopicOrderDeleteError, new object[] { topics.Count.ToString(), topicsDeleted.ToString() });
            }
            if(solutionsDeleted != solutions.Count)
            {
                throw new HelpDeskException(HelpDeskErrorCode.UnexpectedBatchSolutionDeleteError, new object[] { solutions.Count.ToString(), solutionsDeleted.ToString() });
            }
            return true;
        }

        /// <summary>
        /// topicIds is already a delimited string and is placed into GetSolutionsSQL as is. Only
        /// the first column of the first table is read, and each value is cast to int. An empty or
        /// column-less result yields an empty collection.
        /// </summary>
        private IdCollection EnumSolutions(DBSession dbSession, string topicIds)
        {
            IdCollection solutionIds = new IdCollection();
            string query = String.Format(GetSolutionsSQL, topicIds);
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                DataSet dataSet = dataAccess.ExecuteSQLQueryAsDataSet(dbSession, query, SolutionTable, false);
                if (dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0 && dataSet.Tables[0].Columns.Count > 0)
                {
                    foreach (BrariVanDataRow row in dataSet.Tables[0].Rows)
                    {
                        solutionIds.Add((int)row[0]);
                    }
                }
            }
            return solutionIds;
        }

        /// <summary>
        /// Walks the topic tree depth first and adds each child before its parent. For a topic A
        /// with child B and grandchild C, the list becomes C, B, A. A null topic adds nothing.
        /// </summary>
        private void EnumTopic(KnowledgeBaseType topic, IdCollection topicsToDelete)
        {
            if (topic == null)
            {
                return;
            }
            foreach (KnowledgeBaseType childTopic in topic.KnowledgeBaseTypes)
            {
                EnumTopic(childTopic, topicsToDelete);
            }
            topicsToDelete.Add(topic.Id);
        }

        #endregion

        #region PersistWorkOrderPolicy

        /// <summary>
        /// Fails fast on a null policy, then delegates the save to a Rules instance created from
        /// the session's credentials. The instance is disposed when the call returns.
        /// </summary>
        private void PersistWorkOrderPolicy(DBSession dbSession, WorkOrderPolicy workOrderPolicy)
        {
            ValueUtility.AssertNotNullObject("policy", workOrderPolicy);

            using (Rules rules = RulesFactory.GetInstance(dbSession.Credentials))
            {
                rules.PersistPolicy(dbSession, workOrderPolicy);
            }
        }

        #endregion

        #region DeleteWorkOrderPolicy

        /// <summary>
        /// Mirrors PersistWorkOrderPolicy but calls DeletePolicy. It uses the same null check and
        /// the same credential-scoped Rules instance.
        /// </summary>
        private void DeleteWorkOrderPolicy(DBSession dbSession, WorkOrderPolicy workOrderPolicy)
        {
            ValueUtility.AssertNotNullObject("policy", workOrderPolicy);

            using (Rules rules = RulesFactory.GetInstance(dbSession.Credentials))
            {
                rules.DeletePolicy(dbSession, workOrderPolicy);
            }
        }

        #endregion

        #region RemoveLockedItems

        /// <summary>
        /// Mutates items in place. Ids in lockedItems that are not in items are ignored by Remove.
        /// </summary>
        private static void RemoveLockedItems(IdCollection lockedItems, IdCollection items)
        {
            foreach (int lockedItemId in lockedItems)
            {
                items.Remove(lockedItemId);
            }
        }

        #endregion

        #region GetIdSearchString

        /// <summary>
        /// The leading -1 keeps the result a non-empty comma list even when identifiers is empty.
        /// Two identifiers "7" and "9" give "-1,7,9". Identifiers are appended as given, with no
        /// checking.
        /// </summary>
        private string GetIdSearchString(IdentifierCollection identifiers)
        {
            string result = "-1";
            foreach (string identifier in identifiers)
            {
                result = result + "," + identifier;
            }
            return result;
        }

        #endregion

        #region CanCopyWorkOrder

        /// <summary>
        /// Both out values are set before any early return, so callers always get a result object.
        /// On the ParentIncidentNotLockable and ParentIncidentClosed paths the retrieved parent is
        /// still handed back.
        /// </summary>
        private bool CanCopyWorkOrder(DBSession session, WorkOrder lockedWorkOrder, out Incident lockedParentIncident, out CopyWorkOrderResult copyWorkOrderResult)
        {
            copyWorkOrderResult = new CopyWorkOrderResult();
            lockedParentIncident = null;

            // A work order that already reports WasLocked skips the lock call. Otherwise a failed
            // LockWorkOrder stops the copy and records the source as unlockable.
            if (!lockedWorkOrder.WasLocked && !LockWorkOrder(session, lockedWorkOrder))
            {
                copyWorkOrderResult.CopyWorkOrderResultType = CopyWorkOrderResultType.WorkOrderNotLockable;
                copyWorkOrderResult.UnlockableSourceWorkOrder = lockedWorkOrder;
                return false;
            }
            
            // The permission check runs only after the lock is held.
            WorkOrderPermission permission = WorkOrderPermissionDAO.Instance().Retrieve(session, lockedWorkOrder.Id);
            if (!permission.CanBeModified)
            {
                copyWorkOrderResult.CopyWorkOrderResultType = CopyWorkOrderResultType.WorkOrderNotModifable;
                return false;
            }
            Assignment assignment = lockedWorkOrder as Assignment;
            if (assignment != null)
            {
                // Only assignments reach this point. The parent incident is retrieved, and its
                // WasLocked flag decides whether the copy may continue.
                lockedParentIncident = IncidentDAO.Instance().Retrieve(session, assignment.ParentIncidentId, true);
                if (!lockedParentIncident.WasLocked)
                {
                    copyWorkOrderResult.CopyWorkOrderResultType = CopyWorkOrderResultType.ParentIncidentNotLockable;
                    copyWorkOrderResult.UnlockableParentIncident = lockedParentIncident;
                    return false;
                }
                // A locked but closed parent still blocks the copy. The parent is returned so the
                // caller can release it.
                if (lockedParentIncident.IsClosed)
                {
                    copyWorkOrderResult.CopyWorkOrderResultType = CopyWorkOrderResultType.ParentIncidentClosed;
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region CopyWorkOrder

        /// <summary>
        /// Expects the source locked and, for an assignment, a locked parent incident as returned
        /// by CanCopyWorkOrder. Returns the ids of every work order created, including recursively
        /// copied assignments. Any failure deletes the attachment files under all collected ids and
        /// is wrapped in a HelpDeskException carrying the source id.
        /// </summary>
        private IdCollection CopyWorkOrder(DBSession session, WorkOrder workOrder, int numberOfCopies, bool copyAssignments, bool copyAttachments, Incident lockedParentIncident, ChangeManagementPoliciesByWorkOrder changeManagementPoliciesByWorkOrder)
        {
            IdCollection copiedWorkOrderIds = new IdCollection();
            IdCollection copiedAssignmentIds = new IdCollection();
            try
            {
                // One timestamp is shared by every copy and by every date field reset below.
                DateTime now = DateTime.Now;

                // Starts with a TechnicianInfo built from the credential's full name. It is kept
                // if the session or technician lookup throws, because that exception is swallowed.
                TechnicianInfo technicianInfo = new TechnicianInfo(session.Credentials.FullName);
                try
                {
                    SessionManagement sessionManagement = SessionManagementFactory.GetInstance();
                    ClientSessionInfo currentUserSessionInfo = sessionManagement.GetClientSessionInfo(session.Credentials);
                    technicianInfo = TechnicianDAO.Instance().RetrieveInfo(session, currentUserSessionInfo.ClientIdentifier);
                }
                catch (Exception)
                {
                    //ignore error and move forward
                }

                // Each pass clones the original, not the previous copy. So numberOfCopies = 3
                // produces three independent clones with the same timestamps.
                for (int copyNumber = 1; copyNumber <= numberOfCopies; copyNumber++)
                {
                    WorkOrder workOrderCopy = workOrder.Clone(true, true) as WorkOrder;
                    // Notes are re-sorted in the configured order, but their dirty state is left
                    // as is because the second argument is false.
                    ResortNotes(workOrderCopy, false);

                    workOrderCopy.LockedBy = null;
                    workOrderCopy.CreatedBy = technicianInfo;
                    workOrderCopy.CreatedDate = now;
                    workOrderCopy.Requestor.EnteredDate = now;
                    // AssignedDate is moved to now only on a copy that was already assigned. A
                    // null assigned date stays null.
                    if (workOrderCopy.AssignedDate != null)
                    {
                        workOrderCopy.AssignedDate = now;
                    }
                    workOrderCopy.LastModifiedBy = technicianInfo;
                    workOrderCopy.LastModifiedDate = now;
                    // Expected-completion and policy due and alarm dates are cleared so that none
                    // carries over from the source. The copy is then forced back to the open
                    // status.
                    workOrderCopy.ExpectedCompletionDate = null;
                    workOrderCopy.ExpectedCompletionOverdueAlarmDate = null;
                    workOrderCopy.ExpectedCompletionPendingDueAlarmDate = null;
                    workOrderCopy.PolicyDueDate = null;
                    workOrderCopy.PolicyOverdueAlarmDate = null;
                    workOrderCopy.PolicyPendingDueAlarmDate = null;
                    workOrderCopy.ForceReopen(WorkOrderStatusDAO.Instance().GetOpenStatus(session));

                    if (!copyAttachments)
                    {
                        workOrderCopy.Attachments.Clear();
                    }

                    Incident modifiedIncident = workOrderCopy as Incident;
                    Assignment modifiedAssignment = workOrderCopy as Assignment;
                    if (modifiedIncident != null)
                    {
                        //save copy
                        modifiedIncident = IncidentDAO.Instance().CreateAndLoad(session, modifiedIncident);
                        // The id stored is the one returned by CreateAndLoad, not the clone's.
                        copiedWorkOrderIds.Add(modifiedIncident.Id);

                        if (copyAssignments)
                        {
                            Incident originalIncident = workOrder as Incident;
                            // Assignments are read from the database by the original incident's
                            // id. Each is copied once with the new incident as its parent, so its
                            // ParentIncidentId points at the copy.
                            AssignmentCollection assignments = AssignmentDAO.Instance().FindAll(session, originalIncident.Id);
                            foreach (Assignment assignment in assignments)
                            {
                                //save assignment copy
                                IdCollection assignmentCopyIds = CopyWorkOrder(session, assignment, 1, copyAssignments, copyAttachments, modifiedIncident, changeManagementPoliciesByWorkOrder);
                                // Recursive ids go into both lists. copiedAssignmentIds exists
                                // only to exclude them from this level's file copy below.
                                copiedWorkOrderIds.AddRange(assignmentCopyIds);
                                copiedAssignmentIds.AddRange(assignmentCopyIds);
                            }
                        }
                    }
                    else if (modifiedAssignment != null)
                    {
                        // The copied assignment is attached to the locked parent from
                        // CanCopyWorkOrder, which must not be null on this path. Billing is then
                        // updated from the saved assignment using that parent's policy fields.
                        modifiedAssignment.ParentIncidentId = lockedParentIncident.Id;
                        //save copy
                        modifiedAssignment = AssignmentDAO.Instance().CreateAndLoad(session, modifiedAssignment);
                        UpdateIncidentBillingFromAssignment(modifiedAssignment, lockedParentIncident.WorkOrderPolicyFieldsWrapper);
                        copiedWorkOrderIds.Add(modifiedAssignment.Id);
                    }
                    // The policy map is keyed by the original work order, but the policy is
                    // applied to the copy.
                    if (changeManagementPoliciesByWorkOrder.ContainsKey(workOrder))
                    {
                        using (ChangeManagement.ChangeManagement changeManagement = ChangeManagement.ChangeManagementFactory.GetInstance(session.Credentials))
                        {
                            changeManagement.ApplyPolicy(session, workOrderCopy, changeManagementPoliciesByWorkOrder[workOrder]);
                        }
                    }
                    //After applying the change management policy, reapply policy matching criteria, because the CM policy could have ended up
                    //clearing policy matching values
                    WorkOrderLifecycleManager lifecycleManager = new WorkOrderLifecycleManager();
                    lifecycleManager.HandlePolicyMatchingCriteriaChanged(session, workOrderCopy);
                }

                // Files are copied only once, after all copies exist, so one copy call covers
                // every copy of this work order. Recursively copied assignments have copied
                // their own files, so their ids are left out.
                if (copyAttachments)
                {
                    //copy attachment from original work order once rather than in each loop
                    foreach (BaseAttachment attachment in workOrder.Attachments)
                    {
                        // Example: copies 10 and 12 of an incident plus assignment copy 11 give
                        // copiedWorkOrderIds {10, 11, 12}. Only 10 and 12 receive this attachment,
                        // and 11 copied its own.
                        CopyAttachment(workOrder, attachment.Name, new IdCollection(copiedWorkOrderIds.FindAll(id => !copiedAssignmentIds.Contains(id))));
                    }
                }
            }
            catch(Exception ex)
            {
                //An error occurred after we copied the files, we should delete the copied files
                try
                {
                    // Cleanup errors are only logged, so the original exception is still the one
                    // wrapped and thrown.
                    DeleteAttachments("IncidentRepository", copiedWorkOrderIds);
                }
                catch (Exception ex2)
                {
                    Log.Error(ex2);
                }
                Log.Error(ex);
                throw new HelpDeskException(ex, HelpDeskErrorCode.CopyWorkOrderError, new object[] { workOrder.Id });
            }
            finally
            {
                // Only a parent that this call's lock step locked is released here. A parent the
                // user had already locked stays locked.
                if (lockedParentIncident != null)
                {
                    if (lockedParentIncident.WasLocked && !lockedParentIncident.WasAlreadyLockedBySelf)
                    {
                        UnlockWorkOrder(session, lockedParentIncident);
                    }
                }
            }
            return copiedWorkOrderIds;
        }

        #endregion

        #region ResortNotes

        /// <summary>
        /// Every note list is sorted by CreatedDate in the direction set in the notes
        /// configuration. When unDirtySession is true, each list is also marked clean so the sort
        /// alone does not count as a change.
        /// </summary>
        private void ResortNotes(WorkOrder workOrder, bool unDirtySession)
        {
            ListSortDirection notesSortDirection = ConfigurationManager.NotesConfiguration.NotesSort;

            workOrder.ResolutionNotes.ApplySort("CreatedDate", notesSortDirection); // the string must be a property in the WorkOrderNote class
            workOrder.TechnicianNotes.ApplySort("CreatedDate", notesSortDirection);
            workOrder.IssueDescriptionNotes.ApplySort("CreatedDate", notesSortDirection);
            workOrder.IssueDescriptionAndTechnicianNotes.ApplySort("CreatedDate", notesSortDirection);
            
            if (unDirtySession)
            {
                workOrder.ResolutionNotes.UnDirty();
                workOrder.TechnicianNotes.UnDirty();
                workOrder.IssueDescriptionNotes.UnDirty();
                workOrder.IssueDescriptionAndTechnicianNotes.UnDirty();
            }
        }

        #endregion

        #region CopyAttachment

        /// <summary>
        /// The source path comes from the original work order's id and the attachment name. One
        /// destination path is built per target id, and a single storage Copy writes them all under
        /// the component's own credentials.
        /// </summary>
        private void CopyAttachment(WorkOrder workOrder, string attachmentName, IdCollection workOrderIds)
        {
            //Get the source file name for the attachment
            string sourceAttachmentFileName = FileStoragePath.GetFileStoragePath(workOrder.Id, attachmentName);

            //Find the work orders that should have that attachment
            ICollection<string> copyAttachmentPaths = FileStoragePath.GetFileStoragePaths(workOrderIds);

            //Copy the attachments
            using (FileStorage fileStorage = FileStorageFactory.GetInstance(GetComponentCredentials()))
            {
                fileStorage.Copy("IncidentRepository", sourceAttachmentFileName, copyAttachmentPaths);
            }
        }

        #endregion

        #region LockWorkOrdersInBatchForDelete

        /// <summary>
        /// Returns the ids treated as locked for the delete. The out parameter receives the
        /// leftover ids that this principal on this machine already held.
        /// </summary>
        private IdCollection LockWorkOrdersInBatchForDelete(DBSession session, IdCollection workOrderIds, IdCollection parentIncidents, out IdCollection idsAlreadyLockedByThisUser)
        {
            IdCollection workOrderIdsLockedByServer = new IdCollection();

            // Starts as the union of selected ids and parent incidents with no duplicates. Every
            // id accounted for below is removed from it, so what remains is the set still needing
            // a lock.
            IdCollection allWorkOrderIdsAndParentIncidentIdsAndTasks = new IdCollection();
            idsAlreadyLockedByThisUser = new IdCollection();
            allWorkOrderIdsAndParentIncidentIdsAndTasks.AddRange(workOrderIds);
            foreach (int allParentIncidentId in parentIncidents)
            {
                //no need to add id if it is already in the list
                if (!allWorkOrderIdsAndParentIncidentIdsAndTasks.Contains(allParentIncidentId))
                {
                    allWorkOrderIdsAndParentIncidentIdsAndTasks.Add(allParentIncidentId);
                }
            }

            // The lock owner string is the principal name, "@" and the machine name, for example
            // "jdoe@HOST1". It is passed to each DAO lookup.
            string lockedBy = session.Credentials.PrincipalName + "@" + Environment.MachineName;
            DataAccess dataAccess = DataAccessFactory.GetInstance();
            try
            {
                IdCollection topLevelWorkOrderIdsToLock = new IdCollection();

                //top-level assignments pass right through, but you have to add all associated parents
                if (parentIncidents.Count > 0)
                {
                    // Parent incident ids from the DAO are recorded as locked, and they also seed
                    // the top-level list whose assignments are scanned below.
                    topLevelWorkOrderIdsToLock = WorkOrderDAO.Instance().GetUnlockableWorkOrderIds(session, parentIncidents, lockedBy);
                    workOrderIdsLockedByServer.AddRange(topLevelWorkOrderIdsToLock);
                }

                if (workOrderIds.Count > 0)
                {
                    //get unlockable incidents related ONLY to the ids selected
                    IdCollection workOrderIdsToLock = WorkOrderDAO.Instance().GetUnlockableWorkOrderIds(session, workOrderIds, lockedBy);
                    //add assernments and non-segregated work orders from the validation
                    workOrderIdsLockedByServer.AddRange(workOrderIdsToLock);

                    //if there are unlockable incidents to lock, go ahead and add associated parent incidents
                    if (workOrderIdsToLock.Count > 0)
                    {
                        IdCollection parentWorkOrderIds = new IdCollection();
                        // Parents of the returned selected work orders are added both to the
                        // result and to the top-level list. This lets their assignments be scanned
                        // too.
                        parentWorkOrderIds = GetParentIncidents(session, workOrderIdsToLock);
                        topLevelWorkOrderIdsToLock.AddRange(parentWorkOrderIds);
                        workOrderIdsLockedByServer.AddRange(parentWorkOrderIds);
                    }
                }
                // Ids already recorded in the result are removed from the leftover list.
                foreach (int idToRemove in workOrderIdsLockedByServer)
                {
                    if (allWorkOrderIdsAndParentIncidentIdsAndTasks.Contains(idToRemove))
                    {
                        allWorkOrderIdsAndParentIncidentIdsAndTasks.Remove(idToRemove);
                    }
                }

                //start checking ids for unlockable assignments and tasks...
                for (int i = 0; i < topLevelWorkOrderIdsToLock.Count; i += HelpDeskConfiguration.NumberOfWorkOrdersForBatchOperation)
                {
                    // The leading "0" keeps the list non-empty for the query and precedes each
                    // appended id, for example "0,31,32".
                    StringBuilder workOrderIdsAsList = new StringBuilder("0");
                    int lastWorkOrderIndex = i + HelpDeskConfiguration.NumberOfWorkOrdersForBatchOperation > topLevelWorkOrderIdsToLock.Count ? topLevelWorkOrderIdsToLock.Count : i + HelpDeskConfiguration.NumberOfWorkOrdersForBatchOperation;
                    for (int workOrderIndex = i; workOrderIndex < lastWorkOrderIndex; workOrderIndex++)
                    {
                        int workOrderId = topLevelWorkOrderIdsToLock[workOrderIndex];
                        workOrderIdsAsList.Append("," + workOrderId);
                    }
                    string query = string.Format(GetAssignmentsSQL, workOrderIdsAsList.ToString());
                    DataSet dataSet = dataAccess.ExecuteSQLQueryAsDataSet(session, query, "TASKS", false);
                    if (dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0 && dataSet.Tables[0].Columns.Count > 0)
                    {
                        foreach (BrariVanDataRow row in dataSet.Tables[0].Rows)
                        {
                            // Only assignments that were among the selected ids are moved into the
                            // result. Other assignments of these parents are ignored.
                            int workOrderId = (int)row[0];
                            //we should remove any ids that aren't part of the top level parents from the non-lockable list
                            if (workOrderIds.Contains(workOrderId))
                            {
                                //also need to add to the locked by server list
                                workOrderIdsLockedByServer.Add(workOrderId);
                                allWorkOrderIdsAndParentIncidentIdsAndTasks.Remove(workOrderId);
                            }
                        }
                    }
                }
                //the remaining ids are unlockable to this user... only allow locking them if the user has already locked them
                if (allWorkOrderIdsAndParentIncidentIdsAndTasks.Count > 0)
                {
                    // The ids already locked by this owner are captured before BatchLock runs, so
                    // the out list reflects the state before this call.
                    idsAlreadyLockedByThisUser = WorkOrderDAO.Instance().GetWorkOrderIdsLockedByUser(session, allWorkOrderIdsAndParentIncidentIdsAndTasks, lockedBy);
                    IdCollection lockedIds = new IdCollection();
                    WorkOrderDAO.Instance().BatchLock(session, allWorkOrderIdsAndParentIncidentIdsAndTasks, ref lockedIds);
                    // Newly locked ids are merged without duplicating ids already recorded.
                    foreach (int idToAdd in lockedIds)
                    {
                        if (!workOrderIdsLockedByServer.Contains(idToAdd))
                        {
                            workOrderIdsLockedByServer.Add(idToAdd);
                        }
                    }
                }
            }
            finally
            {
                // dataAccess is disposed even when a DAO call throws.
                if (dataAccess != null)
                {
                    dataAccess.Dispose();
                }
            }
            return workOrderIdsLockedByServer;
        }

        #endregion

        #region DeleteAttachments

        /// <summary>
        /// Paths are built from the item ids alone, so every file stored under those ids is
        /// targeted. The storage instance is created with null credentials.
        /// </summary>
        private void DeleteAttachments(string repositoryName, IdCollection itemsToDelete)
        {
            //Calculate the file paths to delete
            ICollection<string> filesToDelete = FileStoragePath.GetFileStoragePaths(itemsToDelete);

            //Delete the attachments
            using (FileStorage fileStorage = FileStorageFactory.GetInstance(null))
            {
                fileStorage.Delete(repositoryName, filesToDelete);
            }
        }

        #endregion

        #region AssignIncidentCustomField

        /// <summary>
        /// Copies one template custom field value into the incident at the same type and index. A
        /// null template value leaves the incident's current value unchanged.
        /// </summary>
        private void AssignIncidentCustomField(Incident incident, IncidentTemplate incidentTemplate, UserDefinedFieldType fieldType, int index)
        {
            if ((incidentTemplate.UserDefinedFields[fieldType])[index].Value != null)
            {
                (incident.UserDefinedFields[fieldType])[index].Value = (incidentTemplate.UserDefinedFields[fieldType])[index].Value;
            }
        }

        #endregion

        #region GetParentIncidents

        /// <summary>
        /// Removes duplicate incident ids while keeping the first-seen order. An assignment list
        /// sharing one parent yields that parent once.
        /// </summary>
        public override IdCollection GetParentIncidents(DBSession session, IdCollection workOrderIds)
        {
            IdCollection parentIncidents = new IdCollection();
            parentIncidents = WorkOrderDAO.Instance().FindIncidentsForAssignmentList(session, workOrderIds);

            IdCollection filteredParentIncidents = new IdCollection();
            foreach(int id in parentIncidents)
            {
                if(!filteredParentIncidents.Contains(id))
                {
                    filteredParentIncidents.Add(id);
                }
            }
            return filteredParentIncidents;
        }

        #endregion

        #region GetDelimitedEmailAddresses

        /// <summary>
        /// Joins the To addresses with ";" and no trailing separator, for example "a@x;b@y".
        /// Returns null, not an empty string, when the message has no To addresses.
        /// </summary>
        private string GetDelimitedEmailAddresses(Message message)
        {
            string toAddressesDelimited = null;
            foreach (ToAddress toAddress in message.ToAddresses)
            {
                if (toAddressesDelimited != null)
                {
                    toAddressesDelimited += ";";
                }
                toAddressesDelimited += toAddress.Address;
            }
            return toAddressesDelimited;
        }

        #endregion

		#region GetAllParentWorkOrderTypeInfos

        /// <summary>
        /// Retrieve a collection of <see cref="WorkOrderTypeInfo"/> for all parent types for the 
        /// <see cref="WorkOrderType" /> objects
        /// </summary>
        /// <returns>
        /// A <see cref="WorkOrderTypeInfoCollection" /> containing all the
        /// parent <see cref="WorkOrderTypeInfo" /> objects
        /// </returns>
        public override WorkOrderTypeInfoCollection GetAllParentWorkOrderTypeInfos(DBSession dbSession)
        {

            // A null session fails here, before the try, so this failure is not wrapped below.
            ValueUtility.AssertNotNullObject(DBSessionParamName, dbSession);

            try
            {
                WorkOrderTypeCollection workOrderTypeCollection = GetAllTypes(dbSession);

                WorkOrderTypeInfoCollection types = new WorkOrderTypeInfoCollection();

                // A null or empty type list skips the DAO call and returns an empty collection.
                if (workOrderTypeCollection != null && workOrderTypeCollection.Count > 0)
                {
                    IdCollection ids = new IdCollection();
                    foreach (WorkOrderType type in workOrderTypeCollection)
                    {
                        ids.Add(type.Id);
                    }

                    // Info objects are fetched by the ids of all types returned by GetAllTypes.
                    types = WorkOrderTypeDAO.Instance().FindTypeInfos(dbSession, ids);
                }
                return types;
            }
            catch (BaseException )
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex, HelpDeskErrorCode.ParentTypeInfoObjectsError);
            }

        }

        #endregion                
	}
}
