using BrariVan.Core.DataAccess;
using BrariVan.Core.Rules;
using BrariVan.Core.BOM.HelpDesk;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle
{
    /// <summary>
    /// This class provides rule arguments to rule execution allowing implementers of IWorkOrderPolicyFields to be executed as polices.
    /// </summary>
    public class WorkOrderPolicyFieldsRuleArgs : RuleArgs
    {
        private bool _isExpectedCompletionDateChanged;

        public IWorkOrderPolicyFields WorkOrderPolicyFields
        {
            get;
            private set;
        }
        public bool IsExpectedCompletionDateChanged
        {
            get { return _isExpectedCompletionDateChanged; }
            set { _isExpectedCompletionDateChanged = value; }
        }

        public WorkOrderPolicyFieldsRuleArgs(DBSession dbSession, ExecutionReason executionReason, IWorkOrderPolicyFields workOrderPolicyFields) :
            base(dbSession, executionReason)
        {
            WorkOrderPolicyFields = workOrderPolicyFields;
        }
    }
}
