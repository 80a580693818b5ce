/*
 * Lets a rule run only for a work order that is not completed and whose status changed since the
 * last monitoring pass, and logs the decision.
 */
using BrariVan.Core.Rules;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle
{
    public class StatusModifiedRuleExecutor : RuleExecutor
	{
		public override bool ShouldExecute(Rule rule, RuleArgs ruleArgs)
		{
			// A ruleArgs of any other type throws InvalidCastException here.
			WorkOrderLifecycleState workOrderLifecycleState = ((WorkOrderRuleArgs)ruleArgs).WorkOrderLifecycleState;

            bool doExecute = (!workOrderLifecycleState.IsCompleted &&
                workOrderLifecycleState.IsStatusModifiedSinceLastMonitor);

            Log.Debug("ShouldExecute evaluated to {0} for work order ID {1}", doExecute, workOrderLifecycleState.Id);
            return doExecute;
	    }
    }
}
