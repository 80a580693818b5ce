/*
 * Computes and stores a work order's policy due date, expected completion date and their alarm
 * dates under a lifecycle policy, and chooses the work by the execution reason. Policy application
 * sets every one of these dates. An expected-completion change recomputes only that date's two
 * alarms, and only when the args flag the change. Monitoring hands the policy to the base
 * authority and tags the result with the work order ID. Every date is derived through
 * HelpDeskCalendar with the policy's operating-schedule flag, then written into the
 * IWorkOrderPolicyFields taken from either kind of rule args.
 */
using System;
using System.Linq;
using BrariVan.Core.Rules;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.Licensing;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle
{
    public class WorkOrderLifecycleContextAuthority : ContextAuthority
    {
        /// <summary>
        /// Built once per authority from the same credentials; every date offset below goes through
        /// it.
        /// </summary>
        private HelpDeskCalendar _helpDeskCalendar;

        public WorkOrderLifecycleContextAuthority(SecurityCredentials credentials)
            : base("WorkOrderLifecycle", credentials)
        {
            _helpDeskCalendar = new HelpDeskCalendar(credentials);
        }

        /// <summary>
        /// Returns null for an unknown reason, which is logged, and for an expected-completion
        /// change whose flag is false.
        /// </summary>
        public override ExecutionResult ExecutePolicy(RulesPolicy policy, RuleArgs ruleArgs)
        {
            WorkOrderLifecyclePolicy workOrderLifecyclePolicy = (WorkOrderLifecyclePolicy)policy;
            // Stays null unless one of the branches below produces a result.
            ExecutionResult executionResult = null;

            BrariVan.Core.Rules.ExecutionReason executionReason = ruleArgs.ExecutionReason;
            if (executionReason == BrariVan.Core.Rules.ExecutionReason.PolicyApplication)
            {
                executionResult = ExecutePolicyApplication(workOrderLifecyclePolicy, ruleArgs);
            }
            else if (executionReason == BrariVan.Core.Rules.ExecutionReason.Monitoring)
            {
                // Monitoring accepts only WorkOrderRuleArgs; other arg types throw
                // InvalidCastException at this cast.
                WorkOrderRuleArgs workOrderRuleArgs = (WorkOrderRuleArgs)ruleArgs;
                executionResult = ExecuteLifecycleMonitoring(policy, workOrderRuleArgs);
            }
            else if (executionReason == BrariVan.Core.Rules.ExecutionReason.ExpectedCompletionDateChanged)
            {
                if (IsExpectedCompletionDateChanged(ruleArgs))
                {
                    executionResult = ExecuteExpectedCompletionDateChanged(workOrderLifecyclePolicy, ruleArgs);
                }
            }
            else
            {
                Log.Error(
                    "Invalid execution reason while executing a policy - ExecutionReason={0}",
                    ruleArgs.ExecutionReason
                );
            }
            return executionResult;
        }

        private ExecutionResult ExecuteExpectedCompletionDateChanged(WorkOrderLifecyclePolicy policy, RuleArgs ruleArgs)
        {
            DBSession dbSession = ruleArgs.DBSession;
            IWorkOrderPolicyFields workOrderPolicyFields = GetWorkOrderPolicyFieldsFromRuleArgs(ruleArgs);

            return ExecuteExpectedCompletionDateChanged(dbSession, policy, workOrderPolicyFields);
        }

        private ExecutionResult ExecuteExpectedCompletionDateChanged(DBSession dbSession, WorkOrderLifecyclePolicy policy, IWorkOrderPolicyFields workOrderPolicyFields)
        {     
            // Only the alarms are recomputed; ExpectedCompletionDate keeps the value already in
            // the fields, so the alarms follow the changed date.
            SetExpectedCompletionDateAlarms(workOrderPolicyFields, policy);
            return new ExecutionResult(policy.Name, policy.Id, ExecutionResultType.Success, true, true)
            {
                ExecutionSubject = workOrderPolicyFields.WorkOrderId.ToString()
            };
        }

        private ExecutionResult ExecutePolicyApplication(WorkOrderLifecyclePolicy policy, RuleArgs ruleArgs)
        {
            DBSession dbSession = ruleArgs.DBSession;
            IWorkOrderPolicyFields workOrderPolicyFields = GetWorkOrderPolicyFieldsFromRuleArgs(ruleArgs);

            return ExecutePolicyApplication(dbSession, policy, workOrderPolicyFields);
        }

        private ExecutionResult ExecutePolicyApplication(DBSession dbSession, WorkOrderLifecyclePolicy policy, IWorkOrderPolicyFields workOrderPolicyFields)
        {
            // Order matters: each date is set before its alarms, because the alarm setters read
            // the date just written and clear the alarms when it is null.
            SetPolicyDueDate(workOrderPolicyFields, policy);
            SetPolicyDueDateAlarms(workOrderPolicyFields, policy);
            SetExpectedCompletionDate(workOrderPolicyFields, policy);
            SetExpectedCompletionDateAlarms(workOrderPolicyFields, policy);
            return new ExecutionResult(policy.Name, policy.Id, ExecutionResultType.Success, true, true)
            {
                ExecutionSubject = workOrderPolicyFields.WorkOrderId.ToString()
            };
        }

        private ExecutionResult ExecuteLifecycleMonitoring(RulesPolicy policy, WorkOrderRuleArgs workOrderRuleArgs)
        {
            Log.Debug("Begin work order lifecycle monitoring for work order ID {0}", workOrderRuleArgs.WorkOrderLifecycleState.Id);

            ExecutionResult executionResult = base.ExecutePolicy(policy, workOrderRuleArgs);
            // Sets the subject on the result from the base authority so the result names the
            // monitored work order.
            executionResult.ExecutionSubject = workOrderRuleArgs.WorkOrderLifecycleState.Id.ToString();

            Log.Debug("End work order lifecycle monitoring for work order ID {0}", workOrderRuleArgs.WorkOrderLifecycleState.Id);

            return executionResult;
        }

        private void SetPolicyDueDate(IWorkOrderPolicyFields workOrderPolicyFields, WorkOrderLifecyclePolicy workOrderLifecyclePolicy)
        {
            // There is no due date when the work order has no creation date or the policy leaves
            // the required time undefined; the field is then cleared, which also clears both of
            // its alarms in the next step.
            bool shouldApplyDueDate = workOrderPolicyFields.CreatedDate != null &&
                (workOrderLifecyclePolicy.RequiredTimeToResolution != WorkOrderLifecyclePolicy.RequiredTimeToResolutionNotDefined);

            if (shouldApplyDueDate)
            {
                TimeSpan timeSpan = workOrderLifecyclePolicy.RequiredTimeToResolution;
                DateTime createdDate = (DateTime)workOrderPolicyFields.CreatedDate;
                // The span is split into days, hours and minutes, and seconds are dropped.
                // Example: 1.02:30:00 becomes Add(created, 1, 2, 30, flag).
                DateTime policyDueDate = _helpDeskCalendar.Add(createdDate, timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, workOrderLifecyclePolicy.ShouldObeyOperatingSchedule);
                workOrderPolicyFields.PolicyDueDate = policyDueDate;
            }
            else
            {
                workOrderPolicyFields.PolicyDueDate = null;
            }
        }

        private void SetPolicyDueDateAlarms(IWorkOrderPolicyFields workOrderPolicyFields, WorkOrderLifecyclePolicy workOrderLifecyclePolicy)
        {
            if (workOrderPolicyFields.PolicyDueDate != null)
            {
                DateTime policyDueDate = (DateTime)workOrderPolicyFields.PolicyDueDate;
                // The pending-due alarm lies before the due date and the overdue alarm after it;
                // each is null when the policy lacks the named rule.
                workOrderPolicyFields.PolicyPendingDueAlarmDate = CalculateAlarmDate(policyDueDate, workOrderLifecyclePolicy, "PolicyPendingDue", false);
                workOrderPolicyFields.PolicyOverdueAlarmDate = CalculateAlarmDate(policyDueDate, workOrderLifecyclePolicy, "PolicyOverdue", true);
            }
            else
            {
                workOrderPolicyFields.PolicyPendingDueAlarmDate = null;
                workOrderPolicyFields.PolicyOverdueAlarmDate = null;
            }
        }

        private void SetExpectedCompletionDate(IWorkOrderPolicyFields workOrderPolicyFields, WorkOrderLifecyclePolicy workOrderLifecyclePolicy)
        {
            // Same rule as for the due date, but using the expected time to resolution.
            bool shouldApplyExpectedCompletionDate = workOrderPolicyFields.CreatedDate != null &&
                (workOrderLifecyclePolicy.ExpectedTimeToResolution != WorkOrderLifecyclePolicy.ExpectedTimeToResolutionNotDefined);

            if (shouldApplyExpectedCompletionDate)
            {
                TimeSpan timeSpan = workOrderLifecyclePolicy.ExpectedTimeToResolution;
                DateTime createdDate = (DateTime)workOrderPolicyFields.CreatedDate;
                DateTime expectedCompletionDate = _helpDeskCalendar.Add(createdDate, timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, workOrderLifecyclePolicy.ShouldObeyOperatingSchedule);
                workOrderPolicyFields.ExpectedCompletionDate = expectedCompletionDate;
            }
            else
            {
                workOrderPolicyFields.ExpectedCompletionDate = null;
            }
        }

        private void SetExpectedCompletionDateAlarms(IWorkOrderPolicyFields workOrderPolicyFields, WorkOrderLifecyclePolicy workOrderLifecyclePolicy)
        {
            // A null expected completion date clears both expected-completion alarms, so alarms
            // computed from an earlier date do not remain.
            if (workOrderPolicyFields.ExpectedCompletionDate != null)
            {
                DateTime expectedCompletionDate = (DateTime)workOrderPolicyFields.ExpectedCompletionDate;
                workOrderPolicyFields.ExpectedCompletionPendingDueAlarmDate = CalculateAlarmDate(expectedCompletionDate, workOrderLifecyclePolicy, "ExpectedCompletionPendingDue", false);
                workOrderPolicyFields.ExpectedCompletionOverdueAlarmDate = CalculateAlarmDate(expectedCompletionDate, workOrderLifecyclePolicy, "ExpectedCompletionOverdue", true);
            }
            else
            {
                workOrderPolicyFields.ExpectedCompletionPendingDueAlarmDate = null;
                workOrderPolicyFields.ExpectedCompletionOverdueAlarmDate = null;
            }
        }

        /// <summary>
        /// isAlarmAfterFromDate selects the direction: true adds the offset to the date and false
        /// subtracts it. Both calendar calls honor the policy's operating-schedule flag.
        /// </summary>
        private DateTime? CalculateAlarmDate(DateTime alarmOffsetFromDate, WorkOrderLifecyclePolicy policy, string alarmRuleName, bool isAlarmAfterFromDate)
        {
            DateTime? alarmDate = null;

            // An alarm exists only when the policy holds a rule with this name; otherwise the
            // result is null.
            if (policy.Rules.Contains(alarmRuleName))
            {
                Rule alarmRule = policy.Rules.Get(alarmRuleName);
                TimeSpan alarmOffset = new TimeSpan();
                // The offset comes from the rule's AlarmOffset property in TimeSpan text form;
                // TimeSpan.Parse throws FormatException on text it cannot read.
                alarmOffset = TimeSpan.Parse(alarmRule.Properties.GetPropertyValue("AlarmOffset"));

                // Example: an offset of 02:00:00 with due date D gives Add(D, 0, 2, 0, flag) for
                // an overdue alarm and Subtract(D, 0, 2, 0, flag) for a pending-due alarm.
                if (isAlarmAfterFromDate)
                {
                    alarmDate = _helpDeskCalendar.Add(alarmOffsetFromDate, alarmOffset.Days, alarmOffset.Hours, alarmOffset.Minutes, policy.ShouldObeyOperatingSchedule);
                }
                else
                {
                    alarmDate = _helpDeskCalendar.Subtract(alarmOffsetFromDate, alarmOffset.Days, alarmOffset.Hours, alarmOffset.Minutes, policy.ShouldObeyOperatingSchedule);
                }
            }

            return alarmDate;
        }

        private static IWorkOrderPolicyFields GetWorkOrderPolicyFieldsFromRuleArgs(RuleArgs ruleArgs)
        {
            IWorkOrderPolicyFields workOrderPolicyFields;
            // WorkOrderRuleArgs carry a whole work order, whose policy-field wrapper is used. Any
            // other args must be WorkOrderPolicyFieldsRuleArgs, or the cast throws
            // InvalidCastException.
            if (ruleArgs is WorkOrderRuleArgs)
            {
                WorkOrderRuleArgs workOrderRuleArgs = (WorkOrderRuleArgs)ruleArgs;
                workOrderPolicyFields = workOrderRuleArgs.WorkOrder.WorkOrderPolicyFieldsWrapper;
            }
            else
            {
                WorkOrderPolicyFieldsRuleArgs workOrderPolicyFieldsRuleArgs = (WorkOrderPolicyFieldsRuleArgs)ruleArgs;
                workOrderPolicyFields = workOrderPolicyFieldsRuleArgs.WorkOrderPolicyFields;
            }
            return workOrderPolicyFields;
        }

        private static bool IsExpectedCompletionDateChanged(RuleArgs ruleArgs)
        {
            bool isExpectedCompletionDateChanged = false;
            // Reads the change flag from whichever of the two arg types was passed, with the same
            // cast rule as above.
            if (ruleArgs is WorkOrderRuleArgs)
            {
                WorkOrderRuleArgs workOrderRuleArgs = (WorkOrderRuleArgs)ruleArgs;
                isExpectedCompletionDateChanged = workOrderRuleArgs.IsExpectedCompletionDateChanged;
            }
            else
            {
                WorkOrderPolicyFieldsRuleArgs workOrderPolicyFieldsRuleArgs = (WorkOrderPolicyFieldsRuleArgs)ruleArgs;
                isExpectedCompletionDateChanged = workOrderPolicyFieldsRuleArgs.IsExpectedCompletionDateChanged;
            }
            return isExpectedCompletionDateChanged;
        }   
    }
}
