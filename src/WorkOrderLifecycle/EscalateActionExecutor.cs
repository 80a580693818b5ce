/*
 * Escalates a work order by reassigning it from its assigned technician to that technician's
 * escalation technician. Execute takes a lock only when the work order is not already marked
 * locked, and it escalates only while the lock is held. Escalate saves the reassignment and
 * commits the session. It then writes a system log entry and records an Escalated event on the
 * lifecycle state.
 */
using System;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Rules;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.BOM.SystemLog;
using BrariVan.Core.SystemLog;
using BrariVan.Core.SystemNotification;
using BrariVan.Utility.Common.Logging;
using BrariVan.Core.DAO.HelpDesk;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle
{
    public class EscalateActionExecutor : ActionExecutor
    {
        /// <summary>
        /// The result counts as success whenever the lock is held, even when Escalate skips the
        /// change and only logs a warning about a missing technician.
        /// </summary>
        public override ExecutionResult Execute(Core.BOM.Rules.Action action, RuleArgs ruleArgs)
        {
            WorkOrderRuleArgs workOrderRuleArgs = (WorkOrderRuleArgs)ruleArgs;
            Log.Debug("Begin action execution work order ID {0}", workOrderRuleArgs.WorkOrderLifecycleState.Id);

            ExecutionResult executionResult = new ExecutionResult(action.Name, action.Id, ExecutionResultType.Action);
            executionResult.WasExecuted = true;
            WorkOrder workOrder = workOrderRuleArgs.WorkOrder;

            // Attempt to lock
            bool readOnly;
            // WasLocked is kept on the work order, so a later action on the same object reuses the
            // lock instead of locking again.
            if (!workOrder.WasLocked)
            {
                WorkOrderDAO workOrderDAO = WorkOrderDAO.Instance();
                workOrder.WasLocked = workOrderDAO.Lock(ruleArgs.DBSession, workOrder.Id, out readOnly);
            }

            if (workOrder.WasLocked)
            {
                Log.Debug("Successfully obtained lock for Work order id {0}. Starting to perform escalation.", workOrder.Id);
                // Escalate
                Escalate(workOrderRuleArgs, action.Parent);
                executionResult.WasSuccess = true;
            }
            else
            {
                // We were unable to obtain the lock, so nothing will happen
                executionResult.WasSuccess = false;
                Log.Warn("Could not perform escalation on work order id {0} because it was locked.", workOrder.Id);
            }

            Log.Debug("End action execution on work order ID {0}.", workOrderRuleArgs.WorkOrderLifecycleState.Id);
            return executionResult;
        }

        private void Escalate(WorkOrderRuleArgs workOrderRuleArgs, Rule rule)
        {
            WorkOrder workOrder = workOrderRuleArgs.WorkOrder;
            if (IsAssignedTechnicianDefined(workOrder))
            {
                // The assigned technician is checked on the work order, but the escalation target
                // is read from the technician object on the rule args.
                if (IsEscalationTechnicianDefined(workOrderRuleArgs.AssignedTechnician))
                {
                    TechnicianInfo escalationTechnicianInfo = workOrderRuleArgs.AssignedTechnician.EscalationInfo.Technician;
                    workOrder.AssignedTechnician = escalationTechnicianInfo;
                    DBSession dbSession = workOrderRuleArgs.DBSession;
                    Core.Credential.SecurityCredentials credentials =  dbSession.Credentials;

                    //Required: Save workorder for escalated work order
                    using (HelpDesk helpDesk = HelpDeskFactory.GetInstance(credentials))
                    { 
                        // Persisted through a help desk instance that is disposed right after,
                        // then committed before anything is logged.
                        helpDesk.PersistWorkOrder(dbSession, workOrder); 
                    }

                    dbSession.SaveChanges();

                    //Post-requirement: Log as workorder event
                    LogEscalation(dbSession, rule, workOrder, workOrderRuleArgs.AssignedTechnician);
                    // Stamped with local time and added to the lifecycle state carried on the rule
                    // args.
                    WorkOrderEvent workOrderEvent = new WorkOrderEvent(WorkOrderEventType.Escalated, DateTime.Now);
                    workOrderRuleArgs.WorkOrderLifecycleState.WorkOrderEvents.Add(workOrderEvent);
                }
                else
                {
                    Log.Warn("Could not perform escalation for work order ID {0} because the escalation technicinan was not specified for the assigned technician {1}", workOrder.Id, workOrderRuleArgs.AssignedTechnician.Name);
                }
            }
            else
            {
                Log.Warn("Could not perform escalation for work order ID {0} because the assigned technician was not specified or could not be loaded.", workOrder.Id);
            }
        }

        /// <summary>
        /// False for a missing technician, a null name, or a name made only of whitespace.
        /// </summary>
        private bool IsAssignedTechnicianDefined(WorkOrder workOrder)
        {
            bool isAssignedTechnicianDefined = workOrder.AssignedTechnician != null
                && workOrder.AssignedTechnician.Name != null
                && workOrder.AssignedTechnician.Name.Trim() != String.Empty;
            return isAssignedTechnicianDefined;
        }

        /// <summary>
        /// Applies the same blank-name test to the escalation technician; a null EscalationInfo
        /// also counts as undefined.
        /// </summary>
        private bool IsEscalationTechnicianDefined(Technician assignedTechnicianInfo)
        {
            bool isEscaltionTechnicianDefined = assignedTechnicianInfo.EscalationInfo != null
                && assignedTechnicianInfo.EscalationInfo.Technician != null
                && assignedTechnicianInfo.EscalationInfo.Technician.Name != null
                && assignedTechnicianInfo.EscalationInfo.Technician.Name.Trim() != String.Empty;
            return isEscaltionTechnicianDefined;
        }

        private void LogEscalation(DBSession dbSession, Rule rule, WorkOrder workOrder, Technician assignedTechnicianInfo)
        {
            Template template = HelpDeskNotifier.GetTemplate(dbSession, rule.Name, RecipientType.AssignedTechnician);
            // Reads the new technician from the work order and the original one from the rule
            // args, so this must run after the reassignment.
            Log.Debug("Work Order escalated. Work Order ID: {0} Policy Name: {1} Event: {2} Original Technician: {3} Escalated to: {4}", workOrder.Id, rule.Parent.Name, template.LocalizedName, assignedTechnicianInfo.Name, workOrder.AssignedTechnician.Name);
            SystemLogHelper.Create(Context.FromHelpDesk, EventType.Information, 6829, workOrder.Id.ToString(), rule.Parent.Name, template.LocalizedName, assignedTechnicianInfo.Name, workOrder.AssignedTechnician.Name);
        }
    }
}
