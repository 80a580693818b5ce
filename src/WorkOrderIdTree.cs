/*
 * Maps each parent work order id to the ids of its assignments, with a reverse lookup done by
 * linear scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
    internal class WorkOrderIdTree : Dictionary<int, List<int>>
    {
        /// <summary>
        /// Creates the parent's list on first use; a repeated assignment id is stored again.
        /// </summary>
        public void AddAssignment(int parentWorkOrderId, int assignmentId)
        {
            if (!ContainsKey(parentWorkOrderId))
            {
                Add(parentWorkOrderId, new List<int>());
            }
            this[parentWorkOrderId].Add(assignmentId);
        }

        /// <summary>
        /// Returns the first parent in enumeration order whose list holds the id, or -1 when none
        /// does.
        /// </summary>
        public int FindParent(int assignmentId)
        {
            int parentKey = -1;
            foreach (KeyValuePair<int, List<int>> workOrderAssignments in this)
            {
                if (workOrderAssignments.Value.Contains(assignmentId))
                {
                    parentKey = workOrderAssignments.Key;
                    break;
                }
            }

            return parentKey;
        }
    }
}
