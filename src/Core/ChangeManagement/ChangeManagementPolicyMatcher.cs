using System;
using BrariVan.Core.BOM.ChangeManagement;
using BrariVan.Core.BOM.HelpDesk;

namespace BrariVan.Core.ChangeManagement
{
    /// <summary>
    /// Decides whether a work order meets a change management policy's criteria: each criterion
    /// that is set must equal the work order's value (names ignore case).
    /// </summary>
    public static class ChangeManagementPolicyMatcher
    {
        public static bool Matches(ChangeManagementPolicy policy, WorkOrder workOrder)
        {
            if (policy == null || workOrder == null || !policy.IsEnabled)
            {
                return false;
            }
            if (policy.WorkOrderTypeId.HasValue && policy.WorkOrderTypeId.Value != GetWorkOrderTypeId(workOrder))
            {
                return false;
            }
            return MatchesName(policy.TypeName, workOrder.TypeName)
                && MatchesName(policy.SubTypeName, workOrder.SubTypeName)
                && MatchesName(policy.CategoryName, workOrder.CategoryName)
                && MatchesName(policy.PriorityName, workOrder.PriorityName);
        }

        /// <summary>TASKS.WorkOrderTypeId of the work order: 1 for assignments, 0 for incidents.</summary>
        private static int GetWorkOrderTypeId(WorkOrder workOrder)
        {
            return workOrder is Assignment ? 1 : 0;
        }

        private static bool MatchesName(string criterion, string value)
        {
            return String.IsNullOrEmpty(criterion) || String.Equals(criterion, value, StringComparison.OrdinalIgnoreCase);
        }
    }
}
