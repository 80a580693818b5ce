using System;
using System.Linq;
using BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Credential;
using BrariVan.Core.DAO.Administration;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Rules;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
    /// <summary>
    /// Rule context for skill routing policies; it decides whether a policy's technician is
    /// assigned to the work order.
    /// </summary>
    public class SkillRoutingContextAuthority : ContextAuthority
    {
        public const string SkillRoutingContext = "SkillRouting";

        public SkillRoutingContextAuthority(SecurityCredentials credentials) :
            base(SkillRoutingContext, credentials)
        {}

        public override ExecutionResult ExecutePolicy(RulesPolicy policy, RuleArgs ruleArgs)
        {
            // The cast throws if a policy of any other type is routed to this context.
            SkillRoutingPolicy skillRoutingPolicy = (SkillRoutingPolicy)policy;
            IWorkOrderPolicyFields workOrderPolicyFields = GetWorkOrderPolicyFieldsFromRuleArgs(ruleArgs);
            DBSession daoSession = ruleArgs.DBSession;

            ExecutionResult executionResult = new ExecutionResult(skillRoutingPolicy.Name, skillRoutingPolicy.Id, ExecutionResultType.Policy);
            executionResult.WasExecuted = true;
            TechnicianInfo skillRoutingTechnician;
            bool shouldApplySkillRoutingPolicy = ShouldApplySkillRoutingPolicy(daoSession, skillRoutingPolicy, workOrderPolicyFields.HasSkillRoutingExecuted, workOrderPolicyFields.CanSkillRoutingAutoApply, workOrderPolicyFields.IsWorkOrderNewAndUnsaved, out skillRoutingTechnician);

            if (shouldApplySkillRoutingPolicy)
            {
                //Apply Skill Routing:
                //Update current active work order with the selected assigned technician info and settings.
                //Update skill routing result.
                workOrderPolicyFields.AssignedTechnician = skillRoutingTechnician;
            }
            // Runs even when the policy was not applied, so the policy and the resolved
            // technician, which may be null, are always recorded on the work order.
            workOrderPolicyFields.SetSkillRoutingPolicy(skillRoutingPolicy, skillRoutingTechnician);
            //Executed policy successfully
            executionResult.WasSuccess = true;

            return executionResult;
        }

        /// <summary>
        /// Determines whether the given skill routing policy should be applied to the given work order.
        /// </summary>
        /// <param name="skillRoutingPolicy">Skill routing policy to be applied.</param>
        /// <param name="skillRoutingTechnician">If policy should be applied, this outputs the resolved skill routing Technician.</param>
        /// <returns>True if the policy should be applied; otherwise false.</returns>
        public static bool ShouldApplySkillRoutingPolicy(DBSession dbSession, SkillRoutingPolicy skillRoutingPolicy, bool hasSkillRoutingExecuted, bool canSkillRoutingAutoApply, bool isWorkOrderNewAndUnsaved, out TechnicianInfo skillRoutingTechnician)
        {
            bool shouldApplySkillRoutingPolicy = false;
            skillRoutingTechnician = null;
            try
            {
                //Verify skill routing technician still exists
                skillRoutingTechnician = TechnicianDAO.Instance().RetrieveInfo(dbSession, skillRoutingPolicy.TechnicianId.Value);

                //Case A) Multi-save situation: work order has already been saved with routing policy.
                // - IsNewWorkOrderUnsaved = false, doRoutingPolicyExecuted = true
                // - Whether routing policy should be applied depends on auto-apply setting.
                if (hasSkillRoutingExecuted && !isWorkOrderNewAndUnsaved)
                {
                    //Abide by auto-apply setting.
                    if (canSkillRoutingAutoApply)
                    {
                        shouldApplySkillRoutingPolicy = true;
                    }
                }
                //Case B) New work order being saved with routing policy (even if we are doing multiple save/updates in creation mode).
                // - IsNewWorkOrderUnsaved = true, doRoutingPolicyExecuted = doesn't matter
                else if(isWorkOrderNewAndUnsaved)
                {
                    shouldApplySkillRoutingPolicy = true;
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "Cannot retrieve designated technician for skill routing policy {0}.", skillRoutingPolicy.Name);
                skillRoutingTechnician = null;
                shouldApplySkillRoutingPolicy = false;
            }

            return shouldApplySkillRoutingPolicy;
        }

        /// <summary>
        /// Any args that are not WorkOrderRuleArgs must be WorkOrderPolicyFieldsRuleArgs, or the
        /// cast throws InvalidCastException.
        /// </summary>
        private static IWorkOrderPolicyFields GetWorkOrderPolicyFieldsFromRuleArgs(RuleArgs ruleArgs)
        {
            IWorkOrderPolicyFields workOrderPolicyFields;

            //Get policy fields from ruleargs passed to us.
            if (ruleArgs is WorkOrderRuleArgs)
            {
                WorkOrderRuleArgs workOrderRuleArgs = (WorkOrderRuleArgs)ruleArgs;
                WorkOrder workOrder = workOrderRuleArgs.WorkOrder;
                workOrderPolicyFields = workOrder.WorkOrderPolicyFieldsWrapper;
            }
            else
            {
                WorkOrderPolicyFieldsRuleArgs workOrderPolicyFieldsWrapperRuleArgs = (WorkOrderPolicyFieldsRuleArgs)ruleArgs;
                workOrderPolicyFields = workOrderPolicyFieldsWrapperRuleArgs.WorkOrderPolicyFields;
            }

            return workOrderPolicyFields;
        }
    }
}
