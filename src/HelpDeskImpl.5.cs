/*
 * Keeps a work order's derived fields consistent when one of its inputs changes, and runs the
 * rules policies that depend on those fields. Public handlers taking a WorkOrder only pull its
 * WorkOrderPolicyFieldsWrapper and forward to the IWorkOrderPolicyFields overload, so the logic
 * lives on the interface. Requestor, department and department number changes fill in related
 * values, and some then call HandlePolicyMatchingCriteriaChanged. That method runs the lifecycle
 * policy and then skill routing in one child session, which is closed and removed from the parent
 * afterwards. Template work orders are excluded from policy runs.
 */
using System;
using System.Collections.Generic;
using BrariVan.Business.Administration;
using BrariVan.Business.HelpDesk;
using BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.DAO.HelpDesk;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Rules;
using BrariVan.Framework.Component;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
	internal sealed partial class HelpDeskImpl : HelpDesk, IComponentImpl
	{
		#region retakeBilling

		/// <summary>
		/// Adds the first invoice line item's Charge and Hours onto the running totals in
		/// workOrderPolicyFields, writing back through the passed reference. A null assignment, or
		/// a null Charge or Hours, leaves that total as it is. For example, a total Charge of 50
		/// and a line item Charge of 20 give 70.
		/// </summary>
		private void UpdateIncidentBillingFromAssignment(Assignment editedAssignment, IWorkOrderPolicyFields workOrderPolicyFields)
		{
			if(editedAssignment != null)
			{
				// Only LineItems[0] is read; any further line items on the invoice do not
				// contribute.
				if (editedAssignment.Invoice.LineItems[0].Charge != null)
				{
					IWorkOrderPolicyFields wofields = workOrderPolicyFields; 
					wofields.Charge = wofields.Charge + editedAssignment.Invoice.LineItems[0].Charge;
				}
			}

			if (editedAssignment != null)
			{
				if (editedAssignment.Invoice.LineItems[0].Hours != null)
				{
					IWorkOrderPolicyFields wofields = workOrderPolicyFields;
					wofields.Hours = wofields.Hours + editedAssignment.Invoice.LineItems[0].Hours;
				}
			}
		}

		#endregion

		/// <summary>
		/// Null-checks the arguments and forwards the work order's policy-field wrapper, so callers
		/// holding a WorkOrder or only the fields get the same result.
		/// </summary>
		public override void HandleWorkOrderRequestorChanged(DBSession session, WorkOrder workOrder)
		{
			ValueUtility.AssertNotNullObject("session", session);
			ValueUtility.AssertNotNullObject("workOrder", workOrder);

			IWorkOrderPolicyFields workOrderPolicyFields = workOrder.WorkOrderPolicyFieldsWrapper;
			HandleWorkOrderRequestorChanged(session, workOrderPolicyFields);
		}

		/// <summary>
		/// Copies requestor-derived values onto the fields and re-runs policy matching in both
		/// branches, because location and department feed the policy query.
		/// </summary>
		public override void HandleWorkOrderRequestorChanged(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields)
		{
			ValueUtility.AssertNotNullObject("session", session);
			ValueUtility.AssertNotNullObject("workOrderPolicyFields", workOrderPolicyFields);

			// A null requestor sends control to the else branch, which blanks the derived fields
			// instead of copying them.
			UserWithInvoiceInfo requestor = workOrderPolicyFields.RequestorUserWithInvoiceInfo;

			if(requestor != null)
			{
				workOrderPolicyFields.Location = requestor.Location;
				workOrderPolicyFields.Department = requestor.Department;

				// The collection's null representation is the "no department number" marker.
				// Comparisons below use Equals against it because a field can hold this
				// placeholder rather than null.
				DepartmentNumberInfo emptyDepartmentNumberInfo = (new DepartmentNumberInfoCollection()).GetNullRepresentation(string.Empty) as DepartmentNumberInfo; 
				DepartmentNumberInfo departmentNumberInfo = emptyDepartmentNumberInfo;

				// Department number is chosen in order: the requestor's own number if set and not
				// the placeholder; otherwise the number of the first department found with the
				// requestor's department name; otherwise the placeholder.
				if( requestor.DepartmentNumber != null && !requestor.DepartmentNumber.Equals(emptyDepartmentNumberInfo))
				{
					departmentNumberInfo = requestor.DepartmentNumber;
				}
				else if (requestor.Department != null && !requestor.Department.Equals((new DepartmentInfoCollection()).GetNullRepresentation(string.Empty)))
				{
					using(BrariVan.Business.Administration.Administration administration = AdministrationFactory.GetInstance(session.Credentials))
					{
						DepartmentCollection departments = administration.FindDepartmentsByName(session, requestor.Department.Name); 
						// When several departments share the name, only the first one's Number is
						// used; when none match, the placeholder stays.
						if(departments.Count > 0)
						{
							departmentNumberInfo = new DepartmentNumberInfo(departments[0].Number);
						}
					}
				}

				workOrderPolicyFields.DepartmentNumber = departmentNumberInfo;


				// Phone and asset defaults apply only when the fields' WorkOrderType does not
				// derive from WorkOrderTemplate.
				if(!workOrderPolicyFields.WorkOrderType.IsSubclassOf(typeof(WorkOrderTemplate)))
				{
					workOrderPolicyFields.RequestorPhoneNumber = requestor.Phone.Number;
					
					// An asset already belonging to this requestor is kept. Otherwise AssetId is
					// replaced with the requestor's primary asset, or set to null when
					// TryGetPrimaryAsset finds none.
					if (!IsAssetAssociatedWithRequestor(session, workOrderPolicyFields))
					{
						User user = null;
						// The wrapper already exposes the User, which saves a lookup. Any other
						// implementation loads the user by the requestor's Id through
						// Administration.
						if (workOrderPolicyFields is WorkOrderPolicyFieldsWrapper)
						{
							user = ((WorkOrderPolicyFieldsWrapper)workOrderPolicyFields).User;
						}
						else
						{
							using (BrariVan.Business.Administration.Administration administrationUsers = AdministrationFactory.GetInstance(session.Credentials))
							{
								user = administrationUsers.GetUser(session, workOrderPolicyFields.RequestorUserWithInvoiceInfo.Id);
							}
						}
                        using (BrariVan.Business.Inventory.Inventory inventory = BrariVan.Business.Inventory.InventoryFactory.GetInstance(session.Credentials))
						{
							BrariVan.Core.BOM.Inventory.Asset asset = null;
							workOrderPolicyFields.AssetId = inventory.TryGetPrimaryAsset(session, user, ref asset) ? asset.Id : (int?)null;
						}

					}

				}

			}
			else
			{
				// With no requestor, location, department and department number are cleared to
				// null, not to the placeholders used above.
				workOrderPolicyFields.Location = null;
				workOrderPolicyFields.Department = null;
				workOrderPolicyFields.DepartmentNumber = null;

				// This test checks the fields object itself against WorkOrderTemplate, unlike the
				// WorkOrderType check in the other branch.
				if (!(workOrderPolicyFields is WorkOrderTemplate))
					workOrderPolicyFields.RequestorPhoneNumber = null;
			}

			HandlePolicyMatchingCriteriaChanged(session, workOrderPolicyFields);
		}

		/// <summary>
		/// Assigned technician, hours and assignment billing changes all lead to the same
		/// CalculateBilling recomputation on the whole work order.
		/// </summary>
		public override void HandleAssignedTechnicianChanged(DBSession session, WorkOrder workOrder)
		{
			CalculateBilling(session, workOrder);
		}

		public override void HandleHoursChange(DBSession session, WorkOrder workOrder)
		{
			CalculateBilling(session, workOrder);
		}

        public override void HandleAssignmentBillingChanged(DBSession session, WorkOrder workOrder)
        {
            CalculateBilling(session, workOrder);
        }

		/// <summary>
		/// Returns true only when AssetId is above zero, the requestor's Id is above zero, and the
		/// inventory record's User has that same Id. Any exception from the inventory lookup is
		/// logged and treated as not associated.
		/// </summary>
		private bool IsAssetAssociatedWithRequestor(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields)
		{
			bool isAssetAssociatedWithRequestor = false;
			if (workOrderPolicyFields.AssetId != null)
			{
				if ((workOrderPolicyFields.AssetId) > 0 && workOrderPolicyFields.RequestorUserWithInvoiceInfo != null && workOrderPolicyFields.RequestorUserWithInvoiceInfo.Id > 0)
				{
					try
					{
						using (BrariVan.Business.Inventory.Inventory inventory = BrariVan.Business.Inventory.InventoryFactory.GetInstance(session.Credentials))
						{
							BrariVan.Core.BOM.Inventory.AssetInfo assetInfo = inventory.GetAssetInfo(session, workOrderPolicyFields.AssetId);

							// An asset with no assigned User counts as not associated, so the
							// caller replaces it with the requestor's primary asset.
							isAssetAssociatedWithRequestor = assetInfo.User != null && assetInfo.User.Id == workOrderPolicyFields.RequestorUserWithInvoiceInfo.Id;
						}
					}
					catch (Exception ex)
					{
						Log.Error(ex);
						return false;
					}
				}
			}
			return isAssetAssociatedWithRequestor;
		}

		public override void HandleWorkOrderAssetChanged(DBSession session, WorkOrder workOrder)
		{
			ValueUtility.AssertNotNullObject("session", session);
			ValueUtility.AssertNotNullObject("workOrder", workOrder);
			
			IWorkOrderPolicyFields workOrderPolicyFields = workOrder.WorkOrderPolicyFieldsWrapper; 
			HandleWorkOrderAssetChanged(session, workOrderPolicyFields);
		}

		/// <summary>
		/// Fills the requestor from the asset's assigned user, but only while both the requestor
		/// user and the typed requestor name are empty. An existing requestor is never overwritten.
		/// </summary>
		public override void HandleWorkOrderAssetChanged(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields)
		{
			ValueUtility.AssertNotNullObject("session", session);
			ValueUtility.AssertNotNullObject("workOrderPolicyFields", workOrderPolicyFields);

			if (workOrderPolicyFields.RequestorUserWithInvoiceInfo == null && string.IsNullOrEmpty(workOrderPolicyFields.RequestorName))
			{
				// A null, zero or negative AssetId skips the inventory lookup entirely.
				if (workOrderPolicyFields.AssetId != null && workOrderPolicyFields.AssetId.Value > 0)
				{
                    using (BrariVan.Business.Inventory.Inventory inventoryInstance = BrariVan.Business.Inventory.InventoryFactory.GetInstance(session.Credentials))
					{
						BrariVan.Core.BOM.Inventory.AssetInfo assetInfo = inventoryInstance.GetAssetInfo(session, workOrderPolicyFields.AssetId.Value);

						if (assetInfo != null && assetInfo.User != null)
							workOrderPolicyFields.RequestorUser = assetInfo.User;						
					}
				}

			}
		}

		public override void HandleWorkOrderDepartmentChanged(DBSession session, WorkOrder workOrder, DepartmentInfo departmentInfo, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos)
		{
			ValueUtility.AssertNotNullObject("session", session);
			ValueUtility.AssertNotNullObject("workOrder", workOrder);
			
			IWorkOrderPolicyFields workOrderPolicyFields = workOrder.WorkOrderPolicyFieldsWrapper; 
			HandleWorkOrderDepartmentChanged(session, workOrderPolicyFields, departmentInfo, departmentInfos, departmentNumberInfos);
		}

		/// <summary>
		/// Sets the department and, when Administration permits, derives the matching department
		/// number, then re-runs policy matching. Null departmentInfo is treated as the empty
		/// placeholder.
		/// </summary>
		public override void HandleWorkOrderDepartmentChanged(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields, DepartmentInfo departmentInfo, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos)
		{
			ValueUtility.AssertNotNullObject("session", session);
			ValueUtility.AssertNotNullObject("workOrderPolicyFields", workOrderPolicyFields);

			DepartmentInfoCollection emptyDepartmentInfos = new DepartmentInfoCollection();
			DepartmentNumberInfoCollection emptyDepartmentNumberInfos = new DepartmentNumberInfoCollection();
			DepartmentNumberInfo emptyDepartmentNumberInfo = (DepartmentNumberInfo)emptyDepartmentNumberInfos.GetNullRepresentation(string.Empty);
			DepartmentInfo emptyDepartmentInfo = (DepartmentInfo)emptyDepartmentInfos.GetNullRepresentation(string.Empty); 

			if(departmentInfo == null)
			{
				departmentInfo = emptyDepartmentInfo ;
			}
			else
			{
				// When departmentInfos holds an entry with the same name, that entry is used in
				// place of the argument, so the assigned value is the collection's own instance.
				DepartmentInfo departmentInfoByName = departmentInfos.FindDepartmentInfoByName(departmentInfo.Name); 
				departmentInfo = departmentInfoByName == null ? departmentInfo : departmentInfoByName;
			}

			// The current department number is resolved against departmentNumberInfos. It is the
			// placeholder when unset and may be null when the number is absent from the
			// collection.
			DepartmentNumberInfo departmentNumberInfoByNumber = workOrderPolicyFields.DepartmentNumber == null ? emptyDepartmentNumberInfo : departmentNumberInfos.FindDepartmentNumberInfoByNumber(workOrderPolicyFields.DepartmentNumber.Number); 

			ListUtility.EnsureValueIsInList(departmentInfos, departmentInfo);

			workOrderPolicyFields.Department = departmentInfo;

			using (BrariVan.Business.Administration.Administration administrationInstance = AdministrationFactory.GetInstance(session.Credentials))
			{
				// Choosing no department also resets the department number to the placeholder.
				// Otherwise the number changes only when CanDepartmentPopulateDepartmentNumber
				// allows it, and is left untouched when it doesn't.
				if(departmentInfo == null || departmentInfo.Equals(emptyDepartmentInfo))
				{
					workOrderPolicyFields.DepartmentNumber = emptyDepartmentNumberInfo;
				}
				else if(administrationInstance.CanDepartmentPopulateDepartmentNumber(departmentInfo, departmentNumberInfoByNumber))
				{
					workOrderPolicyFields.DepartmentNumber = departmentNumberInfos.FindDepartmentNumberInfoByNumber(departmentInfo.Number);
					// When the department's Number is not yet among departmentNumberInfos, a
					// DepartmentNumberInfo for it is added and the lookup repeated. For example,
					// department number "500" missing from the list gets an entry, and the field
					// then holds that entry.
					if (workOrderPolicyFields.DepartmentNumber == null || workOrderPolicyFields.DepartmentNumber.Equals(emptyDepartmentNumberInfo) || !workOrderPolicyFields.DepartmentNumber.Number.Equals(departmentInfo.Number))
					{
						ListUtility.EnsureValueIsInList(departmentNumberInfos, new DepartmentNumberInfo(departmentInfo.Number));

						workOrderPolicyFields.DepartmentNumber = departmentNumberInfos.FindDepartmentNumberInfoByNumber(departmentInfo.Number);
					}
				}

			}

			HandlePolicyMatchingCriteriaChanged(session, workOrderPolicyFields);
		}

		public override void HandleWorkOrderDepartmentNumberChanged(DBSession session, WorkOrder workOrder, DepartmentNumberInfo departmentNumberInfo, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos)
		{
			ValueUtility.AssertNotNullObject("session", session);
			ValueUtility.AssertNotNullObject("workOrder", workOrder);

			IWorkOrderPolicyFields workOrderPolicyFields = workOrder.WorkOrderPolicyFieldsWrapper; 
			HandleWorkOrderDepartmentNumberChanged(session, workOrderPolicyFields, departmentNumberInfo, departmentInfos, departmentNumberInfos);
		}

		/// <summary>
		/// Assigns the chosen number, then may switch the department to the one carrying that
		/// number. This overload does not null-check its arguments.
		/// </summary>
		public override void HandleWorkOrderDepartmentNumberChanged(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields, DepartmentNumberInfo departmentNumberInfo, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos)
		{
			DepartmentInfoCollection emptyDepartmentInfos = new DepartmentInfoCollection(); 
			DepartmentNumberInfoCollection emptyDepartmentNumberInfos = new DepartmentNumberInfoCollection(); 
			DepartmentNumberInfo emptyDepartmentNumberInfo = (DepartmentNumberInfo)emptyDepartmentNumberInfos.GetNullRepresentation(string.Empty);
			DepartmentInfo emptyDepartmentInfo = (DepartmentInfo)emptyDepartmentInfos.GetNullRepresentation(string.Empty); 

			ListUtility.EnsureValueIsInList(departmentNumberInfos, departmentNumberInfo);

			workOrderPolicyFields.DepartmentNumber = departmentNumberInfo;

			// The current department, re-resolved by name in departmentInfos. It is the
			// placeholder when the fields have no department and null when the name is not in the
			// collection.
			DepartmentInfo departmentInfoFromWorkOrderDepartmentNumber = workOrderPolicyFields.Department == null ? emptyDepartmentInfo : departmentInfos.FindDepartmentInfoByName(workOrderPolicyFields.Department.Name); 

			using (BrariVan.Business.Administration.Administration administrationInstance = AdministrationFactory.GetInstance(session.Credentials))
			{
				// A placeholder or null number never changes the department.
				if(workOrderPolicyFields.DepartmentNumber != null && !workOrderPolicyFields.DepartmentNumber.Equals(emptyDepartmentNumberInfo))
				{
					if(administrationInstance.CanDepartmentNumberPopulateDepartment(departmentInfoFromWorkOrderDepartmentNumber, departmentNumberInfo))
					{
						DepartmentInfo departmentInfoByDepartmentNumber = departmentInfos.FindDepartmentInfoByNumber(departmentNumberInfo.Number); 

						if(departmentInfoByDepartmentNumber != null && !departmentInfoByDepartmentNumber.Equals(emptyDepartmentInfo))
						{
							// The department is replaced only when it differs. If the current
							// department already has number 20 and the new number is 20, nothing
							// changes; if it has 10, the department with number 20 is assigned.
							if(departmentInfoFromWorkOrderDepartmentNumber == null || !departmentInfoByDepartmentNumber.Number.Equals(departmentInfoFromWorkOrderDepartmentNumber.Number))
							{
								workOrderPolicyFields.Department = departmentInfoByDepartmentNumber;
								
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Priority, location, type, subtype and category changes all affect which policies match,
		/// so each handler only re-runs HandlePolicyMatchingCriteriaChanged.
		/// </summary>
		override public void HandlePriorityChanged(DBSession dbSession, WorkOrder workOrder )
		{
			this.HandlePolicyMatchingCriteriaChanged(dbSession, workOrder);
		}

		public override void HandlePriorityChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields)
		{
			this.HandlePolicyMatchingCriteriaChanged(dbSession, workOrderPolicyFields);
		}

		override public void HandleLocationChanged(DBSession dbSession, WorkOrder workOrder )
		{
			this.HandlePolicyMatchingCriteriaChanged(dbSession, workOrder);
		}

		public override void HandleLocationChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields)
		{
			this.HandlePolicyMatchingCriteriaChanged(dbSession, workOrderPolicyFields);
		}

		override public void HandleTypeChanged(DBSession dbSession, WorkOrder workOrder )
		{
			this.HandlePolicyMatchingCriteriaChanged(dbSession, workOrder);
		}

		public override void HandleTypeChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields)
		{
			this.HandlePolicyMatchingCriteriaChanged(dbSession, workOrderPolicyFields);
		}

		override public void HandleSubTypeChanged(DBSession dbSession, WorkOrder workOrder )
		{
			this.HandlePolicyMatchingCriteriaChanged(dbSession, workOrder);
		}

		public override void HandleSubTypeChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields)
		{
			this.HandlePolicyMatchingCriteriaChanged(dbSession, workOrderPolicyFields);
		}

		override public void HandleCategoryChanged(DBSession dbSession, WorkOrder workOrder )
		{
			this.HandlePolicyMatchingCriteriaChanged(dbSession, workOrder);
		}

		public override void HandleCategoryChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields)
		{
			this.HandlePolicyMatchingCriteriaChanged(dbSession, workOrderPolicyFields);
		}

		/// <summary>
		/// Expected completion date changes are handled by a fresh WorkOrderLifecycleManager on the
		/// caller's session; no child session is opened here.
		/// </summary>
		override public void HandleExpectedCompletionDateChanged(DBSession dbSession, WorkOrder workOrder)
		{
			WorkOrderLifecycleManager workOrderLifecycleManager = new WorkOrderLifecycleManager();
            workOrderLifecycleManager.HandleExpectedCompletionDateChanged(dbSession, workOrder);
		}

		public override void HandleExpectedCompletionDateChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields)
		{
			WorkOrderLifecycleManager workOrderLifecycleManager = new WorkOrderLifecycleManager();
			workOrderLifecycleManager.HandleExpectedCompletionDateChanged(dbSession, workOrderPolicyFields);
		}

		override public void ExecuteWorkOrderLifecyclePolicy(DBSession dbSession, WorkOrder workOrder )
		{
			// Templates are skipped. Policies run in a child session that is always closed and
			// detached from the parent in finally; if OpenChild throws, childSession is still null
			// and finally has nothing to close.
			ValueUtility.AssertNotNullObject(DBSessionParamName, dbSession);
			ValueUtility.AssertNotNullObject("workOrder", workOrder);
			if(!(workOrder is WorkOrderTemplate))
			{
				DBSession childSession = null;
				try
				{
					childSession = dbSession.OpenChild();
					ExecuteWorkOrderLifecyclePolicyCore(childSession, workOrder.WorkOrderPolicyFieldsWrapper);
				}
				finally
				{
					if (childSession != null)
					{
						childSession.Close();
						dbSession.ChildSessions.Remove( childSession );
					}
				}
			}
		}

		/// <summary>
		/// Runs the lifecycle policy by asking a new WorkOrderLifecycleManager to re-match against
		/// the fields. It uses whatever session it is given, and the callers pass their child
		/// session.
		/// </summary>
		private void ExecuteWorkOrderLifecyclePolicyCore(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields)
		{
			WorkOrderLifecycleManager lifecycleManager = new WorkOrderLifecycleManager();
            lifecycleManager.HandlePolicyMatchingCriteriaChanged(dbSession, workOrderPolicyFields);
		}

		/// <summary>
		/// Same guard and child-session handling as the lifecycle runner, but for the skill routing
		/// policy.
		/// </summary>
		override public void ExecuteSkillRoutingPolicy(DBSession dbSession, WorkOrder workOrder )
		{
			ValueUtility.AssertNotNullObject(DBSessionParamName, dbSession);
			ValueUtility.AssertNotNullObject("workOrder", workOrder);
			if(!(workOrder is WorkOrderTemplate))
			{
				DBSession childSession = null;
				try
				{
					childSession = dbSession.OpenChild();
					ExecuteSkillRoutingPolicyCore(childSession, workOrder.WorkOrderPolicyFieldsWrapper);
				}
				finally
				{
					if (childSession != null)
					{
						childSession.Close();
						dbSession.ChildSessions.Remove( childSession );
					}
				}
			}
		}

		/// <summary>
		/// Looks up the "SkillRouting" policy that matches the fields' policy query and executes it
		/// with ExecutionReason.NotSet. If none matches, any skill routing policy on the fields is
		/// cleared.
		/// </summary>
		private void ExecuteSkillRoutingPolicyCore(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields)
		{
			using(Core.Rules.Rules rules = RulesFactory.GetInstance(session.Credentials))
			{
				Core.BOM.Rules.RulesPolicy policy;
				if(rules.TryGetPolicy(session, "SkillRouting", workOrderPolicyFields.GetPolicyQuery(), out policy))
				{
					WorkOrderPolicyFieldsRuleArgs ruleArgs = new WorkOrderPolicyFieldsRuleArgs(session, ExecutionReason.NotSet, workOrderPolicyFields);
					rules.ExecutePolicy(policy, ruleArgs);
				}
				else
				{
					workOrderPolicyFields.SetSkillRoutingPolicy(null, null);
				}
			}
			// Set after both the matched and the unmatched outcome, but not reached if the rules
			// calls throw.
			workOrderPolicyFields.HasSkillRoutingExecuted = true;
		}

		/// <summary>
		/// This WorkOrder overload has no null checks and reaches the template test only through
		/// the interface overload.
		/// </summary>
		public override void HandlePolicyMatchingCriteriaChanged(DBSession dbSession, WorkOrder workOrder)
		{
			var workOrderPolicyFields = workOrder.WorkOrderPolicyFieldsWrapper;
			HandlePolicyMatchingCriteriaChanged(dbSession, workOrderPolicyFields);
		}

		/// <summary>
		/// Runs the lifecycle policy before skill routing, both in the same child session. The
		/// finally block closes that session and detaches it from the parent even when a policy
		/// throws.
		/// </summary>
		public override void HandlePolicyMatchingCriteriaChanged(DBSession dbSession, IWorkOrderPolicyFields workOrderPolicyFields)
		{
			if(!workOrderPolicyFields.WorkOrderType.IsSubclassOf(typeof(WorkOrderTemplate)))
			{
				DBSession childSession = null;
				try
				{
					childSession = dbSession.OpenChild();
					ExecuteWorkOrderLifecyclePolicyCore(childSession, workOrderPolicyFields);
					ExecuteSkillRoutingPolicyCore(childSession, workOrderPolicyFields);
				}
				finally
				{
					if (childSession != null)
					{
						childSession.Close();
						dbSession.ChildSessions.Remove( childSession );
					}
				}
			}
		}

		/// <summary>
		/// Only notes that are new or have pending edits are refreshed from the session and have
		/// their UI-only temporary properties reset. Unchanged notes are left as they are.
		/// Resolution notes are handled first, then issue description and technician notes.
		/// </summary>
		public override void RefreshWorkOrderNotes(DBSession dbSession, WorkOrder workOrder)
		{
			ValueUtility.AssertNotNullObject("session", dbSession);
			ValueUtility.AssertNotNullObject("workOrder", workOrder);

			foreach (ResolutionWorkOrderNote resolutionOrderNote in workOrder.ResolutionNotes)
			{
				if (resolutionOrderNote.IsNew || resolutionOrderNote.IsEditPending)
				{
					dbSession.Refresh(resolutionOrderNote);
					resolutionOrderNote.ResetUITemporaryProperties();
				}
			}
			foreach (WorkOrderNote workOrderNote in workOrder.IssueDescriptionAndTechnicianNotes)
			{
				if (workOrderNote.IsNew || workOrderNote.IsEditPending)
				{
					dbSession.Refresh(workOrderNote);
					workOrderNote.ResetUITemporaryProperties();
				}
			}
		}

		/// <summary>
		/// Checks that the Type, SubType and Category chain is consistent. A failed parent check
		/// also clears the offending levels on the work order, so a false result can leave the work
		/// order changed.
		/// </summary>
		public override bool IsValidTypeCombination(DBSession dbSession, WorkOrder workOrder)
		{
			ValueUtility.AssertNotNullObject("session", dbSession);
			ValueUtility.AssertNotNullObject("workOrder", workOrder);
			// Type alone, or no classification at all, is always valid and needs no lookup.
			if (workOrder.SubType == null && workOrder.Category == null)
				return true;
			// A SubType without a Type, or a Category without a SubType, is rejected with the work
			// order left unchanged.
			if ((workOrder.Type == null && workOrder.SubType != null) || (workOrder.SubType == null && workOrder.Category != null))
				return false;
			WorkOrderTypeCollection wotc = WorkOrderTypeDAO.Instance().GetAll(dbSession);
			// If SubType does not belong under Type, both SubType and Category are cleared,
			// because a Category hangs off the rejected SubType.
			if (!ValidateParent(wotc, workOrder.SubType, workOrder.Type))
			{
				workOrder.SubType = null;
				workOrder.Category = null;
				return false;
			}
			// Reached only with a valid SubType. A Category that doesn't belong under it is
			// cleared, and SubType is kept.
			if (!ValidateParent(wotc, workOrder.Category, workOrder.SubType))
			{
				workOrder.Category = null;
				return false;
			}
			return true;
		}
	}
}
