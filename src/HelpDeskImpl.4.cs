/*
 * Prefills new work orders from metadata default values and handles help desk billing, status
 * changes by localized status name, and deleting solutions under a lock. BuildWorkOrder opens its
 * own database session with the component's credentials. It resolves each configured default
 * against lookup tables through the DAO singletons, and it calls CalculateBilling and
 * TrySetWorkOrderStatusByLocalizedName on that same session. Billing reads the assigned
 * technician's rate through GetTechnicianRate on a child session. It then sets Rate and Charge
 * directly for assignments, or hands incidents to CalculateIncidentBilling, which rebuilds the
 * incident's totals from its linked, pending and edited assignments. Methods that receive a
 * session leave opening and closing it to their caller.
 */
using System;
using BrariVan.Core.Localization;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Inventory;
using BrariVan.Core.DataAccess;
using BrariVan.Core.DAO;
using BrariVan.Core.DAO.Administration;
using BrariVan.Core.DAO.Inventory;
using BrariVan.Core.DAO.HelpDesk;
using BrariVan.Framework.Component;
using BrariVan.Utility.Common.Logging;
using BrariVan.Utility.Common;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl {
    internal sealed partial class HelpDeskImpl : HelpDesk, IComponentImpl, IFrameworkComponent {

        #region Overrides
        /// <summary>
        /// Fills the given work order in place and returns that same instance. The creator and the
        /// assigned technician are always set to technicianInfo. Metadata defaults are applied only
        /// when useMetadataDefaultValues is true. Each default is applied only when the default
        /// localizer reports one for that field, so fields without a default keep whatever value
        /// the caller passed in.
        /// </summary>
        public override WorkOrder BuildWorkOrder(WorkOrder workOrder, TechnicianInfo technicianInfo, bool useMetadataDefaultValues) {
            workOrder.CreatedBy = technicianInfo;
            workOrder.AssignedTechnician = technicianInfo;

            // Use the default values as defined in the metadata.
            if (useMetadataDefaultValues) {
                // The session is opened with the component's own credentials rather than the
                // technician's. TrySetWorkOrderStatusByLocalizedName later builds the
                // status-changing technician from session.Credentials.FullName, so a default
                // status change is recorded under this account.
                DBSession session = DBSession.OpenNew(GetComponentCredentials());
                try {
                    DBSession childSession = session.Connect();
                    try {
                        ILocalizer defaultLocalizer = Localization.GetDefaultLocalizer();
                        LocalizedMetadata localizedMetadata = null;
                        // The Asset default and the Requestor default are exclusive because of the
                        // else-if. When an Asset default exists, the requestor can come only from
                        // the asset's user, and the Requestor default is never consulted.
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.Asset, out localizedMetadata)) {
                            AssetInfo assetInfo = null;
                            int result;
                            // The asset default must parse as an integer id. If it does not parse,
                            // or the lookup throws, assetInfo stays null and the work order keeps
                            // its existing asset and requestor.
                            if(Int32.TryParse(localizedMetadata.Metadata.DefaultValue, out result)) {
                                try {
                                    assetInfo = AssetDAO.Instance().RetrieveInfo(session, result);
                                }
                                catch (Exception exception) { }
                            }
                            if(assetInfo != null) {
                                workOrder.AssetId = assetInfo.Id;
                                // An asset with no user sets only AssetId. The requestor and phone
                                // number are left untouched.
                                if(assetInfo.User != null) {
                                    workOrder.Requestor.User = assetInfo.User;
                                    workOrder.Requestor.Phone.Number = assetInfo.User.Phone.Number;
                                }
                            }
                        }
                        else if (defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.Requestor, out localizedMetadata)) {
                            try {
                                // The default is matched against a user's full name. If no user is
                                // found, ObjectNotFoundException is swallowed and the requestor
                                // stays as passed in.
                                User user = UserDAO.Instance().GetByFullName(session, localizedMetadata.Metadata.DefaultValue);
                                workOrder.Requestor.User = user;
                                workOrder.Requestor.Phone.Number = user.Phone.Number;
                            } catch(ObjectNotFoundException objectNotFoundException) { }
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.Summary, out localizedMetadata)) {
                            workOrder.Summary = localizedMetadata.Metadata.DefaultValue;
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.Priority, out localizedMetadata)) {
                            // Looks the priority up by name and keeps only the first match's name.
                            // An empty result leaves the existing priority unchanged.
                            PriorityCollection priorityCollection = PriorityDAO.Instance().FindByName(session, localizedMetadata.Metadata.DefaultValue);
                            if(priorityCollection.Count > 0) {
                                workOrder.Priority = new PriorityInfo(priorityCollection[0].Name);
                            }
                        }
                        // The Hours default and the later Charge and Location defaults write to
                        // LineItems[0], so the invoice must already hold at least one line item.
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.Hours, out localizedMetadata)) {
                            double result = 0.0;
                            if(Double.TryParse(localizedMetadata.Metadata.DefaultValue, out result)) {
                                workOrder.Invoice.LineItems[0].Hours = result;
                                if(workOrder.AssignedTechnician != null) {
                                    // Because the assigned technician was set to technicianInfo
                                    // above, this billing step is skipped only when technicianInfo
                                    // itself is null. It runs before the Charge default so that a
                                    // computed charge takes precedence.
                                    CalculateBilling(session, workOrder);
                                }
                            }
                        }
                        // The Charge default fills the charge only when billing left it null. For
                        // example, it applies when no Hours default was set, or when no technician
                        // rate produced a charge. The currency text is first converted to a
                        // decimal string so that Double.TryParse can read it; unparsable text
                        // leaves Charge null.
                        if(workOrder.Invoice.LineItems[0].Charge == null && defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.Charge, out localizedMetadata)) {
                            double result = 0.0;
                            string convertedCurrency = StringUtility.ConvertCurrencyToDecimal(localizedMetadata.Metadata.DefaultValue);
                            if(Double.TryParse(convertedCurrency, out result)) {
                                workOrder.Invoice.LineItems[0].Charge = result;
                            }
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.Location, out localizedMetadata)) {
                            LocationCollection locationCollection = LocationDAO.Instance().FindByName(session, localizedMetadata.Metadata.DefaultValue);
                            if(locationCollection.Count > 0) {
                                workOrder.Invoice.LineItems[0].Location = new LocationInfo(locationCollection[0].Name);
                            }
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.Department, out localizedMetadata)) {
                            // Takes the first department with a matching name. The department
                            // number is copied only when the department has one, so a department
                            // without a number leaves DepartmentNumber as it was.
                            DepartmentCollection departmentCollection = DepartmentDAO.Instance().GetDepartmentsByName(session, localizedMetadata.Metadata.DefaultValue);
                            if(departmentCollection.Count > 0) {
                                Department department = departmentCollection[0];
                                workOrder.Invoice.LineItems[0].Department = new DepartmentInfo(department.Name);
                                if(department.Number != null) {
                                    workOrder.Invoice.LineItems[0].DepartmentNumber = new DepartmentNumberInfo(department.Number);
                                }
                            }
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.UserLookup7, out localizedMetadata)) {
                            // Pick-list defaults store the matched entry's Value, not the metadata
                            // text itself. If no entry matches, the pick-list field stays as it
                            // was.
                            UserLookup7Collection userLookup7Collection = UserLookup7DAO.Instance().FindByName(session, localizedMetadata.Metadata.DefaultValue);
                            if(userLookup7Collection.Count > 0) {
                                workOrder.UserDefinedFields[UserDefinedFieldType.PickList][WorkOrder.EFieldIndex.PickList7].Value = userLookup7Collection[0].Value;
                            }   
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.UserLookup8, out localizedMetadata)) {
                            UserLookup8Collection userLookup8Collection = UserLookup8DAO.Instance().FindByName(session, localizedMetadata.Metadata.DefaultValue);
                            if(userLookup8Collection.Count > 0) {
                                workOrder.UserDefinedFields[UserDefinedFieldType.PickList][WorkOrder.EFieldIndex.PickList8].Value = userLookup8Collection[0].Value;
                            }
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.DateTimeField1, out localizedMetadata)) {
                            // For date-time fields only the presence of a default matters. The
                            // stored value is the current local time, and the default's text is
                            // ignored.
                            workOrder.UserDefinedFields[UserDefinedFieldType.DateTime][WorkOrder.EFieldIndex.DateTime1].Value = DateTime.Now;
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.DateTimeField2, out localizedMetadata)) {
                            workOrder.UserDefinedFields[UserDefinedFieldType.DateTime][WorkOrder.EFieldIndex.DateTime2].Value = DateTime.Now;
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.SingleLineTextField1, out localizedMetadata)) {
                            workOrder.UserDefinedFields[UserDefinedFieldType.SingleLineText][WorkOrder.EFieldIndex.SingleLine1].Value = localizedMetadata.Metadata.DefaultValue;
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.SingleLineTextField2, out localizedMetadata)) {
                            workOrder.UserDefinedFields[UserDefinedFieldType.SingleLineText][WorkOrder.EFieldIndex.SingleLine2].Value = localizedMetadata.Metadata.DefaultValue;
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.SingleLineTextField3, out localizedMetadata)) {
                            workOrder.UserDefinedFields[UserDefinedFieldType.SingleLineText][WorkOrder.EFieldIndex.SingleLine3].Value = localizedMetadata.Metadata.DefaultValue;
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.SingleLineTextField4, out localizedMetadata)) {
                            workOrder.UserDefinedFields[UserDefinedFieldType.SingleLineText][WorkOrder.EFieldIndex.SingleLine4].Value = localizedMetadata.Metadata.DefaultValue;
                        }
                        // NumericField1 is parsed as a double into the Number1 slot. NumericField2
                        // below is parsed as an integer into the Integer1 slot, so text such as
                        // "2.5" sets NumericField1 but is skipped for NumericField2.
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.NumericField1, out localizedMetadata)) {
                            double result = 0.0;
                            if(Double.TryParse(localizedMetadata.Metadata.DefaultValue, out result)) {
                                workOrder.UserDefinedFields[UserDefinedFieldType.Number][WorkOrder.EFieldIndex.Number1].Value = result;
                            }
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.NumericField2, out localizedMetadata)) {
                            int result = 0;
                            if(Int32.TryParse(localizedMetadata.Metadata.DefaultValue, out result)) {
                                workOrder.UserDefinedFields[UserDefinedFieldType.Integer][WorkOrder.EFieldIndex.Integer1].Value = result;
                            }
                        }
                        // Type, subtype and category resolve as a chain. The subtype is searched
                        // only among the chosen type's Refinements, and the category only among
                        // the subtype's Refinements. A level whose parent was not found is never
                        // applied, even when that level has its own default.
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.TypeMenu, out localizedMetadata)) {
                            WorkOrderTypeCollection typeList = WorkOrderTypeDAO.Instance().GetAllTypes(session);
                            WorkOrderType workOrderType = null;
                            // TryGet fills workOrderType through the ref argument and returns
                            // whether the default name was found among all work order types.
                            if(typeList.TryGet(localizedMetadata.Metadata.DefaultValue, ref workOrderType)) {
                                workOrder.Type = new WorkOrderTypeInfo(workOrderType.Name);
                                if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.SubtypeMenu, out localizedMetadata)) {
                                    WorkOrderType subtype = null;
                                    if(workOrderType.Refinements.TryGet(localizedMetadata.Metadata.DefaultValue, ref subtype)) {
                                        workOrder.SubType = new WorkOrderTypeInfo(subtype.Name);
                                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.CategoryMenu, out localizedMetadata)) {
                                            WorkOrderType category = null;
                                            if(subtype.Refinements.TryGet(localizedMetadata.Metadata.DefaultValue, ref category)) {
                                                workOrder.Category = new WorkOrderTypeInfo(category.Name);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.UserLookup1, out localizedMetadata)) {
                            UserLookup1Collection userLookup1Collection = UserLookup1DAO.Instance().FindByName(session, localizedMetadata.Metadata.DefaultValue);
                            if(userLookup1Collection.Count > 0) {
                                workOrder.UserDefinedFields[UserDefinedFieldType.PickList][WorkOrder.EFieldIndex.PickList1].Value = userLookup1Collection[0].Value;
                            }
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.UserLookup2, out localizedMetadata)) {
                            UserLookup2Collection userLookup2Collection = UserLookup2DAO.Instance().FindByName(session, localizedMetadata.Metadata.DefaultValue);
                            if(userLookup2Collection.Count > 0) {
                                workOrder.UserDefinedFields[UserDefinedFieldType.PickList][WorkOrder.EFieldIndex.PickList2].Value = userLookup2Collection[0].Value;
                            }
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.UserLookup3, out localizedMetadata)) {
                            UserLookup3Collection userLookup3Collection = UserLookup3DAO.Instance().FindByName(session, localizedMetadata.Metadata.DefaultValue);
                            if(userLookup3Collection.Count > 0) {
                                workOrder.UserDefinedFields[UserDefinedFieldType.PickList][WorkOrder.EFieldIndex.PickList3].Value = userLookup3Collection[0].Value;
                            }
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.UserLookup4, out localizedMetadata)) {
                            UserLookup4Collection userLookup4Collection = UserLookup4DAO.Instance().FindByName(session, localizedMetadata.Metadata.DefaultValue);
                            if(userLookup4Collection.Count > 0) {
                                workOrder.UserDefinedFields[UserDefinedFieldType.PickList][WorkOrder.EFieldIndex.PickList4].Value = userLookup4Collection[0].Value;
                            }
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.UserLookup5, out localizedMetadata)) {
                            UserLookup5Collection userLookup5Collection = UserLookup5DAO.Instance().FindByName(session, localizedMetadata.Metadata.DefaultValue);
                            if(userLookup5Collection.Count > 0) {
                                workOrder.UserDefinedFields[UserDefinedFieldType.PickList][WorkOrder.EFieldIndex.PickList5].Value = userLookup5Collection[0].Value;
                            }
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.UserLookup6, out localizedMetadata)) {
                            UserLookup6Collection userLookup6Collection = UserLookup6DAO.Instance().FindByName(session, localizedMetadata.Metadata.DefaultValue);
                            if(userLookup6Collection.Count > 0) {
                                workOrder.UserDefinedFields[UserDefinedFieldType.PickList][WorkOrder.EFieldIndex.PickList6].Value = userLookup6Collection[0].Value;
                            }
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.SingleLineTextField5, out localizedMetadata)) {
                            workOrder.UserDefinedFields[UserDefinedFieldType.SingleLineText][WorkOrder.EFieldIndex.SingleLine5].Value = localizedMetadata.Metadata.DefaultValue;
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.SingleLineTextField6, out localizedMetadata)) {
                            workOrder.UserDefinedFields[UserDefinedFieldType.SingleLineText][WorkOrder.EFieldIndex.SingleLine6].Value = localizedMetadata.Metadata.DefaultValue;
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.DateRequested, out localizedMetadata)) {
                            // The DateRequested default stamps ExpectedCompletionDate with the
                            // current time. It runs before the status step, like
                            // EnterCompletionDate does.
                            workOrder.ExpectedCompletionDate = DateTime.Now;
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.EnterCompletionDate, out localizedMetadata)) {
                            workOrder.EnteredCompletionDate = DateTime.Now;
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.DateTimeField3, out localizedMetadata)) {
                            workOrder.UserDefinedFields[UserDefinedFieldType.DateTime][WorkOrder.EFieldIndex.DateTime3].Value = DateTime.Now;
                        }
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.DateTimeField4, out localizedMetadata)) {
                            workOrder.UserDefinedFields[UserDefinedFieldType.DateTime][WorkOrder.EFieldIndex.DateTime4].Value = DateTime.Now;
                        }
                        // Status is applied last because ChangeWorkOrderStatus receives
                        // workOrder.EnteredCompletionDate, which the EnterCompletionDate default
                        // may have just set. Failures are logged inside the call and do not stop
                        // the build.
                        if(defaultLocalizer.HasDefaultValue(WorkOrderMetadataName.Status, out localizedMetadata)) {
                            TrySetWorkOrderStatusByLocalizedName(session, workOrder, localizedMetadata.Metadata.DefaultValue);
                        }
                    }
                    finally {
                        // The connected child session is disposed before the outer session is
                        // closed in the enclosing finally, so cleanup runs in reverse order of
                        // acquisition even when a lookup throws.
                        childSession.Dispose();
                    }
                }
                finally {
                    session.Close();
                }
            }

            return workOrder;
        }

        /// <summary>
        /// Returns true only when a status with exactly the given localized name was found and the
        /// status change call completed. Never throws to the caller: every exception, including the
        /// assertion on a null or empty name, is logged and yields false.
        /// </summary>
        public override bool TrySetWorkOrderStatusByLocalizedName(DBSession session, WorkOrder workOrder, string localizedStatusName) {
            bool ret = false;

            try {
                ValueUtility.AssertNotEmptyOrNullString("localizedStatusName", localizedStatusName);
                WorkOrderStatusCollection workOrderStatusCollection = this.GetAllWorkOrderStatuses(session);
                foreach(WorkOrderStatus workOrderStatus in workOrderStatusCollection) {
                    // String.Equals here is an ordinal, case-sensitive comparison, so "Open" does
                    // not match "open". The first matching status wins, and the loop stops there.
                    if(workOrderStatus.LocalizedName.Equals(localizedStatusName)) {
                        // The technician credited with the change is built from the session's
                        // credential full name, not from the work order's assigned technician.
                        TechnicianInfo technicianInfo = new TechnicianInfo(session.Credentials.FullName);
                        // A null is passed as the fourth argument, and the work order's current
                        // EnteredCompletionDate is passed through unchanged.
                        this.ChangeWorkOrderStatus(session, workOrder, technicianInfo, workOrderStatus, null, workOrder.EnteredCompletionDate);
                        ret = true;
                        break;
                    }
                }

                // Reached without an exception when no status matched. The method logs an error
                // and returns false.
                if (!ret) {
                    Log.Error("The status can not be updated by the given localizedStatusName of \"{0}\" because a matching status with that localizedName could not be found.", localizedStatusName);
                }
            }
            catch(Exception exception) {
                Log.Error(exception, "The status can not be updated by the given localizedStatusName of \"{0}\".", localizedStatusName);
            }

            return ret;
        }

        /// <summary>
        /// Retrieving with the lock flag true asks the DAO to lock the solution. If someone else
        /// already holds it, WasLocked is false and the method throws an EntityLockError that names
        /// the current holder.
        /// </summary>
        public override void DeleteSolution(DBSession session, int solutionId) {
            // Attempt to lock the Solution.
            Solution lockedSolution = SolutionDAO.Instance().Retrieve(session, solutionId, true);
            if(!lockedSolution.WasLocked) {
                throw new HelpDeskException(DataAccessErrorCode.EntityLockError, SolutionSearchName, lockedSolution.Id, lockedSolution.LockedBy);
            }

            // The delete happens while the lock is held. An exception thrown here propagates
            // before the unlock step below is reached.
            DeleteSolution(session, lockedSolution);

            // Unlock the Solution.
            if(!SolutionDAO.Instance().Unlock(session, lockedSolution)) {
                // An unlock that reports failure is raised as an EntityUnlockError, even though
                // the delete itself has already been carried out.
                throw new HelpDeskException(DataAccessErrorCode.EntityUnlockError, SolutionSearchName, lockedSolution.Id);
            }
        }

        /// <summary>
        /// Deletes without checking or taking the lock, so the caller must already hold it, as the
        /// id-based overload above does.
        /// </summary>
        public override void DeleteSolution(DBSession session, Solution lockedSolution) {
            SolutionDAO.Instance().Delete(session, lockedSolution);
        }

        /// <summary>
        /// Sets Rate and Charge only for Assignment and Incident work orders. For any other type
        /// the technician rate is looked up, but no field is changed.
        /// </summary>
        public override void CalculateBilling(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields) {
            ValueUtility.AssertNotNullObject("session", session);

            ValueUtility.AssertNotNullObject("workOrderPolicyFields", workOrderPolicyFields);

            // An assignment without a technician has no rate to bill with. The method logs a
            // warning and returns, leaving Rate, Hours and Charge unchanged.
            if (workOrderPolicyFields.WorkOrderType == typeof(Assignment) && workOrderPolicyFields.AssignedTechnician == null) {
                Log.Warn("Could not calculate billing for Assignment #{0} because no technician has been assigned.", workOrderPolicyFields.WorkOrderId);
                return;
            }

            // The rate can be null when there is no technician, the technician is not found, or
            // the lookup fails.
            double? technicianRate = GetTechnicianRate(session, workOrderPolicyFields.AssignedTechnician);

            //handle assignments
            bool isAssignmentType = workOrderPolicyFields.WorkOrderType == typeof(Assignment);
            if (isAssignmentType) {
                // Charge is Rate times Hours using nullable arithmetic. For example, a rate of 50
                // and 2.5 hours gives 125, while a null rate gives a null charge. When Hours is
                // null, Charge is left as it was.
                workOrderPolicyFields.Rate = technicianRate;
                if (workOrderPolicyFields.Hours != null) {
                    workOrderPolicyFields.Charge = workOrderPolicyFields.Rate * workOrderPolicyFields.Hours;
                }
            }

            //handle incidents which use linked assignments
            bool workOrderTypeIsIncident = workOrderPolicyFields.WorkOrderType == typeof(Incident);
            if (workOrderTypeIsIncident) {
                // Incidents are billed from their assignments. Passing null as the edited
                // assignment means the stored and pending assignments are used as they are.
                CalculateIncidentBilling(session, null /*editedAssignment. don't know what the technician is editing yet*/, workOrderPolicyFields, technicianRate);
            }
        }

        public override void CalculateBilling(DBSession session, WorkOrder lockedWorkOrder) {
            ValueUtility.AssertNotNullObject("session", session);

            ValueUtility.AssertNotNullObject("lockedWorkOrder", lockedWorkOrder);

            // Bills through the work order's policy-field wrapper, so the results land on the
            // locked work order itself.
            IWorkOrderPolicyFields workOrderPolicyFields = lockedWorkOrder.WorkOrderPolicyFieldsWrapper;

            CalculateBilling(session, workOrderPolicyFields);
        }

        /// <summary>
        /// Returns null rather than throwing. A null or empty technician name skips the database
        /// lookup entirely, and a missing technician is ignored without logging.
        /// </summary>
        public override double? GetTechnicianRate(DBSession session, TechnicianInfo technicianInfo) {
            double? rate = null;

            string technicianName = technicianInfo == null ? null : technicianInfo.Name;

            // The lookup runs on a child of the caller's session. The child session is closed in
            // the finally block, and the caller's session stays open.
            DBSession childSession = session.OpenChild();
            try {
                try {
                    Technician technician = null;

                    try {
                        if(!String.IsNullOrEmpty(technicianName)) {
                            technician = TechnicianDAO.Instance().GetByName(childSession, technicianName);
                        }
                    }
                    catch(ObjectNotFoundException objectNotFoundException) {
                    }
                    catch(Exception exception) {
                        // Errors other than not-found are logged and leave the technician null, so
                        // the method still returns a null rate.
                        Log.Error(exception);
                    }

                    if(technician != null) {
                        rate = technician.Rate;
                    }
                }
                catch(Exception exception) {
                    // A failure anywhere else in the lookup, such as reading the rate, also
                    // results in a null rate.
                    rate = null;
                }
            }
            finally {
                childSession.Close();
            }

            return rate;
        }
        #endregion

        #region Private Methods
        //overload when editing or viewing after saving Assignment details
        private void CalculateIncidentBilling(DBSession session, Assignment editedAssignment, IWorkOrderPolicyFields workOrderPolicyFields, double? technicianRate) {
            // Does nothing unless the fields belong to an Incident, so the public wrapper overload
            // can be called with any locked incident's fields.
            bool incidentContainsAssignments = workOrderPolicyFields.WorkOrderType == typeof(Incident);
            if (incidentContainsAssignments) {
                // Starts from an empty collection so that a failed FindAll is logged and treated
                // as an incident with no stored assignments.
                AssignmentCollection assignmentCollection = new AssignmentCollection();
                try {
                    // FindAll is called with the work order id, so the collection holds the
                    // assignments stored for this incident.
                    assignmentCollection = AssignmentDAO.Instance().FindAll(session, workOrderPolicyFields.WorkOrderId);
                }
                catch(Exception exception) {
                    Log.Error(exception);
                }

                // When any stored, pending or edited assignment exists, the incident's own Hours
                // and Charge are reset to zero and rebuilt from the assignments below. Otherwise,
                // the incident is billed on its own hours at the technician rate, as an assignment
                // would be.
                if(assignmentCollection.Count > 0 || workOrderPolicyFields.PendingAssignments.Count > 0 || editedAssignment != null) {
                    workOrderPolicyFields.Charge = 0.0d;
                    workOrderPolicyFields.Hours = 0.0d;
                }
                else {
                    workOrderPolicyFields.Rate = technicianRate;
                    if (workOrderPolicyFields.Hours != null) {
                        workOrderPolicyFields.Charge = workOrderPolicyFields.Rate * workOrderPolicyFields.Hours;
                    }
                }

                // For a supplied edited assignment, the flag records whether it is still to be
                // counted. It is cleared when the edited assignment replaces its stored copy in
                // the loop, so that the edited assignment contributes once and its stale stored
                // version contributes not at all.
                bool editedAssignmentExistsInCollection = true;

                //sum up the charge and hours
                foreach (Assignment currentAssignment in assignmentCollection) {
                    // Assignments are matched by Id. The edited version's values are used in place
                    // of the database copy, which may not yet reflect unsaved edits.
                    if(editedAssignment != null && currentAssignment.Id == editedAssignment.Id) {
                        UpdateIncidentBillingFromAssignment(editedAssignment, workOrderPolicyFields);
                        editedAssignmentExistsInCollection = false;
                    }
                    else {
                        UpdateIncidentBillingFromAssignment(currentAssignment, workOrderPolicyFields);
                    }                    
                }

                //handle pending issues
                foreach (Assignment pendingAssignment in workOrderPolicyFields.PendingAssignments) {
                    UpdateIncidentBillingFromAssignment(pendingAssignment, workOrderPolicyFields);
                }

                //handle adding a new assignment
                if(editedAssignmentExistsInCollection) {
                    UpdateIncidentBillingFromAssignment(editedAssignment, workOrderPolicyFields);
                }
            }
        }

        //overload for keeping track of incidents and using linked assignments
        private void CalculateIncidentBilling(DBSession session, Assignment editedAssignment, Incident lockedIncident, double? technicianRate) {
            // Unwraps the locked incident's policy fields so that the totals are written onto that
            // incident.
            IWorkOrderPolicyFields workOrderPolicyFields = lockedIncident.WorkOrderPolicyFieldsWrapper;

            CalculateIncidentBilling(session, editedAssignment, workOrderPolicyFields, technicianRate);
        }
        #endregion
    }
}
