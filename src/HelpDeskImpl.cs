namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;

	using BrariVan.Business.Administration;
	using BrariVan.Business.Administration.UserImpl;
	using BrariVan.Business.ChangeManagement;
	using BrariVan.Core.BOM;
	using BrariVan.Core.BOM.ChangeManagement;
	using BrariVan.Core.BOM.Common;
	using BrariVan.Core.BOM.FileStorage;
	using BrariVan.Core.BOM.HelpDesk;
	using BrariVan.Core.BOM.Inventory;
	using BrariVan.Core.ChangeManagement;
	using BrariVan.Core.Configuration;
	using BrariVan.Core.Credential;
	using BrariVan.Core.DAO;
	using BrariVan.Core.DAO.Common;
	using BrariVan.Core.DAO.HelpDesk;
	using BrariVan.Core.DAO.Inventory;
	using BrariVan.Core.DataAccess;
	using BrariVan.Core.FileStorage;
	using BrariVan.Core.Licensing;
	using BrariVan.Core.Search;
	using BrariVan.Core.Security;
	using BrariVan.Core.Security.UserDirectoryImpl;
	using BrariVan.Core.ServiceManagement;
	using BrariVan.Framework.Component;
	using BrariVan.Framework.ErrorHandling;
	using BrariVan.Utility.Common;
	using BrariVan.Utility.Common.IO;
	using BrariVan.Utility.Common.Logging;

    using BrariVan.Business.Inventory.InventoryImpl;

	internal sealed partial class HelpDeskImpl : HelpDesk, IComponentImpl
	{
		#region constants

		private const string HelpDeskSearchName = "HelpDesk";

		private const string HelpDeskSearchResultsQueryString = "select v.*" +
			" from vtasks_browse v left outer join " +
			"(select tn.WOID from TaskNote tn where tn.TaskNoteId in ({0}) group by tn.woid) x on v.woid = x.woid " +
			"where v.WS_NUM" + 
			" in ({1}) or V.USERID" +
			" in ({2}) or v.WorkOrderStatusId" +
			" in ({3}) or v.WOID" +
            " in ({4}) or x.woid is not null " +
			"order by v.WOID desc ";  // descending ID

		private const string IncidentSearchPrefix = "xfilter(name \"db://HelpDesk-TASKS*\"" + 
			" word \"WorkOrderTypeId::0\") and ";

		private const string IncidentSearchResultsQueryString =
			"select * from vtasks_browse v where v.WOID" + 
			" in ({0}) order by v.OPENDATE desc";  // descending open date

		private const string SolutionSearchName = "Solution";
		private const string KnowledgeBaseSearchName = "KnowledgeBase";

		private const string SolutionSearchResultsQueryString =
			"select * from SOLUTION s where s.SOLUTIONID" +
			" in ({0}) or s.KB_TYPEID in ({1})";
		private const string PublicSolutionSearchResultsQueryString = "select * from " +
			"SOLUTION s where s.SolutionVisibilityTypeId = 0 and " +
			"(s.SOLUTIONID" +
			" in ({0}) or s.KB_TYPEID in ({1}))";
		private const string SolutionTable = "SOLUTION";
		private const string KnowledgeBaseTypeTable = "KBTYPES";

		private const string ConvertIncidentToAssignmentSQL = 
			"update TASKS" +
			" set WorkOrderTypeId = 1" +
			" where WOID = {0}" +
			" and WorkOrderTypeId = 0";

		private const string ConvertAssignmentToIncidentSQL = 
			"update TASKS" +
			" set WorkOrderTypeId = 0" +
			", PARENTWOID = {0}" +
			" where WOID = {0}" +
			" and WorkOrderTypeId = 1";

		/// <summary>
		/// Incidents list themselves as their own parent (see ConvertAssignmentToIncidentSQL), so
		/// self-parented rows are excluded from the assignment lookup.
		/// </summary>
		private const string GetAssignmentsSQL = 
			"select WO_NUM" + 
			" from TASKS where " +
			"PARENTWOID in ({0})" +
			" and PARENTWOID != WO_NUM";

		private const string DeleteAssociatedRFCDecisionNotesSQL =
			"DELETE " +
			"FROM DecisionNote " + 
			"WHERE DecisionNoteId IN (" + 
				"SELECT DISTINCT DecisionNoteId " + 
				"FROM DecisionNote n " +
				"JOIN Decision d ON d.DecisionId = n.DecisionId " + 
				"JOIN ChangeRequest rfc ON d.ChangeRequestId = rfc.ChangeRequestId " +
				"WHERE rfc.WOID IN ({0}) " + 
			")";

		private const string DeleteAssociatedRFCDecisionsSQL =
			"DELETE " +
			"FROM Decision " + 
			"WHERE DecisionId IN (" + 
				"SELECT DISTINCT DecisionId " + 
				"FROM Decision d " +
				"JOIN ChangeRequest rfc ON d.ChangeRequestId = rfc.ChangeRequestId " + 
				"WHERE rfc.WOID IN ({0}) " + 
			")";

		private const string DeleteAssociatedRFCsSQL =
			"DELETE " +
			"FROM CHANGEREQUEST " +
			"WHERE WOID in ({0})";

		private const string DeleteAssociatedNotesSQL =
			"DELETE " +
			"FROM TASKNOTE " +
			"WHERE WOID in ({0})";

		private const string DeleteAssociatedAttachmentsSQL =
			"DELETE " +
			"FROM Attachment " +
			"WHERE AttachmentOwnerTypeId = 3 " +
			"and AttachmentOwnerId in ({0})";

		/// <summary>
		/// Only type ids 0 and 2 are deleted by this statement, and 1 and 3 by the assignment
		/// statement. Each statement removes only the rows of its own kind from a mixed id list.
		/// </summary>
		private const string DeleteWorkOrdersInBatchSQL =
			"DELETE " +
			"FROM TASKS " +
			"WHERE WOID " +
			"IN (SELECT WOID FROM TASKS WHERE WOID IN ({0}) AND WORKORDERTYPEID in (0,2))";

		private const string DeleteAssignmentsInBatchSQL =
			"DELETE " +
			"FROM TASKS " +
			"WHERE WOID " +
			"IN (SELECT WOID FROM TASKS WHERE WOID IN ({0}) AND WORKORDERTYPEID in (1,3))";

		private const string DeleteSolutionsInBatchSQL =
			"DELETE " +
			"FROM SOLUTION " +
			"WHERE SOLUTIONID in ({0})";

		private const string DeleteTopicsInBatchSQL =
			"DELETE " +
			"FROM KBTYPES " +
			"WHERE KB_TYPEID in ({0})";

		private const string GetSolutionsSQL =
			"select SOLUTIONID from SOLUTION where KB_TYPEID in ({0})";

		/// <summary>
		/// Name of the database session parameter.
		/// </summary>
		private const string DBSessionParamName = "dbSession";
		
		/// <summary>
		/// Parameter name.
		/// </summary>
		private const string WorkOrderTypeParamName = "workOrderType";

		/// <summary>
		/// Index of the WorkOrderType name column.
		/// </summary>
		private const int WorkOrderTypeNameIndex = 0;

        #endregion constants

        #region fields

        /// <summary>
        /// The <see cref="HelpDeskConfiguration"/>.
        /// </summary>
        private HelpDeskConfiguration _helpDeskConfiguration;

		/// <summary>
		/// Indicates whether or not the component has been initialized.
		/// </summary>
		private bool _isInitialized;

		/// <summary>
		/// The current instance creation strategy type.
		/// </summary>
		private InstanceCreationStrategyType _creationStrategyType;

		/// <summary>
		/// Observer that keeps this component up to date with external changes.
		/// </summary>
		private AbstractHelpDeskObserver _observer;

		private SecurityCredentials _generatedComponentCredentials;

		#endregion fields

		#region	properties

		/// <summary>
		/// Gets or sets the <see cref="HelpDeskConfiguration"/>.
		/// </summary>
		/// <value>The <see cref="HelpDeskConfiguration"/>.</value>
		private HelpDeskConfiguration HelpDeskConfiguration
		{
			get { return this._helpDeskConfiguration; }
			set { this._helpDeskConfiguration = value; }
		}

		#endregion	properties

		#region  methods

		/// <summary>
		/// Given a workOrderId returns a partially filled work order which includes:
		/// WorkOrderId, Summary, TechnicianId and Invoice (including CanCancelInvoice.)
		/// </summary>
		/// <param name="session">The session.</param>
		/// <param name="workOrderId">The id of the work order to retrieve.</param>
		/// <returns>The work order.</returns>
		/// <exception cref="HelpDeskException">If an unexpected error occurs.</exception>
		public override WorkOrder GetWorkOrder(DBSession session, int workOrderId)
		{
			return GetWorkOrder(session, workOrderId, false);
		}

		/// <summary>
		/// Given a workOrderId returns a partially filled work order which includes:
		/// WorkOrderId, Summary, TechnicianId and Invoice (including CanCancelInvoice.)
		/// </summary>
		/// <param name="session">The session.</param>
		/// <param name="workOrderId">The id of the work order to retrieve.</param>
		/// <param name="lockWorkOrder">true to lock the work order for update, false otherwise.</param>
		/// <returns>The work order.</returns>
		/// <exception cref="HelpDeskException">If an unexpected error occurs.</exception>
		public override WorkOrder GetWorkOrder(DBSession session, int workOrderId, bool lockWorkOrder)
		{
			ValueUtility.AssertNotNullObject("session", session);

			WorkOrder workOrder = WorkOrderDAO.Instance().Retrieve(session, workOrderId, lockWorkOrder); 

			ResortNotes(workOrder, true);

            // if incident and non zero assignments, try to calculate the incident billing in case
            // there was a change in assignment or tech assignment.
            if (workOrder is Incident && GetAssignmentsCount(session, workOrderId) > 0)
            {
                WorkOrderPermissionCollection permissions = GetWorkOrderPermissions(session,
                                                            new IdCollection( new int[] { workOrderId} ) );

                if (permissions.Count > 0 && permissions[0].CanBeModified)
                {
                    // The billing recalculation is saved through a child session. The work order
                    // is moved into that session and back again, so it stays attached to the
                    // caller's session when this method returns.
                    DBSession childSession = session.OpenChild();
                    session.Detach(workOrder);
                    childSession.Attach(workOrder);
                    try
                    {
                        CalculateBilling(childSession, workOrder);
                        childSession.SaveChanges();
                    }
                    finally
                    {
                        childSession.Detach(workOrder);
                        childSession.Close();
                        session.Attach(workOrder);
                    }
                }
            }

			return workOrder;
		}

		/// <summary>
		/// Given the LOCKED object, persists the supplied work order to the database.
		/// Assumes all necessary transactions started.  Responsible for persisting the work order and related billing (invoice)
		/// If persisting an assignment and billing information is changed, an Incident recalculation transaction is initiated
		/// In all cases, must be supplied a locked work order, which will be up to date and locked when the function
		/// returns.  Throws LockingException and rolls back the transaction if locking fails.
		/// </summary>
		/// <param name="session">The session.</param>
		/// <param name="lockedWorkOrder">The locked work order to save.</param>
		/// <param name="changeManagementPolicy">The change management policy to use.</param>
		/// <exception cref="AuthorizationException">If the user is not authorized to add or modify work orders.</exception>
		/// <exception cref="WorkOrderLockingException">If a locking exception occurred.</exception>
		/// <exception cref="WorkOrderException">If an unexpected error occurs.</exception>
		public override void PersistWorkOrder(DBSession session, WorkOrder lockedWorkOrder, ChangeManagementPolicy changeManagementPolicy)
		{
			ValueUtility.AssertNotNullObject("session", session);
			ValueUtility.AssertNotNullObject("lockedWorkOrder", lockedWorkOrder);

            bool canAddWorkOrder;
            bool canModifyWorkOrder;
            SecurityCredentials credentials = GetClientCredentialsFromContext();

            canAddWorkOrder = UserSecurity.IsAuthorized(credentials,
												HelpDeskSecurableOperations.AddWorkOrder,
                                                SecurableOperationPermission.Use);
            canModifyWorkOrder = UserSecurity.IsAuthorized(credentials,
                                                HelpDeskSecurableOperations.ModifyWorkOrder,
                                               SecurableOperationPermission.Use);

            // A new work order needs the add right, and an existing one the modify right.
            if (lockedWorkOrder.IsWorkOrderNewAndUnsaved ? !canAddWorkOrder : !canModifyWorkOrder)
            {
                throw new AuthorizationException();
            }

			try
			{
				WorkOrderDAO.Instance().Persist(session, lockedWorkOrder);

				// The id is published only after Persist, because a new work order gets its id
				// when it is inserted. The change management policy needs that id.
				lockedWorkOrder.NotifyIdChanged();
                if (changeManagementPolicy != null)
                {
                    using (BrariVan.Business.ChangeManagement.ChangeManagement changeManagement = BrariVan.Business.ChangeManagement.ChangeManagementFactory.GetInstance(session.Credentials))
                    {
                        changeManagement.ApplyPolicy(session, lockedWorkOrder, changeManagementPolicy);
                    }
                }

				Assignment assignment = lockedWorkOrder as Assignment;

				if (assignment != null)
				{
					// Only an assignment whose hours, rate or charge differ from their original
					// values triggers a recalculation of the parent incident.
					if (this.IsBillingInfoChanged(assignment))
					{
						this.RecalculateBilling(session, assignment);
					}
				}

				this.ResortNotes(lockedWorkOrder, true);
			}
			catch (WorkOrderLockingException)
			{
				throw;
			}
			catch (Exception exc)
			{
				Log.Error(exc);
				throw new WorkOrderException(exc, HelpDeskErrorCode.PersistWorkOrder);
			}
		}

		/// <summary>
		/// Persists a locked work order, taking all the required transactions and policies 
		/// into account.
		/// </summary>
		/// <param name="session">The session.</param>
		/// <param name="lockedWorkOrder">The locked work order.</param>
		/// <exception cref="AuthorizationException">If the user is not authorized to add or modify work orders.</exception>
		/// <exception cref="WorkOrderLockingException">If a locking exception occurred.</exception>
        /// <exception cref="WorkOrderException">If an unexpected error occurs.</exception>
		/// This method doesn't gather a change management policy because it's used for batch edit and custom
        ///  field save activities.  Neither of these should be able to cause a change management activity
        ///  unless the policy enables that...
		public override void PersistWorkOrder(DBSession session, WorkOrder lockedWorkOrder)
		{
			ValueUtility.AssertNotNullObject("session", session);
			ValueUtility.AssertNotNullObject("lockedWorkOrder", lockedWorkOrder);

            ChangeManagementPolicy changeManagementPolicy = null;

            using (BrariVan.Business.ChangeManagement.ChangeManagement changeManagement = BrariVan.Business.ChangeManagement.ChangeManagementFactory.GetInstance(session.Credentials))
            {
                // Work orders already under change control are saved without a policy. This keeps
                // pending changes from starting a second change management activity.
                bool ignorePendingChanges = changeManagement.IsChangeControlled(session, lockedWorkOrder);
                if (!ignorePendingChanges)
                {
                    changeManagement.TryGetPolicy(session, lockedWorkOrder, ref changeManagementPolicy);
                }
            }
            this.PersistWorkOrder(session, lockedWorkOrder, changeManagementPolicy);
		}

		/// <summary>
		/// Returns true if the invoice now reflects a change within this invoice so we can recalc incident
		/// </summary>
		/// <param name="workOrder">The work order.</param>
		/// <returns>True if billing information has been changed, otherwise false.</returns>
		private bool IsBillingInfoChanged(WorkOrder workOrder)
		{
			// Billing is read from the first line item only, and the invoice is expected to have
			// at least one line item. All three values are compared against the originals loaded
			// with the work order.
			WorkOrderLineItem lineItem = workOrder.Invoice.LineItems[0];
			if (lineItem != null)
			{
				if (lineItem.OriginalHours != lineItem.Hours)
				{
					return true;
				}
				if (lineItem.OriginalRate != lineItem.Rate)
				{
					return true;
				}
				if (lineItem.OriginalCharge != lineItem.Charge)
				{
					return true;
				}

				return false;
			}

			return false;
		}
        /// <summary>
		/// Recalculates the incident for the assignment.
		/// </summary>
		/// <param name="session">The DB session.</param>
		/// <param name="assignment">The assignment to recalculate.</param>
		private void RecalculateBilling(DBSession session, Assignment assignment)
		{
			DBSession childSession = session.OpenChild();
			Incident incident = null;
			bool wasAlreadyLockedBySelf = false;

			try
			{
                WorkOrderPermissionCollection permissions = GetWorkOrderPermissions(childSession,
                                                            new IdCollection( new int[] { assignment.ParentIncidentId} ) );

                // If the parent incident is not found or cannot be modified, its billing is left
                // unchanged and the assignment still saves.
                if ( permissions.Count == 0 || !permissions[0].CanBeModified )
                {
                    return;
                }
				incident = IncidentDAO.Instance().Retrieve(childSession, assignment.ParentIncidentId);
				// An empty LockedBy before the lock means this call is the one taking the lock, so
				// it must release it afterwards, also when the recalculation throws. A lock that
				// was already held is left in place.
				wasAlreadyLockedBySelf = string.IsNullOrEmpty(incident.LockedBy);

				LockWorkOrder(session, incident);

				if (!incident.WasLocked)
				{
					//well, we tried
					throw new WorkOrderLockingException(HelpDeskErrorCode.ParentIncidentLockingError, incident.Id);
				}

				// The charge before recalculation is kept so the child session is only saved when
				// the incident total actually changes.
				double? previousLineItemPrice = incident.Invoice.LineItems[0].Charge;

				CalculateIncidentBilling(childSession, assignment, incident, this.GetTechnicianRate(session, incident.AssignedTechnician));


				if (!ValueUtility.AreValuesEqual(previousLineItemPrice, incident.Invoice.LineItems[0].Charge))
				{
					childSession.SaveChanges();
				}
			}
			finally
			{
				//don't unlock if it was already locked, or if the lock was not taken...
				if (wasAlreadyLockedBySelf && incident.WasLocked)
				{
					IncidentDAO.Instance().Unlock(childSession, incident);
				}
				if (childSession != null)
				{
					childSession.Close();
				}
			}
			return;
		}

		/// <summary>
		/// Deletes the work order type.
		/// </summary>
		/// <param name="dbSession">The DB session.</param>
		/// <param name="workOrderType">The work order type.</param>
		/// <exception cref="AdministrationException">If an unexpected error occurs.</exception>
		public override void DeleteWorkOrderType(DBSession dbSession, WorkOrderType workOrderType)
		{
			ValueUtility.AssertNotNullObject(DBSessionParamName, dbSession);
			ValueUtility.AssertNotNullObject(WorkOrderTypeParamName, workOrderType);
			UserSecurity.AssertSecurableOperation(GetClientCredentialsFromContext(), AdministrationSecurableOperations.AdministratorSecurity);

			try
			{
				// Refinements are deleted first, depth first, so no child type is left pointing at
				// a deleted parent type.
				foreach (WorkOrderType refinement in workOrderType.Refinements)
				{
					this.DeleteWorkOrderType(dbSession, refinement);
				}

				// The collection is cleared so the DAO delete does not touch refinements that are
				// already deleted.
				workOrderType.Refinements.Clear();

				WorkOrderTypeDAO.Instance().Delete(dbSession, workOrderType);
			}
			catch (Exception exc)
			{
				Log.Error(exc);
				throw new AdministrationException(exc, HelpDeskErrorCode.DeleteWorkOrderType);
			}
		}

        /// <summary>
        /// Tries to copy the specified work order.
        /// If copyWorkOrderResult == ChangeManagementRejected, it somehow couldn't be copied due to ChangeManagement.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="sourceWorkOrder">The work order to copy.</param>
        /// <param name="numberOfCopies">The number of copies create.</param>
        /// <param name="copyAssignments">Set to true to copy assignments.</param>
        /// <param name="copyAttachments">Set to true to copy attachments.</param>
        /// <param name="changeManagementPoliciesByWorkOrder">The change management policies by work order.</param>
        /// <param name="newWorkOrderIds">IDs of the newly created copies.</param>
        /// <param name="copyWorkOrderResult">The copy work order result.</param>
        /// <returns>
        /// true if the work order was copied, false otherwise.
        /// </returns>
        /// <exception cref="ArgumentException">If numberOfCopies is not in range.</exception>
		public override bool TryCopyWorkOrder(DBSession session, WorkOrder sourceWorkOrder, int numberOfCopies,
			bool copyAssignments, bool copyAttachments, ChangeManagementPoliciesByWorkOrder changeManagementPoliciesByWorkOrder,
            out IdCollection newWorkOrderIds, out CopyWorkOrderResult copyWorkOrderResult)
		{
			ValueUtility.AssertNotNullObject("session", session);
			ValueUtility.AssertNotNullObject("sourceWorkOrder", sourceWorkOrder);
			// numberOfCopies must be between 1 and the configured WorkOrderCopyRangeMax.
			ValueUtility.AssertValueIsInRange(numberOfCopies, 1, this.HelpDeskConfiguration.WorkOrderCopyRangeMax);
			ValueUtility.AssertNotNullObject("changeManagementPoliciesByWorkOrder", changeManagementPoliciesByWorkOrder);
            UserSecurity.AssertSecurableOperation(session.Credentials, HelpDeskSecurableOperations.AddWorkOrder);  
			newWorkOrderIds = new IdCollection();

			// The lock state is recorded before CanCopyWorkOrder, which may lock the source. A
			// lock taken only for this copy is released afterwards, while a lock the caller
			// already held is kept.
			bool originalWorkOrderIsLocked = sourceWorkOrder.WasLocked;

			Incident parentIncident = null;
			bool success = this.CanCopyWorkOrder(session, sourceWorkOrder, out parentIncident, out copyWorkOrderResult);
            if (success)
			{
                newWorkOrderIds = this.CopyWorkOrder(session, sourceWorkOrder, numberOfCopies, copyAssignments, copyAttachments, parentIncident, changeManagementPoliciesByWorkOrder);
			}

			if (!originalWorkOrderIsLocked && sourceWorkOrder.WasLocked && !sourceWorkOrder.WasAlreadyLockedBySelf)
			{
				this.UnlockWorkOrder(session, sourceWorkOrder);
			}

			return success;
		}
        
		/// <summary>
        /// Tries to copy the specified work order.
        /// If copyWorkOrderResult == ChangeManagementRejected, it couldn't be copied due to ChangeManagement.
		/// </summary>
		/// <param name="session">The session.</param>
		/// <param name="workOrderId">The ID of the work order to copy.</param>
		/// <param name="numberOfCopies">The number of copies create.</param>
		/// <param name="copyAssignments">Set to true to copy assignments.</param>
		/// <param name="copyAttachments">Set to true to copy attachments.</param>
		/// <param name="newWorkOrderIds">IDs of the newly created copies.</param>
        /// <param name="copyWorkOrderResult">The copy work order result.</param>
        /// <returns>
        /// true if the work order was copied, false otherwise.
        /// </returns>
		/// <exception cref="ArgumentException">If numberOfCopies is not in range.</exception>
		public override bool TryCopyWorkOrder(DBSession session, int workOrderId, int numberOfCopies,
			bool copyAssignments, bool copyAttachments, out IdCollection newWorkOrderIds, out CopyWorkOrderResult copyWorkOrderResult)
		{
            bool copyWorkOrderResultBool = false;
            WorkOrder workOrder = GetWorkOrder(session, workOrderId, false);
			// The source is detached so the copy works from a snapshot. Changes made while copying
			// are then not saved back to the original through this session.
			session.Detach(workOrder);
			ChangeManagementPoliciesByWorkOrder changeManagementPoliciesByWorkOrder = new ChangeManagementPoliciesByWorkOrder();

			using (BrariVan.Core.Licensing.Licensing licensing = LicensingFactory.GetInstance(session.Credentials))
			{
				License license = licensing.GetLicense();
				// Matching change management policies are only looked up when change management is
				// licensed. Otherwise the empty policy map lets every copy go ahead.
				if (license.IsItemLicensed(LicenseItemName.ChangeManagement))
				{
                    using (BrariVan.Business.ChangeManagement.ChangeManagement changeManagement = BrariVan.Business.ChangeManagement.ChangeManagementFactory.GetInstance(session.Credentials))
                    {
                        changeManagement.HasMatchingPolicies(session, workOrder, copyAssignments, ref changeManagementPoliciesByWorkOrder);
                    }
				}
			}

			session.BeginTransaction();

			try
			{
                copyWorkOrderResultBool = TryCopyWorkOrder(session, workOrder, numberOfCopies, copyAssignments, copyAttachments,
                    changeManagementPoliciesByWorkOrder, out newWorkOrderIds, out copyWorkOrderResult);

				if (copyWorkOrderResultBool)
				{
					session.SaveChanges();

					session.CommitTransaction();
				}
				else
				{
					// A rejected copy rolls back everything, so no partial copies are kept.
					session.RollbackTransaction();
				}


			}
			catch
			{
				session.RollbackTransaction();
				throw;
			}

			return copyWorkOrderResultBool;
		}

		/// <summary>
		/// Deletes the specified work orders.
		/// </summary>
		/// <param name="session">The session.</param>
		/// <param name="workOrderIds">An IdCollection containing work orders to delete.</param>
		/// <param name="outcome">The outcome.</param>
		/// <exception cref="HelpDeskException">
		/// If an unexpected error occurs.
		/// </exception>
		public override void DeleteWorkOrders(DBSession session, IdCollection workOrderIds,
			out DeleteWorkOrdersOutcome outcome)
		{
			ValueUtility.AssertNotNullObject("session", session);
			ValueUtility.AssertNotNullObject("workOrderIds", workOrderIds);

			outcome = new DeleteWorkOrdersOutcome();

			try
			{
				// Assignments of the requested incidents are added to the delete set. An incident
				// is never deleted without its assignments.
				IList assignmentsForIncidents = this.GetAssignmentsForIncidentList(session, workOrderIds);
				WorkOrderIdTree assignmentsMap = new WorkOrderIdTree();

				foreach (object[] columns in assignmentsForIncidents)
				{
					int woNum = (int) columns[0];
					int parentWoId = (int) columns[1];

					assignmentsMap.AddAssignment(parentWoId, woNum);

					if (!workOrderIds.Contains(woNum))
					{
						workOrderIds.Add(woNum);
					}
				}

				// workOrderIds now contains both assignments and incidents

				WorkOrderPermissionCollection permissions = 
						this.GetWorkOrderPermissions(session, workOrderIds);

				foreach (int workOrderId in workOrderIds)
				{
					WorkOrderPermission permission = permissions.FindByWorkOrderId(workOrderId);

					if (permission == null)
					{
						outcome[workOrderId] = DeleteWorkOrderFailureReason.WorkOrderNotFound;
						continue;
					}

					if (!permission.CanBeDeleted)
					{
						// When an assignment is denied, the failure is recorded against its parent
						// incident and every sibling assignment as well, so an incident and its
						// assignments always succeed or fail together. FindParent returns -1 when
						// the id has no parent in the map.
						int failedWorkOrderId = assignmentsMap.ContainsKey(workOrderId) ?
							workOrderId : assignmentsMap.FindParent(workOrderId);

						if (failedWorkOrderId != -1)
						{
							outcome[failedWorkOrderId] = DeleteWorkOrderFailureReason.PermissionDenied;

							foreach (int assignmentId in assignmentsMap[failedWorkOrderId])
							{
								outcome[assignmentId] = DeleteWorkOrderFailureReason.PermissionDenied;
							}
						}
						else
						{
							outcome[workOrderId] = DeleteWorkOrderFailureReason.PermissionDenied;
						}
					}
				}

				// Every id that already has an outcome is left out of the batch. The outcome keys
				// at this point are exactly the ids that were not found or were denied.
				foreach (int failedWorkOrderId in outcome.Keys)
				{
					workOrderIds.Remove(failedWorkOrderId);
				}

				session.BeginTransaction();

				IdCollection failedToLockIds;
				// acquireLockFirst is false here, so work orders that can be locked are deleted
				// even if others fail to lock. Only the ones that fail to lock end up in
				// failedToLockIds.
				this.DeleteWorkOrdersInBatch(session, workOrderIds, false, out failedToLockIds);

				session.CommitTransaction();

				// The outcome is filled in after commit, so None is only reported for deletes that
				// were actually committed.
				foreach (int workOrderId in workOrderIds)
				{
					if (failedToLockIds.Contains(workOrderId))
					{
						outcome.Add(workOrderId, DeleteWorkOrderFailureReason.WorkOrderLocked);
					}
					else
					{
						outcome.Add(workOrderId, DeleteWorkOrderFailureReason.None);
					}
				}
			}
			catch (HelpDeskException)
			{
				// Errors raised before BeginTransaction leave no transaction open, so rollback
				// only runs when one exists.
				if (session.CurrentTransaction != null)
				{
					session.RollbackTransaction();
				}
				throw;
			}
			catch (Exception exc)
			{
				if (session.CurrentTransaction != null)
				{
					session.RollbackTransaction();
				}
				throw new HelpDeskException(exc, HelpDeskErrorCode.UnexpectedBatchWorkOrderDeleteError);
			}
		}
        
		/// <summary>
		/// Locks and deletes the specified work orders.
		/// </summary>
		/// <param name="session">The session.</param>
		/// <param name="workOrderIdsToDelete">An IdCollection containing work orders to delete.</param>
		/// <param name="acquireLockFirst">true to only acquire and release the locks when some work orders could not be locked.</param>
		/// <param name="failedToLockIds">The IDs of the work orders that could not be locked.</param>
		/// <exception cref="HelpDeskException">
		/// If an unexpected error occurs.
		/// </exception>
		public override void DeleteWorkOrdersInBatch(DBSession session,
			IdCollection workOrderIdsToDelete, bool acquireLockFirst, out IdCollection failedToLockIds)
		{
			IdCollection failedIds = new IdCollection();
			IdCollection deletableIds = new IdCollection();
			IdCollection idsToBeDirectlyLocked = new IdCollection();

			// The parent incidents of the work orders being deleted are collected here. They are
			// locked as well, because deleting assignments changes their parent's billing.
			IdCollection workOrderIdsParents = GetParentIncidents(session, workOrderIdsToDelete);

			// get our list of intended for lock candidates
			WorkOrderPermissionCollection permissions = this.GetWorkOrderPermissions(session, workOrderIdsParents);
			// Only parents the caller may modify are locked. A parent that is missing from
			// permissions would make FindByWorkOrderId return null and throw here, so every id
			// from GetParentIncidents is expected to have a permission row.
			IdCollection parentsToBeLocked = new IdCollection(
				workOrderIdsParents.Where<int>(
					(id) => permissions.FindByWorkOrderId(id).CanBeModified ) );

			IdCollection lockedIds = new IdCollection();  // holds result of locking children and parents

			// get our final list of actually locked parents and their children into lockedIds
			failedIds = LockWorkOrdersInBatchForDelete(session, workOrderIdsToDelete, parentsToBeLocked, out lockedIds);

			Exception failure = null;

			try  //so that we unlock when done no matter what
			{
				failedToLockIds = failedIds;

				// Start from the parents meant to be locked. Parents whose lock failed are taken
				// out below, because only locks actually held may be released.
				idsToBeDirectlyLocked.AddRange(parentsToBeLocked);  // locked so far..

				// remove all locked bits that we failed to get directly
				foreach (int failedId in failedIds)
				{
					if (parentsToBeLocked.Contains(failedId))
					{
						idsToBeDirectlyLocked.Remove(failedId);
					}
				}

				// remove children that we successfully got during lock
				foreach (int lockedId in lockedIds)
				{
					if (idsToBeDirectlyLocked.Contains(lockedId))
					{
						idsToBeDirectlyLocked.Remove(lockedId);
					}
				}

				// if we don't have any failures...
				if (failedIds.Count == 0)
				{
					deletableIds.AddRange(workOrderIdsToDelete);
				}
				else
				{
					// otherwise, make a list of ones we succeeded at by eliminating the bad ones.
					deletableIds.AddRange(  
						workOrderIdsToDelete.Where<int>(
                            (id) =>  !failedIds.Contains(id) ) );

					// The remaining deletable ids are locked now too, so they are added to the set
					// that must be released when the method returns without deleting.
					idsToBeDirectlyLocked.AddRange(deletableIds);

					if (acquireLockFirst)
					{
						IdCollection unlockFailedIds = new IdCollection();
						WorkOrderDAO.Instance().BatchUnlock(session, idsToBeDirectlyLocked, ref unlockFailedIds);
						if (unlockFailedIds.Count > 0)
						{
							throw new HelpDeskException(DataAccessErrorCode.MultipleEntityUnlockError, unlockFailedIds);
						}
						// With acquireLockFirst set and some locks missing, nothing is deleted.
						// Every lock taken is released here and the caller receives
						// failedToLockIds to decide what to do next.
						return;
					}
				}

				// At this point every id in deletableIds is locked. The parents go along too, so
				// the delete can update the incidents that stay.
				this.DeleteLockedWorkOrdersInBatch(session, deletableIds, parentsToBeLocked);

				// Deleted rows no longer exist, so they must not be passed to BatchUnlock in the
				// finally block.
				foreach (int deletedId in deletableIds)
				{
					idsToBeDirectlyLocked.Remove(deletedId);
				}
			}
			catch (Exception exc)
			{
				failure = exc;
				throw;
			}
			finally
			{
				// Every lock still held is released here, whether the delete ran, returned early
				// or threw. Ids that were deleted were taken out of the set above, so only
				// surviving rows get unlocked.
				IdCollection unlockFailedIds = new IdCollection();
				WorkOrderDAO.Instance().BatchUnlock(session, idsToBeDirectlyLocked, ref unlockFailedIds);
				if (unlockFailedIds.Count > 0)
				{
					if (failure != null)
					{
						throw new HelpDeskException(failure, DataAccessErrorCode.MultipleEntityUnlockError, unlockFailedIds);
					}
					throw new HelpDeskException(DataAccessErrorCode.MultipleEntityUnlockError, unlockFailedIds);
				}
			}

		}

		#endregion  methods
	}
}
