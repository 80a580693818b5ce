using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Core.BOM.ChangeManagement;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.ChangeManagement;
using BrariVan.Core.Credential;
using BrariVan.Core.DAO.ChangeManagement;
using BrariVan.Core.DAO.HelpDesk;
using BrariVan.Core.DataAccess;

namespace BrariVan.Business.ChangeManagement
{
    public static class ChangeManagementFactory
    {
        public static ChangeManagement GetInstance(SecurityCredentials credentials)
        {
            return new ChangeManagement(credentials);
        }
    }

    /// <summary>
    /// Change management: a work order that meets an enabled change management policy is put
    /// under change control by a request for change (table CHANGEREQUEST). It stays controlled
    /// until its request is cancelled.
    /// </summary>
    public class ChangeManagement : IDisposable
    {
        private readonly SecurityCredentials _credentials;

        internal ChangeManagement(SecurityCredentials credentials)
        {
            _credentials = credentials;
        }

        public bool IsChangeControlled(DBSession session, WorkOrder workOrder)
        {
            RequestForChange requestForChange;
            return IsChangeControlled(session, workOrder, out requestForChange);
        }

        public bool IsChangeControlled(DBSession session, WorkOrder workOrder, out RequestForChange requestForChange)
        {
            return IsChangeControlled(session, workOrder.Id, out requestForChange);
        }

        /// <summary>
        /// True when the work order has a request for change that was not cancelled; that request
        /// is returned (null otherwise).
        /// </summary>
        public bool IsChangeControlled(DBSession session, int workOrderId, out RequestForChange requestForChange)
        {
            requestForChange = workOrderId > 0 ? RequestForChangeDAO.Instance().FindActiveByWorkOrder(session, workOrderId) : null;
            return requestForChange != null;
        }

        /// <summary>The first enabled policy the work order meets; the argument is left as it was when none does.</summary>
        public bool TryGetPolicy(DBSession session, WorkOrder workOrder, ref ChangeManagementPolicy changeManagementPolicy)
        {
            ChangeManagementPolicy found = FindPolicy(session, workOrder);
            if (found == null)
            {
                return false;
            }
            changeManagementPolicy = found;
            return true;
        }

        /// <summary>The first enabled policy the assignment meets, or null.</summary>
        public bool TryGetPolicy(DBSession session, Assignment assignment, out ChangeManagementPolicy changeManagementPolicy)
        {
            changeManagementPolicy = FindPolicy(session, assignment);
            return changeManagementPolicy != null;
        }

        /// <summary>
        /// Puts the saved work order under change control with a new request for change, unless it
        /// already is.
        /// </summary>
        public void ApplyPolicy(DBSession session, WorkOrder workOrder, ChangeManagementPolicy changeManagementPolicy)
        {
            RequestForChange existing;
            if (IsChangeControlled(session, workOrder.Id, out existing))
            {
                return;
            }
            RequestForChange requestForChange = new RequestForChange();
            requestForChange.WorkOrderId = workOrder.Id;
            requestForChange.PolicyId = changeManagementPolicy.Id;
            requestForChange.Status = RequestForChangeStatusType.Requested;
            requestForChange.RequestedBy = String.IsNullOrEmpty(_credentials.FullName) ? _credentials.PrincipalName : _credentials.FullName;
            requestForChange.RequestedDate = DateTime.Now;
            RequestForChangeDAO.Instance().Persist(session, requestForChange);
        }

        /// <summary>
        /// Records the policy met by the work order and, when assignments are copied with an
        /// incident, by each of its assignments. True when any policy was found.
        /// </summary>
        public bool HasMatchingPolicies(DBSession session, WorkOrder workOrder, bool copyAssignments, ref ChangeManagementPoliciesByWorkOrder changeManagementPoliciesByWorkOrder)
        {
            if (changeManagementPoliciesByWorkOrder == null)
            {
                changeManagementPoliciesByWorkOrder = new ChangeManagementPoliciesByWorkOrder();
            }
            List<WorkOrder> workOrders = new List<WorkOrder> { workOrder };
            Incident incident = workOrder as Incident;
            if (copyAssignments && incident != null && incident.Id > 0)
            {
                foreach (Assignment assignment in AssignmentDAO.Instance().FindAll(session, incident.Id))
                {
                    workOrders.Add(assignment);
                }
            }

            List<ChangeManagementPolicy> policies = ChangeManagementPolicyDAO.Instance().FindEnabled(session);
            bool hasMatchingPolicies = false;
            foreach (WorkOrder candidate in workOrders)
            {
                ChangeManagementPolicy policy = FindPolicy(policies, candidate);
                if (policy != null)
                {
                    changeManagementPoliciesByWorkOrder[candidate] = policy;
                    hasMatchingPolicies = true;
                }
            }
            return hasMatchingPolicies;
        }

        /// <summary>Cancels a request that is not decided yet; the work order is then no longer change controlled.</summary>
        public void CancelRequestForChange(DBSession session, RequestForChange requestForChange)
        {
            requestForChange.Status = RequestForChangeStatusType.Cancelled;
            requestForChange.ClosedDate = DateTime.Now;
            RequestForChangeDAO.Instance().Persist(session, requestForChange);
        }

        public void Dispose()
        {
        }

        private ChangeManagementPolicy FindPolicy(DBSession session, WorkOrder workOrder)
        {
            return FindPolicy(ChangeManagementPolicyDAO.Instance().FindEnabled(session), workOrder);
        }

        private static ChangeManagementPolicy FindPolicy(IEnumerable<ChangeManagementPolicy> policies, WorkOrder workOrder)
        {
            return policies.FirstOrDefault(policy => ChangeManagementPolicyMatcher.Matches(policy, workOrder));
        }
    }
}
