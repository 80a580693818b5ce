/*
 * Wraps a HelpDeskImpl so that each help desk operation runs with the caller's security
 * credentials placed in context first. Every method that takes SecurityCredentials follows the
 * same steps. It passes them to impl.SetClientCredentialsInContext, forwards the remaining
 * arguments in their original order to the impl method of the same name, and calls
 * impl.RemoveClientCredentialsFromContext in a finally block. The credentials are therefore
 * cleared whether impl returns normally, throws, or setting them fails part way. Return values and
 * out arguments come straight from impl, with no checking, caching or translation added here. The
 * members at the end pass framework lifecycle events (reinit, register, release, dispose) on to
 * impl, and Dispose drops the impl reference, after which only the null-guarded lifecycle members
 * still do anything safely.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Diagnostics;

using BrariVan.Core.BOM;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.BOM.ChangeManagement;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Search;
using BrariVan.Core.FileStorage;
using BrariVan.Core.Rules;

using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;

using BrariVan.Core.BOM.Notification;
using BrariVan.Core.BOM.SystemHealth;
namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
    #region HelpDeskSecure class

    /// <summary>
    /// The class is sealed and internal. DebuggerNonUserCode marks it as non-user code, so a
    /// debugger with Just My Code enabled does not stop inside these forwarders. The same attribute
    /// is repeated on each forwarding method.
    /// </summary>
    [DebuggerNonUserCode]
    internal sealed class HelpDeskSecure : IHelpDeskSecureDelegator, IDisposable
    {

        /// <summary>
        /// This is the single piece of state: the object every call is forwarded to. The
        /// constructor sets it and Dispose clears it. The credential-taking methods use it without
        /// a null check, so they must not be called after Dispose.
        /// </summary>
        HelpDeskImpl impl;
        /// <summary>
        /// The constructor takes the implementation to wrap and stores the reference as given.
        /// Creating the wrapper does not call OnInit or any other lifecycle member.
        /// </summary>
        internal HelpDeskSecure(HelpDeskImpl impl)
        {
            this.impl = impl;
        }

        #region WorkOrder (1 method)

        /// <summary>
        /// Fetches a work order under the caller's credentials. The lockWorkOrder flag is forwarded
        /// untouched, so whether a lock is taken is decided inside impl's three-argument
        /// GetWorkOrder, not here.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrder GetWorkOrder(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int workOrderId, bool lockWorkOrder)
        {
            // The credential setup sits inside the try so that the finally block still clears the
            // context if SetClientCredentialsInContext throws after doing part of its work.
            try
            {
                // The impl call below takes no credentials argument, so this context step is how
                // this wrapper hands the caller's identity to it. It must run before the call, not
                // after.
                impl.SetClientCredentialsInContext(credentials);
                // The work order impl returns is handed back as it is. If impl throws, the
                // exception reaches the caller only after the finally block has removed the
                // credentials.
                return impl.GetWorkOrder(session, workOrderId, lockWorkOrder);
            }
            finally
            {
                // Clearing in finally keeps one caller's credentials from remaining in context
                // after this call, whatever path the call took. The same step ends every
                // credential-taking forwarder in this class.
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// This overload has no lock flag. Only the session and id are forwarded, so locking for
        /// this path is whatever impl's two-argument GetWorkOrder does.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrder GetWorkOrder(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int workOrderId)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetWorkOrder(session, workOrderId);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Builds a work order from the given work order and technician info. No database session
        /// is involved on this path, and the result is whatever object impl returns, possibly a
        /// different instance from the one passed in.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrder BuildWorkOrder(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder, BrariVan.Core.BOM.Administration.TechnicianInfo technicianInfo)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.BuildWorkOrder(workOrder, technicianInfo);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Same as the two-argument BuildWorkOrder, but useMetadataDefaultValues is also passed, so
        /// impl's three-argument overload handles it. The flag reaches impl unmodified.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrder BuildWorkOrder(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder, BrariVan.Core.BOM.Administration.TechnicianInfo technicianInfo, bool useMetadataDefaultValues)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.BuildWorkOrder(workOrder, technicianInfo, useMetadataDefaultValues);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Returns impl's true or false for setting a status by its localized name. The wrapper
        /// adds no handling for a false result or for a null or unmatched name, so callers must
        /// check the return value themselves.
        /// </summary>
        [DebuggerNonUserCode]
        public bool TrySetWorkOrderStatusByLocalizedName(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder, string localizedStatusName)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.TrySetWorkOrderStatusByLocalizedName(session, workOrder, localizedStatusName);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Persists a locked work order together with an explicit change management policy. The
        /// policy, null included, is forwarded as given to impl's three-argument PersistWorkOrder.
        /// </summary>
        [DebuggerNonUserCode]
        public void PersistWorkOrder(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrder lockedWorkOrder, BrariVan.Core.BOM.ChangeManagement.ChangeManagementPolicy changeManagementPolicy)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.PersistWorkOrder(session, lockedWorkOrder, changeManagementPolicy);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Persists a locked work order with no change management policy argument, so impl's
        /// two-argument PersistWorkOrder decides what applies on this path.
        /// </summary>
        [DebuggerNonUserCode]
        public void PersistWorkOrder(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrder lockedWorkOrder)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.PersistWorkOrder(session, lockedWorkOrder);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Deletes a work order type. The session parameter is named dbSession here, but it is
        /// forwarded in the same position as session is in the other methods.
        /// </summary>
        [DebuggerNonUserCode]
        public void DeleteWorkOrderType(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.WorkOrderType workOrderType)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeleteWorkOrderType(dbSession, workOrderType);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Copies a work order object numberOfCopies times, with the assignment and attachment
        /// flags and per-work-order change policies forwarded. Both out values are assigned by
        /// impl's own out arguments. If impl throws, the caller receives the exception instead of
        /// values.
        /// </summary>
        [DebuggerNonUserCode]
        public bool TryCopyWorkOrder(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrder sourceWorkOrder, int numberOfCopies, bool copyAssignments, bool copyAttachments, BrariVan.Core.BOM.ChangeManagement.ChangeManagementPoliciesByWorkOrder changeManagementPoliciesByWorkOrder, out BrariVan.Core.BOM.IdCollection newWorkOrderIds, out CopyWorkOrderResult copyWorkOrderResult)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.TryCopyWorkOrder(session, sourceWorkOrder, numberOfCopies, copyAssignments, copyAttachments, changeManagementPoliciesByWorkOrder, out newWorkOrderIds, out copyWorkOrderResult);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Id-based copy: it takes workOrderId instead of the work order object and has no change
        /// management policy argument. The call therefore resolves to impl's seven-argument
        /// TryCopyWorkOrder, and the out arguments are filled the same way.
        /// </summary>
        [DebuggerNonUserCode]
        public bool TryCopyWorkOrder(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int workOrderId, int numberOfCopies, bool copyAssignments, bool copyAttachments, out BrariVan.Core.BOM.IdCollection newWorkOrderIds, out CopyWorkOrderResult copyWorkOrderResult)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.TryCopyWorkOrder(session, workOrderId, numberOfCopies, copyAssignments, copyAttachments, out newWorkOrderIds, out copyWorkOrderResult);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Deletes the listed work orders. The method returns void, so the only result is the
        /// DeleteWorkOrdersOutcome that impl writes into the out parameter.
        /// </summary>
        [DebuggerNonUserCode]
        public void DeleteWorkOrders(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.IdCollection workOrderIds, out DeleteWorkOrdersOutcome outcome)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeleteWorkOrders(session, workOrderIds, out outcome);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Batch delete that passes acquireLockFirst through to impl. The ids impl could not lock
        /// come back in failedToLockIds, so callers can tell which of the requested work orders
        /// were skipped.
        /// </summary>
        [DebuggerNonUserCode]
        public void DeleteWorkOrdersInBatch(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.IdCollection workOrderIdsToDelete, bool acquireLockFirst, out BrariVan.Core.BOM.IdCollection failedToLockIds)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeleteWorkOrdersInBatch(session, workOrderIdsToDelete, acquireLockFirst, out failedToLockIds);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Promotes the assignment with the given id and returns the Incident that impl produces.
        /// No locked object is needed; the id alone identifies the assignment.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.Incident PromoteAssignment(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int assignmentId)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.PromoteAssignment(session, assignmentId);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Returns impl's answer on whether the given assignment is the last open one. Nothing is
        /// cached in this wrapper, so every call asks impl again with fresh credentials in context.
        /// </summary>
        [DebuggerNonUserCode]
        public bool IsLastOpenAssignment(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Assignment assignment)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.IsLastOpenAssignment(session, assignment);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// One of the forwarders with no database session. Only the parent incident id reaches
        /// impl, and the IdCollection it returns is passed back to the caller as is.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.IdCollection GetAllOpenAssignmentIds(BrariVan.Core.Credential.SecurityCredentials credentials, int parentIncidentId)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllOpenAssignmentIds(parentIncidentId);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Changes the status of a locked work order with the change attributed to a Technician.
        /// The nullable completion date is forwarded as given, so a null value reaches impl
        /// unchanged.
        /// </summary>
        [DebuggerNonUserCode]
        public void ChangeWorkOrderStatus(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrder lockedWorkOrder, BrariVan.Core.BOM.Administration.Technician technician, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus newStatus, BrariVan.Core.BOM.HelpDesk.WorkOrderNote note, DateTime? enteredCompletionDate)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.ChangeWorkOrderStatus(session, lockedWorkOrder, technician, newStatus, note, enteredCompletionDate);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Variant of the status change that names the work order by id instead of a locked object.
        /// The remaining arguments keep the same order and types as the overload above.
        /// </summary>
        [DebuggerNonUserCode]
        public void ChangeWorkOrderStatus(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int workOrderId, BrariVan.Core.BOM.Administration.Technician technician, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus newStatus, BrariVan.Core.BOM.HelpDesk.WorkOrderNote note, DateTime? enteredCompletionDate)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.ChangeWorkOrderStatus(session, workOrderId, technician, newStatus, note, enteredCompletionDate);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Status change for a locked work order that takes a TechnicianInfo instead of a
        /// Technician. The static type of that argument selects the matching impl overload.
        /// </summary>
        [DebuggerNonUserCode]
        public void ChangeWorkOrderStatus(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrder lockedWorkOrder, BrariVan.Core.BOM.Administration.TechnicianInfo technicianInfo, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus newStatus, BrariVan.Core.BOM.HelpDesk.WorkOrderNote note, DateTime? enteredCompletionDate)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.ChangeWorkOrderStatus(session, lockedWorkOrder, technicianInfo, newStatus, note, enteredCompletionDate);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Id-based status change with TechnicianInfo. With the three overloads above, it covers
        /// each pairing of locked object or id with Technician or TechnicianInfo.
        /// </summary>
        [DebuggerNonUserCode]
        public void ChangeWorkOrderStatus(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int workOrderId, BrariVan.Core.BOM.Administration.TechnicianInfo technicianInfo, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus newStatus, BrariVan.Core.BOM.HelpDesk.WorkOrderNote note, DateTime? enteredCompletionDate)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.ChangeWorkOrderStatus(session, workOrderId, technicianInfo, newStatus, note, enteredCompletionDate);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Closes a locked incident on behalf of a Technician. The argument order here puts status
        /// and completion date before the technician and the note last, and it is kept exactly for
        /// impl.
        /// </summary>
        [DebuggerNonUserCode]
        public void CloseIncident(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Incident lockedIncident, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus status, DateTime? enteredCompletionDate, BrariVan.Core.BOM.Administration.Technician technician, BrariVan.Core.BOM.HelpDesk.WorkOrderNote note)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.CloseIncident(session, lockedIncident, status, enteredCompletionDate, technician, note);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Closes an incident given by id on behalf of a Technician. The int parameter in place of
        /// the Incident object is what selects impl's id-based overload.
        /// </summary>
        [DebuggerNonUserCode]
        public void CloseIncident(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int incidentId, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus status, DateTime? enteredCompletionDate, BrariVan.Core.BOM.Administration.Technician technician, BrariVan.Core.BOM.HelpDesk.WorkOrderNote note)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.CloseIncident(session, incidentId, status, enteredCompletionDate, technician, note);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Closes a locked incident where the acting technician is supplied as TechnicianInfo.
        /// Otherwise the arguments match the Technician overload, including the optional completion
        /// date.
        /// </summary>
        [DebuggerNonUserCode]
        public void CloseIncident(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Incident lockedIncident, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus status, DateTime? enteredCompletionDate, BrariVan.Core.BOM.Administration.TechnicianInfo technicianInfo, BrariVan.Core.BOM.HelpDesk.WorkOrderNote note)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.CloseIncident(session, lockedIncident, status, enteredCompletionDate, technicianInfo, note);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Closes an incident by id with TechnicianInfo. The four CloseIncident forwarders differ
        /// only in these two argument types and share the same credential handling.
        /// </summary>
        [DebuggerNonUserCode]
        public void CloseIncident(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int incidentId, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus status, DateTime? enteredCompletionDate, BrariVan.Core.BOM.Administration.TechnicianInfo technicianInfo, BrariVan.Core.BOM.HelpDesk.WorkOrderNote note)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.CloseIncident(session, incidentId, status, enteredCompletionDate, technicianInfo, note);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Closes a locked assignment on behalf of a Technician. The closeParent flag is forwarded
        /// untouched, so any effect on the parent incident happens inside impl.
        /// </summary>
        [DebuggerNonUserCode]
        public void CloseAssignment(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Assignment lockedAssignment, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus status, DateTime? enteredCompletionDate, BrariVan.Core.BOM.Administration.Technician technician, BrariVan.Core.BOM.HelpDesk.WorkOrderNote note, bool closeParent)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.CloseAssignment(session, lockedAssignment, status, enteredCompletionDate, technician, note, closeParent);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Closes an assignment identified by id, with a Technician and the closeParent flag. The
        /// id replaces the locked Assignment object used by the overload above.
        /// </summary>
        [DebuggerNonUserCode]
        public void CloseAssignment(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int assignmentId, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus status, DateTime? enteredCompletionDate, BrariVan.Core.BOM.Administration.Technician technician, BrariVan.Core.BOM.HelpDesk.WorkOrderNote note, bool closeParent)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.CloseAssignment(session, assignmentId, status, enteredCompletionDate, technician, note, closeParent);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Closes a locked assignment with TechnicianInfo. Every argument after the session keeps
        /// its position, including closeParent at the end.
        /// </summary>
        [DebuggerNonUserCode]
        public void CloseAssignment(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Assignment lockedAssignment, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus status, DateTime? enteredCompletionDate, BrariVan.Core.BOM.Administration.TechnicianInfo technicianInfo, BrariVan.Core.BOM.HelpDesk.WorkOrderNote note, bool closeParent)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.CloseAssignment(session, lockedAssignment, status, enteredCompletionDate, technicianInfo, note, closeParent);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Id-based CloseAssignment taking TechnicianInfo, the last of the four CloseAssignment
        /// overloads that mirror the CloseIncident set.
        /// </summary>
        [DebuggerNonUserCode]
        public void CloseAssignment(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int assignmentId, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus status, DateTime? enteredCompletionDate, BrariVan.Core.BOM.Administration.TechnicianInfo technicianInfo, BrariVan.Core.BOM.HelpDesk.WorkOrderNote note, bool closeParent)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.CloseAssignment(session, assignmentId, status, enteredCompletionDate, technicianInfo, note, closeParent);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Reopens a locked incident with a new status and note. The reopenAssignments flag is
        /// passed on, and impl alone decides what it does with the child assignments.
        /// </summary>
        [DebuggerNonUserCode]
        public void ReopenIncident(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Incident lockedIncident, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus status, BrariVan.Core.BOM.HelpDesk.WorkOrderNote note, bool reopenAssignments)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.ReopenIncident(session, lockedIncident, status, note, reopenAssignments);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Reopens an incident by id. It takes the same arguments as the locked-object overload
        /// apart from the identifier, in the same order.
        /// </summary>
        [DebuggerNonUserCode]
        public void ReopenIncident(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int incidentId, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus status, BrariVan.Core.BOM.HelpDesk.WorkOrderNote note, bool reopenAssignments)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.ReopenIncident(session, incidentId, status, note, reopenAssignments);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Reopens a locked assignment with the given status and note. Unlike ReopenIncident it has
        /// no flag for related records, so only these three values reach impl after the session.
        /// </summary>
        [DebuggerNonUserCode]
        public void ReopenAssignment(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Assignment lockedAssignment, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus status, BrariVan.Core.BOM.HelpDesk.WorkOrderNote note)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.ReopenAssignment(session, lockedAssignment, status, note);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Reopens an assignment identified by id under the caller's credentials. The id replaces
        /// the locked Assignment object of the overload above.
        /// </summary>
        [DebuggerNonUserCode]
        public void ReopenAssignment(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int assignmentId, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus status, BrariVan.Core.BOM.HelpDesk.WorkOrderNote note)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.ReopenAssignment(session, assignmentId, status, note);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Returns the summary string impl builds for the incident id. A null or empty string from
        /// impl reaches the caller unchanged, since nothing is checked here.
        /// </summary>
        [DebuggerNonUserCode]
        public string GetAssignToIncidentSummary(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int incidentId)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAssignToIncidentSummary(session, incidentId);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Attaches the listed work orders to the parent incident, acting as technicianInfo, and
        /// returns impl's AssignToIncidentResult. Results for individual ids are reported only
        /// through that object.
        /// </summary>
        [DebuggerNonUserCode]
        public AssignToIncidentResult AssignToIncident(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.IdCollection workOrderIds, int parentIncidentId, BrariVan.Core.BOM.Administration.TechnicianInfo technicianInfo)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.AssignToIncident(session, workOrderIds, parentIncidentId, technicianInfo);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Converts a locked incident into an assignment under parentIncident and returns the
        /// Assignment that impl creates. Both incidents are forwarded as given.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.Assignment ConvertIncidentToAssignment(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Incident lockedIncident, BrariVan.Core.BOM.HelpDesk.Incident parentIncident)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.ConvertIncidentToAssignment(session, lockedIncident, parentIncident);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Creates an incident from a locked assignment, the reverse direction of
        /// ConvertIncidentToAssignment, and returns the Incident that impl builds.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.Incident CreateIncidentFromAssignment(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Assignment lockedAssignment)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.CreateIncidentFromAssignment(session, lockedAssignment);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Builds an assignment for parentIncident. No database session is passed, so impl receives
        /// only the parent incident and the credentials held in context.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.Assignment BuildAssignment(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.BOM.HelpDesk.Incident parentIncident)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.BuildAssignment(parentIncident);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder

        #region WorkOrder (1 method)

        /// <summary>
        /// Applies an incident template to a locked incident. The logged-in technician and the
        /// applyAllTemplateFields switch are forwarded unchanged to impl.
        /// </summary>
        [DebuggerNonUserCode]
        public void ApplyIncidentTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Incident lockedIncident, BrariVan.Core.BOM.HelpDesk.IncidentTemplate incidentTemplate, BrariVan.Core.BOM.Administration.TechnicianInfo loggedInTechnician, bool applyAllTemplateFields)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.ApplyIncidentTemplate(session, lockedIncident, incidentTemplate, loggedInTechnician, applyAllTemplateFields);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Asks impl to persist the pending assignments held by a locked incident. The call returns
        /// nothing, so failures surface only as exceptions.
        /// </summary>
        [DebuggerNonUserCode]
        public void PersistPendingAssignments(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Incident lockedIncident)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.PersistPendingAssignments(session, lockedIncident);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Billing calculation for any value that implements IWorkOrderPolicyFields. It returns
        /// void, so the caller gets no value back from this call itself.
        /// </summary>
        [DebuggerNonUserCode]
        public void CalculateBilling(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.IWorkOrderPolicyFields workOrderPolicyFields)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.CalculateBilling(session, workOrderPolicyFields);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Billing overload for a locked WorkOrder. The argument keeps its static WorkOrder type
        /// when passed to impl, so overload resolution there is based on WorkOrder, not on the
        /// interface.
        /// </summary>
        [DebuggerNonUserCode]
        public void CalculateBilling(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrder lockedWorkOrder)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.CalculateBilling(session, lockedWorkOrder);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Deletes a solution identified only by its id. The overload below takes a locked Solution
        /// object instead.
        /// </summary>
        [DebuggerNonUserCode]
        public void DeleteSolution(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int solutionId)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeleteSolution(session, solutionId);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Deletes a solution given as a locked object. No return value reports whether anything
        /// was removed; problems can surface only as exceptions.
        /// </summary>
        [DebuggerNonUserCode]
        public void DeleteSolution(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Solution lockedSolution)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeleteSolution(session, lockedSolution);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder

        #region WorkOrder (1 method)

        /// <summary>
        /// Lets impl react to a changed requestor on a WorkOrder. The method returns nothing, so
        /// any resulting updates are made by impl directly.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleWorkOrderRequestorChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleWorkOrderRequestorChanged(session, workOrder);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Requestor-change handler for an IWorkOrderPolicyFields value. Each policy-fields
        /// overload among the Handle methods in this class mirrors a WorkOrder twin in this way.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleWorkOrderRequestorChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.IWorkOrderPolicyFields workOrderPolicyFields)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleWorkOrderRequestorChanged(session, workOrderPolicyFields);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Handler for a change of assigned technician on a WorkOrder. Unlike most Handle methods
        /// here, it has no IWorkOrderPolicyFields overload.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleAssignedTechnicianChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleAssignedTechnicianChanged(session, workOrder);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Handler for a change in hours on a WorkOrder. It also has no policy-fields overload, so
        /// only full WorkOrder objects can be passed.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleHoursChange(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleHoursChange(session, workOrder);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Handler for a change in assignment billing on a WorkOrder. The session goes first and
        /// the work order second, as impl's signature takes them.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleAssignmentBillingChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleAssignmentBillingChanged(session, workOrder);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Handler for a change of asset on a WorkOrder. The companion overload below accepts the
        /// IWorkOrderPolicyFields interface instead.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleWorkOrderAssetChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleWorkOrderAssetChanged(session, workOrder);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Asset-change handler for IWorkOrderPolicyFields, which lets callers pass any implementer
        /// of that interface rather than a full WorkOrder.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleWorkOrderAssetChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.IWorkOrderPolicyFields workOrderPolicyFields)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleWorkOrderAssetChanged(session, workOrderPolicyFields);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Department-change handler for a WorkOrder. The new department and both the department
        /// and department-number collections are forwarded together in this order.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleWorkOrderDepartmentChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder, BrariVan.Core.BOM.Administration.DepartmentInfo department, BrariVan.Core.BOM.Administration.DepartmentInfoCollection departmentInfos, BrariVan.Core.BOM.Administration.DepartmentNumberInfoCollection departmentNumberInfos)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleWorkOrderDepartmentChanged(session, workOrder, department, departmentInfos, departmentNumberInfos);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Department-change handler taking IWorkOrderPolicyFields, with the same department and
        /// collection arguments as the WorkOrder overload.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleWorkOrderDepartmentChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.IWorkOrderPolicyFields workOrderPolicyFields, BrariVan.Core.BOM.Administration.DepartmentInfo department, BrariVan.Core.BOM.Administration.DepartmentInfoCollection departmentInfos, BrariVan.Core.BOM.Administration.DepartmentNumberInfoCollection departmentNumberInfos)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleWorkOrderDepartmentChanged(session, workOrderPolicyFields, department, departmentInfos, departmentNumberInfos);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Department-number-change handler for a WorkOrder. The new DepartmentNumberInfo comes
        /// first, followed by both lookup collections.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleWorkOrderDepartmentNumberChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder, BrariVan.Core.BOM.Administration.DepartmentNumberInfo departmentNumberInfo, BrariVan.Core.BOM.Administration.DepartmentInfoCollection departmentInfos, BrariVan.Core.BOM.Administration.DepartmentNumberInfoCollection departmentNumberInfos)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleWorkOrderDepartmentNumberChanged(session, workOrder, departmentNumberInfo, departmentInfos, departmentNumberInfos);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Department-number-change handler for IWorkOrderPolicyFields. Apart from the first
        /// argument's type it matches the WorkOrder overload.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleWorkOrderDepartmentNumberChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.IWorkOrderPolicyFields workOrderPolicyFields, BrariVan.Core.BOM.Administration.DepartmentNumberInfo departmentNumberInfo, BrariVan.Core.BOM.Administration.DepartmentInfoCollection departmentInfos, BrariVan.Core.BOM.Administration.DepartmentNumberInfoCollection departmentNumberInfos)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleWorkOrderDepartmentNumberChanged(session, workOrderPolicyFields, departmentNumberInfo, departmentInfos, departmentNumberInfos);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Priority-change handler for a WorkOrder. The session parameter is named dbSession but is
        /// forwarded in the usual first position.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandlePriorityChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandlePriorityChanged(dbSession, workOrder);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Priority-change handler for IWorkOrderPolicyFields under the caller's credentials,
        /// mirroring the WorkOrder overload above.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandlePriorityChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.IWorkOrderPolicyFields workOrderPolicyFields)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandlePriorityChanged(dbSession, workOrderPolicyFields);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Location-change handler for a WorkOrder. Only the session and the work order are passed
        /// to impl.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleLocationChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleLocationChanged(dbSession, workOrder);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Location-change handler for IWorkOrderPolicyFields. Its arguments match those of the
        /// WorkOrder overload apart from the interface type.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleLocationChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.IWorkOrderPolicyFields workOrderPolicyFields)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleLocationChanged(dbSession, workOrderPolicyFields);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Handler for a change of type on a WorkOrder. Sub-type and category changes have their
        /// own handlers further down.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleTypeChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleTypeChanged(dbSession, workOrder);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Type-change handler for IWorkOrderPolicyFields, forwarding the interface-typed value as
        /// it is.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleTypeChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.IWorkOrderPolicyFields workOrderPolicyFields)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleTypeChanged(dbSession, workOrderPolicyFields);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Sub-type-change handler for a WorkOrder. IsValidTypeCombination is a separate call, so
        /// this handler does not itself return whether the combination is allowed.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleSubTypeChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleSubTypeChanged(dbSession, workOrder);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Sub-type-change handler for IWorkOrderPolicyFields, mirroring the WorkOrder overload.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleSubTypeChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.IWorkOrderPolicyFields workOrderPolicyFields)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleSubTypeChanged(dbSession, workOrderPolicyFields);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Category-change handler for a WorkOrder, forwarded with the session first.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleCategoryChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleCategoryChanged(dbSession, workOrder);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Category-change handler for IWorkOrderPolicyFields under the caller's credentials.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleCategoryChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.IWorkOrderPolicyFields workOrderPolicyFields)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleCategoryChanged(dbSession, workOrderPolicyFields);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Handler for a change of expected completion date on a WorkOrder. The date itself is not
        /// an argument here; only the work order is passed, so impl reads the date from it.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleExpectedCompletionDateChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleExpectedCompletionDateChanged(dbSession, workOrder);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Expected-completion-date handler for IWorkOrderPolicyFields, mirroring the WorkOrder
        /// overload.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleExpectedCompletionDateChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.IWorkOrderPolicyFields workOrderPolicyFields)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleExpectedCompletionDateChanged(dbSession, workOrderPolicyFields);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Handler for changes in the policy matching criteria on a WorkOrder. It is one more
        /// handler whose result is left entirely to impl.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandlePolicyMatchingCriteriaChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandlePolicyMatchingCriteriaChanged(dbSession, workOrder);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Policy-matching-criteria handler for IWorkOrderPolicyFields, the last of the
        /// interface-typed Handle overloads.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandlePolicyMatchingCriteriaChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.IWorkOrderPolicyFields workOrderPolicyFields)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandlePolicyMatchingCriteriaChanged(dbSession, workOrderPolicyFields);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Runs the work order lifecycle policy for the given work order through impl. The method
        /// returns void, and any failure surfaces as an exception after the credentials have been
        /// cleared.
        /// </summary>
        [DebuggerNonUserCode]
        public void ExecuteWorkOrderLifecyclePolicy(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.ExecuteWorkOrderLifecyclePolicy(dbSession, workOrder);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Runs the skill routing policy for a work order. For checks that take loose field strings
        /// instead of a work order, see TryGetSkillRoutingTechnician and
        /// ShouldApplySkillRoutingPolicy.
        /// </summary>
        [DebuggerNonUserCode]
        public void ExecuteSkillRoutingPolicy(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.ExecuteSkillRoutingPolicy(dbSession, workOrder);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder

        #region WorkOrder (1 method)

        /// <summary>
        /// Asks impl to refresh the notes of the given work order. Only the session and work order
        /// are passed to impl.
        /// </summary>
        [DebuggerNonUserCode]
        public void RefreshWorkOrderNotes(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.RefreshWorkOrderNotes(dbSession, workOrder);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Returns impl's verdict on whether the work order's type combination is valid. The
        /// wrapper neither throws nor logs on false.
        /// </summary>
        [DebuggerNonUserCode]
        public bool IsValidTypeCombination(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.IsValidTypeCombination(dbSession, workOrder);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder

        #region WorkOrder (1 method)

        /// <summary>
        /// Builds a notification Message for the work order from a template and the email note. The
        /// message impl returns is passed back as is.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.Notification.Message BuildManualNotificationMessageFromTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder, BrariVan.Core.BOM.HelpDesk.EmailMessageWorkOrderNote note)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.BuildManualNotificationMessageFromTemplate(session, workOrder, note);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Returns the manual notification Template for a RecipientType enum value. Compare
        /// GetTemplate, which takes a name and an int recipient type.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.Notification.Template GetManualNotificationTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Notification.RecipientType recipientType)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetManualNotificationTemplate(session, recipientType);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Sends the notification for an email message note. Only the session and the note reach
        /// impl; no work order is passed separately.
        /// </summary>
        [DebuggerNonUserCode]
        public void SendWorkOrderMessageNoteNotification(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.EmailMessageWorkOrderNote note)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.SendWorkOrderMessageNoteNotification(session, note);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder

        #region WorkOrder (1 method)

        /// <summary>
        /// Starts a help desk search and returns the SearchHandler from impl. The results are
        /// fetched by a separate GetHelpDeskSearchResults call.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.Search.SearchHandler SearchHelpDesk(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, string searchTerms)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.SearchHelpDesk(session, searchTerms);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Takes a SearchHandler such as the one SearchHelpDesk returns and yields impl's DataSet.
        /// The credentials were cleared when the search call ended, so this call must carry them
        /// again.
        /// </summary>
        [DebuggerNonUserCode]
        public DataSet GetHelpDeskSearchResults(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.Search.SearchHandler searchHandler)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetHelpDeskSearchResults(session, searchHandler);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Starts an incident search and returns impl's SearchHandler. Fetching the results needs a
        /// second credential-bearing call to GetIncidentSearchResults.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.Search.SearchHandler SearchIncidents(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, string searchTerms)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.SearchIncidents(session, searchTerms);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Returns the incident search results as a DataSet for the given handler. The session and
        /// handler are forwarded as they are.
        /// </summary>
        [DebuggerNonUserCode]
        public DataSet GetIncidentSearchResults(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.Search.SearchHandler searchHandler)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetIncidentSearchResults(session, searchHandler);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Starts a solution search. The returned SearchHandler can be passed to
        /// GetSolutionSearchResults or to GetEndUserSolutionSearchResults, both of which take the
        /// same handler type.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.Search.SearchHandler SearchSolutions(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, string searchTerms)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.SearchSolutions(session, searchTerms);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Returns the solution search results DataSet for a handler, under the caller's
        /// credentials.
        /// </summary>
        [DebuggerNonUserCode]
        public DataSet GetSolutionSearchResults(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.Search.SearchHandler searchHandler)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetSolutionSearchResults(session, searchHandler);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// End-user variant of the solution results call, with the same handler and session
        /// arguments but forwarded to a different impl method.
        /// </summary>
        [DebuggerNonUserCode]
        public DataSet GetEndUserSolutionSearchResults(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.Search.SearchHandler searchHandler)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetEndUserSolutionSearchResults(session, searchHandler);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder

        #region WorkOrder (1 method)

        /// <summary>
        /// Deletes a knowledge base topic in a batch and returns impl's boolean. The wrapper does
        /// not check or log a false result.
        /// </summary>
        [DebuggerNonUserCode]
        public bool DeleteTopicsInBatch(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.KnowledgeBaseType topic)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.DeleteTopicsInBatch(dbSession, topic);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Enumerates the topics and solutions under a topic into two out IdCollections, both
        /// assigned by impl, and returns impl's boolean alongside them.
        /// </summary>
        [DebuggerNonUserCode]
        public bool EnumerateTopicsChildren(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.KnowledgeBaseType topic, out BrariVan.Core.BOM.IdCollection topics, out BrariVan.Core.BOM.IdCollection solutions)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.EnumerateTopicsChildren(dbSession, topic, out topics, out solutions);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Sets a solution state for a whole topic by id and returns impl's boolean. The
        /// single-solution form, SetSolutionState, returns nothing.
        /// </summary>
        [DebuggerNonUserCode]
        public bool SetSolutionStateForTopic(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, int topicId, BrariVan.Core.BOM.HelpDesk.SolutionStateType solutionStateType)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.SetSolutionStateForTopic(dbSession, topicId, solutionStateType);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Sets the state of one solution by id. The method returns void, so there is no success
        /// flag to check.
        /// </summary>
        [DebuggerNonUserCode]
        public void SetSolutionState(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, int solutionId, BrariVan.Core.BOM.HelpDesk.SolutionStateType solutionStateType)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.SetSolutionState(dbSession, solutionId, solutionStateType);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Sends a manual email to the requestor about a work order, with the request for change
        /// forwarded alongside it, null included.
        /// </summary>
        [DebuggerNonUserCode]
        public void SendRequestorManualEmail(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder, BrariVan.Core.BOM.ChangeManagement.RequestForChange requestForChange)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.SendRequestorManualEmail(dbSession, workOrder, requestForChange);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Sends a manual email to the technician. It takes the same argument list as the requestor
        /// variant above.
        /// </summary>
        [DebuggerNonUserCode]
        public void SendTechnicianManualEmail(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder, BrariVan.Core.BOM.ChangeManagement.RequestForChange requestForChange)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.SendTechnicianManualEmail(dbSession, workOrder, requestForChange);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Text-message counterpart of the technician email, taking the same work order and request
        /// for change.
        /// </summary>
        [DebuggerNonUserCode]
        public void SendTechnicianManualTextMessage(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder, BrariVan.Core.BOM.ChangeManagement.RequestForChange requestForChange)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.SendTechnicianManualTextMessage(dbSession, workOrder, requestForChange);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Adds an attachment to a work order identified by id. The name and FileContent are handed
        /// to impl as given.
        /// </summary>
        [DebuggerNonUserCode]
        public void AddWorkOrderAttachment(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, int workOrderId, string attachmentName, FileContent fileContent)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.AddWorkOrderAttachment(dbSession, workOrderId, attachmentName, fileContent);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Reads a work order attachment by work order id and attachment name and returns impl's
        /// FileContent.
        /// </summary>
        [DebuggerNonUserCode]
        public FileContent GetWorkOrderAttachment(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, int workOrderId, string attachmentName)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetWorkOrderAttachment(dbSession, workOrderId, attachmentName);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Reads a solution attachment by solution id and name. It mirrors GetWorkOrderAttachment
        /// but uses a solution id.
        /// </summary>
        [DebuggerNonUserCode]
        public FileContent GetSolutionAttachment(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, int solutionId, string attachmentName)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetSolutionAttachment(dbSession, solutionId, attachmentName);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Stores template attachments for an incident and its assignments. No database session is
        /// passed here.
        /// </summary>
        [DebuggerNonUserCode]
        public void StoreAttachmentsFromTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.BOM.HelpDesk.Incident incident, BrariVan.Core.BOM.HelpDesk.AssignmentCollection assignments)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.StoreAttachmentsFromTemplate(incident, assignments);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder

        #region WorkOrder (1 method)

        /// <summary>
        /// Persists a work order lifecycle policy. The matching delete and get methods are separate
        /// forwarders in this class.
        /// </summary>
        [DebuggerNonUserCode]
        public void PersistWorkOrderLifecyclePolicy(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.WorkOrderLifecyclePolicy workOrderLifecyclePolicy)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.PersistWorkOrderLifecyclePolicy(dbSession, workOrderLifecyclePolicy);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Deletes a work order lifecycle policy under the caller's credentials; no result is
        /// returned.
        /// </summary>
        [DebuggerNonUserCode]
        public void DeleteWorkOrderLifecyclePolicy(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.WorkOrderLifecyclePolicy workOrderLifecyclePolicy)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeleteWorkOrderLifecyclePolicy(dbSession, workOrderLifecyclePolicy);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Persists a skill routing policy. The policy object is forwarded exactly as received.
        /// </summary>
        [DebuggerNonUserCode]
        public void PersistSkillRoutingPolicy(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.SkillRoutingPolicy skillRoutingPolicy)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.PersistSkillRoutingPolicy(dbSession, skillRoutingPolicy);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Deletes a skill routing policy. The method returns void, so failures surface only as
        /// exceptions.
        /// </summary>
        [DebuggerNonUserCode]
        public void DeleteSkillRoutingPolicy(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.SkillRoutingPolicy skillRoutingPolicy)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeleteSkillRoutingPolicy(dbSession, skillRoutingPolicy);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Looks up a skill routing technician from seven plain string fields, forwarded in the
        /// order requestor, department, location, type, sub-type, category, priority. The boolean
        /// and the out technician name both come from impl.
        /// </summary>
        [DebuggerNonUserCode]
        public bool TryGetSkillRoutingTechnician(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, string requestor, string department, string location, string type, string subType, string category, string priority, out string skillRoutingTechnician)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.TryGetSkillRoutingTechnician(dbSession, requestor, department, location, type, subType, category, priority, out skillRoutingTechnician);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Uses the same seven string fields as TryGetSkillRoutingTechnician, plus state flags and
        /// previous technician names. impl returns whether the policy should apply and sets
        /// newSkillRoutingTechnician through the out argument.
        /// </summary>
        [DebuggerNonUserCode]
        public bool ShouldApplySkillRoutingPolicy(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, string requestor, string department, string location, string type, string subType, string category, string priority, bool isWorkOrderNewAndUnsaved, bool hasSkillRoutingExecuted, string lastSkillRoutingTechnician, string assignedTechnician, out string newSkillRoutingTechnician)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.ShouldApplySkillRoutingPolicy(dbSession, requestor, department, location, type, subType, category, priority, isWorkOrderNewAndUnsaved, hasSkillRoutingExecuted, lastSkillRoutingTechnician, assignedTechnician, out newSkillRoutingTechnician);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Returns the technician's rate as a nullable double. A null from impl is passed to the
        /// caller unchanged, so callers must handle the no-value case.
        /// </summary>
        [DebuggerNonUserCode]
        public Nullable<double> GetTechnicianRate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Administration.TechnicianInfo technicianInfo)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetTechnicianRate(session, technicianInfo);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder

        #region WorkOrder (1 method)

        /// <summary>
        /// Checks a rules policy for duplicate criteria. The conflicting policy, if impl reports
        /// one, comes back through duplicatePolicy.
        /// </summary>
        [DebuggerNonUserCode]
        public bool IsDuplicatePolicyCriteria(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.Rules.RulesPolicy policy, out BrariVan.Core.BOM.Rules.RulesPolicy duplicatePolicy)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.IsDuplicatePolicyCriteria(dbSession, policy, out duplicatePolicy);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Checks whether a rules policy's name is already in use and returns impl's answer
        /// directly.
        /// </summary>
        [DebuggerNonUserCode]
        public bool IsDuplicatePolicyName(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.Rules.RulesPolicy policy)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.IsDuplicatePolicyName(dbSession, policy);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder

        #region WorkOrder (1 method)

        /// <summary>
        /// Starts a knowledge base search without a database session, passing the isTechnician
        /// flag. The returned handler feeds GetKnowledgeBaseSearchResults.
        /// </summary>
        [DebuggerNonUserCode]
        public KnowledgeBaseSearchHandler SearchKnowledgeBase(BrariVan.Core.Credential.SecurityCredentials credentials, string searchTerms, bool isTechnician)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.SearchKnowledgeBase(searchTerms, isTechnician);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Returns knowledge base results typed only as object. Callers must cast them to whatever
        /// type impl produces.
        /// </summary>
        [DebuggerNonUserCode]
        public object GetKnowledgeBaseSearchResults(BrariVan.Core.Credential.SecurityCredentials credentials, KnowledgeBaseSearchHandler searchHandler)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetKnowledgeBaseSearchResults(searchHandler);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder

        #region WorkOrder (1 method)

        /// <summary>
        /// Looks for the email request policy matching an incoming message. The match is returned
        /// through the out parameter and the boolean tells whether one was found.
        /// </summary>
        [DebuggerNonUserCode]
        public bool TryGetPolicy(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Notification.Message message, out BrariVan.Core.BOM.HelpDesk.EmailRequestPolicy matchingEmailRequestPolicy)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.TryGetPolicy(session, message, out matchingEmailRequestPolicy);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Runs the email request policy for a message. Only the session and message are forwarded
        /// to impl.
        /// </summary>
        [DebuggerNonUserCode]
        public void ExecuteEmailRequestPolicy(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Notification.Message message)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.ExecuteEmailRequestPolicy(session, message);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Returns the localized summary string impl builds for a message, passed back as is.
        /// </summary>
        [DebuggerNonUserCode]
        public string BuildLocalizedEmailSummary(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Notification.Message message)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.BuildLocalizedEmailSummary(session, message);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Triggers impl's check of email request messages. Only the session is forwarded besides
        /// the credentials held in context.
        /// </summary>
        [DebuggerNonUserCode]
        public void CheckEmailRequestMessages(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.CheckEmailRequestMessages(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder

        #region EmailRequestPolicy (1 method)

        /// <summary>
        /// Persists an email request policy under the caller's credentials.
        /// </summary>
        [DebuggerNonUserCode]
        public void PersistEmailRequestPolicy(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.EmailRequestPolicy emailRequestPolicy)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.PersistEmailRequestPolicy(session, emailRequestPolicy);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// EmailRequestPolicy
        #region EmailRequestPolicy (1 method)

        /// <summary>
        /// Deletes an email request policy. The object is forwarded exactly as received.
        /// </summary>
        [DebuggerNonUserCode]
        public void DeleteEmailRequestPolicy(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.EmailRequestPolicy emailRequestPolicy)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeleteEmailRequestPolicy(session, emailRequestPolicy);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// EmailRequestPolicy

        #region HelpDeskService (1 method)

        /// <summary>
        /// Asks impl to stop the mail monitor and wait for it if it is running. No session is
        /// involved, and the call returns only after impl does.
        /// </summary>
        [DebuggerNonUserCode]
        public void StopAndWaitForMailMonitorToCompleteIfRunning(BrariVan.Core.Credential.SecurityCredentials credentials)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.StopAndWaitForMailMonitorToCompleteIfRunning();
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// HelpDeskService

        #region HelpDeskUtils (1 method)

        /// <summary>
        /// Adds days, hours and minutes to a DateTime, optionally following the operating schedule.
        /// All values go to impl unchanged, and the new DateTime comes from impl.
        /// </summary>
        [DebuggerNonUserCode]
        public DateTime AddTimeToDateTime(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, DateTime dateTime, int days, int hours, int minutes, bool shouldObeyOperatingSchedule)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.AddTimeToDateTime(dbSession, dateTime, days, hours, minutes, shouldObeyOperatingSchedule);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// HelpDeskUtils
        #region HelpDeskUtils (1 method)

        /// <summary>
        /// Returns the parent work order type infos from impl. Sub-types and categories have their
        /// own calls below.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderTypeInfoCollection GetAllParentWorkOrderTypeInfos(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllParentWorkOrderTypeInfos(dbSession);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// HelpDeskUtils
        #region HelpDeskUtils (1 method)

        /// <summary>
        /// Returns the work order sub-type infos as a WorkOrderTypeInfoCollection, the same
        /// collection type used for parents and categories.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderTypeInfoCollection GetAllWorkOrderSubTypeInfos(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllWorkOrderSubTypeInfos(dbSession);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// HelpDeskUtils
        #region HelpDeskUtils (1 method)

        /// <summary>
        /// Returns the work order category infos, the third of the type-hierarchy lookups.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderTypeInfoCollection GetAllWorkOrderCategoryInfos(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllWorkOrderCategoryInfos(dbSession);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// HelpDeskUtils

        #region HelpDeskUtils (1 method)

        /// <summary>
        /// Maps the given work order ids to the ids of their parent incidents and returns impl's
        /// IdCollection.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.IdCollection GetParentIncidents(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.IdCollection workOrderIds)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetParentIncidents(session, workOrderIds);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// HelpDeskUtils

        #region ServiceLevelAgreement (1 method)

        /// <summary>
        /// Deletes a service level agreement. The SLA create, persist and get calls are grouped
        /// further down in this class.
        /// </summary>
        [DebuggerNonUserCode]
        public void DeleteServiceLevelAgreement(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, BrariVan.Core.BOM.HelpDesk.ServiceLevelAgreement serviceLevelAgreement)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeleteServiceLevelAgreement(dbSession, serviceLevelAgreement);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// ServiceLevelAgreement

        #region SystemHealth (1 method)

        /// <summary>
        /// Forwards a health item status change together with its previous status type, so impl
        /// receives both the old and the current value.
        /// </summary>
        [DebuggerNonUserCode]
        public void HandleHealthItemStatusChanged(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, HealthItem healthItem, HealthStatusType oldStatusType)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.HandleHealthItemStatusChanged(dbSession, healthItem, oldStatusType);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// SystemHealth

        #region WorkOrderNote (1 method)

        /// <summary>
        /// Returns the note info that impl identifies as the work order's description, looked up by
        /// work order id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderNoteInfo FindWorkOrderDescription(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, int workOrderId)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindWorkOrderDescription(dbSession, workOrderId);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderNote
        #region WorkOrderNote (1 method)

        /// <summary>
        /// Returns the last note info for a work order id. A missing note is passed back in
        /// whatever form impl gives it.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderNoteInfo FindLastWorkOrderNote(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, int workOrderId)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindLastWorkOrderNote(dbSession, workOrderId);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderNote

        #region CollaborationSitesConnector (1 method)

        /// <summary>
        /// Checks whether a work order can be opened and returns the reason for any failure through
        /// the out parameter.
        /// </summary>
        [DebuggerNonUserCode]
        public bool VerifyOpenWorkOrderAction(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, int workOrderId, out OpenWorkOrderFailureReason failureReason)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.VerifyOpenWorkOrderAction(dbSession, workOrderId, out failureReason);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// CollaborationSitesConnector

        #region InlineSocialEventsConnector (1 method)

        /// <summary>
        /// Returns impl's preview string for a work order by id.
        /// </summary>
        [DebuggerNonUserCode]
        public string GetWorkOrderPreview(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, int workOrderId)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetWorkOrderPreview(dbSession, workOrderId);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// InlineSocialEventsConnector

        #region InlineSocialEventsConnector (1 method)

        /// <summary>
        /// Returns impl's preview string for a solution by id, the counterpart of
        /// GetWorkOrderPreview.
        /// </summary>
        [DebuggerNonUserCode]
        public string GetSolutionPreview(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession dbSession, int solutionId)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetSolutionPreview(dbSession, solutionId);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// InlineSocialEventsConnector

        #region WorkOrder (1 method)

        /// <summary>
        /// Session-based knowledge base search. Unlike SearchKnowledgeBase, it takes a DBSession
        /// and no isTechnician flag.
        /// </summary>
        [DebuggerNonUserCode]
        public KnowledgeBaseSearchHandler SearchKnowledgeBase2(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, string searchTerms)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.SearchKnowledgeBase2(session, searchTerms);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Returns DataSet results for a knowledge base handler. The object-returning variant above
        /// serves the session-less search.
        /// </summary>
        [DebuggerNonUserCode]
        public DataSet GetKnowledgeBaseSearchResults2(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, KnowledgeBaseSearchHandler searchHandler)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetKnowledgeBaseSearchResults2(session, searchHandler);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Returns impl's combined event policy and SLA name string for the work order.
        /// </summary>
        [DebuggerNonUserCode]
        public string GetEventPolicyAndSlaName(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrder workOrder)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetEventPolicyAndSlaName(session, workOrder);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region Incident (1 method)

        /// <summary>
        /// Deletes an incident passed as the last argument; the object is forwarded as received.
        /// </summary>
        [DebuggerNonUserCode]
        public void DeleteIncident(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Incident o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeleteIncident(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Incident
        #region Incident (1 method)

        /// <summary>
        /// Loads an incident by an untyped id. The id is object, so its type is checked, if at all,
        /// inside impl.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.Incident GetIncident(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetIncident(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Incident
        #region Incident (1 method)

        /// <summary>
        /// Loads an incident by id with obtainLock forwarded, choosing impl's three-argument
        /// GetIncident.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.Incident GetIncident(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id, bool obtainLock)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetIncident(session, id, obtainLock);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Incident
        #region Incident (1 method)

        /// <summary>
        /// Tries to lock the incident and returns impl's result. A false result is passed back
        /// without retrying.
        /// </summary>
        [DebuggerNonUserCode]
        public bool LockIncident(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Incident lockableObject)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.LockIncident(session, lockableObject);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Incident
        #region Incident (1 method)

        /// <summary>
        /// Releases the incident lock and returns impl's boolean, the counterpart of LockIncident.
        /// </summary>
        [DebuggerNonUserCode]
        public bool UnlockIncident(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Incident lockableObject)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.UnlockIncident(session, lockableObject);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Incident
        #region Incident (1 method)

        /// <summary>
        /// Turns an IncidentInfo into a full Incident. This is one of several Convert overloads in
        /// this class, each chosen by the static type of info.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.Incident Convert(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.IncidentInfo info)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.Convert(session, info);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Incident
        #region Incident (1 method)

        /// <summary>
        /// Returns the number of assignments under an incident id, as counted by impl.
        /// </summary>
        [DebuggerNonUserCode]
        public int GetAssignmentsCount(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int incidentId)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAssignmentsCount(session, incidentId);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Incident
        #region Incident (1 method)

        /// <summary>
        /// Returns only the open assignments count. Compare GetAssignmentsCount above, which
        /// returns the total.
        /// </summary>
        [DebuggerNonUserCode]
        public int GetOpenAssignmentsCount(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int incidentId)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetOpenAssignmentsCount(session, incidentId);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Incident
        #region Incident (1 method)

        /// <summary>
        /// Returns the open assignments themselves as an AssignmentCollection for the incident id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.AssignmentCollection FindOpenAssignments(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int incidentId)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindOpenAssignments(session, incidentId);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Incident
        #region Incident (1 method)

        /// <summary>
        /// Returns assignment summaries as a non-generic IList. The element type is whatever impl
        /// puts into the list.
        /// </summary>
        [DebuggerNonUserCode]
        public IList FindAssignmentSummaries(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int parentId)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindAssignmentSummaries(session, parentId);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Incident
        #region Assignment (1 method)

        /// <summary>
        /// Deletes an assignment passed as the last argument.
        /// </summary>
        [DebuggerNonUserCode]
        public void DeleteAssignment(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Assignment o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeleteAssignment(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Assignment
        #region Assignment (1 method)

        /// <summary>
        /// Loads an assignment by an untyped id, with no lock flag forwarded.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.Assignment GetAssignment(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAssignment(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Assignment
        #region Assignment (1 method)

        /// <summary>
        /// Loads an assignment with obtainLock forwarded to impl's three-argument overload.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.Assignment GetAssignment(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id, bool obtainLock)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAssignment(session, id, obtainLock);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Assignment
        #region Assignment (1 method)

        /// <summary>
        /// Tries to lock an assignment and returns impl's boolean unchanged.
        /// </summary>
        [DebuggerNonUserCode]
        public bool LockAssignment(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Assignment lockableObject)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.LockAssignment(session, lockableObject);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Assignment
        #region Assignment (1 method)

        /// <summary>
        /// Returns the lighter AssignmentInfo for an id rather than the full Assignment.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.AssignmentInfo GetAssignmentInfo(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAssignmentInfo(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Assignment
        #region Assignment (1 method)

        /// <summary>
        /// Releases an assignment lock, pairing with LockAssignment.
        /// </summary>
        [DebuggerNonUserCode]
        public bool UnlockAssignment(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Assignment lockableObject)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.UnlockAssignment(session, lockableObject);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Assignment
        #region Assignment (1 method)

        /// <summary>
        /// Converts an AssignmentInfo into a full Assignment. The overload is selected by the
        /// AssignmentInfo parameter type.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.Assignment Convert(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.AssignmentInfo info)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.Convert(session, info);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Assignment
        #region Assignment (1 method)

        /// <summary>
        /// Returns all assignments for an incident id as full objects.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.AssignmentCollection FindAllAssignments(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int incidentId)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindAllAssignments(session, incidentId);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Assignment
        #region Assignment (1 method)

        /// <summary>
        /// Returns all assignment infos for an incident id, the lighter form of FindAllAssignments.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.AssignmentInfoCollection FindAllAssignmentInfos(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int incidentId)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindAllAssignmentInfos(session, incidentId);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Assignment
        #region IncidentTemplate (1 method)

        /// <summary>
        /// Creates an incident template from the given object and returns what impl returns for it.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.IncidentTemplate CreateIncidentTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.IncidentTemplate o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.CreateIncidentTemplate(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// IncidentTemplate
        #region IncidentTemplate (1 method)

        /// <summary>
        /// Persists an incident template under the caller's credentials.
        /// </summary>
        [DebuggerNonUserCode]
        public void PersistIncidentTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.IncidentTemplate o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.PersistIncidentTemplate(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// IncidentTemplate
        #region IncidentTemplate (1 method)

        /// <summary>
        /// Deletes an incident template. The method returns void.
        /// </summary>
        [DebuggerNonUserCode]
        public void DeleteIncidentTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.IncidentTemplate o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeleteIncidentTemplate(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// IncidentTemplate
        #region IncidentTemplate (1 method)

        /// <summary>
        /// Loads an incident template by untyped id without a lock flag.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.IncidentTemplate GetIncidentTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetIncidentTemplate(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// IncidentTemplate
        #region IncidentTemplate (1 method)

        /// <summary>
        /// Loads an incident template with obtainLock forwarded to impl's three-argument overload.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.IncidentTemplate GetIncidentTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id, bool obtainLock)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetIncidentTemplate(session, id, obtainLock);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// IncidentTemplate
        #region IncidentTemplate (1 method)

        /// <summary>
        /// Returns the IncidentTemplateInfo summary for an id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.IncidentTemplateInfo GetIncidentTemplateInfo(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetIncidentTemplateInfo(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// IncidentTemplate
        #region IncidentTemplate (1 method)

        /// <summary>
        /// Tries to lock an incident template and returns impl's boolean.
        /// </summary>
        [DebuggerNonUserCode]
        public bool LockIncidentTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.IncidentTemplate lockableObject)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.LockIncidentTemplate(session, lockableObject);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// IncidentTemplate
        #region IncidentTemplate (1 method)

        /// <summary>
        /// Releases an incident template lock, the counterpart of LockIncidentTemplate.
        /// </summary>
        [DebuggerNonUserCode]
        public bool UnlockIncidentTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.IncidentTemplate lockableObject)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.UnlockIncidentTemplate(session, lockableObject);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// IncidentTemplate
        #region IncidentTemplate (1 method)

        /// <summary>
        /// Converts an IncidentTemplateInfo into an IncidentTemplate. It shares the name
        /// ConvertTemplate with the AssignmentTemplateInfo overload below.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.IncidentTemplate ConvertTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.IncidentTemplateInfo info)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.ConvertTemplate(session, info);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// IncidentTemplate
        #region IncidentTemplate (1 method)

        /// <summary>
        /// Returns every incident template as full objects.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.IncidentTemplateCollection GetAllIncidentTemplates(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllIncidentTemplates(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// IncidentTemplate
        #region IncidentTemplate (1 method)

        /// <summary>
        /// Returns every incident template as info objects.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.IncidentTemplateInfoCollection GetAllIncidentTemplateInfos(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllIncidentTemplateInfos(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// IncidentTemplate
        #region AssignmentTemplate (1 method)

        /// <summary>
        /// Creates an assignment template and returns impl's result.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.AssignmentTemplate CreateAssignmentTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.AssignmentTemplate o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.CreateAssignmentTemplate(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// AssignmentTemplate
        #region AssignmentTemplate (1 method)

        /// <summary>
        /// Persists an assignment template under the caller's credentials.
        /// </summary>
        [DebuggerNonUserCode]
        public void PersistAssignmentTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.AssignmentTemplate o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.PersistAssignmentTemplate(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// AssignmentTemplate
        #region AssignmentTemplate (1 method)

        /// <summary>
        /// Deletes an assignment template. No result is returned.
        /// </summary>
        [DebuggerNonUserCode]
        public void DeleteAssignmentTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.AssignmentTemplate o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeleteAssignmentTemplate(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// AssignmentTemplate
        #region AssignmentTemplate (1 method)

        /// <summary>
        /// Loads an assignment template by untyped id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.AssignmentTemplate GetAssignmentTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAssignmentTemplate(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// AssignmentTemplate
        #region AssignmentTemplate (1 method)

        /// <summary>
        /// Loads an assignment template with the obtainLock flag forwarded.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.AssignmentTemplate GetAssignmentTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id, bool obtainLock)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAssignmentTemplate(session, id, obtainLock);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// AssignmentTemplate
        #region AssignmentTemplate (1 method)

        /// <summary>
        /// Tries to lock an assignment template and returns impl's result.
        /// </summary>
        [DebuggerNonUserCode]
        public bool LockAssignmentTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.AssignmentTemplate lockableObject)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.LockAssignmentTemplate(session, lockableObject);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// AssignmentTemplate
        #region AssignmentTemplate (1 method)

        /// <summary>
        /// Releases an assignment template lock.
        /// </summary>
        [DebuggerNonUserCode]
        public bool UnlockAssignmentTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.AssignmentTemplate lockableObject)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.UnlockAssignmentTemplate(session, lockableObject);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// AssignmentTemplate
        #region AssignmentTemplate (1 method)

        /// <summary>
        /// ConvertTemplate overload for AssignmentTemplateInfo. The parameter's static type picks
        /// this one over the incident template version.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.AssignmentTemplate ConvertTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.AssignmentTemplateInfo info)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.ConvertTemplate(session, info);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// AssignmentTemplate
        #region AssignmentTemplate (1 method)

        /// <summary>
        /// Returns all assignment templates as full objects.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.AssignmentTemplateCollection GetAllAssignmentTemplates(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllAssignmentTemplates(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// AssignmentTemplate
        #region AssignmentTemplate (1 method)

        /// <summary>
        /// Returns all assignment template infos.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.AssignmentTemplateInfoCollection GetAllAssignmentTemplateInfos(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllAssignmentTemplateInfos(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// AssignmentTemplate
        #region AssignmentTemplate (1 method)

        /// <summary>
        /// Returns the assignment templates that belong to one incident template id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.AssignmentTemplateCollection FindAllAssignmentTemplates(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int incidentTemplateId)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindAllAssignmentTemplates(session, incidentTemplateId);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// AssignmentTemplate
        #region AssignmentTemplate (1 method)

        /// <summary>
        /// Returns the number of assignment templates under an incident template id.
        /// </summary>
        [DebuggerNonUserCode]
        public int GetAssignmentTemplateCount(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int incidentTemplateId)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAssignmentTemplateCount(session, incidentTemplateId);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// AssignmentTemplate
        #region AssignmentTemplate (1 method)

        /// <summary>
        /// Returns the open assignment template count for an incident template id, as impl counts
        /// it.
        /// </summary>
        [DebuggerNonUserCode]
        public int GetOpenAssignmentTemplateCount(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int incidentTemplateId)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetOpenAssignmentTemplateCount(session, incidentTemplateId);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// AssignmentTemplate

        #region WorkOrder (1 method)

        /// <summary>
        /// Returns a WorkOrderInfo for an untyped id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderInfo GetWorkOrderInfo(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetWorkOrderInfo(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Returns WorkOrderInfos for a set of ids in one call, in whatever order impl produces
        /// them.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderInfoCollection GetWorkOrderInfos(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.IdCollection ids)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetWorkOrderInfos(session, ids);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Converts a WorkOrderInfo into a full WorkOrder through the matching impl Convert
        /// overload.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrder Convert(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrderInfo info)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.Convert(session, info);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Tries to lock a work order and returns impl's boolean.
        /// </summary>
        [DebuggerNonUserCode]
        public bool LockWorkOrder(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrder lockableObject)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.LockWorkOrder(session, lockableObject);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Releases a work order lock and returns impl's boolean.
        /// </summary>
        [DebuggerNonUserCode]
        public bool UnlockWorkOrder(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrder lockableObject)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.UnlockWorkOrder(session, lockableObject);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Returns assignments for a list of incident ids as a non-generic IList.
        /// </summary>
        [DebuggerNonUserCode]
        public IList GetAssignmentsForIncidentList(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.IdCollection ids)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAssignmentsForIncidentList(session, ids);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Returns assignments for a list of template ids, also as a non-generic IList.
        /// </summary>
        [DebuggerNonUserCode]
        public IList GetAssignmentsForTemplateList(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.IdCollection ids)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAssignmentsForTemplateList(session, ids);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Unlocks a batch of work orders by id and returns the IdCollection impl reports.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.IdCollection BatchUnlockWorkOrders(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.IdCollection ids)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.BatchUnlockWorkOrders(session, ids);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrder (1 method)

        /// <summary>
        /// Locks a batch of work orders by id. What the returned IdCollection contains is defined
        /// by impl.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.IdCollection BatchLockWorkOrders(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.IdCollection ids)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.BatchLockWorkOrders(session, ids);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrder
        #region WorkOrderPermission (1 method)

        /// <summary>
        /// Returns the WorkOrderPermission for an untyped id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderPermission GetWorkOrderPermission(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetWorkOrderPermission(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderPermission
        #region WorkOrderPermission (1 method)

        /// <summary>
        /// Returns the permissions for several ids as a WorkOrderPermissionCollection.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderPermissionCollection GetWorkOrderPermissions(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.IdCollection ids)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetWorkOrderPermissions(session, ids);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderPermission
        #region WorkOrderStatus (1 method)

        /// <summary>
        /// Returns the WorkOrderStatus for an untyped id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderStatus GetWorkOrderStatus(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetWorkOrderStatus(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderStatus
        #region WorkOrderStatus (1 method)

        /// <summary>
        /// Returns the status that impl treats as closed. Only the session is forwarded.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderStatus GetClosedWorkOrderStatus(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetClosedWorkOrderStatus(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderStatus
        #region WorkOrderStatus (1 method)

        /// <summary>
        /// Returns the status that impl treats as open, the counterpart of
        /// GetClosedWorkOrderStatus.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderStatus GetOpenWorkOrderStatus(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetOpenWorkOrderStatus(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderStatus
        #region WorkOrderType (1 method)

        /// <summary>
        /// Creates a work order type and returns what impl returns for it.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderType CreateWorkOrderType(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrderType o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.CreateWorkOrderType(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderType
        #region WorkOrderType (1 method)

        /// <summary>
        /// Returns all work order types as full objects.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderTypeCollection GetAllWorkOrderTypes(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllWorkOrderTypes(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderType
        #region WorkOrderType (1 method)

        /// <summary>
        /// Returns all work order type infos.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderTypeInfoCollection GetAllWorkOrderTypeInfos(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllWorkOrderTypeInfos(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderType
        #region WorkOrderType (1 method)

        /// <summary>
        /// Persists a work order type under the caller's credentials.
        /// </summary>
        [DebuggerNonUserCode]
        public void PersistWorkOrderType(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrderType o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.PersistWorkOrderType(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderType
        #region WorkOrderType (1 method)

        /// <summary>
        /// Converts a WorkOrderTypeInfo into a WorkOrderType, chosen by the info parameter's type.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderType Convert(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrderTypeInfo info)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.Convert(session, info);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderType
        #region WorkOrderType (1 method)

        /// <summary>
        /// Returns the WorkOrderTypeInfo for an untyped id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderTypeInfo GetWorkOrderTypeInfo(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetWorkOrderTypeInfo(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderType
        #region WorkOrderType (1 method)

        /// <summary>
        /// Returns impl's GetAllTypes collection. It is a separate impl call from
        /// GetAllWorkOrderTypes even though the return type is the same.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderTypeCollection GetAllTypes(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllTypes(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderType
        #region WorkOrderType (1 method)

        /// <summary>
        /// Finds work order types by name under a parent. The parent is typed object and forwarded
        /// as given.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderTypeCollection FindWorkOrderTypesByNameAndParent(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, string name, object parent)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindWorkOrderTypesByNameAndParent(session, name, parent);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderType
        #region WorkOrderType (1 method)

        /// <summary>
        /// Finds work order types with the given name that have no parent, the counterpart of the
        /// parent-based lookup above.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderTypeCollection FindWorkOrderTypesByNameAndNullParent(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, string name)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindWorkOrderTypesByNameAndNullParent(session, name);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderType
        #region WorkOrderType (1 method)

        /// <summary>
        /// Looks up a single work order type by name and returns it.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderType GetWorkOrderType(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, string name)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetWorkOrderType(session, name);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderType
        #region Solution (1 method)

        /// <summary>
        /// Creates a solution and returns impl's result.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.Solution CreateSolution(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Solution o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.CreateSolution(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Solution
        #region Solution (1 method)

        /// <summary>
        /// Persists a solution under the caller's credentials.
        /// </summary>
        [DebuggerNonUserCode]
        public void PersistSolution(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Solution o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.PersistSolution(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Solution
        #region Solution (1 method)

        /// <summary>
        /// Loads a solution by untyped id without locking.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.Solution GetSolution(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetSolution(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Solution
        #region Solution (1 method)

        /// <summary>
        /// Loads a solution with obtainLock forwarded to impl.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.Solution GetSolution(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id, bool obtainLock)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetSolution(session, id, obtainLock);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Solution
        #region Solution (1 method)

        /// <summary>
        /// Returns the SolutionInfo for an untyped id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.SolutionInfo GetSolutionInfo(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetSolutionInfo(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Solution
        #region Solution (1 method)

        /// <summary>
        /// Converts a SolutionInfo into a full Solution.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.Solution Convert(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.SolutionInfo info)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.Convert(session, info);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Solution
        #region Solution (1 method)

        /// <summary>
        /// Returns every solution as an info object.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.SolutionInfoCollection GetAllSolutionInfos(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllSolutionInfos(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Solution
        #region Solution (1 method)

        /// <summary>
        /// Returns every solution as a full object.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.SolutionCollection GetAllSolutions(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllSolutions(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Solution
        #region Solution (1 method)

        /// <summary>
        /// Tries to lock a solution and returns impl's boolean.
        /// </summary>
        [DebuggerNonUserCode]
        public bool LockSolution(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Solution lockableObject)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.LockSolution(session, lockableObject);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Solution
        #region Solution (1 method)

        /// <summary>
        /// Releases a solution lock and returns impl's boolean.
        /// </summary>
        [DebuggerNonUserCode]
        public bool UnlockSolution(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.Solution lockableObject)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.UnlockSolution(session, lockableObject);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Solution
        #region ServiceLevelAgreement (1 method)

        /// <summary>
        /// Creates a service level agreement and returns impl's result.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.ServiceLevelAgreement CreateServiceLevelAgreement(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.ServiceLevelAgreement o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.CreateServiceLevelAgreement(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// ServiceLevelAgreement
        #region ServiceLevelAgreement (1 method)

        /// <summary>
        /// Persists a service level agreement under the caller's credentials.
        /// </summary>
        [DebuggerNonUserCode]
        public void PersistServiceLevelAgreement(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.ServiceLevelAgreement o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.PersistServiceLevelAgreement(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// ServiceLevelAgreement
        #region ServiceLevelAgreement (1 method)

        /// <summary>
        /// Loads a service level agreement by untyped id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.ServiceLevelAgreement GetServiceLevelAgreement(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetServiceLevelAgreement(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// ServiceLevelAgreement
        #region ServiceLevelAgreement (1 method)

        /// <summary>
        /// Converts a ServiceLevelAgreementInfo into a full agreement.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.ServiceLevelAgreement Convert(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.ServiceLevelAgreementInfo info)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.Convert(session, info);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// ServiceLevelAgreement
        #region ServiceLevelAgreement (1 method)

        /// <summary>
        /// Returns every service level agreement as a full object.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.ServiceLevelAgreementCollection GetAllServiceLevelAgreements(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllServiceLevelAgreements(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// ServiceLevelAgreement
        #region ServiceLevelAgreement (1 method)

        /// <summary>
        /// Returns every service level agreement info.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.ServiceLevelAgreementInfoCollection GetAllServiceLevelAgreementInfos(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllServiceLevelAgreementInfos(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// ServiceLevelAgreement
        #region ServiceLevelAgreement (1 method)

        /// <summary>
        /// Returns one ServiceLevelAgreementInfo by untyped id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.ServiceLevelAgreementInfo GetServiceLevelAgreementInfo(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetServiceLevelAgreementInfo(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// ServiceLevelAgreement
        #region ServiceLevelAgreement (1 method)

        /// <summary>
        /// Finds agreements by name. The result is a collection, so several matches or none can
        /// come back from impl.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.ServiceLevelAgreementCollection FindSlaByName(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, string slaName)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindSlaByName(session, slaName);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// ServiceLevelAgreement
        #region KnowledgeBaseType (1 method)

        /// <summary>
        /// Creates a knowledge base type and returns impl's result.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.KnowledgeBaseType CreateKnowledgeBaseType(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.KnowledgeBaseType o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.CreateKnowledgeBaseType(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// KnowledgeBaseType
        #region KnowledgeBaseType (1 method)

        /// <summary>
        /// Persists a knowledge base type under the caller's credentials.
        /// </summary>
        [DebuggerNonUserCode]
        public void PersistKnowledgeBaseType(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.KnowledgeBaseType o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.PersistKnowledgeBaseType(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// KnowledgeBaseType
        #region KnowledgeBaseType (1 method)

        /// <summary>
        /// Deletes a single knowledge base type. DeleteTopicsInBatch above is the batch form and
        /// returns a boolean.
        /// </summary>
        [DebuggerNonUserCode]
        public void DeleteKnowledgeBaseType(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.KnowledgeBaseType o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeleteKnowledgeBaseType(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// KnowledgeBaseType
        #region KnowledgeBaseType (1 method)

        /// <summary>
        /// Loads a knowledge base type by untyped id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.KnowledgeBaseType GetKnowledgeBaseType(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetKnowledgeBaseType(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// KnowledgeBaseType
        #region KnowledgeBaseType (1 method)

        /// <summary>
        /// Loads a knowledge base type with obtainLock forwarded to impl.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.KnowledgeBaseType GetKnowledgeBaseType(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id, bool obtainLock)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetKnowledgeBaseType(session, id, obtainLock);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// KnowledgeBaseType
        #region KnowledgeBaseType (1 method)

        /// <summary>
        /// Converts a KnowledgeBaseTypeInfo into a full KnowledgeBaseType.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.KnowledgeBaseType Convert(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.KnowledgeBaseTypeInfo info)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.Convert(session, info);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// KnowledgeBaseType
        #region KnowledgeBaseType (1 method)

        /// <summary>
        /// Returns all knowledge base types.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.KnowledgeBaseTypeCollection GetAllKnowledgeBaseTypes(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllKnowledgeBaseTypes(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// KnowledgeBaseType
        #region KnowledgeBaseType (1 method)

        /// <summary>
        /// Tries to lock a knowledge base type and returns impl's boolean.
        /// </summary>
        [DebuggerNonUserCode]
        public bool LockKnowledgeBaseType(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.KnowledgeBaseType lockableObject)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.LockKnowledgeBaseType(session, lockableObject);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// KnowledgeBaseType
        #region KnowledgeBaseType (1 method)

        /// <summary>
        /// Releases a knowledge base type lock.
        /// </summary>
        [DebuggerNonUserCode]
        public bool UnlockKnowledgeBaseType(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.KnowledgeBaseType lockableObject)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.UnlockKnowledgeBaseType(session, lockableObject);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// KnowledgeBaseType
        #region WorkOrderStatus (1 method)

        /// <summary>
        /// Creates a work order status and returns impl's result.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderStatus CreateWorkOrderStatus(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.CreateWorkOrderStatus(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderStatus
        #region WorkOrderStatus (1 method)

        /// <summary>
        /// Returns all work order statuses as full objects.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderStatusCollection GetAllWorkOrderStatuses(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllWorkOrderStatuses(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderStatus
        #region WorkOrderStatus (1 method)

        /// <summary>
        /// Returns all work order status infos.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderStatusInfoCollection GetAllWorkOrderStatusInfos(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllWorkOrderStatusInfos(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderStatus
        #region WorkOrderStatus (1 method)

        /// <summary>
        /// Returns impl's collection of parent statuses.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderStatusCollection GetAllWorkOrderStatusParents(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllWorkOrderStatusParents(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderStatus
        #region WorkOrderStatus (1 method)

        /// <summary>
        /// Persists a work order status under the caller's credentials.
        /// </summary>
        [DebuggerNonUserCode]
        public void PersistWorkOrderStatus(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.PersistWorkOrderStatus(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderStatus
        #region WorkOrderStatus (1 method)

        /// <summary>
        /// Deletes a work order status. The method returns void.
        /// </summary>
        [DebuggerNonUserCode]
        public void DeleteWorkOrderStatus(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrderStatus o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeleteWorkOrderStatus(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderStatus
        #region WorkOrderStatus (1 method)

        /// <summary>
        /// Converts a WorkOrderStatusInfo into a full status.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderStatus Convert(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrderStatusInfo info)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.Convert(session, info);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderStatus
        #region WorkOrderStatus (1 method)

        /// <summary>
        /// Returns the WorkOrderStatusInfo for an untyped id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderStatusInfo GetWorkOrderStatusInfo(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetWorkOrderStatusInfo(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderStatus
        #region WorkOrderStatus (1 method)

        /// <summary>
        /// Finds statuses by name. The result is a collection, which may hold several entries or
        /// none.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderStatusCollection FindWorkOrderStatusByName(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, string name)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindWorkOrderStatusByName(session, name);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderStatus
        #region WorkOrderLifecycleState (1 method)

        /// <summary>
        /// Persists a work order lifecycle state under the caller's credentials.
        /// </summary>
        [DebuggerNonUserCode]
        public void PersistWorkOrderLifecycleState(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrderLifecycleState o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.PersistWorkOrderLifecycleState(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderLifecycleState
        #region WorkOrderLifecycleState (1 method)

        /// <summary>
        /// Loads a work order lifecycle state by untyped id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderLifecycleState GetWorkOrderLifecycleState(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetWorkOrderLifecycleState(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderLifecycleState
        #region WorkOrderLifecyclePolicy (1 method)

        /// <summary>
        /// Loads a work order lifecycle policy by untyped id. Persist and delete for these policies
        /// appear earlier in this class.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderLifecyclePolicy GetWorkOrderLifecyclePolicy(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetWorkOrderLifecyclePolicy(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderLifecyclePolicy
        #region WorkOrderLifecyclePolicy (1 method)

        /// <summary>
        /// Returns every work order lifecycle policy.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderLifecyclePolicyCollection GetAllWorkOrderLifecyclePolicies(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllWorkOrderLifecyclePolicies(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderLifecyclePolicy
        #region SkillRoutingPolicy (1 method)

        /// <summary>
        /// Loads a skill routing policy by untyped id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.SkillRoutingPolicy GetSkillRoutingPolicy(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetSkillRoutingPolicy(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// SkillRoutingPolicy
        #region WorkOrderAutoLogEntry (1 method)

        /// <summary>
        /// Returns the help desk auto log entries as a WorkOrderAutoLogEntryCollection.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderAutoLogEntryCollection GetAllAutoLogEntries(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllAutoLogEntries(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderAutoLogEntry
        #region WorkOrderAutoLogEntry (1 method)

        /// <summary>
        /// Returns the auto log entries for one work order id. The result is the more general
        /// AutoLogEntryCollection type.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.AutoLogEntryCollection GetAllWorkOrderAutoLogEntries(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, int workOrderId)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllWorkOrderAutoLogEntries(session, workOrderId);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderAutoLogEntry
        #region WorkOrderNote (1 method)

        /// <summary>
        /// Loads one work order note by untyped id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderNote GetWorkOrderNote(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetWorkOrderNote(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderNote
        #region WorkOrderNote (1 method)

        /// <summary>
        /// Loads several work order notes by id in one call.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderNoteCollection GetWorkOrderNotes(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.IdCollection ids)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetWorkOrderNotes(session, ids);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderNote
        #region WorkOrderNote (1 method)

        /// <summary>
        /// Returns the message notes that impl treats as queued. Only the session is forwarded.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderNoteCollection GetQueuedMessageNotes(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetQueuedMessageNotes(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderNote
        #region WorkOrderNoteCategory (1 method)

        /// <summary>
        /// Creates a work order note category and returns impl's result.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderNoteCategory CreateWorkOrderNoteCategory(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrderNoteCategory o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.CreateWorkOrderNoteCategory(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderNoteCategory
        #region WorkOrderNoteCategory (1 method)

        /// <summary>
        /// Persists a work order note category under the caller's credentials.
        /// </summary>
        [DebuggerNonUserCode]
        public void PersistWorkOrderNoteCategory(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrderNoteCategory o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.PersistWorkOrderNoteCategory(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderNoteCategory
        #region WorkOrderNoteCategory (1 method)

        /// <summary>
        /// Returns all work order note categories.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderNoteCategoryCollection GetAllWorkOrderNoteCategories(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllWorkOrderNoteCategories(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderNoteCategory
        #region WorkOrderNoteCategory (1 method)

        /// <summary>
        /// Loads a work order note category by untyped id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderNoteCategory GetWorkOrderNoteCategory(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetWorkOrderNoteCategory(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderNoteCategory
        #region WorkOrderNoteCategory (1 method)

        /// <summary>
        /// Converts a WorkOrderNoteCategoryInfo into a full category.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderNoteCategory Convert(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrderNoteCategoryInfo info)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.Convert(session, info);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderNoteCategory
        #region WorkOrderNoteCategory (1 method)

        /// <summary>
        /// Finds note categories by the desc string, forwarded as given.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderNoteCategoryCollection FindWorkOrderNoteCategoriesByName(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, string desc)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindWorkOrderNoteCategoriesByName(session, desc);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderNoteCategory
        #region WorkOrderNoteCategory (1 method)

        /// <summary>
        /// Returns the note category info for an untyped id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderNoteCategoryInfo GetWorkOrderNoteCategoryInfo(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetWorkOrderNoteCategoryInfo(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderNoteCategory
        #region IssueDescriptionWorkOrderNoteCategory (1 method)

        /// <summary>
        /// Returns the issue description note categories, one of three category kinds alongside
        /// technician and resolution categories.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.IssueDescriptionWorkOrderNoteCategoryCollection GetIssueDescriptionNoteCategories(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetIssueDescriptionNoteCategories(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// IssueDescriptionWorkOrderNoteCategory
        #region IssueDescriptionWorkOrderNoteCategory (1 method)

        /// <summary>
        /// Converts an IssueDescriptionWorkOrderNoteCategoryInfo into a full category.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.IssueDescriptionWorkOrderNoteCategory Convert(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.IssueDescriptionWorkOrderNoteCategoryInfo info)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.Convert(session, info);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// IssueDescriptionWorkOrderNoteCategory
        #region IssueDescriptionWorkOrderNoteCategory (1 method)

        /// <summary>
        /// Returns the issue description category info for an id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.IssueDescriptionWorkOrderNoteCategoryInfo GetIssueDescriptionNoteCategoryInfo(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetIssueDescriptionNoteCategoryInfo(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// IssueDescriptionWorkOrderNoteCategory
        #region IssueDescriptionWorkOrderNoteCategory (1 method)

        /// <summary>
        /// Loads an issue description category by id as a full object.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.IssueDescriptionWorkOrderNoteCategory GetIssueDescriptionNoteCategory(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetIssueDescriptionNoteCategory(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// IssueDescriptionWorkOrderNoteCategory
        #region IssueDescriptionWorkOrderNoteCategory (1 method)

        /// <summary>
        /// Finds issue description categories by the desc string.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.IssueDescriptionWorkOrderNoteCategoryCollection FindIssueDescriptionWorkOrderNoteCategoriesByName(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, string desc)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindIssueDescriptionWorkOrderNoteCategoriesByName(session, desc);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// IssueDescriptionWorkOrderNoteCategory
        #region IssueDescriptionWorkOrderNoteCategory (1 method)

        /// <summary>
        /// Deletes an issue description note category.
        /// </summary>
        [DebuggerNonUserCode]
        public void DeleteIssueDescriptionWorkOrderNoteCategory(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.IssueDescriptionWorkOrderNoteCategory o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeleteIssueDescriptionWorkOrderNoteCategory(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// IssueDescriptionWorkOrderNoteCategory
        #region TechnicianWorkOrderNoteCategory (1 method)

        /// <summary>
        /// Returns the technician note categories.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.TechnicianWorkOrderNoteCategoryCollection GetTechnicianNoteCategories(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetTechnicianNoteCategories(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// TechnicianWorkOrderNoteCategory
        #region TechnicianWorkOrderNoteCategory (1 method)

        /// <summary>
        /// Converts a TechnicianWorkOrderNoteCategoryInfo into a full category.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.TechnicianWorkOrderNoteCategory Convert(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.TechnicianWorkOrderNoteCategoryInfo info)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.Convert(session, info);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// TechnicianWorkOrderNoteCategory
        #region TechnicianWorkOrderNoteCategory (1 method)

        /// <summary>
        /// Returns the technician note category info for an id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.TechnicianWorkOrderNoteCategoryInfo GetTechnicianNoteCategoryInfo(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetTechnicianNoteCategoryInfo(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// TechnicianWorkOrderNoteCategory
        #region TechnicianWorkOrderNoteCategory (1 method)

        /// <summary>
        /// Loads a technician note category by id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.TechnicianWorkOrderNoteCategory GetTechnicianNoteCategory(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetTechnicianNoteCategory(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// TechnicianWorkOrderNoteCategory
        #region TechnicianWorkOrderNoteCategory (1 method)

        /// <summary>
        /// Finds technician note categories by the desc string.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.TechnicianWorkOrderNoteCategoryCollection FindTechnicianWorkOrderNoteCategoriesByName(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, string desc)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindTechnicianWorkOrderNoteCategoriesByName(session, desc);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// TechnicianWorkOrderNoteCategory
        #region TechnicianWorkOrderNoteCategory (1 method)

        /// <summary>
        /// Deletes a technician note category.
        /// </summary>
        [DebuggerNonUserCode]
        public void DeleteTechnicianWorkOrderNoteCategory(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.TechnicianWorkOrderNoteCategory o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeleteTechnicianWorkOrderNoteCategory(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// TechnicianWorkOrderNoteCategory
        #region ResolutionWorkOrderNoteCategory (1 method)

        /// <summary>
        /// Returns the resolution note categories.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.ResolutionWorkOrderNoteCategoryCollection GetResolutionNoteCategories(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetResolutionNoteCategories(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// ResolutionWorkOrderNoteCategory
        #region ResolutionWorkOrderNoteCategory (1 method)

        /// <summary>
        /// Converts a ResolutionWorkOrderNoteCategoryInfo into a full category.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.ResolutionWorkOrderNoteCategory Convert(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.ResolutionWorkOrderNoteCategoryInfo info)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.Convert(session, info);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// ResolutionWorkOrderNoteCategory
        #region ResolutionWorkOrderNoteCategory (1 method)

        /// <summary>
        /// Returns the resolution note category info for an id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.ResolutionWorkOrderNoteCategoryInfo GetResolutionNoteCategoryInfo(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetResolutionNoteCategoryInfo(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// ResolutionWorkOrderNoteCategory
        #region ResolutionWorkOrderNoteCategory (1 method)

        /// <summary>
        /// Loads a resolution note category by id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.ResolutionWorkOrderNoteCategory GetResolutionNoteCategory(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetResolutionNoteCategory(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// ResolutionWorkOrderNoteCategory
        #region ResolutionWorkOrderNoteCategory (1 method)

        /// <summary>
        /// Finds resolution note categories by the desc string.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.ResolutionWorkOrderNoteCategoryCollection FindResolutionWorkOrderNoteCategoriesByName(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, string desc)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindResolutionWorkOrderNoteCategoriesByName(session, desc);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// ResolutionWorkOrderNoteCategory
        #region ResolutionWorkOrderNoteCategory (1 method)

        /// <summary>
        /// Deletes a resolution note category. It is the last of the category delete forwarders.
        /// </summary>
        [DebuggerNonUserCode]
        public void DeleteResolutionWorkOrderNoteCategory(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.ResolutionWorkOrderNoteCategory o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeleteResolutionWorkOrderNoteCategory(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// ResolutionWorkOrderNoteCategory

        #region WorkOrderAsset (1 method)

        /// <summary>
        /// Returns the WorkOrderAssetInfo for an untyped id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderAssetInfo GetWorkOrderAssetInfo(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetWorkOrderAssetInfo(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderAsset
        #region EmailMonitorAddress (1 method)

        /// <summary>
        /// Loads an email monitor address by untyped id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.EmailMonitorAddress GetEmailMonitorAddress(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetEmailMonitorAddress(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// EmailMonitorAddress
        #region EmailMonitorAddress (1 method)

        /// <summary>
        /// Returns the EmailMonitorAddressInfo for an id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.EmailMonitorAddressInfo GetEmailMonitorAddressInfo(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetEmailMonitorAddressInfo(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// EmailMonitorAddress
        #region EmailMonitorAddress (1 method)

        /// <summary>
        /// Converts an EmailMonitorAddressInfo into a full address object.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.EmailMonitorAddress Convert(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.EmailMonitorAddressInfo info)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.Convert(session, info);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// EmailMonitorAddress
        #region EmailMonitorAddress (1 method)

        /// <summary>
        /// Persists an email monitor address under the caller's credentials.
        /// </summary>
        [DebuggerNonUserCode]
        public void PersistEmailMonitorAddress(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.EmailMonitorAddress o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.PersistEmailMonitorAddress(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// EmailMonitorAddress
        #region EmailMonitorAddress (1 method)

        /// <summary>
        /// Deletes an email monitor address.
        /// </summary>
        [DebuggerNonUserCode]
        public void DeleteEmailMonitorAddress(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.EmailMonitorAddress o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeleteEmailMonitorAddress(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// EmailMonitorAddress
        #region EmailMonitorAddress (1 method)

        /// <summary>
        /// Returns all email monitor addresses.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.EmailMonitorAddressCollection GetAllEmailMonitorAddresses(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllEmailMonitorAddresses(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// EmailMonitorAddress
        #region EmailMonitorAddress (1 method)

        /// <summary>
        /// Returns all email monitor address infos.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.EmailMonitorAddressInfoCollection GetAllEmailMonitorAddressInfos(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllEmailMonitorAddressInfos(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// EmailMonitorAddress
        #region EmailMonitorAddress (1 method)

        /// <summary>
        /// Finds monitor addresses by email address string. The result is a collection, which may
        /// hold several matches or none.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.EmailMonitorAddressCollection FindEmailMonitorAddressesByEmailAddress(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, string emailAddress)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindEmailMonitorAddressesByEmailAddress(session, emailAddress);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// EmailMonitorAddress
        #region EmailMonitorAddress (1 method)

        /// <summary>
        /// Finds monitor addresses by display name, the counterpart of the lookup by email address.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.EmailMonitorAddressCollection FindEmailMonitorAddressesByDisplayName(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, string name)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindEmailMonitorAddressesByDisplayName(session, name);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// EmailMonitorAddress
        #region EmailRequestPolicy (1 method)

        /// <summary>
        /// Loads an email request policy by untyped id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.EmailRequestPolicy GetEmailRequestPolicy(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetEmailRequestPolicy(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// EmailRequestPolicy
        #region EmailRequestPolicy (1 method)

        /// <summary>
        /// Finds email request policies by name.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.EmailRequestPolicyCollection FindEmailRequestPoliciesByName(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, string policyName)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindEmailRequestPoliciesByName(session, policyName);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// EmailRequestPolicy
        #region EmailRequestPolicy (1 method)

        /// <summary>
        /// Returns the email request policies that impl considers enabled.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.EmailRequestPolicyCollection FindAllEnabledEmailRequestPolicies(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindAllEnabledEmailRequestPolicies(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// EmailRequestPolicy

        #region MasterSchedule (1 method)

        /// <summary>
        /// Returns the master OperatingSchedule from impl.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.Administration.OperatingSchedule GetMasterSchedule(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetMasterSchedule(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// MasterSchedule
        #region Template (1 method)

        /// <summary>
        /// Returns a notification template by name, with the recipient type given as an int, unlike
        /// GetManualNotificationTemplate.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.Notification.Template GetTemplate(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, string templateName, int recipientType)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetTemplate(session, templateName, recipientType);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// Template
        #region RulesPolicy (1 method)

        /// <summary>
        /// Finds rules policies by context and name strings, both forwarded as given.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.Rules.RulesPolicyCollection FindRulesPolicies(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, string context, string name)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindRulesPolicies(session, context, name);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// RulesPolicy

        #region TaskBrowseView (1 method)

        /// <summary>
        /// Returns impl's task browse view count. Only the session is passed, so no filter
        /// parameters affect this count here.
        /// </summary>
        [DebuggerNonUserCode]
        public int GetTaskBrowseViewCount(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetTaskBrowseViewCount(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// TaskBrowseView
        #region TaskBrowseView (1 method)

        /// <summary>
        /// Returns one page of task browse views. The filter and order lists and the paging values
        /// pageSize and pageNum are forwarded unchanged, so impl alone decides whether pages count
        /// from zero or one.
        /// </summary>
        [DebuggerNonUserCode]
        public IList GetTaskBrowseViews(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, IList parameters, IList orders, int pageSize, int pageNum)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetTaskBrowseViews(session, parameters, orders, pageSize, pageNum);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// TaskBrowseView

        #region WorkOrderSchedule (1 method)

        /// <summary>
        /// Loads a work order schedule by untyped id.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderSchedule GetWorkOrderSchedule(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, object id)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetWorkOrderSchedule(session, id);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderSchedule
        #region WorkOrderSchedule (1 method)

        /// <summary>
        /// Deletes a work order schedule.
        /// </summary>
        [DebuggerNonUserCode]
        public void DeleteWorkOrderSchedule(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrderSchedule o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeleteWorkOrderSchedule(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderSchedule
        #region WorkOrderSchedule (1 method)

        /// <summary>
        /// Persists a work order schedule under the caller's credentials.
        /// </summary>
        [DebuggerNonUserCode]
        public void PersistWorkOrderSchedule(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.HelpDesk.WorkOrderSchedule o)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.PersistWorkOrderSchedule(session, o);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderSchedule
        #region WorkOrderSchedule (1 method)

        /// <summary>
        /// Returns the schedules that impl considers enabled.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.BOM.HelpDesk.WorkOrderScheduleCollection GetAllEnabledWorkOrderSchedules(BrariVan.Core.Credential.SecurityCredentials credentials, BrariVan.Core.DataAccess.DBSession session)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetAllEnabledWorkOrderSchedules(session);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion// WorkOrderSchedule

        /// <summary>
        /// Unlike the credential-taking methods, this forwards straight to impl without placing any
        /// credentials in context.
        /// </summary>
        public InstanceInformation GetInstanceInformation()
        {
            return impl.GetInstanceInformation();
        }

        /// <summary>
        /// Releases impl. Only when impl's creation strategy is Private does this wrapper call
        /// impl.OnDispose; in every other case impl is just dropped here. Setting the field to null
        /// means a second Dispose finds null and does nothing.
        /// </summary>
        public void Dispose()
        {
            if (impl != null)
            {
                // The Private check keeps this wrapper from disposing an impl whose creation
                // strategy is anything else.
                if (impl.CreationStrategyType == InstanceCreationStrategyType.Private)
                {
                    impl.OnDispose();
                }
                // After this, OnReinit, OnRegister and OnRelease do nothing. The credential-taking
                // forwarders must not be called any more, since they use impl without checking it.
                impl = null;
            }
        }

        /// <summary>
        /// Nothing to initialize, because impl already arrives through the constructor; initData is
        /// ignored.
        /// </summary>
        public void OnInit(object initData)
        {
        }

        /// <summary>
        /// Passes the reinitialization data to impl, unless Dispose has already cleared it.
        /// </summary>
        public void OnReinit(object initData)
        {
            if (impl != null)
            {
                impl.OnReinit(initData);
            }
        }

        /// <summary>
        /// Forwards registration to impl while the wrapper still holds it.
        /// </summary>
        public void OnRegister()
        {
            if (impl != null)
            {
                impl.OnRegister();
            }
        }

        /// <summary>
        /// Sends the framework's dispose notification through Dispose, so the Private-strategy
        /// check and the clearing of impl apply exactly as they do for IDisposable callers.
        /// </summary>
        public void OnDispose()
        {
            Dispose();
        }

        /// <summary>
        /// Forwards release to impl, and does nothing once impl is null. Unlike OnDispose, it
        /// neither clears impl nor checks the creation strategy, so the wrapper keeps working
        /// afterwards.
        /// </summary>
        public void OnRelease()
        {
            if (impl != null)
            {
                impl.OnRelease();
            }
        }

    }

    #endregion // HelpDeskSecure class

}
