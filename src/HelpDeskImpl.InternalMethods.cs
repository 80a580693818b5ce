/*
 * Routes an incoming email Message to a matching email request rule policy and builds a localized
 * text summary of a message. It also cancels and triggers the mail receive service, deletes email
 * request policies and SLAs, cancels a pending request for change, and copies incident template
 * values onto a locked incident. Each call gets its own disposable Rules, ServiceManagement or
 * ChangeManagement instance from a factory inside a using block. CheckEmailRequestMessages calls
 * StopAndWaitForMailMonitorToCompleteIfRunning before it asks for a new receive. Results are
 * written both as SystemLogHelper events with numeric ids and to the Log writer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Core.Control;

using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Common;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.BOM.Configuration;
using BrariVan.Core.BOM.Licensing;
using BrariVan.Core.BOM.Credential;
using BrariVan.Core.BOM.FileStorage;
using BrariVan.Core.BOM.TableId;
using BrariVan.Core.BOM.SystemLog;
using BrariVan.Core.BOM.Security;
using BrariVan.Core.BOM.UsageIntelligence;
using BrariVan.Core.BOM.CaretOid;
using BrariVan.Core.BOM.Web;
using BrariVan.Core.BOM.Configuration.Ticketing;
using BrariVan.Core.BOM.ChangeManagement;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.SystemLog;
using BrariVan.Core.Security;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.DAO;
using BrariVan.Core.DAO.Common;
using BrariVan.Core.DAO.Administration;
using BrariVan.Core.DAO.Rules;
using BrariVan.Core.DAO.Configuration;
using BrariVan.Core.DAO.Licensing;
using BrariVan.Core.DAO.Credential;
using BrariVan.Core.DAO.FileStorage;
using BrariVan.Core.DAO.HelpDesk;
using BrariVan.Core.DAO.TableId;
using BrariVan.Core.DAO.Security;
using BrariVan.Core.DAO.UsageIntelligence;
using BrariVan.Core.DAO.CaretOid;
using BrariVan.Core.DAO.Configuration.Ticketing;
using BrariVan.Core.FileStorage;
using BrariVan.Core.MessageBroadcast;
using BrariVan.Core.Localization;
using BrariVan.Core.Rules;
using BrariVan.Core.Search;
using BrariVan.Core.ServiceManagement;
using BrariVan.Core.SystemNotification;
using BrariVan.Core.IntelligentNotification;
using BrariVan.Core.SystemAccountSecurity;
using BrariVan.Core.SystemHealth;
using BrariVan.Core.Licensing;
using BrariVan.Core.UsageIntelligence;
using BrariVan.Core.Configuration;
using BrariVan.Core.ChangeManagement;

using BrariVan.Business.HelpDesk.HelpDeskImpl.EmailRequestManagement;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;
using BrariVan.Core.UsersInteractionService;
using System.Linq;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
    internal sealed partial class HelpDeskImpl : HelpDesk
    {
        /// <summary>
        /// Executes the EmailRequestPolicy
        /// </summary>
        public override void ExecuteEmailRequestPolicy(DBSession session, Message message)
        {
            ValueUtility.AssertNotNullObject("session", session);
            ValueUtility.AssertNotNullObject("message", message);

            // The address list is built outside the try block, so a failure here reaches the
            // caller instead of being logged as event 6125 below.
            string toAddresses = GetDelimitedEmailAddresses(message);

            try
            {
                EmailRequestRuleArgs emailRequestRuleArgs = new EmailRequestRuleArgs(session, ExecutionReason.PolicyApplication, message);

                using (Rules rules = RulesFactory.GetInstance(session.Credentials))
                {
                    // The query built from the session and message limits the policies searched in
                    // the "EmailRequestManagement" set to those that match this message; the count
                    // of matches decides which log entry is written.
                    RulesPolicyCollection policies = rules.FindPolicies(session, "EmailRequestManagement", GetPolicyQuery(session, message));

                    //Check log against that message:
                    if (policies.Count == 0)
                    {
                        SystemLogHelper.Create(Context.Internal, EventType.Error, 6114, message.FromAddress.Address, toAddresses, message.Subject);
                        Log.Error(string.Format("ERROR: No policies matched Message: From: {0} To: {1} Subject: {2}", message.FromAddress.Address, toAddresses, message.Subject));
                        // This exception is caught by this method's own catch block, so the caller
                        // never sees it; it ends as a Log.Error entry plus event 6125, and no
                        // policy is run.
                        throw new EmailRequestException(HelpDeskErrorCode.NoEmailRequestPolicyMatchedError, message.FromAddress.Address, toAddresses, message.Subject);
                    }
                    else if (policies.Count == 1)
                    {
                        // Save the log information
                        SystemLogHelper.Create(Context.Internal, EventType.Information, 6118, policies[0].Name, 
                            message.FromAddress.Address, toAddresses, message.Subject);
                    }
                    else
                    {
                        // The loop below depends on the order of the returned collection: it takes
                        // the ordinal of the first policy and gathers every following policy with
                        // the same ordinal, stopping at the first one that differs.
                        int currentLowestOrdinal = -1; //invalid ordinal
                        StringBuilder policyNames = new StringBuilder();
                        bool multiplePoliciesFoundWithSameOrdinal = false;
                        foreach (EmailRequestPolicy policy in policies)
                        {
                            if (currentLowestOrdinal == -1)
                            {
                                // The first policy always seeds the name list and the ordinal,
                                // whatever its ordinal value is.
                                policyNames.Append(policy.Name).Append(" ");
                                currentLowestOrdinal = policy.MatchingOrdinal;
                            }
                            else
                            {
                                if (currentLowestOrdinal != policy.MatchingOrdinal)
                                {
                                    // Example: ordinals 2, 5, 5 stop here at the second policy, so
                                    // only the first name is kept and the flag stays false.
                                    break; //We have processed all email request policies that have the lowest ordinal
                                }
                                else
                                {
                                    policyNames.Append(policy.Name).Append(" ");
                                    // Example: ordinals 2, 2, 5 give the names "A B " with a
                                    // trailing space and set this flag, so event 6115 is logged
                                    // instead of 6118.
                                    multiplePoliciesFoundWithSameOrdinal = true;
                                }
                            }
                        }
                        if (multiplePoliciesFoundWithSameOrdinal)
                        {
                            SystemLogHelper.Create(Context.Internal, EventType.Information, 6115, 
                                message.FromAddress.Address, toAddresses, message.Subject, policyNames.ToString());
                            if (Log.IsInfoLoggingEnabled) Log.Info("Multiple ERM Policies matched: " + policyNames.ToString());
                        }
                        else
                        {
                            // Save the log information
                            SystemLogHelper.Create(Context.Internal, EventType.Information, 6118, policies[0].Name, 
                                message.FromAddress.Address, toAddresses, message.Subject);
                        }
                    }
                    // The first policy in the collection is executed in all cases, even when
                    // several policies share the lowest ordinal; the tie is only logged.
                    EmailRequestPolicy policy1 = (EmailRequestPolicy)policies[0];
                    // Execution runs inside the same try block, so any exception raised by the
                    // policy's actions is logged and swallowed here.
                    rules.ExecutePolicy(policy1, emailRequestRuleArgs);
                }
            }
            catch (Exception exception)
            {
                // Every exception is logged twice, to Log and as system event 6125 with a full
                // exception report, and then dropped, so this method never throws after the
                // address list is built.
                Log.Error(exception);
                //Log any failure to the eventlog
                SystemLogHelper.Create(Context.Internal, EventType.Error, 6125, new string[] { exception.Message }, ErrorUtility.GetExceptionReport(exception));
            }
        }

        /// <summary>
        /// Builds a localized summary for an "unmatched" message.  
        /// </summary>
        public override string BuildLocalizedEmailSummary(DBSession session, Message message)
        {
            ValueUtility.AssertNotNullObject("session", session);
            ValueUtility.AssertNotNullObject("message", message);

            // All three format strings come from the default localizer, not from a culture tied to
            // the session, and the no-attachments text is loaded even when it is not used.
            ILocalizer localizer = Localization.GetDefaultLocalizer();
            string bodyFormat = localizer.GetLocalizedString(6331, LocalizerDataType.WebSiteDB);
            string attachmentFormat = localizer.GetLocalizedString(6332, LocalizerDataType.WebSiteDB);
            string noAttachments = localizer.GetLocalizedString(6333, LocalizerDataType.WebSiteDB);

            StringBuilder unmatchedMessageBuilder = new StringBuilder();
            // The body format is filled by position: {0} sender address, {1} sender display name,
            // {2} delimited recipient addresses, {3} recipient display names, {4} subject, {5}
            // body.
            unmatchedMessageBuilder.Append(String.Format(bodyFormat,
                message.FromAddress.Address,
                message.FromAddress.DisplayName,
                GetDelimitedEmailAddresses(message),
                message.ToAddressDisplayNameValue,
                message.Subject,
                message.Body));
            // A plain "\n" is used, not Environment.NewLine, so the line break is the same on
            // every host.
            unmatchedMessageBuilder.Append("\n");

            if (message.Attachments.Count == 0)
            {
                // no attachments
                unmatchedMessageBuilder.Append(noAttachments);
            }
            else
            {
                // Attachment numbering starts at 1, so the format gets 1, 2, ... as {0} and the
                // file name as {1}; for two attachments the format is applied twice with 1 and 2.
                int attachmentCount = 1;
                foreach (Attachment attachment in message.Attachments)
                {
                    unmatchedMessageBuilder.Append(String.Format(attachmentFormat, attachmentCount, attachment.FileName));
                    attachmentCount++;
                }
            }
            return unmatchedMessageBuilder.ToString();
        }

        /// <summary>
        /// Instructs the MailMonitor to ProcessMessage
        /// </summary>
        public override void CheckEmailRequestMessages(DBSession session)
        {
            try
            {
                // The audit event 6120 is written before the service is reached, so it is recorded
                // even when the receive request later fails.
                SystemLogHelper.Create(Context.Internal, EventType.Audit, 6120);

                using (ServiceManagement svcMgmt = ServiceManagementFactory.GetInstance(GetClientCredentialsFromContext()))
                {
                    // An active receive is cancelled and awaited first, so the new request below
                    // does not run alongside the old one; that helper opens its own
                    // ServiceManagement instance.
                    StopAndWaitForMailMonitorToCompleteIfRunning();
                    // The returned action id is used only for the info log below.
                    int resendRequestActionId = svcMgmt.RequestEmailReceive();

                    if (Log.IsInfoLoggingEnabled) Log.Info(string.Format("Receive ActionId={0}", resendRequestActionId));
                }
            }
            catch (ServiceManagementException serviceManagementException)
            {
                // A receive that is already running is not treated as an error: it is recorded as
                // information event 6371 and the method returns normally.
                if (serviceManagementException.ErrorCode.Equals(ServiceManagementErrorCode.ReceiveAlreadyInProgress))
                {
                    SystemLogHelper.Create(Context.Internal, EventType.Information, 6371);
                }
                else
                {
                    // The bare throw rethrows the original exception with its stack trace;
                    // exceptions other than ServiceManagementException are not caught here at all.
                    throw;
                }

            }
        }

        /// <summary>
        /// Persist an EmailRequestPolicy
        /// </summary>
        public override void PersistEmailRequestPolicy(DBSession session, EmailRequestPolicy emailRequestPolicy)
        {
            ValueUtility.AssertNotNullObject("emailRequestPolicy", emailRequestPolicy);
            ValueUtility.AssertNotNullObject("session", session);

            using (Rules rules = RulesFactory.GetInstance(session.Credentials))
            {
                // The Rules instance stores the policy with the caller's session, so the write is
                // part of that session's database work.
                rules.PersistPolicy(session, emailRequestPolicy);
            }
        }

        /// <summary>
        ///  Delete an EmailRequestPolicy
        /// </summary>
        public override void DeleteEmailRequestPolicy(DBSession session, EmailRequestPolicy emailRequestPolicy)
        {
            ValueUtility.AssertNotNullObject("emailRequestPolicy", emailRequestPolicy);
            ValueUtility.AssertNotNullObject("session", session);

            // The default policy cannot be deleted; the check runs before a Rules instance is
            // created, so nothing is touched when it fails.
            if (emailRequestPolicy.IsDefaultPolicy())
            {
                throw new EmailRequestException(HelpDeskErrorCode.DeleteDefaultEmailRequestPolicyError);
            }
            using (Rules rules = RulesFactory.GetInstance(session.Credentials))
            {
                rules.DeletePolicy(session, emailRequestPolicy);
            }

            // Event 6121 with the policy name is logged only after DeletePolicy returns without
            // throwing.
            SystemLogHelper.Create(Context.Internal, EventType.Information, 6121, emailRequestPolicy.Name);
        }

        /// <summary>
        /// Cancels an active mail receive and waits briefly for it to end, but only when the MAPI
        /// stay-connected setting is on and a receive is running; otherwise it returns at once.
        /// </summary>
        public override void StopAndWaitForMailMonitorToCompleteIfRunning()
        {
            using(ServiceManagement svcMgmt = ServiceManagementFactory.GetInstance(GetClientCredentialsFromContext()))
            {
                bool isMapiStayConnected = svcMgmt.IsMAPIStayConnectedEnabled();

                bool isServiceRunning = svcMgmt.IsReceiveRunning();

                // Both flags are read once before the wait, so a receive that starts after this
                // check is not cancelled.
                if (isMapiStayConnected && (isServiceRunning))                      
                {
                    // The cancel is only a request; the receive may keep running while it finishes
                    // its current work, which is why the loop below polls.
                    svcMgmt.CancelReceiveRequest();

                    // Traced: the condition is tested with cancelAttempts 0 through 15, so there
                    // are at most 16 one-second sleeps; if the receive is still running after
                    // that, the method returns without any error.
                    int cancelAttempts = 0;
                    //ProcessChanges frequently performs notification and may take awhile to complete.  Three seconds is not enough time for that method to exit.
                    //TT 36406: Set the cancelAttempts constraint to 15 seconds and stop checking if the service is running if the cancelAttempts exceeds 15 seconds.  The EMM will continue to run.
                    while (svcMgmt.IsReceiveRunning() && cancelAttempts <= 15 /* 1 seconds per attempt X 15 attempts = TimeToCancelAndWaitForReceiveActionToComplete */)
                    {
                        System.Threading.Thread.Sleep(1000);
                        cancelAttempts++;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes an existing SLA from the SLA Repository.
        /// </summary>
        /// <param name="dbSession">DBSession object</param>
        /// <param name="serviceLevelAgreement">Existing SLA to be deleted</param>
        public override void DeleteServiceLevelAgreement(DBSession dbSession, ServiceLevelAgreement serviceLevelAgreement)
        {
            ValueUtility.AssertNotNullObject("session", dbSession);
            ValueUtility.AssertNotNullObject("serviceLevelAgreement", serviceLevelAgreement);

            //Delete the SLA from the database.
            ServiceLevelAgreementDAO.Instance().Delete(dbSession, serviceLevelAgreement);

            //Delete the SLA attachments from the file storage.
            IdCollection ids = new IdCollection();
            ids.Add(serviceLevelAgreement.Id);
            // Attachments are removed after the database delete, keyed by the SLA id under the
            // "ServiceLevelAgreementsRepository" storage name.
            DeleteAttachments("ServiceLevelAgreementsRepository", ids);
        }


        /// <summary>
        /// Cancels the request for change linked to a work order when the order is under change
        /// control and the request is still pending.
        /// </summary>
        private void CancelRequestForChange(DBSession session, WorkOrder workOrder)
        {
            using (ChangeManagement.ChangeManagement cm = ChangeManagement.ChangeManagementFactory.GetInstance(session.Credentials))
            {
                RequestForChange requestForChange;
                // The out parameter holds the linked request only when IsChangeControlled returns
                // true, so it is read only inside this branch.
                if (cm.IsChangeControlled(session, workOrder, out requestForChange))
                {
                    // Requests that are already decided or marked NotRequested are left alone;
                    // only a pending one is cancelled.
                    if (!requestForChange.IsDecided && requestForChange.Status != RequestForChangeStatusType.NotRequested)
                        cm.CancelRequestForChange(session, requestForChange);
                } 
            }
        }

        /// <summary>
        /// Copies an incident template onto an incident that the caller has already locked. A
        /// template value replaces the incident value when it is set; when applyAllTemplateFields
        /// is true, every listed field is replaced, so empty template values clear the incident.
        /// </summary>
        private void ApplyIncidentTemplateFields(DBSession session, Incident lockedIncident, IncidentTemplate incidentTemplate, TechnicianInfo loggedInTechnician, bool applyAllTemplateFields)
        {
            ValueUtility.AssertNotNullObject("session", session);
            ValueUtility.AssertNotNullObject("lockedIncident", lockedIncident);
            ValueUtility.AssertNotNullObject("incidentTemplate", incidentTemplate);

            //If the user does not have the WorkOrder::Modify permission then throw an exception...
            UserSecurity.AssertSecurableOperation(GetClientCredentialsFromContext(), HelpDeskSecurableOperations.ModifyWorkOrder);

            // The assigned technician is saved before any change so it can be put back at the end
            // unless skill routing will assign one.
            TechnicianInfo assTech = lockedIncident.AssignedTechnician;
            // autoAssign is true when skill routing cannot apply automatically; in that case the
            // saved technician is always restored at the end of the method.
            bool autoAssign = !lockedIncident.CanSkillRoutingAutoApply;

            //copy the incident template summary to the incident
            lockedIncident.Summary = incidentTemplate.Summary != null || applyAllTemplateFields ? incidentTemplate.Summary : lockedIncident.Summary;
            
            //copy the incident template work order type to the incident    
            lockedIncident.Type = incidentTemplate.Type != null || applyAllTemplateFields ? incidentTemplate.Type : lockedIncident.Type;

            //copy the incident template work order sub-type to the incident
            lockedIncident.SubType = incidentTemplate.SubType != null || applyAllTemplateFields ? incidentTemplate.SubType : lockedIncident.SubType;

            //copy the incident template category to the incident
            lockedIncident.Category = incidentTemplate.Category != null || applyAllTemplateFields ? incidentTemplate.Category : lockedIncident.Category;

			//copy the incident template priority to the incident
            lockedIncident.Priority = incidentTemplate.Priority != null || applyAllTemplateFields ? incidentTemplate.Priority : lockedIncident.Priority;

			//copy the incident template status to the incident
            lockedIncident.Status = incidentTemplate.Status != null || applyAllTemplateFields ? incidentTemplate.Status : lockedIncident.Status;

            //copy the incident template requestor to the incident
            lockedIncident.Requestor.User = incidentTemplate.Requestor.User != null || applyAllTemplateFields ? incidentTemplate.Requestor.User : lockedIncident.Requestor.User;
            // Only the phone number is copied from the template requestor phone, and only the User
            // of the requestor; other requestor fields stay as they are.
            lockedIncident.Requestor.Phone.Number = incidentTemplate.Requestor.Phone.Number != null || applyAllTemplateFields ? incidentTemplate.Requestor.Phone.Number : lockedIncident.Requestor.Phone.Number;

            //copy the incident template work order notficiation cc address to the incident
            if (!String.IsNullOrEmpty(incidentTemplate.NotificationCcAddress) || applyAllTemplateFields)
                lockedIncident.NotificationCcAddress = incidentTemplate.NotificationCcAddress;

            //copy the incident template work order notficiation bcc address to the incident
            if (!String.IsNullOrEmpty(incidentTemplate.NotificationBccAddress) || applyAllTemplateFields)
                lockedIncident.NotificationBccAddress = incidentTemplate.NotificationBccAddress;

            //copy the incident template work order line item hours to the incident
            double? lockedIncidentLineItemHours = lockedIncident.Invoice.LineItems[0].Hours;
            // Only the first invoice line item is used on both sides, so both invoices must have
            // at least one line item or indexing fails.
            double? incidentTemplateLineItemHours = incidentTemplate.Invoice.LineItems[0].Hours;
            // Example: template hours null and applyAll false keeps the incident hours; template
            // hours 2.5 replaces them; applyAll true with null template hours sets them to null.
            lockedIncident.Invoice.LineItems[0].Hours = incidentTemplateLineItemHours.HasValue || applyAllTemplateFields ? incidentTemplateLineItemHours : lockedIncidentLineItemHours;

            //copy the incident template work order line item charge to the incident
            double? lockedIncidentLineItemCharge = lockedIncident.Invoice.LineItems[0].Charge;
            double? incidentTemplateLineItemCharge = incidentTemplate.Invoice.LineItems[0].Charge;
            lockedIncident.Invoice.LineItems[0].Charge = incidentTemplateLineItemCharge.HasValue || applyAllTemplateFields ? incidentTemplateLineItemCharge : lockedIncidentLineItemCharge;

            //copy the incident template work order line item department to the incident
            DepartmentInfo lockedIncidentLineItemDepartment = lockedIncident.Invoice.LineItems[0].Department;
            DepartmentInfo incidentTemplateLineItemDepartment = incidentTemplate.Invoice.LineItems[0].Department;
            // Department, department number and location follow the same rule as hours, applied to
            // the first line item only.
            lockedIncident.Invoice.LineItems[0].Department = incidentTemplateLineItemDepartment != null || applyAllTemplateFields ? incidentTemplateLineItemDepartment : lockedIncidentLineItemDepartment;

            //copy the incident template work order line item department number to the incident
            DepartmentNumberInfo lockedIncidentLineItemDepartmentNumber = lockedIncident.Invoice.LineItems[0].DepartmentNumber;
            DepartmentNumberInfo incidentTemplateLineItemDepartmentNumber = incidentTemplate.Invoice.LineItems[0].DepartmentNumber;
            lockedIncident.Invoice.LineItems[0].DepartmentNumber = incidentTemplateLineItemDepartmentNumber != null || applyAllTemplateFields ? incidentTemplateLineItemDepartmentNumber : lockedIncidentLineItemDepartmentNumber;

            //copy the incident template work order line item location to the incident
            LocationInfo lockedIncidentLineItemLocation = lockedIncident.Invoice.LineItems[0].Location;
            LocationInfo incidentTemplateLineItemLocation = incidentTemplate.Invoice.LineItems[0].Location;
            lockedIncident.Invoice.LineItems[0].Location = incidentTemplateLineItemLocation != null || applyAllTemplateFields ? incidentTemplateLineItemLocation : lockedIncidentLineItemLocation;

            //copy the incident template work order technician note to the incident
            foreach (TechnicianWorkOrderNote incidentTemplateTechnicianNote in incidentTemplate.TechnicianNotes)
            {
                // Notes are cloned with the logged-in technician and appended, not replaced, so
                // applying the same template twice adds the notes twice.
                TechnicianWorkOrderNote technicianNote = incidentTemplateTechnicianNote.CloneForTemplateApplication(true, true, loggedInTechnician) as TechnicianWorkOrderNote;
                lockedIncident.TechnicianNotes.Add(technicianNote);
            }

            //copy the incident template work order issue description notes to the incident
            foreach (IssueDescriptionWorkOrderNote incidentTemplateIssueDescriptionNote in incidentTemplate.IssueDescriptionNotes)
            {
                // Issue description notes are cloned and appended the same way as the technician
                // notes.
                IssueDescriptionWorkOrderNote issueDescriptionNote = incidentTemplateIssueDescriptionNote.CloneForTemplateApplication(true, true, loggedInTechnician) as IssueDescriptionWorkOrderNote;
                lockedIncident.IssueDescriptionNotes.Add(issueDescriptionNote);
            }

            //copy the incident template work order resolution notes to the incident
            foreach (ResolutionWorkOrderNote incidentTemplateResolutionNote in incidentTemplate.ResolutionNotes)
            {
                // Resolution notes are cloned and appended the same way; the incident keeps its
                // own existing notes.
                ResolutionWorkOrderNote resolutionNote = incidentTemplateResolutionNote.CloneForTemplateApplication(true, true, loggedInTechnician) as ResolutionWorkOrderNote;
                lockedIncident.ResolutionNotes.Add(resolutionNote);
            }

            // Custom Fields
            // Work Order Incident
            AssignIncidentCustomField(lockedIncident, incidentTemplate, UserDefinedFieldType.ExtendedUDF, 0);
            // Each custom field slot is passed by type and zero-based index: six ExtendedUDF, four
            // WebUDF, one InitiatorUDF, one RequestorUDF and eight InvoiceUDF, twenty calls in
            // all.
            AssignIncidentCustomField(lockedIncident, incidentTemplate, UserDefinedFieldType.ExtendedUDF, 1);
            AssignIncidentCustomField(lockedIncident, incidentTemplate, UserDefinedFieldType.ExtendedUDF, 2);
            AssignIncidentCustomField(lockedIncident, incidentTemplate, UserDefinedFieldType.ExtendedUDF, 3);
            AssignIncidentCustomField(lockedIncident, incidentTemplate, UserDefinedFieldType.ExtendedUDF, 4);
            AssignIncidentCustomField(lockedIncident, incidentTemplate, UserDefinedFieldType.ExtendedUDF, 5);
            AssignIncidentCustomField(lockedIncident, incidentTemplate, UserDefinedFieldType.WebUDF, 0);
            AssignIncidentCustomField(lockedIncident, incidentTemplate, UserDefinedFieldType.WebUDF, 1);
            AssignIncidentCustomField(lockedIncident, incidentTemplate, UserDefinedFieldType.WebUDF, 2);
            AssignIncidentCustomField(lockedIncident, incidentTemplate, UserDefinedFieldType.WebUDF, 3);
            AssignIncidentCustomField(lockedIncident, incidentTemplate, UserDefinedFieldType.InitiatorUDF, 0);
            AssignIncidentCustomField(lockedIncident, incidentTemplate, UserDefinedFieldType.RequestorUDF, 0);
            AssignIncidentCustomField(lockedIncident, incidentTemplate, UserDefinedFieldType.InvoiceUDF, 0);
            AssignIncidentCustomField(lockedIncident, incidentTemplate, UserDefinedFieldType.InvoiceUDF, 1);
            AssignIncidentCustomField(lockedIncident, incidentTemplate, UserDefinedFieldType.InvoiceUDF, 2);
            AssignIncidentCustomField(lockedIncident, incidentTemplate, UserDefinedFieldType.InvoiceUDF, 3);
            AssignIncidentCustomField(lockedIncident, incidentTemplate, UserDefinedFieldType.InvoiceUDF, 4);
            AssignIncidentCustomField(lockedIncident, incidentTemplate, UserDefinedFieldType.InvoiceUDF, 5);
            AssignIncidentCustomField(lockedIncident, incidentTemplate, UserDefinedFieldType.InvoiceUDF, 6);
            AssignIncidentCustomField(lockedIncident, incidentTemplate, UserDefinedFieldType.InvoiceUDF, 7);

            // The current attachment names are gathered once so that copied template attachments
            // get names chosen against them.
            List<string> existingFiles = lockedIncident.Attachments.Select(li => li.Name).ToList();

            // work order attachment copy file
            foreach (WorkOrderAttachment templeteAttachment in incidentTemplate.Attachments)
            {
                // Only an attachment record is created: the file itself is referred to through
                // CopyFromURI and the IsCopied flag, and no content is copied here.
                WorkOrderAttachment workOrderAttachment = new WorkOrderAttachment();
                workOrderAttachment.Size = templeteAttachment.Size;
                // The unique name is chosen against the names captured before the loop; this code
                // does not add the new name to that list.
                workOrderAttachment.Name = FileSystemUtility.GetUniqueFileName(templeteAttachment.Name, existingFiles);
                workOrderAttachment.LastModifiedDate = DateTime.Now;
                // loggedInTechnician is not checked for null at the start, but it is used here, so
                // it must be set whenever the template has attachments.
                workOrderAttachment.LastModifiedBy = loggedInTechnician.Name;
                workOrderAttachment.CreatedBy = loggedInTechnician.Name;
                // DateTime.Now is read separately for the creation and last modified dates, so the
                // two values can differ slightly; both use local time.
                workOrderAttachment.CreationDate = DateTime.Now;
                workOrderAttachment.IsCopied = true;
                workOrderAttachment.CopyFromURI = templeteAttachment.URI;
                // After all attachments, HandlePolicyMatchingCriteriaChanged re-checks the email
                // routing policy against the changed fields, and then the saved technician is
                // restored if autoAssign is true or the incident has no skill routing policy.
                lockedIncident.Attachments.Add(workOrderAttachment);
            }

            //we need to check if any incident fields caused the current Email Routing Policy to no longer apply
            HandlePolicyMatchingCriteriaChanged(session, lockedIncident);

            //keep the previously assigned technician unless skill routing is going to assign one
            if (autoAssign || lockedIncident.SkillRoutingPolicy == null)
                lockedIncident.AssignedTechnician = assTech;
        }


    }

}
