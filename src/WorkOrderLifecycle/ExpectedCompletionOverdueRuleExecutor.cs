/*
 * Decides whether an expected-completion-overdue rule fires for a work order during a lifecycle
 * monitor pass; the pending-due executor also calls it to decide whether to hold back its own
 * alarm.
 */
using BrariVan.Core.Rules;
using BrariVan.Core.DataAccess;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle
{
    public class ExpectedCompletionOverdueRuleExecutor : RuleExecutor
    {
        public override bool ShouldExecute(Rule rule, RuleArgs ruleArgs)
        {
            WorkOrderLifecycleState workOrderLifecycleState = ((WorkOrderRuleArgs)ruleArgs).WorkOrderLifecycleState;
            WorkOrderLifecycleConfiguration configuration = WorkOrderLifecycleMonitor.WorkOrderLifecycleConfiguration;
            // Retro mode, when configured for this rule's name, fires when the policy was applied
            // on or after the last monitored date.
            bool isRetroEnabled = configuration.IsRuleRetroEnabled(rule.Name) ? (workOrderLifecycleState.PolicyAppliedDate != null) && (workOrderLifecycleState.PolicyAppliedDate >= workOrderLifecycleState.LastMonitoredDate) : false;
            // Never fires for completed work orders; otherwise an overdue alarm since the last
            // pass or retro mode is enough.
            bool shouldExecute = ( !workOrderLifecycleState.IsCompleted
                && (workOrderLifecycleState.IsExpectedCompletionOverdueAlarmSinceLastMonitor 
                    || isRetroEnabled));

            Log.Debug("ShouldExecute evaluated to {0} for work order ID {1}", shouldExecute, workOrderLifecycleState.Id);
            return shouldExecute;
        }
    }
}
