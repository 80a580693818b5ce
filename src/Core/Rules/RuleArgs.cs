using System;
using System.Collections.Generic;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.DataAccess;
using BrariVan.Utility.Common.Logging;
using TechnicianDAO = BrariVan.Core.DAO.Administration.TechnicianDAO;
using WorkOrderDAO = BrariVan.Core.DAO.HelpDesk.WorkOrderDAO;

namespace BrariVan.Core.Rules
{
    public enum ExecutionReason
    {
        NotSet,
        PolicyApplication,
        Monitoring,
        ExpectedCompletionDateChanged,
        ContextSpecific
    }

    public enum ExecutionResultType
    {
        Success,
        Policy,
        Rule,
        Action
    }

    /// <summary>
    /// What ran: a policy, rule or action (Name) and whether it ran and succeeded. The engine
    /// adds the results of the rules that fired, and theirs of their actions, as ChildResults.
    /// </summary>
    public class ExecutionResult
    {
        public ExecutionResult(string name, int id, ExecutionResultType executionResultType)
            : this(name, id, executionResultType, false, false)
        {
        }

        public ExecutionResult(string name, int id, ExecutionResultType executionResultType, bool wasExecuted, bool wasSuccess)
        {
            Name = name;
            WasExecuted = wasExecuted;
            WasSuccess = wasSuccess;
            ChildResults = new List<ExecutionResult>();
        }

        public string Name { get; private set; }

        public bool WasExecuted { get; set; }

        public bool WasSuccess { get; set; }

        public string ExecutionSubject { get; set; }

        public List<ExecutionResult> ChildResults { get; private set; }
    }

    /// <summary>
    /// The arguments passed unchanged to every rule and action executor of one policy execution.
    /// </summary>
    public class RuleArgs
    {
        public RuleArgs(DBSession dbSession, ExecutionReason executionReason)
        {
            DBSession = dbSession;
            ExecutionReason = executionReason;
        }

        public DBSession DBSession { get; private set; }

        public ExecutionReason ExecutionReason { get; private set; }
    }

    /// <summary>
    /// Arguments of lifecycle monitoring for one work order. The work order and its assigned
    /// technician are loaded on first use and then kept, so every action of the pass sees the
    /// same instances (and the technician as it was before any escalation).
    /// </summary>
    public class WorkOrderRuleArgs : RuleArgs
    {
        private WorkOrder _workOrder;
        private Technician _assignedTechnician;
        private bool _isAssignedTechnicianLoaded;

        public WorkOrderRuleArgs(DBSession dbSession, ExecutionReason executionReason, WorkOrderLifecycleState workOrderLifecycleState)
            : base(dbSession, executionReason)
        {
            WorkOrderLifecycleState = workOrderLifecycleState;
        }

        public WorkOrderLifecycleState WorkOrderLifecycleState { get; private set; }

        public WorkOrder WorkOrder
        {
            get
            {
                if (_workOrder == null)
                {
                    _workOrder = WorkOrderDAO.Instance().Retrieve(DBSession, WorkOrderLifecycleState.Id);
                }
                return _workOrder;
            }
        }

        /// <summary>
        /// The full technician record of the work order's assigned technician, or null when none
        /// is assigned or no technician of that name exists.
        /// </summary>
        public Technician AssignedTechnician
        {
            get
            {
                if (!_isAssignedTechnicianLoaded)
                {
                    TechnicianInfo technicianInfo = WorkOrder.AssignedTechnician;
                    if (technicianInfo != null && !String.IsNullOrWhiteSpace(technicianInfo.Name))
                    {
                        try
                        {
                            _assignedTechnician = TechnicianDAO.Instance().GetByName(DBSession, technicianInfo.Name);
                        }
                        catch (ObjectNotFoundException ex)
                        {
                            Log.Warn(ex, "The technician {0} assigned to work order ID {1} was not found.", technicianInfo.Name, WorkOrderLifecycleState.Id);
                        }
                    }
                    _isAssignedTechnicianLoaded = true;
                }
                return _assignedTechnician;
            }
        }

        public bool WasWorkOrderLocked
        {
            get { return _workOrder != null && _workOrder.WasLocked; }
        }

        public bool IsExpectedCompletionDateChanged { get; set; }
    }

    /// <summary>
    /// Arguments of an e-mail request policy: the incoming message.
    /// </summary>
    public class EmailRequestRuleArgs : RuleArgs
    {
        public EmailRequestRuleArgs(DBSession dbSession, ExecutionReason executionReason, Message message)
            : base(dbSession, executionReason)
        {
            Message = message;
        }

        public Message Message { get; private set; }
    }
}
