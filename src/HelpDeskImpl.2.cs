using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Billings;
using BrariVan.Core.BOM.ChangeManagement;
using BrariVan.Core.BOM.Common;
using BrariVan.Core.BOM.Configuration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Inventory;
using BrariVan.Core.BOM.Search;
using BrariVan.Core.BOM.SystemLog;
using BrariVan.Core.BOM.SystemNotification;
using BrariVan.Core.DAO;
using BrariVan.Core.DAO.Search;
using BrariVan.Core.DAO.HelpDesk;
using BrariVan.Core.DataAccess;
using DataAccess = BrariVan.Core.DataAccess.DataAccess;
using DataAccessFactory = BrariVan.Core.DataAccess.DataAccessFactory;
using AssignmentStatistics = BrariVan.Core.DAO.HelpDesk.AssignmentStatistics;
using AssignmentStatisticsDetail = BrariVan.Core.DAO.HelpDesk.AssignmentStatisticsDetail;
using AssignmentUrgencyLevelCriteria = BrariVan.Core.DAO.HelpDesk.AssignmentUrgencyLevelCriteria;
using Bulletin = BrariVan.Core.DAO.HelpDesk.Bulletin;
using BulletinDAO = BrariVan.Core.DAO.HelpDesk.BulletinDAO;
using BulletinGroup = BrariVan.Core.DAO.HelpDesk.BulletinGroup;
using BulletinGroupMembershipDAO = BrariVan.Core.DAO.HelpDesk.BulletinGroupMembershipDAO;
using BulletinGroupSearchCriteria = BrariVan.Core.DAO.HelpDesk.BulletinGroupSearchCriteria;
using BulletinSearchCriteria = BrariVan.Core.DAO.HelpDesk.BulletinSearchCriteria;
using EvaluatedIncident = BrariVan.Core.DAO.HelpDesk.EvaluatedIncident;
using HelpDeskPredefinedConfiguration = BrariVan.Core.DAO.HelpDesk.HelpDeskPredefinedConfiguration;
using IncidentSearchCriteria = BrariVan.Core.DAO.HelpDesk.IncidentSearchCriteria;
using RecentIncident = BrariVan.Core.DAO.HelpDesk.RecentIncident;
using RecentIncidentSearchCriteria = BrariVan.Core.DAO.HelpDesk.RecentIncidentSearchCriteria;
using BrariVan.Core.BOM.ChangeManagement.Search;
using BrariVan.Utility.Common.Logging;
using BrariVan.Core.BOM.HelpDesk.Search;
using BrariVan.Core.Licensing;
using BrariVan.Core.FileStorage;
using BrariVan.Core.Rules;
using BrariVan.Core.ServiceManagement.WorkOrder;
using BrariVan.Utility.Filter;
using BrariVan.Core.BOM;
using BrariVan.Core.Configuration;
using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Core.Security;
using BrariVan.Utility.Common;
using BrariVan.Core.CoreResource;
using Attachment = BrariVan.Core.BOM.Common.BaseAttachment;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
    ///<summary>
    /// Implementation class of HelpDesk component
    ///</summary>
    internal sealed partial class HelpDeskImpl : HelpDesk, IComponentImpl
    {
        private IdCollection DeleteLockedWorkOrdersInBatch(DBSession dbSession, IdCollection lockedWorkOrderIds, IdCollection parentIncidents)
        {
            // All three arguments are required. A null parentIncidents fails here even when there
            // is nothing to delete.
            ValueUtility.AssertNotNullObject(DBSessionParamName, dbSession);
            ValueUtility.AssertNotNullObject("lockedWorkOrderIds", lockedWorkOrderIds);
            ValueUtility.AssertNotNullObject("parentIncidents", parentIncidents);

            // Check Delete Security
            UserSecurity.AssertSecurableOperation(GetClientCredentialsFromContext(), HelpDeskSecurableOperations.DeleteWorkOrder);

            // An empty list returns an empty collection, but only after the null checks and the
            // delete permission check have passed.
            if (lockedWorkOrderIds.Count <= 0)
                return new IdCollection();
            // totalNumberOfWODeleted accumulates rows across every batch. It is logged and then
            // compared with the input count after the loop.
            int totalNumberOfWODeleted = 0;
            IdCollection moreExceptionIdList = new IdCollection();
           
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                // Work orders are processed in slices of NumberOfWorkOrdersForBatchOperation ids.
                // With 250 ids and a batch size of 100, k takes the values 0, 100 and 200, and the
                // last slice holds 50 ids.
                for (int k = 0; k < lockedWorkOrderIds.Count; k += HelpDeskConfiguration.NumberOfWorkOrdersForBatchOperation)
                {
                    IdCollection workOrderIdsSet = new IdCollection();
                    // The id list is seeded with "0" so that each real id can be appended with a
                    // leading comma, and the formatted SQL always has at least one value. For ids
                    // 7 and 9 the text becomes "0,7,9".
                    StringBuilder workOrderIds = new StringBuilder("0");
                    // The upper bound is the smaller of the list end and k plus the batch size, so
                    // the last slice stops at the final id and never reads past it.
                    for (int i = k; i < (lockedWorkOrderIds.Count <= k + HelpDeskConfiguration.NumberOfWorkOrdersForBatchOperation ? lockedWorkOrderIds.Count : k + HelpDeskConfiguration.NumberOfWorkOrdersForBatchOperation); i++)
                    {
                        int workOrderId = lockedWorkOrderIds[i];
                        workOrderIdsSet.Add(workOrderId);
                        workOrderIds.Append("," + workOrderId.ToString());
                    }

                    // Every delete statement in this batch is built from the same id text, so each
                    // statement targets exactly the work orders in workOrderIdsSet.
                    string deleteDecisionNoteSQLFormatted = String.Format(DeleteAssociatedRFCDecisionNotesSQL, workOrderIds.ToString());
                    string deleteDecisionSQLFormatted = String.Format(DeleteAssociatedRFCDecisionsSQL, workOrderIds.ToString());
                    string deleteRFCSQLFormatted = String.Format(DeleteAssociatedRFCsSQL, workOrderIds.ToString());
                    string deleteNotesSQLFormatted = String.Format(DeleteAssociatedNotesSQL, workOrderIds.ToString());
                    string deleteAttachmentsSQLFormatted = String.Format(DeleteAssociatedAttachmentsSQL, workOrderIds.ToString());                    

                    // The dependent rows go first, in this order: decision notes, decisions,
                    // change requests, notes and attachments. The assignments and work orders are
                    // removed only after them. Keep this order when adding or moving a delete
                    // step.
                    int deletedDecisionNotes = dataAccess.BatchUpdate(dbSession, deleteDecisionNoteSQLFormatted, typeof(RequestForChange));
                    if (Log.IsDebugLoggingEnabled)
                        Log.Debug(deletedDecisionNotes + " associated RFC Decision Note(s) deleted as part of WorkOrder deletion batch.");
                    int deletedDecisions = dataAccess.BatchUpdate(dbSession, deleteDecisionSQLFormatted, typeof(RequestForChange));
                    if (Log.IsDebugLoggingEnabled)
                        Log.Debug(deletedDecisions + " associated RFC Decision(s) deleted as part of WorkOrder deletion batch.");
                    int deletedRFCs = dataAccess.BatchUpdate(dbSession, deleteRFCSQLFormatted, typeof(RequestForChange));
                    if (Log.IsDebugLoggingEnabled)
                        Log.Debug(deletedRFCs + " associated RFC(s) deleted as part of WorkOrder deletion batch.");
                    int deletedTaskNotes = dataAccess.BatchUpdate(dbSession, deleteNotesSQLFormatted, typeof(WorkOrderNote));
                    if (Log.IsDebugLoggingEnabled)
                        Log.Debug(deletedTaskNotes + " associated Notes(s) deleted as part of WorkOrder deletion batch.");
                    int deletedAttachment = dataAccess.BatchUpdate(dbSession, deleteAttachmentsSQLFormatted, typeof(BaseAttachment));                    
                    if (Log.IsDebugLoggingEnabled)
                        Log.Debug(deletedAttachment + " associated Attachment(s) deleted as part of WorkOrder deletion batch.");
                    
                    // Assignment rows deleted here count toward totalNumberOfWODeleted along with
                    // the work order rows below. The check after the loop compares that combined
                    // total against the number of ids passed in.
                    string deleteAssignmentsInBatchSQLFormatted = String.Format(DeleteAssignmentsInBatchSQL, workOrderIds.ToString());
                    totalNumberOfWODeleted += dataAccess.BatchUpdate(dbSession, deleteAssignmentsInBatchSQLFormatted, typeof(WorkOrder));

                    string deleteWorkOrdersInBatchSQLFormatted = String.Format(DeleteWorkOrdersInBatchSQL, workOrderIds.ToString());
                    totalNumberOfWODeleted += dataAccess.BatchUpdate(dbSession, deleteWorkOrdersInBatchSQLFormatted, typeof(WorkOrder));

                    // The ids are copied into a new collection before they are handed to
                    // DeleteAttachments, so workOrderIdsSet itself is never passed on.
                    IdCollection attachmentWorkOrderIds = new IdCollection();
                    attachmentWorkOrderIds.AddRange(workOrderIdsSet);

                    // Stored attachment files are removed per batch, and only after that batch's
                    // database rows have been deleted.
                    DeleteAttachments("IncidentRepository", attachmentWorkOrderIds);
                }                

                // Billing is recalculated only after every batch has run, so the totals no longer
                // include the deleted work orders.
                foreach (int incidentId in parentIncidents)
                {                                        
                    // A parent incident that was itself in the delete list no longer exists, so it
                    // is skipped rather than retrieved.
                    if (!lockedWorkOrderIds.Contains(incidentId))
                    {
                        Incident incident = IncidentDAO.Instance().Retrieve(dbSession, incidentId);
                        // Passing null as the second argument, together with the incident's
                        // assigned technician rate, recalculates the incident's billing from what
                        // remains.
                        CalculateIncidentBilling(dbSession, null, incident, GetTechnicianRate(dbSession, incident.AssignedTechnician));
                    }
                }
            }
            if (Log.IsDebugLoggingEnabled)
                Log.Debug(totalNumberOfWODeleted + " WorkOrder(s) deleted as part of WorkOrder deletion batch.");
            // The count check runs only after all batches and billing updates are done. A mismatch
            // throws with the expected and actual counts, and the work already issued on dbSession
            // is left to the caller's handling of the session.
            if (totalNumberOfWODeleted != lockedWorkOrderIds.Count)
            {
                throw new HelpDeskException(HelpDeskErrorCode.UnexpectedBatchWorkOrderDeleteRowCount, lockedWorkOrderIds.Count.ToString(), totalNumberOfWODeleted.ToString());
            }
            return moreExceptionIdList;
        }
        #region PromoteAssignment
        /// <summary>
        /// Promotes Assignment
        ///</summary>
        ///<param name="session">The database session.</param>
        ///<param name="assignmentId">unique assignment identifier</param>
        ///<returns>Promoted Incident</returns>
        public override Incident PromoteAssignment(DBSession session, int assignmentId)
        {
            //SECURITY PROTOCOL
            UserSecurity.AssertSecurableOperation(GetClientCredentialsFromContext(), HelpDeskSecurableOperations.ModifyWorkOrder);
            // The assignment is retrieved with a lock request. WasLocked tells whether this
            // session now holds the lock.
            Assignment assignment = GetAssignment(session, assignmentId, true);
            if (!assignment.WasLocked)
            {
                // An empty LockedBy means no other user holds the lock, so the failure is reported
                // as a permission error. Otherwise it is reported as a lock held by LockedBy.
                throw new HelpDeskException(string.IsNullOrEmpty(assignment.LockedBy) ? DataAccessErrorCode.EntityLockPermissionError : DataAccessErrorCode.EntityLockError, "Assignment", assignment.Id, assignment.LockedBy);
            }

            int incidentId = assignment.ParentIncidentId;
            // The parent incident must also be locked, because promotion changes both the
            // assignment and its parent.
            Incident parentIncident = GetIncident(session, incidentId, true);
            if (!parentIncident.WasLocked)
            {
                // The assignment lock this call took is released before the error is thrown.
                if (!assignment.WasAlreadyLockedBySelf)
                {
                    AssignmentDAO.Instance().Unlock(session, assignment);
                }
                throw new HelpDeskException(string.IsNullOrEmpty(parentIncident.LockedBy) ? DataAccessErrorCode.EntityLockPermissionError : DataAccessErrorCode.EntityLockError, "Incident", parentIncident.Id, parentIncident.LockedBy);
            }

            try
            {
                // Any result or exception from the creation passes through the finally block,
                // which releases the locks.
                return CreateIncidentFromAssignment(session, assignment, parentIncident);
            }
            finally
            {
                Exception ex = null;
                // Only locks taken by this call are released. A lock the caller already held is
                // left in place for the caller to release.
                if (!parentIncident.WasAlreadyLockedBySelf)
                {
                    if (!IncidentDAO.Instance().Unlock(session, parentIncident))
                    {
                        ex = new HelpDeskException(DataAccessErrorCode.EntityUnlockError, "Incident", parentIncident.Id);
                        Log.Error(ex);
                    }
                }
                // The assignment unlock is attempted even when the incident unlock failed, so
                // neither lock is left behind because the other failed.
                if (!assignment.WasAlreadyLockedBySelf)
                {
                    if (!AssignmentDAO.Instance().Unlock(session, assignment))
                    {
                        ex = new HelpDeskException(DataAccessErrorCode.EntityUnlockError, "Assignment", assignment.Id);
                        Log.Error(ex);
                    }
                }

                // Each unlock failure is logged, and the last one is thrown. An exception thrown
                // here replaces any exception coming from the creation step.
                if (ex != null)
                    throw ex;
            }
        }

        #endregion

        #region IsLastOpenAssignment

        ///<summary>
        /// Identifies if this is the last open assignment belonging to this 
        /// incident.
        ///</summary>
        ///<param name="session">Database session.</param>
        ///<param name="assignment">Assignment.</param>
        ///<returns>true if this is the last open.</returns>
        public override bool IsLastOpenAssignment(DBSession session, Assignment assignment)
        {
            ValueUtility.AssertNotNullObject("session", session);

            // The assignment is persisted before the open assignments are queried, so the query
            // reflects its stored state.
            PersistWorkOrder(session, assignment);

            // lazy hydrate the work order status when it is not set
            if (assignment.Status == null)
                assignment.Status = GetOpenWorkOrderStatus(session);

            // A closed assignment is never the last open one.
            if (assignment.Status.SystemStatus == WorkOrderSystemStatus.Closed)
                return false;

            // This lookup runs on its own session, opened and closed inside
            // GetAllOpenAssignmentIds, not on the session passed in.
            IdCollection allOpenAssignmentIds = GetAllOpenAssignmentIds(assignment.ParentIncidentId);

            // The assignment is last when it is the only open id left, or when no open ids remain
            // at all.
            if (allOpenAssignmentIds.Count == 1 && allOpenAssignmentIds[0].Equals(assignment.Id))
                return true;
            else
                return allOpenAssignmentIds.Count == 0; // we aren't looking at the new status            
        }

        #endregion

        #region GetAllOpenAssignmentIds

        /// <summary>
        /// Gets a collection of open assignment ids linked to specified incident id
        ///</summary>
        ///<param name="parentIncidentId">parent Incident Id</param>
        ///<returns>open assignment collection</returns>
        public override IdCollection GetAllOpenAssignmentIds(int parentIncidentId)
        {
            // If the query throws, the session is still closed in the finally block and the
            // exception propagates.
            IdCollection assignmentIds = new IdCollection();
            // A new session is opened with the component's own credentials rather than the
            // caller's session.
            DBSession session = DBSession.OpenNew(GetComponentCredentials());

            try
            {
                using (session.Connect())
                {
                    assignmentIds = IncidentDAO.Instance().FindOpenAssignmentIds(session, parentIncidentId);
                }
            }
            finally
            {
                if (session != null)
                    session.Close();
            }

            //the returned values might contain duplicates because the assignments can be collabs
            return assignmentIds.GetUniqueValues();
        }

        #endregion

        #region ChangeWorkOrderStatus

        ///<summary>
        /// Changes the work order status.
        ///</summary>
        ///<param name="session">Database session.</param>
        /// <param name="lockedWorkOrder">Locked work order.</param>
        /// <param name="technician">Technician behind the status change.</param>
        /// <param name="newStatus">New status.</param>
        /// <param name="note">New note.</param>
        ///<param name="enteredCompletionDate">The entered completion date(the time which the user entered when closing the work order)</param>
        public override void ChangeWorkOrderStatus(DBSession session, WorkOrder lockedWorkOrder, Technician technician, WorkOrderStatus newStatus, WorkOrderNote note, DateTime? enteredCompletionDate)
        {
            ValueUtility.AssertNotNullObject("technician", technician);
            // The Technician overloads only check for null and pass the name on as a
            // TechnicianInfo. All status logic lives in the locked-work-order overload.
            ChangeWorkOrderStatus(session, lockedWorkOrder, new TechnicianInfo(technician.Name), newStatus, note, enteredCompletionDate);
        }

        ///<summary>
        /// Changes the work order status.
        ///</summary>
        ///<param name="session">Database session.</param>
        /// <param name="workOrderId">id of work order </param>
        /// <param name="technician">Technician behind the status change.</param>
        /// <param name="newStatus">New status.</param>
        /// <param name="note">New note.</param>
        ///<param name="enteredCompletionDate">The entered completion date(the time which the user entered when closing the work order)</param>
        public override void ChangeWorkOrderStatus(DBSession session, int workOrderId, Technician technician, WorkOrderStatus newStatus, WorkOrderNote note, DateTime? enteredCompletionDate)
        {
            ValueUtility.AssertNotNullObject("technician", technician);
            ChangeWorkOrderStatus(session, workOrderId,new TechnicianInfo(technician.Name), newStatus, note, enteredCompletionDate);
        }

        ///<summary>
        /// Changes the work order status.
        ///</summary>
        ///<param name="session">Database session.</param>
        /// <param name="workOrderId">id of work order </param>
        /// <param name="technicianInfo">Info of the technician behind the status change.</param>
        /// <param name="newStatus">New status.</param>
        /// <param name="note">New note.</param>
        ///<param name="enteredCompletionDate">The entered completion date(the time which the user entered when closing the work order)</param>
        public override void ChangeWorkOrderStatus(DBSession session, int workOrderId, TechnicianInfo technicianInfo, WorkOrderStatus newStatus, WorkOrderNote note, DateTime? enteredCompletionDate)
        {
            // The work order is retrieved with a lock. It must be locked here before the status
            // change, and it is unlocked after the change, also when the change throws.
            WorkOrder workOrder = WorkOrderDAO.Instance().Retrieve(session, workOrderId, true);

            if (!workOrder.WasLocked)
            {
                throw new HelpDeskException(DataAccessErrorCode.EntityLockError, "WorkOrder", workOrder.Id, workOrder.LockedBy);
            }
            try
            {
                ChangeWorkOrderStatus(session, workOrder, technicianInfo, newStatus, note, enteredCompletionDate);
            }
            finally
            {
                // A failed unlock throws even though the status change has already been applied to the
                // work order.
                if (!WorkOrderDAO.Instance().Unlock(session, workOrder))
                {
                    throw new HelpDeskException(DataAccessErrorCode.EntityUnlockError, "WorkOrder", workOrder.Id);
                }
            }
        }

        ///<summary>
        /// Changes the work order status.
        ///</summary>
        ///<param name="session">Database session.</param>
        /// <param name="lockedWorkOrder">Locked work order.</param>
        ///<param name="technicianInfo">Info of the technician behind the status change.</param>
        /// <param name="newStatus">New status.</param>
        /// <param name="note">New note.</param>
        ///<param name="enteredCompletionDate">The entered completion date(the time which the user entered when closing the work order)</param>
        public override void ChangeWorkOrderStatus(DBSession session, WorkOrder lockedWorkOrder, TechnicianInfo technicianInfo, WorkOrderStatus newStatus, WorkOrderNote note, DateTime? enteredCompletionDate)
        {
            ValueUtility.AssertNotNullObject("session", session);
            ValueUtility.AssertNotNullObject("lockedWorkOrder", lockedWorkOrder);
            ValueUtility.AssertNotNullObject("newStatus", newStatus);

            // Permission is checked before anything is changed.
            ValidateModifyWorkOrderPermission(session, lockedWorkOrder);

            // Only Closed and Open system statuses have an effect. Any other system status returns
            // without changing anything.
            if (newStatus.SystemStatus.Equals(WorkOrderSystemStatus.Closed))
            {
                if (lockedWorkOrder is Incident)
                {
                    CloseIncident(session, (Incident)lockedWorkOrder, newStatus, enteredCompletionDate, technicianInfo, note);
                }
                else
                {
                    // Any work order that is not an Incident is cast to Assignment. A different
                    // subtype would throw an InvalidCastException here.
                    CloseAssignment(session, (Assignment)lockedWorkOrder, newStatus, enteredCompletionDate, technicianInfo, note, false);
                }
            }
            else if (newStatus.SystemStatus.Equals(WorkOrderSystemStatus.Open))
            {

                if (lockedWorkOrder is Incident)
                {
                    // Reopening through this path passes false as the last argument to
                    // ReopenIncident.
                    ReopenIncident(session, (Incident)lockedWorkOrder, newStatus, note, false);
                }
                else
                {
                    ReopenAssignment(session, (Assignment)lockedWorkOrder, newStatus, note);
                }
            }
        }

        #endregion

        #region WorkOrder Closure

        /// <summary>
        /// Closes incident.
        ///</summary>
        ///<param name="session">Database session.</param>
        ///<param name="lockedIncident">Locked incident.</param>
        /// <param name="status">An incident status.</param>
        /// <param name="enteredCompletionDate">The entered completion date(the time which the user entered when closing the work order)</param>
        /// <param name="technician">Technician closing the incident.</param>
        /// <param name="note">A note associating with incident closure.</param>
        public override void CloseIncident(DBSession session, Incident lockedIncident, WorkOrderStatus status, DateTime? enteredCompletionDate, Technician technician, WorkOrderNote note)
        {
            ValueUtility.AssertNotNullObject("technician", technician);
            CloseIncident(session, lockedIncident, status, enteredCompletionDate, new TechnicianInfo(technician.Name), note);
        }

        /// <summary>
        /// Closes incident.
        ///</summary>
        ///<param name="session">Database session.</param>
        ///<param name="incidentId">id of a incident to be closed.</param>
        /// <param name="status">An incident status.</param>
        /// <param name="enteredCompletionDate">The entered completion date(the time which the user entered when closing the work order)</param>
        /// <param name="technician">Technician closing the incident.</param>
        /// <param name="note">A note associating with incident closure.</param>
        public override void CloseIncident(DBSession session, int incidentId, WorkOrderStatus status, DateTime? enteredCompletionDate, Technician technician, WorkOrderNote note)
        {
            ValueUtility.AssertNotNullObject("technician", technician);
            CloseIncident(session, incidentId, status, enteredCompletionDate, new TechnicianInfo(technician.Name), note);
        }

        /// <summary>
        /// Closes incident.
        ///</summary>
        ///<param name="session">Database session.</param>
        ///<param name="incidentId">ID of incident to be closed.</param>
        /// <param name="status">An incident status.</param>
        /// <param name="enteredCompletionDate">The entered completion date(the time which the user entered when closing the work order)</param>
        /// <param name="technicianInfo">Info of the technician closing the incident.</param>
        /// <param name="note">A note associating with incident closure.</param>
        public override void CloseIncident(DBSession session, int incidentId, WorkOrderStatus status, DateTime? enteredCompletionDate, TechnicianInfo technicianInfo, WorkOrderNote note)
        {
            // The incident is retrieved with a lock, and a lock held by someone else stops the
            // close before any change is made.
            Incident incident = IncidentDAO.Instance().Retrieve(session, incidentId, true);

            if (!incident.WasLocked)
            {
                throw new HelpDeskException(DataAccessErrorCode.EntityLockError, "Incident", incident.Id, incident.LockedBy);
            }
            try
            {
                CloseIncident(session, incident, status, enteredCompletionDate, technicianInfo, note);
            }
            finally
            {
                if (!IncidentDAO.Instance().Unlock(session, incident))
                {
                    throw new HelpDeskException(DataAccessErrorCode.EntityUnlockError, "Incident", incident.Id);
                }
            }
        }

        /// <summary>
        /// Closes incident.
        ///</summary>
        ///<param name="session">Database session.</param>
        /// <param name="lockedIncident">a locked incident to be closed.</param>
        /// <param name="status">An incident status.</param>
        ///<param name="enteredCompletionDate">The entered completion date(the time which the user entered when closing the work order)</param>
        /// <param name="technicianInfo">Info of the technician closing the incident.</param>
        /// <param name="note">A note associating with incident closure.</param>
        public override void CloseIncident(DBSession session, Incident lockedIncident, WorkOrderStatus status, DateTime? enteredCompletionDate, TechnicianInfo technicianInfo, WorkOrderNote note)
        {
            ValueUtility.AssertNotNullObject("session", session);
            ValueUtility.AssertNotNullObject("lockedIncident", lockedIncident);
            ValueUtility.AssertNotNullObject("status", status);
            ValueUtility.AssertNotNullObject("technicianInfo", technicianInfo);

            // Only a status whose system status is Closed is accepted. Any other status is
            // rejected before permissions are checked.
            if (!status.SystemStatus.Equals(WorkOrderSystemStatus.Closed))
                throw new WorkOrderStatusChangeException(HelpDeskErrorCode.InvalidClosedWorkOrderStatusError);

            ValidateModifyWorkOrderPermission(session, lockedIncident);

            try
            {
                //Close all open assignments associated with this incident.
                AssignmentCollection assignments = IncidentDAO.Instance().FindOpenAssignments(session, lockedIncident.Id);
                // Each open assignment must be locked before it is closed. One failed lock aborts
                // the whole close, and the assignments already closed in this loop stay closed.
                foreach (Assignment assignment in assignments)
                {
                    bool wasAlreadyLockedBySelf = false;
                    bool isLockedAssignment = AssignmentDAO.Instance().Lock(session, assignment.Id, ref wasAlreadyLockedBySelf);
                    if (!isLockedAssignment)
                    {
                        throw new WorkOrderStatusChangeException(HelpDeskErrorCode.AssignmentCouldNotBeLockedError);
                    }

                    try
                    {
                        // The child assignments get the incident's status, completion date and note.
                        // Passing false stops them from trying to close this incident again.
                        CloseAssignment(session, assignment, status, enteredCompletionDate, technicianInfo, note, false);
                    }
                    finally
                    {
                        // The assignment lock is released only if this loop took it, also when
                        // closing the assignment throws.
                        if (!wasAlreadyLockedBySelf)
                            AssignmentDAO.Instance().Unlock(session, assignment);
                    }
                }

                CancelRequestForChange(session, lockedIncident);

                // The incident is completed only after all of its assignments have been closed.
                lockedIncident.Complete(status, technicianInfo);

                lockedIncident.AddNote(note);

                // When no completion date is entered, the current local time is used.
                if (enteredCompletionDate == null)
                {
                    lockedIncident.EnteredCompletionDate = DateTime.Now;
                }
                else
                {
                    lockedIncident.EnteredCompletionDate = enteredCompletionDate;
                }
            }

            catch (Exception ex)
            {
                // Every failure is logged here and rethrown unchanged.
                Log.Error(ex);
                throw;
            }
        }

        ///<summary>
        ///Closes assignment and optionally the parent incident.
        ///</summary>
        ///<param name="session">Database session.</param>
        /// <param name="assignmentId">ID of an assignment.</param>        
        /// <param name="status">An assignment status.</param>
        ///<param name="enteredCompletionDate">The entered completion date(the time which the user entered when closing the work order)</param>
        /// <param name="technician">Technician closing the assignment.</param>
        /// <param name="note">A note associating with the assignment closure.</param>
        /// <param name="closeParent">True if parent incident should be closed as well.</param>
        public override void CloseAssignment(DBSession session, int assignmentId, WorkOrderStatus status, DateTime? enteredCompletionDate, Technician technician, WorkOrderNote note, bool closeParent)
        {
            ValueUtility.AssertNotNullObject("technician", technician);
            CloseAssignment(session, assignmentId, status, enteredCompletionDate,new TechnicianInfo(technician.Name), note, closeParent);
        }        

        /// <summary>
        /// Closes assignment and optionally the parent incident.
        ///</summary>
        ///<param name="session">Database session.</param>
        /// <param name="lockedAssignment">a locked assignment object to be closed.</param>        
        /// <param name="status">An assignment status.</param>
        ///<param name="enteredCompletionDate">The entered completion date(the time which the user entered when closing the work order)</param>
        /// <param name="technician">Technician closing the assignment.</param>
        /// <param name="note">A note associating with the assignment closure.</param>
        /// <param name="closeParent">True if parent incident should be closed as well.</param>
        public override void CloseAssignment(DBSession session, Assignment lockedAssignment, WorkOrderStatus status, DateTime? enteredCompletionDate, Technician technician, WorkOrderNote note, bool closeParent)
        {
            ValueUtility.AssertNotNullObject("technician", technician);
            CloseAssignment(session, lockedAssignment, status, enteredCompletionDate, new TechnicianInfo(technician.Name), note, closeParent);
        }        

        /// <summary>
        /// Closes assignment and optionally the parent incident.
        ///</summary>
        ///<param name="session">Database session.</param>
        /// <param name="assignmentId">ID of an assignment.</param>        
        /// <param name="status">An assignment status.</param>
        ///<param name="enteredCompletionDate">The entered completion date(the time which the user entered when closing the work order)</param>
        /// <param name="technicianInfo">Info of the technician closing the assignment.</param>
        /// <param name="note">A note associating with the assignment closure.</param>
        /// <param name="closeParent">True if parent incident should be closed as well.</param>
        public override void CloseAssignment(DBSession session, int assignmentId, WorkOrderStatus status, DateTime? enteredCompletionDate, TechnicianInfo technicianInfo, WorkOrderNote note, bool closeParent)
        {
            ValueUtility.AssertNotNullObject("technicianInfo", technicianInfo);
            // The assignment is retrieved with a lock, and a lock held by someone else stops the
            // close.
            Assignment assignment = AssignmentDAO.Instance().Retrieve(session, assignmentId, true);

            if (!assignment.WasLocked)
            {
                throw new HelpDeskException(DataAccessErrorCode.EntityLockError, "Assignment", assignment.Id, assignment.LockedBy);
            }

            try
            {
                CloseAssignment(session, assignment, status, enteredCompletionDate, technicianInfo, note, closeParent);
            }
            finally
            {
                if (!AssignmentDAO.Instance().Unlock(session, assignment))
                {
                    throw new HelpDeskException(DataAccessErrorCode.EntityUnlockError, "Assignment", assignment.Id);
                }
            }
        }

        /// <summary>
        /// Closes assignment and optionally the parent incident.
        ///</summary>
        ///<param name="session">Database session.</param>
        /// <param name="lockedAssignment">a locked assighment to be closed.</param>
        /// <param name="status">an assignment status.</param>
        ///<param name="enteredCompletionDate">The entered completion date(the time which the user entered when closing the work order)</param>
        /// <param name="technicianInfo">Info of the technician closing the assignment.</param>
        /// <param name="note">A note associating with the assignment closure.</param>
        /// <param name="closeParent">True if parent incident should be closed as well.</param>
        public override void CloseAssignment(DBSession session, Assignment lockedAssignment, WorkOrderStatus status, DateTime? enteredCompletionDate, TechnicianInfo technicianInfo, WorkOrderNote note, bool closeParent)
        {
            ValueUtility.AssertNotNullObject("session", session);
            ValueUtility.AssertNotNullObject("lockedAssignment", lockedAssignment);
            ValueUtility.AssertNotNullObject("status", status);
            ValueUtility.AssertNotNullObject("technicianInfo", technicianInfo);

            // Only a status whose system status is Closed is accepted.
            if (!status.SystemStatus.Equals(WorkOrderSystemStatus.Closed))
                throw new WorkOrderStatusChangeException(HelpDeskErrorCode.InvalidClosedWorkOrderStatusError);

            ValidateModifyWorkOrderPermission(session, lockedAssignment);

            try
            {
                lockedAssignment.Complete(status, technicianInfo);

                CancelRequestForChange(session, lockedAssignment);

                // When no completion date is entered, the assignment gets the current local time.
                if (enteredCompletionDate == null)
                {
                    lockedAssignment.EnteredCompletionDate = DateTime.Now;
                }
                else
                {
                    lockedAssignment.EnteredCompletionDate = enteredCompletionDate;
                }

                lockedAssignment.AddNote(note);

                if (closeParent)
                {
                    // The count includes this assignment, so the parent is closed only when this
                    // is its sole open assignment. With two open assignments the call throws.
                    int count = IncidentDAO.Instance().GetOpenAssignmentsCount(session, lockedAssignment.ParentIncidentId);
                    if (count > 1)
                    {
                        throw new CloseWorkOrderException(HelpDeskErrorCode.ParentIncidentContainsMultipleOpenAssignmentsError);
                    }
                    bool wasAlreadyLockedBySelf = false;
                    // The parent incident is locked by id before it is retrieved and changed. It
                    // is unlocked only if this call took the lock.
                    bool isLockedIncident = IncidentDAO.Instance().Lock(session, lockedAssignment.ParentIncidentId, ref wasAlreadyLockedBySelf);
                    if (!isLockedIncident)
                    {
                        throw new WorkOrderStatusChangeException(HelpDeskErrorCode.IncidentCouldNotBeLockedError);
                    }

                    Incident incident = IncidentDAO.Instance().Retrieve(session, lockedAssignment.ParentIncidentId);
                    incident.Complete(status, technicianInfo);
                    CancelRequestForChange(session, incident);
                    // The parent receives the assignment's completion date: the one entered, or
                    // the current time when none was entered.
                    incident.EnteredCompletionDate = lockedAssignment.EnteredCompletionDate;
                    if (!wasAlreadyLockedBySelf)
                        IncidentDAO.Instance().Unlock(session, incident);
                }
            }

            catch (Exception ex)
            {
                // Failures are logged and rethrown. Changes already made to the assignment object
                // are not undone here.
                Log.Error(ex);
                throw;
            }
        }
        #endregion
    }
}
