/*
 * Decides whether a rule tied to work order completion fires during a lifecycle monitor pass.
 */
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Rules;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle
{
    public class CompletedRuleExecutor : RuleExecutor
    {
        /// <summary>
        /// Fires only when the work order was completed since the last monitor pass; ruleArgs must
        /// be WorkOrderRuleArgs, or the cast throws.
        /// </summary>
        public override bool ShouldExecute(Rule rule, RuleArgs ruleArgs)
        {
            WorkOrderLifecycleState workOrderLifecycleState = ((WorkOrderRuleArgs)ruleArgs).WorkOrderLifecycleState;
            WorkOrderLifecycleConfiguration configuration = WorkOrderLifecycleMonitor.WorkOrderLifecycleConfiguration;
            bool shouldExecute = workOrderLifecycleState.IsCompletedSinceLastMonitor;

            Log.Debug("ShouldExecute evaluated to {0} for work order ID {1}", shouldExecute, workOrderLifecycleState.Id);
            return shouldExecute;
        }
    }
}
