/*
 * Decides whether an expected-completion-pending-due rule fires, giving way to the overdue rule
 * when both would fire in the same pass.
 */
using BrariVan.Core.Rules;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.DataAccess;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle
{
    public class ExpectedCompletionPendingDueRuleExecutor : RuleExecutor
    {
        public override bool ShouldExecute(Rule rule, RuleArgs ruleArgs)
        {
            WorkOrderLifecycleState workOrderLifecycleState = ((WorkOrderRuleArgs)ruleArgs).WorkOrderLifecycleState;
            WorkOrderLifecycleConfiguration configuration = WorkOrderLifecycleMonitor.WorkOrderLifecycleConfiguration;
            bool isRetroEnabled = configuration.IsRuleRetroEnabled(rule.Name) ? (workOrderLifecycleState.PolicyAppliedDate != null) && (workOrderLifecycleState.PolicyAppliedDate >= workOrderLifecycleState.LastMonitoredDate) : false;
            ExpectedCompletionOverdueRuleExecutor overdueRuleExecutor = new ExpectedCompletionOverdueRuleExecutor();
            bool escalatedAlreadyForOverdue = false;
            Rule overdueRule = null;
            // Looks for a sibling rule named ExpectedCompletionOverdue under the same parent; if
            // there is none, nothing is held back. Evaluating it also writes that executor's debug
            // log line.
            if( rule.Parent.Rules.TryGet("ExpectedCompletionOverdue", out overdueRule ) ){
                escalatedAlreadyForOverdue = overdueRuleExecutor.ShouldExecute(overdueRule, ruleArgs);
            }
            // For example, a work order with both alarms since the last pass fires only the
            // overdue rule, and a completed work order fires neither.
            bool shouldExecute = (!escalatedAlreadyForOverdue && !workOrderLifecycleState.IsCompleted
                && (workOrderLifecycleState.IsExpectedCompletionPendingDueAlarmSinceLastMonitor
                    || isRetroEnabled));

            Log.Debug("ShouldExecute evaluated to {0} for work order ID {1}", shouldExecute, workOrderLifecycleState.Id);
            return shouldExecute;
        }
    }
}
