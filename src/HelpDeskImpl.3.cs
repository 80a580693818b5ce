/*
 * Implements the help desk's reopen, template-apply, parent-linking and incident/subtask
 * conversion operations on incidents and assignments (subtasks). The int-id overloads retrieve the
 * work order with the lock flag, delegate to the overload taking the locked object, and unlock in
 * a finally block. The reopen paths only accept a status whose system status is
 * ChangeToOpenStatus. Conversions between incident and assignment rewrite the same database row
 * with a batch SQL update, then retrieve it again as the other type under the same id. Locks taken
 * inside an operation are released there, but locks the session already held are left alone.
 */
using System;
using System.Threading;

using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;

using BrariVan.Core.BOM;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.DAO.HelpDesk;
using BrariVan.Core.DAO;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Security;
using BrariVan.Core.Rules;
using BrariVan.Core.Credential;
using BrariVan.Core.SessionManagement;
using BrariVan.Core.SystemNotification;
using BrariVan.Core.Configuration.Section;

using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
    internal sealed partial class HelpDeskImpl : HelpDesk, IComponentImpl
    {
        public override void ReopenIncident(BrariVan.Core.DataAccess.DBSession session, int incidentId, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus status, BrariVan.Core.BOM.HelpDesk.WorkOrderNote note, bool reopenAssignments)
        {
            // The third argument asks for the row to be locked; WasLocked is false when another
            // holder has it, and LockedBy is then passed into the lock error.
            BrariVan.Core.BOM.HelpDesk.Incident incident = (BrariVan.Core.BOM.HelpDesk.Incident)BrariVan.Core.DAO.HelpDesk.IncidentDAO.Instance().Retrieve(session, incidentId, true);
            if (!incident.WasLocked)
            {
                throw new HelpDeskException(DataAccessErrorCode.EntityLockError, "Incident", incident.Id, incident.LockedBy);
            }

            // The finally unlocks even when the reopen throws. If the unlock itself fails, the
            // unlock error replaces any exception raised by the reopen.
            try
            {
                this.ReopenIncident(session, incident, status, note, reopenAssignments);
            }
            finally
            {
                if (!BrariVan.Core.DAO.HelpDesk.IncidentDAO.Instance().Unlock(session, incident))
                {
                    throw new HelpDeskException(DataAccessErrorCode.EntityUnlockError, "Incident", incident.Id);
                }
            }
        }

        /// <summary>
        /// Callers must already hold the incident's lock; the int-id overload handles locking.
        /// Validation runs before any state change, so a wrong status or a missing permission
        /// leaves the incident untouched.
        /// </summary>
        public override void ReopenIncident(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Incident lockedIncident, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus status, BrariVan.Core.BOM.HelpDesk.WorkOrderNote note, bool reopenAssignments)
        {
            ValueUtility.AssertNotNullObject("session", session);
            ValueUtility.AssertNotNullObject("lockedIncident", lockedIncident);
            ValueUtility.AssertNotNullObject("status", status);

            // Only a status whose system status is ChangeToOpenStatus counts as an open status;
            // any other one fails with InvalidOpenWorkOrderStatusError.
            if (!status.SystemStatus.Equals(WorkOrderSystemStatus.ChangeToOpenStatus))
            {
                throw new WorkOrderStatusChangeException(HelpDeskErrorCode.InvalidOpenWorkOrderStatusError);
            }

            this.ValidateModifyWorkOrderPermission(session, lockedIncident);
            try
            {
                // Reopen runs before AddNote, so the note is added to the incident in its reopened
                // state.
                lockedIncident.Reopen(status);
                lockedIncident.AddNote(note);

                // With reopenAssignments false, subtasks keep their current status even if they
                // are closed.
                if (reopenAssignments)
                {
                    AssignmentCollection assignments = AssignmentDAO.Instance().FindAll(session, lockedIncident.Id);

                    foreach (Assignment assignment in assignments)
                    {
                        // Only closed subtasks are reopened, each with the incident's new status;
                        // subtasks in any other state are skipped.
                        if (WorkOrderSystemStatus.ChangeToClosedStatus.Equals(assignment.Status.SystemStatus))
                        {
                            bool wasLocked = false;
                            // wasLocked tells whether this session held the lock already; a lock
                            // taken here is released once the subtask is reopened.
                            bool lockAssignmentResult = AssignmentDAO.Instance().Lock(session, assignment.Id, ref wasLocked);
                            // A single subtask that cannot be locked aborts the loop. Subtasks
                            // reopened earlier in the loop stay reopened on the objects.
                            if (!lockAssignmentResult)
                            {
                                throw new WorkOrderStatusChangeException(HelpDeskErrorCode.AssignmentCouldNotBeLockedError);
                            }

                            assignment.Reopen(status);
                            if (!wasLocked)
                                AssignmentDAO.Instance().Unlock(session, assignment);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The error is logged and rethrown with a bare throw, which keeps the original
                // stack trace. Nothing done in the try block is undone here.
                BrariVan.Utility.Common.Logging.Log.Error(e);
                throw;
            }
        }

        public override void ReopenAssignment(BrariVan.Core.DataAccess.DBSession session, int assignmentId, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus status, BrariVan.Core.BOM.HelpDesk.WorkOrderNote note)
        {
            // Same lock-then-delegate pattern as the incident version: the assignment is retrieved
            // with the lock flag, and the lock error names the current holder.
            BrariVan.Core.BOM.HelpDesk.Assignment assignment = (BrariVan.Core.BOM.HelpDesk.Assignment)BrariVan.Core.DAO.HelpDesk.AssignmentDAO.Instance().Retrieve(session, assignmentId, true);
            if (!assignment.WasLocked)
            {
                throw new HelpDeskException(DataAccessErrorCode.EntityLockError, "Assignment", assignment.Id, assignment.LockedBy);
            }

            // The finally always unlocks the assignment. An unlock failure raises
            // EntityUnlockError in place of any exception from the reopen.
            try
            {
                this.ReopenAssignment(session, assignment, status, note);
            }
            finally
            {
                if (!BrariVan.Core.DAO.HelpDesk.AssignmentDAO.Instance().Unlock(session, assignment))
                {
                    throw new HelpDeskException(DataAccessErrorCode.EntityUnlockError, "Assignment", assignment.Id);
                }
            }
        }

        public override void ReopenAssignment(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Assignment lockedAssignment, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus status, BrariVan.Core.BOM.HelpDesk.WorkOrderNote note)
        {
            ValueUtility.AssertNotNullObject("session", session);
            ValueUtility.AssertNotNullObject("lockedAssignment", lockedAssignment);
            ValueUtility.AssertNotNullObject("status", status);

            if (!status.SystemStatus.Equals(WorkOrderSystemStatus.ChangeToOpenStatus))
            {
                throw new WorkOrderStatusChangeException(HelpDeskErrorCode.InvalidOpenWorkOrderStatusError);
            }

            // The permission check runs before the parent lookup, so a caller without modify
            // rights gets the permission error even when the parent is closed.
            this.ValidateModifyWorkOrderPermission(session, lockedAssignment);
            try
            {
                // The parent is read without the lock flag, because it is only inspected and never
                // changed.
                BrariVan.Core.BOM.HelpDesk.Incident parentIncident = (BrariVan.Core.BOM.HelpDesk.Incident)BrariVan.Core.DAO.HelpDesk.IncidentDAO.Instance().Retrieve(session, lockedAssignment.ParentIncidentId);

                // A subtask cannot be reopened while its parent incident is closed; the parent has
                // to be reopened first, for example through ReopenIncident with reopenAssignments.
                if (WorkOrderSystemStatus.ChangeToClosedStatus.Equals(parentIncident.Status.SystemStatus))
                {
                    throw new WorkOrderStatusChangeException(HelpDeskErrorCode.AssignmentCouldNotBeReopenedError);
                }

                // Unlike ReopenIncident, this path never touches sibling subtasks or the parent;
                // it only changes this assignment's status and adds the note.
                lockedAssignment.Reopen(status);
                lockedAssignment.AddNote(note);
            }
            catch (Exception e)
            {
                BrariVan.Utility.Common.Logging.Log.Error(e);
                throw;
            }
        }

        public override void ApplyIncidentTemplate(DBSession session, Incident lockedIncident, IncidentTemplate incidentTemplate, TechnicianInfo loggedInTechnician, bool applyAllTemplateFields)
        {            
            // Fields are applied before the template's assignments are created, so the new
            // assignments are built from the incident with its template values already set.
            ApplyIncidentTemplateFields(session, lockedIncident, incidentTemplate, loggedInTechnician, applyAllTemplateFields);
            CreateIncidentTemplateAssignments(session, lockedIncident, incidentTemplate, loggedInTechnician);            
        }

        public override string GetAssignToIncidentSummary(DBSession session, int incidentId)
        {
            // A single-id permission lookup serves as both an existence check and a rights check.
            // An empty result means the id is unknown or not visible, and it is reported as not
            // found.
            WorkOrderPermissionCollection permissions = GetWorkOrderPermissions(session, new IdCollection(new int[] { incidentId }));
            if (permissions.Count == 0)
            {
                throw new HelpDeskException(HelpDeskErrorCode.WorkOrderNotFoundError, incidentId);
            }

            if (!permissions[0].CanBeModified)
            {
                throw new HelpDeskException(HelpDeskErrorCode.WorkOrderModifyPermissionError, incidentId);
            }

            // Only an incident can be a parent, so only an incident's summary is returned; an
            // assignment id fails with AssignWorkOrderToAssignmentError.
            WorkOrderInfo workOrderInfo = GetWorkOrderInfo(session, incidentId);
            if (workOrderInfo is IncidentInfo)
            {
                return workOrderInfo.Summary;
            }
            else if (workOrderInfo is AssignmentInfo)
            {
                throw new HelpDeskException(HelpDeskErrorCode.AssignWorkOrderToAssignmentError, incidentId);
            }
            else
            {
                throw new HelpDeskException(HelpDeskErrorCode.WorkOrderNotFoundError, incidentId);
            }
        }

        /// <summary>
        /// Links each listed work order under the parent incident and reports the outcome per id,
        /// instead of failing the whole batch. For example, with a closed parent and ids {5, 6, 7}:
        /// if 5 is a closed incident, it is converted and goes in ModifiedWorkOrders; if 6 is open,
        /// it goes in OpenWorkOrders; if 7 is locked elsewhere, it goes in LockedWorkOrders.
        /// </summary>
        public override AssignToIncidentResult AssignToIncident(DBSession session, IdCollection workOrderIds, int parentIncidentId, TechnicianInfo technicianInfo)
        {
            #region Business Logic Validation

            ValueUtility.AssertNotNullObject("session", session);
            ValueUtility.AssertNotNullObject("workOrderIds", workOrderIds);            
            // Listing the parent among its own children is rejected before any security or
            // database check runs.
            if (workOrderIds.Contains(parentIncidentId))
            {
                throw new HelpDeskException(HelpDeskErrorCode.AssignWorkOrderToItselfError, parentIncidentId);
            }

            UserSecurity.AssertSecurableOperation(GetClientCredentialsFromContext(), HelpDeskSecurableOperations.ModifyWorkOrder);

            // Every child, the new parent, and the current parent of every child assignment must
            // exist and be modifiable before any child is touched.
            AssertWorkOrderModifyPermissions(session, workOrderIds, parentIncidentId);

            #endregion

            AssignToIncidentResult ret = new AssignToIncidentResult();

            // The parent is read without the lock flag. Only its status and id are used, and the
            // status is read once, before the loop.
            WorkOrder parentWorkOrder = GetWorkOrder(session, parentIncidentId);
            if (parentWorkOrder is Incident)
            {
                // Cache this value to avoid SELECT for every subordinate work order
                bool parentWorkOrderIsClosed = parentWorkOrder.Status.SystemStatus.Equals(WorkOrderSystemStatus.ChangeToClosedStatus);                

                // Lock, attach to the parent, and unlock
                foreach (int workOrderId in workOrderIds)
                {
                    // Each child is retrieved with the lock flag. A child that cannot be locked is
                    // recorded in LockedWorkOrders and skipped, so it does not abort the batch.
                    WorkOrder workOrder = GetWorkOrder(session, workOrderId, true);
                    if (workOrder.WasLocked)
                    {
                        try
                        {
                            // If parent work order is closed, extract open work orders
                            if (parentWorkOrderIsClosed && !workOrder.Status.SystemStatus.Equals(WorkOrderSystemStatus.ChangeToClosedStatus))
                            {
                                ret.OpenWorkOrders.Add(workOrderId);
                            }
                            else
                            {
                                Assignment assignment;
                                if (workOrder is Incident)
                                {
                                    // A standalone incident is converted into an assignment under
                                    // the same id. ConvertIncidentToAssignment refuses an incident
                                    // that has subtasks of its own.
                                    assignment = ConvertIncidentToAssignment(session, (Incident)workOrder, (Incident)parentWorkOrder);
                                }
                                else
                                {
                                    // An existing assignment is simply moved: only its
                                    // ParentIncidentId changes, from the old parent to the new
                                    // one.
                                    assignment = (Assignment)workOrder;
                                    assignment.ParentIncidentId = parentWorkOrder.Id;
                                }

                                assignment.LastModifiedBy = technicianInfo;
                                assignment.LastModifiedDate = DateTime.Now;

                                // After a conversion the assignment's id equals the incident's id,
                                // so ModifiedWorkOrders always holds the ids the caller passed in.
                                ret.ModifiedWorkOrders.Add(assignment.Id);
                            }
                        }
                        finally
                        {
                            // Only unlock work orders that were not already locked by this session
                            if (!workOrder.WasAlreadyLockedBySelf)
                            {
                                // The unlock runs in the finally block, so a child locked here is
                                // released even when its conversion throws.
                                UnlockWorkOrder(session, workOrder);
                            }
                        }
                    }
                    else
                    {
                        // The lock was held elsewhere, so this id is reported back and nothing
                        // else is done with it.
                        ret.LockedWorkOrders.Add(workOrderId);
                    }
                }
            }
            else if (parentWorkOrder is Assignment)
            {
                throw new HelpDeskException(HelpDeskErrorCode.AssignWorkOrderToAssignmentError, parentIncidentId);
            }
            else
            {
                throw new HelpDeskException(HelpDeskErrorCode.WorkOrderNotFoundError, parentIncidentId);
            }

            return ret;
        }

        /// <summary>
        /// Throws on the first problem it finds, so the checks either pass for the whole batch or
        /// stop it before any change is made.
        /// </summary>
        private void AssertWorkOrderModifyPermissions(DBSession session, IdCollection workOrderIds, int parentIncidentId)
        {
            // Gather ids of work orders to be modified which includes the parent work order and all work order ids
            // and the parent incident of all assignments
            IdCollection idsToBeVerified = new IdCollection(workOrderIds);            
            // Example: children {10, 11}, where 11 is an assignment under incident 20, and parent
            // 30. The set to verify becomes {10, 11, 30, 20}.
            idsToBeVerified.Add(parentIncidentId);
            foreach (int workOrderId in workOrderIds)
            {
                WorkOrderInfo workOrderInfo = GetWorkOrderInfo(session, workOrderId);
                if (workOrderInfo is AssignmentInfo)
                {
                    idsToBeVerified.Add(((AssignmentInfo)workOrderInfo).ParentIncidentId);
                }
            }

            // Get WP and verify that we can modify the work orders and their parents
            WorkOrderPermissionCollection permissions = GetWorkOrderPermissions(session, idsToBeVerified);
            // An id with no permission entry does not exist or is not visible, and fails as not found.
            foreach (int id in idsToBeVerified)
            {
                if (permissions.FindByWorkOrderId(id) == null)
                {
                    throw new HelpDeskException(HelpDeskErrorCode.WorkOrderNotFoundError, id);
                }
            }
            // Permissions are checked in the order the collection returns them, so only the first
            // non-modifiable id is reported.
            foreach (WorkOrderPermission permission in permissions)
            {
                if (!permission.CanBeModified)
                {
                    throw new HelpDeskException(HelpDeskErrorCode.WorkOrderModifyPermissionError, permission.Id);
                }
            }
        }

        /// <summary>
        /// Turns a standalone incident into an assignment by rewriting its row in place, so the
        /// record keeps its id.
        /// </summary>
        public override Assignment ConvertIncidentToAssignment(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Incident lockedIncident, BrariVan.Core.BOM.HelpDesk.Incident parentIncident)
        {
            ValueUtility.AssertNotNullObject("session", session);
            ValueUtility.AssertNotNullObject("lockedIncident", lockedIncident);
            ValueUtility.AssertNotNullObject("parentIncident", parentIncident);

            UserSecurity.AssertSecurableOperation(GetClientCredentialsFromContext(), HelpDeskSecurableOperations.ModifyWorkOrder);

            // Check if lockedIncident has assignments
            int assignments = IncidentDAO.Instance().GetAssignmentsCount(session, lockedIncident.Id);
            // Only childless incidents can be converted. This keeps the hierarchy one level deep,
            // with no assignment under an assignment.
            if (assignments > 0)
            {
                throw new CreateAssignmentException(HelpDeskErrorCode.IncidentHasAssignmentsError);
            }

            // The incident is detached before the SQL update rewrites its row, so the session does
            // not keep it as an Incident while the same id is read back as an Assignment.
            session.Detach(lockedIncident); 
            Assignment returnAssignment = null;

            using (BrariVan.Core.DataAccess.DataAccess da = DataAccessFactory.GetInstance())
            {
                // The format argument is the integer id, so only its digits are inserted into the
                // SQL text.
                string query = string.Format(ConvertIncidentToAssignmentSQL, lockedIncident.Id);
                int returnCount = da.BatchUpdate(session, query, typeof(Incident));
                // Exactly one row must change. A count of zero, or of more than one, is reported
                // with the actual count.
                if (returnCount != 1)
                {
                    throw new CreateAssignmentException(HelpDeskErrorCode.InvalidRowCountWhenUpdatingIncidentRecordError, returnCount);
                }
            }

            returnAssignment = (Assignment)BrariVan.Core.DAO.HelpDesk.AssignmentDAO.Instance().Retrieve(session, lockedIncident.Id);            
            // The new parent is set only on the returned object. Persisting it is left to whatever
            // the caller does with the assignment.
            returnAssignment.ParentIncidentId = parentIncident.Id;

            return returnAssignment;
        }

        /// <summary>
        /// The caller must hold the lock on the parent incident. The assignment's row is rewritten
        /// into an incident row, and the parent's billing is then recalculated without the subtask.
        /// </summary>
        private Incident CreateIncidentFromAssignment(DBSession dbSession, Assignment lockedAssignment, Incident lockedParentIncident)
        {   
            try
            {
                dbSession.Detach(lockedAssignment);
                // Activity logging is opened after the detach and is always closed in the finally
                // block, so the batch update and the billing recalculation are logged as a system
                // operation.
                dbSession.BeginAutoLogActivity(LoggedActivityType.SystemOperation);

                using (BrariVan.Core.DataAccess.DataAccess da = DataAccessFactory.GetInstance())
                {
                    // As in the opposite conversion, only the integer id is formatted into the
                    // SQL, and exactly one row must be updated.
                    string query = string.Format(ConvertAssignmentToIncidentSQL, lockedAssignment.Id);
                    int returnCount = da.BatchUpdate(dbSession, query, typeof(Assignment));
                    if (returnCount != 1)
                    {
                        throw new CreateIncidentException(HelpDeskErrorCode.InvalidRowCountWhenUpdatingAssignmentRecordError, returnCount);
                    }
                }

                // Clear the parent incident's billing and recalculate it.
                WorkOrderLineItem wli = lockedParentIncident.Invoice.LineItems[0];
                // Charge and Hours on the parent's first line item are cleared, so that
                // CalculateBilling computes them again now that the subtask is gone.
                wli.Charge = null;
                wli.Hours = null;
                CalculateBilling(dbSession, lockedParentIncident);
            }
            finally
            {
                dbSession.EndAutoLogActivity();   
            }

            // The row is read back under the old assignment id, now as an Incident. This happens
            // after logging has ended.
            return (Incident)BrariVan.Core.DAO.HelpDesk.IncidentDAO.Instance().Retrieve(dbSession, lockedAssignment.Id);
        }        

        public override Incident CreateIncidentFromAssignment(BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.Assignment lockedAssignment)
        {
            #region Business Logic Validation

            ValueUtility.AssertNotNullObject("session", dbSession);
            ValueUtility.AssertNotNullObject("lockedAssignment", lockedAssignment);

            UserSecurity.AssertSecurableOperation(GetClientCredentialsFromContext(), HelpDeskSecurableOperations.ModifyWorkOrder);

            #endregion

            // The parent incident is locked here because its billing will change. The assignment
            // itself must already be locked by the caller.
            Incident parentIncident = (Incident)BrariVan.Core.DAO.HelpDesk.IncidentDAO.Instance().Retrieve(dbSession, lockedAssignment.ParentIncidentId, true);
            if (!parentIncident.WasLocked)
            {
                throw new HelpDeskException(DataAccessErrorCode.EntityLockError, "Incident", parentIncident.Id, parentIncident.LockedBy);
            }

            try
            {
                return CreateIncidentFromAssignment(dbSession, lockedAssignment, parentIncident);
            }
            finally
            {
                // The parent is unlocked only if this call took the lock, so a lock the session
                // already held stays in place. An unlock failure throws and replaces any earlier
                // exception.
                if (!parentIncident.WasAlreadyLockedBySelf)
                {
                    if (!BrariVan.Core.DAO.HelpDesk.IncidentDAO.Instance().Unlock(dbSession, parentIncident))
                    {
                        throw new HelpDeskException(DataAccessErrorCode.EntityUnlockError, "Incident", parentIncident.Id);
                    }
                }
            }            
        }
        
        /// <summary>
        /// Builds a new assignment object under the parent, taking defaults from the parent's
        /// details. The object is not saved, and both objects must have a line item at index 0.
        /// </summary>
        public override Assignment BuildAssignment(Incident parentIncident)
        {
            ValueUtility.AssertNotNullObject("parentIncident", parentIncident);

            UserSecurity.AssertSecurableOperation(GetClientCredentialsFromContext(), HelpDeskSecurableOperations.ModifyWorkOrder);

            Assignment assignment = new Assignment();
            assignment.ParentIncidentId = parentIncident.Id;
            assignment.ExpectedCompletionDate = parentIncident.ExpectedCompletionDate;
            assignment.Type = parentIncident.Type;
            assignment.SubType = parentIncident.SubType;
            assignment.Category = parentIncident.Category;
            assignment.Priority = parentIncident.Priority;
            assignment.Invoice.LineItems[0].Location = parentIncident.Invoice.LineItems[0].Location;
            assignment.Invoice.LineItems[0].Department = parentIncident.Invoice.LineItems[0].Department;
            assignment.Invoice.LineItems[0].DepartmentNumber = parentIncident.Invoice.LineItems[0].DepartmentNumber;
            // The entered date is the current local time, not the parent's date; the contact
            // details and the user are copied from the parent.
            assignment.Requestor.EnteredDate = DateTime.Now;
            assignment.Requestor.Phone.Number = parentIncident.Requestor.Phone.Number;
            assignment.Requestor.Phone.Extension = parentIncident.Requestor.Phone.Extension;
            assignment.Requestor.User = parentIncident.Requestor.User;
            assignment.Requestor.ReplyBack.Address = parentIncident.Requestor.ReplyBack.Address;

            assignment.AssetId = parentIncident.AssetId;
            return assignment;
        }

        public override WorkOrder BuildWorkOrder(WorkOrder workOrder, TechnicianInfo technicianInfo)
        {            
            // The two-argument overload passes false as the third argument of the three-argument
            // BuildWorkOrder.
            return this.BuildWorkOrder(workOrder, technicianInfo, false);
        }
    }
}
