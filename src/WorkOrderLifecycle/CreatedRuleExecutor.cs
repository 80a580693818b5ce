/*
 * Decides whether a creation or assignment rule fires for a work order during a lifecycle monitor
 * pass.
 */
using BrariVan.Core.Rules;
using BrariVan.Core.DataAccess;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle
{
    public class CreatedRuleExecutor : RuleExecutor
    {
        public override bool ShouldExecute(Rule rule, RuleArgs ruleArgs)
        {
            WorkOrderLifecycleState workOrderLifecycleState = ((WorkOrderRuleArgs)ruleArgs).WorkOrderLifecycleState;
            WorkOrderLifecycleConfiguration configuration = WorkOrderLifecycleMonitor.WorkOrderLifecycleConfiguration;
            // Retro mode counts only when it is configured for this rule's name, and then fires
            // when the policy was applied on or after the last monitored date.
            bool isRetroEnabled = configuration.IsRuleRetroEnabled(rule.Name) ? (workOrderLifecycleState.PolicyAppliedDate != null) && (workOrderLifecycleState.PolicyAppliedDate >= workOrderLifecycleState.LastMonitoredDate) : false;
            // Completed work orders never fire; otherwise creation since the last pass, assignment
            // since the last pass, or retro mode is enough.
            bool shouldExecute = (!workOrderLifecycleState.IsCompleted
                                    && (workOrderLifecycleState.IsCreatedSinceLastMonitor
                                        || workOrderLifecycleState.IsAssignedSinceLastMonitor
                                        || isRetroEnabled));

            Log.Debug("ShouldExecute evaluated to {0} for work order ID {1}", shouldExecute, workOrderLifecycleState.Id);
            return shouldExecute;
        }

    }
}
