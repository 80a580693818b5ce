/*
 * Drives a work order's lifecycle policy through the rules engine for three events: periodic
 * monitoring, a change in the fields that select the policy, and a change of expected completion
 * date. Each event builds rule args with the matching ExecutionReason and runs the policy by ID
 * under the WorkOrderLifecycle context, using a fresh Rules instance from RulesFactory. Monitoring
 * also records PolicyDue and ExpectedCompletion events in the lifecycle state, and releases the
 * work order lock when the args report one was taken. A criteria change first looks up the
 * matching policy and rewrites the stored policy fields only when the match differs.
 */
using System;
using System.Collections.Generic;
using BrariVan.Utility.Common.Logging;
using BrariVan.Core.Rules;
using BrariVan.Core.DataAccess;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.DAO.HelpDesk;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle
{
    public class WorkOrderLifecycleManager
    {
        /// <summary>
        /// Returns null without any work when the state has no policy ID.
        /// </summary>
        public BrariVan.Core.Rules.ExecutionResult MonitorLifecycle(DBSession dbSession, WorkOrderLifecycleState workOrderLifecycleState)
        {
            BrariVan.Utility.Common.Logging.Log.Debug("Begin work order lifecycle monitoring for work order ID {0}", workOrderLifecycleState.Id);
            BrariVan.Core.Rules.ExecutionResult executionResult = null;
            if (workOrderLifecycleState.PolicyId.HasValue)
            {
                // The args carry the lifecycle state and report through WasWorkOrderLocked whether
                // the work order got locked during the run.
                WorkOrderRuleArgs workOrderRuleArgs = new WorkOrderRuleArgs(dbSession, ExecutionReason.Monitoring, workOrderLifecycleState);
                try
                {                
                    // Rules run before the events are evaluated; the finally block releases a lock
                    // taken during either step even if one of them throws.
                    executionResult = ExecuteLifecycleMonitoringRules(dbSession, workOrderRuleArgs);
                    EvaluateInfractionEvents(workOrderLifecycleState);
                }
                finally
                {
                    if (workOrderRuleArgs.WasWorkOrderLocked)
                    {
                        ReleaseWorkOrderLock(dbSession, workOrderRuleArgs.WorkOrder);
                    }
                }
                BrariVan.Utility.Common.Logging.Log.Debug("End work order lifecycle monitoring for work order ID {0}", workOrderLifecycleState.Id);
            }

            return executionResult;
        }

        /// <summary>
        /// Overload that works on the work order's policy-field wrapper, so all changes land on
        /// that wrapper.
        /// </summary>
        public void HandlePolicyMatchingCriteriaChanged(DBSession dbSession, WorkOrder workOrder)
        {
            IWorkOrderPolicyFields workOrderPolicyFields = workOrder.WorkOrderPolicyFieldsWrapper;
            HandlePolicyMatchingCriteriaChanged(dbSession, workOrderPolicyFields);
        }

        public void HandlePolicyMatchingCriteriaChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields)
        {
            RulesPolicy matchingPolicy = null;

            // The lookup's Rules instance is disposed before the policy is applied; ExecutePolicy
            // takes a second one.
            using (Rules rules = RulesFactory.GetInstance(dbSession.Credentials))
            {
                PolicyQuery policyQuery = workOrderPolicyFields.GetPolicyQuery();
                // A null match is handled below as the work order no longer having a policy.
                rules.TryGetPolicy(dbSession, "WorkOrderLifecycle", policyQuery, out matchingPolicy);
            }

            // Nothing is written when the stored ID and the match agree, so running again with
            // unchanged criteria leaves the dates untouched.
            if (HasPolicyChanged(workOrderPolicyFields.PolicyId, matchingPolicy))
            {
                if (matchingPolicy == null)
                {
                    // Clears the policy ID, both names, the policy due date and all four alarm
                    // dates.
                    workOrderPolicyFields.PolicyId = null;
                    workOrderPolicyFields.WorkOrderLifecyclePolicyName = null;
                    workOrderPolicyFields.SLAName = null;
                    workOrderPolicyFields.PolicyDueDate = null;
                    workOrderPolicyFields.PolicyPendingDueAlarmDate = null;
                    workOrderPolicyFields.PolicyOverdueAlarmDate = null;
                    workOrderPolicyFields.ExpectedCompletionPendingDueAlarmDate = null;
                    workOrderPolicyFields.ExpectedCompletionOverdueAlarmDate = null;
                }
                else
                {
                    workOrderPolicyFields.PolicyId = matchingPolicy.Id;
                    WorkOrderLifecyclePolicy workOrderLifecyclePolicy = (WorkOrderLifecyclePolicy)matchingPolicy;
                    workOrderPolicyFields.WorkOrderLifecyclePolicyName = workOrderLifecyclePolicy.Name;
                    // When the policy has no agreement or identifier name, SLAName is cleared, so
                    // an agreement of the previous policy does not stay.
                    if ((workOrderLifecyclePolicy.ServiceLevelAgreement != null) && (workOrderLifecyclePolicy.ServiceLevelAgreement.IdentifierName != null))
                    {
                        workOrderPolicyFields.SLAName = workOrderLifecyclePolicy.ServiceLevelAgreement.IdentifierName;
                    }
                    else
                    {
                        workOrderPolicyFields.SLAName = null;
                    }
                    // Applies the new policy with the PolicyApplication reason; this needs
                    // PolicyId set above, because ExecutePolicyApplication reads PolicyId.Value.
                    WorkOrderPolicyFieldsRuleArgs workOrderPolicyFieldsRuleArgs = new WorkOrderPolicyFieldsRuleArgs(dbSession, ExecutionReason.PolicyApplication, workOrderPolicyFields);
                    ExecutePolicyApplication(dbSession, workOrderPolicyFieldsRuleArgs);
                }
            }
        }

        public void HandleExpectedCompletionDateChanged(DBSession dbSession, WorkOrder workOrder)
        {
            IWorkOrderPolicyFields workOrderPolicyFields = workOrder.WorkOrderPolicyFieldsWrapper;

            HandleExpectedCompletionDateChanged(dbSession, workOrderPolicyFields);
        }

        public void HandleExpectedCompletionDateChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields)
        {
            // Without a stored policy there is nothing to recalculate, and PolicyId.Value below
            // would throw.
            if (workOrderPolicyFields.PolicyId.HasValue)
            {
                WorkOrderPolicyFieldsRuleArgs workOrderPolicyFieldsRuleArgs = new WorkOrderPolicyFieldsRuleArgs(dbSession, ExecutionReason.ExpectedCompletionDateChanged, workOrderPolicyFields);
                // WorkOrderLifecycleContextAuthority.ExecutePolicy skips the expected-completion
                // branch unless this flag is true.
                workOrderPolicyFieldsRuleArgs.IsExpectedCompletionDateChanged = true;
                ExecuteExpectedCompletionDateChanged(dbSession, workOrderPolicyFieldsRuleArgs);
            }
        }

        private BrariVan.Core.Rules.ExecutionResult ExecuteLifecycleMonitoringRules(DBSession dbSession, WorkOrderRuleArgs workOrderRuleArgs)
        {
            WorkOrderLifecycleState workOrderLifecycleState = workOrderRuleArgs.WorkOrderLifecycleState;
            // Value is safe here because MonitorLifecycle calls this only after checking
            // PolicyId.HasValue.
            int policyId = workOrderLifecycleState.PolicyId.Value;
        
            BrariVan.Core.Rules.ExecutionResult executionResult = ExecutePolicy(dbSession, policyId, workOrderRuleArgs);

            return executionResult;
        }

        private BrariVan.Core.Rules.ExecutionResult ExecutePolicyApplication(DBSession dbSession, WorkOrderRuleArgs workOrderRuleArgs)
        {
            WorkOrder workOrder = workOrderRuleArgs.WorkOrder;
            int policyId = workOrder.PolicyId.Value;

            BrariVan.Core.Rules.ExecutionResult executionResult = ExecutePolicy(dbSession, policyId, workOrderRuleArgs);

            return executionResult;
        }

        /// <summary>
        /// Runs the newly assigned policy; HandlePolicyMatchingCriteriaChanged does not use the
        /// returned result.
        /// </summary>
        private BrariVan.Core.Rules.ExecutionResult ExecutePolicyApplication(DBSession dbSession, WorkOrderPolicyFieldsRuleArgs workOrderPolicyFieldsRuleArgs)
        {
            IWorkOrderPolicyFields workOrderPolicyFields = workOrderPolicyFieldsRuleArgs.WorkOrderPolicyFields;
            int policyId = workOrderPolicyFields.PolicyId.Value;

            BrariVan.Core.Rules.ExecutionResult executionResult = ExecutePolicy(dbSession, policyId, workOrderPolicyFieldsRuleArgs);

            return executionResult;
        }

        /// <summary>
        /// Runs the stored policy with args flagged as an expected-completion change; the public
        /// caller discards the returned result.
        /// </summary>
        private BrariVan.Core.Rules.ExecutionResult ExecuteExpectedCompletionDateChanged(DBSession dbSession, WorkOrderPolicyFieldsRuleArgs workOrderPolicyFieldsRuleArgs)
        {
            IWorkOrderPolicyFields workOrderPolicyFields = workOrderPolicyFieldsRuleArgs.WorkOrderPolicyFields;
            int policyId = workOrderPolicyFields.PolicyId.Value;

            BrariVan.Core.Rules.ExecutionResult executionResult = ExecutePolicy(dbSession, policyId, workOrderPolicyFieldsRuleArgs);

            return executionResult;
        }

        private BrariVan.Core.Rules.ExecutionResult ExecutePolicy(DBSession dbSession, int policyId, RuleArgs ruleArgs)
        {
            Log.Debug("Executing policy: Policy ID={0}", policyId);

            BrariVan.Core.Rules.ExecutionResult executionResult = null;

            // Each call takes its own Rules instance and disposes it when leaving the using block.
            using (Rules rules = RulesFactory.GetInstance(dbSession.Credentials))
            {
                executionResult = rules.ExecutePolicy("WorkOrderLifecycle", policyId, ruleArgs);
            }

            Log.Debug("Finished executing policy: Policy ID={0}", policyId);
            return executionResult;
        }

        private void EvaluateInfractionEvents(WorkOrderLifecycleState workOrderLifecycleState)
        {

            // A PolicyDue event is added when the due date passed since the last monitor and the
            // work order was not completed by then. Example: with a due time of 10:00, completion
            // at 11:00 or no completion gives an event, while completion at 09:00 gives none.
            if (workOrderLifecycleState.IsPolicyDueSinceLastMonitor && ((workOrderLifecycleState.CompletedStatusDate == null) || (workOrderLifecycleState.CompletedStatusDate > workOrderLifecycleState.PolicyDueDate)))
            {
                // The stored date is converted to local time for the event.
                DateTime dateOccurred = ((DateTime)workOrderLifecycleState.PolicyDueDate).ToLocalTime();
                WorkOrderEvent policyDueWorkOrderEvent = new WorkOrderEvent(WorkOrderEventType.PolicyDue, dateOccurred);
                workOrderLifecycleState.WorkOrderEvents.Add(policyDueWorkOrderEvent);
            }
            // Same test, against the expected completion date.
            if (workOrderLifecycleState.IsExpectedCompletionSinceLastMonitor && ((workOrderLifecycleState.CompletedStatusDate == null) || (workOrderLifecycleState.CompletedStatusDate > workOrderLifecycleState.ExpectedCompletionDate)))
            {
                DateTime dateOccurred = ((DateTime)workOrderLifecycleState.ExpectedCompletionDate).ToLocalTime();
                WorkOrderEvent expectedCompletionWorkOrderEvent = new WorkOrderEvent(WorkOrderEventType.ExpectedCompletion, dateOccurred);
                workOrderLifecycleState.WorkOrderEvents.Add(expectedCompletionWorkOrderEvent);
            }
        }

        private void ReleaseWorkOrderLock(DBSession dbSession, WorkOrder workOrder)
        {
            BrariVan.Core.DAO.HelpDesk.WorkOrderDAO workOrderDAO = BrariVan.Core.DAO.HelpDesk.WorkOrderDAO.Instance();
            // A failed unlock is only logged here, not raised.
            bool unlocked = workOrderDAO.Unlock(dbSession, workOrder);
            if (!unlocked)
            {
                Log.Error("Failed to unlock work order ID {0}.", workOrder.Id);
            }
        }

        /// <summary>
        ///     Determines whether [has policy changed] [the specified rules policy id].
        /// </summary>
        /// <param name="rulesPolicyId">The rules policy id.</param>
        /// <param name="matchingPolicy">The matching policy.</param>
        private bool HasPolicyChanged(int? rulesPolicyId, RulesPolicy matchingPolicy)
        {
            // Starts as changed; only the two matching cases below clear it.
            bool hasChanged = true;

            // Example: stored null with no match gives false, and stored 5 with match 5 gives
            // false. Stored 5 with no match, stored null with match 7, or stored 5 with match 7
            // all give true.
            if (!rulesPolicyId.HasValue && (matchingPolicy == null))
            {
                hasChanged = false;
            }
            else if (rulesPolicyId.HasValue && (matchingPolicy != null))
            {
                int? value = rulesPolicyId;
                int id = matchingPolicy.Id;
                if ((value.GetValueOrDefault() == id) && value.HasValue)
                {
                    hasChanged = false;
                }
            }

            return hasChanged;
        }
    }
}
