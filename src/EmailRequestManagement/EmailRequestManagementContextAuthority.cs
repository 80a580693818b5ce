#region using

using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.IO;

using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Common;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.BOM.SystemLog;
using BrariVan.Core.Credential;
using BrariVan.Core.DAO;
using BrariVan.Core.DAO.Administration;
using BrariVan.Core.DAO.HelpDesk;
using BrariVan.Core.DataAccess;
using BrariVan.Core.FileStorage;
using BrariVan.Core.Localization;
using BrariVan.Core.Rules;
using BrariVan.Core.SystemLog;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Business.Administration;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;
using BrariVan.Core.Configuration;

#endregion

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.EmailRequestManagement
{
    /// <summary>
    /// Represents the execution object for a IContextAuthority in charge of executing the Email Request
    /// management rules. These rules are placed here because they create work order objects from email
    /// messages, store and communicate them
    /// </summary>
    public class EmailRequestManagementContextAuthority : ContextAuthority
    {
        #region class methods

        #region public methods
   
        /// <summary>
        /// Constructs instances of this class.
        /// </summary>
        /// <param name="credentials">The security credentials requesting this authority.</param>
        public EmailRequestManagementContextAuthority(SecurityCredentials credentials)
            : base(EmailRequestContext, credentials)
        {
        }

        /// <summary>
        /// Executes rules defined in a policy and returns the result. 
        /// </summary>
        /// <param name="policy">The policy to process.</param>
        /// <param name="ruleArgs">The argument to the rules in the policy.</param>
        /// <returns>Result from executing the policy as ExecutionResult</returns>
        /// <exception cref="ArgumentNullException">policy or ruleArgs are null.</exception>
        /// <exception cref="NotSupportedException">The execution reason is not supported.</exception>
        public override ExecutionResult ExecutePolicy(RulesPolicy policy, RuleArgs ruleArgs)
        {
            ValueUtility.AssertNotNullObject("policy", policy);
            ValueUtility.AssertNotNullObject("ruleArgs", ruleArgs);

            // Any policy that is not an EmailRequestPolicy becomes null here and only fails once
            // the template setting is read.
            EmailRequestPolicy emailRequestPolicy = policy as EmailRequestPolicy;

            switch (ruleArgs.ExecutionReason)
            {
                case ExecutionReason.ContextSpecific:
                    throw new NotSupportedException("ExecutionReason.ContextSpecific is not supported.");

                case ExecutionReason.PolicyApplication:
                    this.ExecuteInitialPolicyApplication(emailRequestPolicy, ruleArgs);
                    break;

                case ExecutionReason.Monitoring:
                    throw new NotSupportedException("Monitoring ExecutionReason not supported for ERM.");
                    
                default:
                    throw new NotSupportedException("Unknown ExecutionReason.");
            }

            // Success is returned whenever no exception escapes, including when the message was
            // malformed or processing failed inside the handler.
            ExecutionResult executionResult = new ExecutionResult(policy.Name, policy.Id, ExecutionResultType.Success);
            return executionResult;
        }

        #endregion

        #region private methods
        
        /// <summary>
        /// Handles the initial rule execution for the given policy App
        /// </summary>
        private void ExecuteInitialPolicyApplication(EmailRequestPolicy emailRequestPolicy, RuleArgs ruleArgs)
        {
            DBSession session = ruleArgs.DBSession;
            EmailRequestRuleArgs emailRuleArgs = ruleArgs as EmailRequestRuleArgs;

            Message emailMessage = emailRuleArgs.Message;

            // A message without a sender address cannot get a requester or a reply, so it is
            // logged and no work order is made.
            if (emailMessage == null || 
                emailMessage.FromAddress == null ||
                String.IsNullOrEmpty(emailMessage.FromAddress.Address))
            {
                if (Log.IsInfoLoggingEnabled)
                {
                    Log.Info(String.Format("Malformed Message detected: Message={0}", emailMessage));
                }
                SystemLogHelper.Create(BrariVan.Core.BOM.SystemLog.Context.ServiceManager, BrariVan.Core.BOM.SystemLog.EventType.Warning, 6112, new string[0], GetEmailSummaryText(emailMessage, emailRequestPolicy));
                return;
            }

            try
            {              
                using (HelpDesk helpDesk = HelpDeskFactory.GetInstance(session.Credentials))
                {                   
                    // create the workOrder from template to get about what should work from the IncidentTemplate settings,
                    // also need to have an assignee for this to work, so we'll fake one, since we don't have an assignee yet
                    TechnicianInfo technicianInfo = new TechnicianInfo(HelpDeskConstants.EmailMonitorUser, HelpDeskConstants.EmailMonitorUser);
                    Incident workOrder = (Incident)helpDesk.BuildWorkOrder(new Incident(), null, true);

                    workOrder.CreatedBy = workOrder.LastModifiedBy = technicianInfo;
                    
                    AssignmentCollection assignments = new AssignmentCollection();
                    if (emailRequestPolicy.TemplateId.HasValue)
                    {
                        IncidentTemplateCollection templates = IncidentTemplateDAO.Instance().Find(session, new IdCollection { emailRequestPolicy.TemplateId.Value });
                        if (templates.Count == 0)
                        {
                            Log.WarnForce("IncidentTemplate ID={0} not found! The template will not be applied to the work order.", emailRequestPolicy.TemplateId.Value);
                        }
                        else
                        {
                            helpDesk.ApplyIncidentTemplate(session, workOrder, templates[0], technicianInfo, true);
                            // Pending assignments are persisted and copied to a local list, then
                            // cleared so later persists of the work order do not create them
                            // again; the local list is the only handle on them from here on.
                            helpDesk.PersistPendingAssignments(session, workOrder);
                            foreach (Assignment assignment in workOrder.PendingAssignments)
                            {
                                assignments.Add(assignment);
                            }

                            workOrder.PendingAssignments.Clear();
                            session.SaveChanges();
                        }
                    }
                    
                    // should not have an asset, because we're an email request
                    workOrder.AssetId = null;

                    // blank our this requestor information so it's not overwritten
                    workOrder.Requestor.User = null;
                    workOrder.Requestor.ReplyBack.Address = null;
                    workOrder.Requestor.Name = null;

                    // find the requestor and give him a reply back address
                    UserCollection users = UserDAO.Instance().FindByDisplayNameOrEmailAddress(session, emailMessage.FromAddress.DisplayName, emailMessage.FromAddress.Address);

                    if (users.Count > 0)
                    {
                        // We found 1 or more users with the same email address: let's log this issue
                        if (users.Count > 1)
                        {
                            StringBuilder emailAddresses = new StringBuilder();
                            foreach (User foundUser in users)
                            {
                                emailAddresses.Append(foundUser.FullName).Append(" <").Append(foundUser.Email.Address).Append("> ");
                            }
                            
                            SystemLogHelper.Create(BrariVan.Core.BOM.SystemLog.Context.ServiceManager, BrariVan.Core.BOM.SystemLog.EventType.Informational, 6151, emailMessage.FromAddress.DisplayName, emailMessage.FromAddress.Address, emailAddresses.ToString());
                        }

                        // Even if more than one user share the same email address, we take the first user found
                        workOrder.Requestor.User = users[0];

                        // And if user is changed, let's apply default policies to that request
                        helpDesk.HandleWorkOrderRequestorChanged(session, workOrder);
                        foreach (Assignment assignment in assignments)
                        {
                            assignment.Requestor.User = users[0];
                            
                            // And if user is changed, let's apply default policies to the assignement #1
                            helpDesk.HandleWorkOrderRequestorChanged(session, assignment);
                        }
                    }
                    // else, apply the information given by FromAddress
                    else
                    {
                        // get and stuff the requestor name
                        string fromName = emailMessage.FromAddress.Address;
                        // Names over 47 characters are cut and given "...", giving at most 50
                        // characters; a 60-character address becomes its first 47 characters plus
                        // "...".
                        if (StringUtility.Truncate(emailMessage.FromAddress.Address, ref fromName, 47))
                        {
                            fromName += "...";

                            SystemLogHelper.Create(BrariVan.Core.BOM.SystemLog.Context.ServiceManager, BrariVan.Core.BOM.SystemLog.EventType.Informational, 6835, emailMessage.FromAddress.Address);
                        }
                        
                        // And if user is changed (ReplyBack field will be modified), let's apply default policies to that request
                        workOrder.Requestor.Name = fromName;
                        workOrder.Requestor.ReplyBack.Address = emailMessage.FromAddress.Address;
                        
                        foreach (Assignment assignment in assignments)
                        {
                            assignment.Requestor.Name = fromName;
                            assignment.Requestor.ReplyBack.Address = emailMessage.FromAddress.Address;                           
                        }
                    }

                    string subject = emailMessage.Subject;
                    // Same rule as the requester name: subjects over 97 characters are cut and
                    // given "...", at most 100 characters.
                    if (StringUtility.Truncate(emailMessage.Subject, ref subject, 97))
                    {
                        subject += "...";
                        
                        SystemLogHelper.Create(BrariVan.Core.BOM.SystemLog.Context.ServiceManager, BrariVan.Core.BOM.SystemLog.EventType.Informational, 6834, emailMessage.Subject);
                    }

                    // if this is an "append information" email, we shouldn't use the email subject as its being given to us,
                    // so make the subject the target of the append
                    if (subject != null && subject.StartsWith(AppendInformationEmailSubjectPrefix))
                    {
                        // Only a subject with exactly one colon is treated as an append, so
                        // "APPEND:123" yields the target id 123; "APPEND:12:3" or an id with extra
                        // colons is logged as malformed and the subject is kept unchanged.
                        string[] splitSource = subject.Split(':');

                        if (splitSource.Length != 2)
                        {
                            Log.Error("ERROR: Got email to process via ERM with APPEND subject that is malformed: {0}", subject);
                        }
                        else
                        {
                            int targetWorkOrderID = -1;
                            if (Int32.TryParse(splitSource[1], out targetWorkOrderID))
                            {
                                try
                                {
                                    WorkOrder targetWorkOrder = WorkOrderDAO.Instance().Retrieve(session, targetWorkOrderID);

                                    // Only an archived target changes the subject; for an open
                                    // target the subject stays "APPEND:n". A missing target or a
                                    // failed lookup is caught below so the mail still becomes a
                                    // new work order.
                                    if (targetWorkOrder.Status.SystemStatus == WorkOrderSystemStatus.Archived)
                                    {
                                        string archiveMessage = GetLocalizedLabel(6897);

                                        subject = string.Format(archiveMessage, targetWorkOrderID);
                                        
                                        // placed this in the log message to not localize the email address, which is what system.message.6898 calls for
                                        SystemLogHelper.Create(BrariVan.Core.BOM.SystemLog.Context.ServiceManager, BrariVan.Core.BOM.SystemLog.EventType.Informational, 6898, workOrder.Requestor.Name, targetWorkOrderID.ToString());
                                    }
                                }
                                catch (Exception ex) 
                                {
                                    Log.Error(ex, "ERROR: Could not process an 'APPEND' message appropriately: {0}", subject);
                                }
                            }
                        }
                    }
                    
                    workOrder.Summary = subject;

                    // The UseToAddressForNotifications field forces the use of the To-Address as the notification FROM address.
                    if (emailRequestPolicy.UseToAddressForNotifications
                        && emailMessage.HasToAddress)
                    {
                        workOrder.NotificationFromAddress = emailMessage.ToAddressValue;
                    }

                    // Runs after summary and notification addresses are set so policy matching
                    // sees the final values.
                    helpDesk.HandlePolicyMatchingCriteriaChanged(session, workOrder);

                    // hacking the expected completion date to be the current time, since we
                    // dont have an offset date that causes the ExpectedCompletionDate FieldRule
                    // to throw an exception
                    if (HasDefaultValue(1252))
                    {
                        if (!workOrder.ExpectedCompletionDate.HasValue)
                        {
                            workOrder.ExpectedCompletionDate = DateTime.Now;
                        }
                    }

                    if (emailMessage.CcAddresses != null
                        && emailMessage.CcAddresses.Count > 0)
                    {
                        // Empty Cc entries are skipped; "a@x;b@y;" loses its trailing separator,
                        // and if nothing is left the work order's Cc field is not touched.
                        string ccAddresses = string.Empty;
                        foreach (CcAddress address in emailMessage.CcAddresses)
                        {
                            if (!string.IsNullOrEmpty(address.Address))
                            {
                                ccAddresses += address.Address + ";";
                            }
                        }

                        // Remove trailing ";"
                        if (!string.IsNullOrEmpty(ccAddresses))
                        {
                            ccAddresses = ccAddresses.Remove(ccAddresses.Length - 1, 1);
                            workOrder.NotificationCcAddress = ccAddresses;
                        }
                    }

                    // The work order is persisted here, before attachments are stored, because the
                    // storage folder below is named after workOrder.Id.
                    helpDesk.PersistWorkOrder(session, workOrder);
                
                    Technician assigned = null;
                    if (emailRequestPolicy.AssignedTechnicianId.HasValue)
                    {
                        TechnicianCollection technicians = TechnicianDAO.Instance().Get(session, new IdCollection { emailRequestPolicy.AssignedTechnicianId.Value });
                        if (technicians.Count == 0)
                        {
                            Log.WarnForce("Technician ID={0} not found! The work order will not be assigned to a technician.", emailRequestPolicy.AssignedTechnicianId.Value);
                        }
                        else
                        {
                            assigned = technicians[0];
                            workOrder.AssignedTechnician = new TechnicianInfo(assigned.Name);
                        }
                    }
                        
                    // Runs after the work order is persisted, so a policy technician set here
                    // reaches template assignments, and the work order object, only through later
                    // persists.
                    foreach (Assignment assignment in assignments)
                    {
                        // The work order policy assigned a technician?
                        if (assigned == null)
                        {
                            // Template assigned a technician: Overwrite the default one
                            if (((TechnicianInfo)assignment.AssignedTechnician).Equals(new TechnicianInfo(HelpDeskConstants.EmailMonitorUser)))
                            {
                                // cheat our fake technician and set the assignment back to null, then just carry on as if
                                // everything is normal, since we've got the email technician assigned
                                assignment.AssignedTechnician = null;
                            }
                        }
                        else
                        {
                            // Work order policy assigned a technician: This technician has more priority than the one from the template...
                            assignment.AssignedTechnician = new TechnicianInfo(assigned.Name);
                        }                     
                            
                        // Set Billable only if there is a Cost per Hour.
                        double? technicianRate = helpDesk.GetTechnicianRate(session, assignment.AssignedTechnician);
                        if (technicianRate.HasValue)
                        {
                            helpDesk.CalculateBilling(session, assignment);
                        }                                                  
                    }

                    // Saves the technician and billing changes before each assignment is persisted
                    // on its own.
                    session.SaveChanges();

                    foreach (Assignment assignment in assignments)
                    {
                        helpDesk.PersistWorkOrder(session, assignment);
                    }

                    // The work order must have a technician assigned for billing to work--notice that we changed them to
                    // be the same when we created the work order. If there wasn't a template, we're still pointed at the
                    // email monitor; if there was at least 1 assignment, we're pointed at the first one. the default
                    // assigned technician is applied later on in the Helpdesk.PersistWorkOrder
                    if (assignments.Count == 0)
                    {
                        double? technicianRate = helpDesk.GetTechnicianRate(session, workOrder.AssignedTechnician);
                        if (technicianRate.HasValue)
                        {
                            helpDesk.CalculateBilling(session, workOrder);
                        }  
                    }

                    // Names already on the work order, e.g. from the template, are collected so
                    // new attachment names do not clash with them.
                    List<string> existingAttachmentNames = workOrder.Attachments.Select(li => li.Name).ToList();

                    // create attachment objects for the email message attachments
                    foreach (Attachment emailMessageAttachment in emailMessage.Attachments)
                    {
                        string attachmentFileName = Path.GetFileName(emailMessageAttachment.FileName);
                        // GetFileName strips any directory part, but "." or ".." would still
                        // address the work order folder or its parent in storage, so each dot
                        // becomes an underscore ("..": "__").
                        if (attachmentFileName == "." || attachmentFileName == "..")
                        {
                            attachmentFileName = attachmentFileName.Replace('.', '_');
                        }

                        WorkOrderAttachment attachment = new WorkOrderAttachment();
                        attachment.Size = emailMessageAttachment.FileData.LongLength;
                        attachment.Name = FileSystemUtility.GetUniqueFileName(attachmentFileName, existingAttachmentNames);
                        attachment.LastModifiedDate = DateTime.Now;
                        attachment.LastModifiedBy = EmailRequestContext;
                        attachment.CreatedBy = EmailRequestContext;
                        attachment.CreationDate = DateTime.Now;
                        attachment.IsCopied = true;

                        workOrder.Attachments.Add(attachment);

                        using (FileStorage fileStorage = FileStorageFactory.GetInstance(session.Credentials))
                        {
                            // The stored file uses the unique attachment name, so two attachments
                            // with the same file name are stored apart.
                            string uniqueFileName = Path.Combine(workOrder.Id.ToString(), attachment.Name);
                            fileStorage.Create(new FileContent(emailMessageAttachment.FileData), "IncidentRepository", uniqueFileName);
                        }
                    }
                   
                    // Built after attachments are added so the summary lists their final,
                    // de-duplicated names.
                    IssueDescriptionWorkOrderNote messageNote = new IssueDescriptionWorkOrderNote(EmailRequestContext);
                    messageNote.Text = GetEmailSummaryText(emailMessage, emailRequestPolicy, workOrder);                    
                    workOrder.IssueDescriptionNotes.Add(messageNote);
                    
                    foreach (Assignment assignment in assignments)
                    {
                        IssueDescriptionWorkOrderNote notificationNote = new IssueDescriptionWorkOrderNote(EmailRequestContext);
                        notificationNote.Text = GetEmailSummaryText(emailMessage, emailRequestPolicy, assignment);
                        assignment.IssueDescriptionNotes.Add(notificationNote);
                    }
                
                    // send the notifications--first to the workorder then to all the assignments
                    if (emailRequestPolicy.SendAutoResponse)
                    {
                        // A failed auto-reply is logged on its own so the work order, notes and
                        // template attachments are still processed.
                        try
                        {
                            this.SendNotificationMessage(session, emailRuleArgs.Message, workOrder, emailRequestPolicy);
                        }
                        catch (Exception err)
                        {
                            Log.Error(err);

                            SystemLogHelper.Create(BrariVan.Core.BOM.SystemLog.Context.ServiceManager, BrariVan.Core.BOM.SystemLog.EventType.Warning, 6125, new string[] { err.Message }, ErrorUtility.GetExceptionReport(err));
                        }
                    }
                    else if (Log.IsDebugLoggingEnabled)
                    {
                        Log.Debug(String.Format("Not sending Notification Message: Policy specifies not to do so: {0}", emailRequestPolicy.Name));
                    }
                    
                    // Template attachments are stored after the reply is sent, so they are not
                    // part of the attachment list in the notes.
                    helpDesk.StoreAttachmentsFromTemplate(workOrder, assignments);
      
                    SystemLogHelper.Create(BrariVan.Core.BOM.SystemLog.Context.ServiceManager, BrariVan.Core.BOM.SystemLog.EventType.Informational, 6113, workOrder.Id.ToString(), emailRequestPolicy.Name);
                }
            }
            catch (Exception err)
            {
                Log.Error(err);
                SystemLogHelper.Create(BrariVan.Core.BOM.SystemLog.Context.ServiceManager, BrariVan.Core.BOM.SystemLog.EventType.Warning, 6125, new string[] { err.Message }, ErrorUtility.GetExceptionReport(err));
            }
        }

        /// <summary>
        /// Sends the notification message to the requestor for this work order.
        /// </summary>
        /// <param name="session">The session to use.</param>
        /// <param name="emailMessage">The message to send from.</param>
        /// <param name="workOrder">The work order to use.</param>
        private void SendNotificationMessage(DBSession session, Message emailMessage, WorkOrder workOrder, EmailRequestPolicy emailRequestPolicy)
        {
            // determine the from address for this request                    
            FromAddress fromAddress = null;
            if (emailRequestPolicy.UseToAddressForNotifications
                && emailMessage.HasToAddress)
            {
                // The display name is empty so the reply shows only the address the mail was sent
                // to.
                fromAddress = new FromAddress(emailMessage.ToAddressValue, "");
            }
            else
            {
                EmailNotificationsConfiguration emailNotificationConfiguration = Administration.Administration.ConfigurationManager.EmailNotificationConfiguration;
                string notificationFromAddress = emailNotificationConfiguration.FromAddress;
                string notificationFromAddressDisplayName = emailNotificationConfiguration.FromAddressDisplayName;
                fromAddress = new FromAddress(notificationFromAddress, notificationFromAddressDisplayName);
            }

            // create the notifier to do this work
            EmailRequestNotifier notifier = new EmailRequestNotifier(session, fromAddress, emailRequestPolicy, workOrder, emailMessage);
            notifier.Notify();
        }

        /// <summary>
        /// Gets the email report text for a policy/email message pairing, but doesn't include assignment data
        /// </summary>
        /// <param name="message">The email message.</param>
        /// <param name="policy">The email policy.</param>
        /// <returns>Basic email report text</returns>
        private string GetEmailSummaryText(Message message, EmailRequestPolicy policy)
        {
            return this.GetEmailSummaryText(message, policy, null);
        }
        
        /// <summary>
        /// Gets the email report text for a policy/email message/work order grouping
        /// </summary>
        /// <param name="message">The email message.</param>
        /// <param name="policy">The email policy.</param>
        /// <param name="workOrder">The work order</param>
        /// <returns>Full email report text, with attachment data</returns>
        private string GetEmailSummaryText(Message message, EmailRequestPolicy policy, WorkOrder workOrder)
        {
            string usingPolicy = this.GetLocalizedLabel(6239);
            string attachmentIndex = this.GetLocalizedLabel(6240);
            string noAttachments = this.GetLocalizedLabel(6241);

            // Returns empty text for a null message, so the malformed-message log entry carries no
            // summary.
            if (message == null)
            {
                return string.Empty;
            }

            string fromAddress = message.FromAddress != null ? message.FromAddress.Address : null;
            string fromDisplayName = message.FromAddress != null ? message.FromAddress.DisplayName : null;

            StringBuilder summaryText = new StringBuilder();

            // Address collections are passed to the format as objects, so their text is whatever
            // their ToString gives.
            summaryText.Append(string.Format(usingPolicy, policy.Name, fromAddress, fromDisplayName, message.ToAddresses, message.CcAddresses, message.Subject, message.Body));

            summaryText.Append("\n");
            
            if (workOrder != null)
            {
                // Only the overload with a work order adds the attachment section; the
                // malformed-message summary has neither list nor "no attachments" text.
                if (workOrder.Attachments.Count == 0)
                {
                    summaryText.Append(noAttachments);
                }
                else
                {
                    // Attachments are numbered from 1 in list order.
                    int index = 1;
                    foreach (WorkOrderAttachment attachment in workOrder.Attachments)
                    {
                        summaryText.Append(string.Format(attachmentIndex, index, attachment.Name));
                        index++;
                    }
                }
            }

            return summaryText.ToString();
        }
        
        /// <summary>
        /// Gets a localized label for the given message identifier
        /// </summary>
        /// <param name="metadataId">The message to localize</param>
        /// <returns>Localized label</returns>
        private string GetLocalizedLabel(int metadataId) 
        {
            return Localization.GetDefaultLocalizer()[metadataId];
        }

        /// <summary>
        /// Determines whether a given metadataid has a non-nothing default field value
        /// </summary>
        /// <param name="metadataId">metadataid to check</param>
        /// <returns>True if there is a non-null field value default, False otherwise</returns>
        private bool HasDefaultValue(int metadataId)
        {
            bool hasDefaultValue = false;

            LocalizedMetadata localizedMetadata = Localization.GetDefaultLocalizer().GetLocalizedMetadata(metadataId);

            if (localizedMetadata != null)
            {
                // A null or empty default both count as having no default.
                if (localizedMetadata.Metadata.DefaultValue != null 
                    && localizedMetadata.Metadata.DefaultValue != string.Empty)
                {
                    hasDefaultValue = true;
                }
            }
            
            return hasDefaultValue;
        }                 
        #endregion           
        
        #endregion

        #region class data

        public const string EmailRequestContext = "EmailRequestManagement";
        public const string AppendInformationEmailSubjectPrefix = "APPEND:"; 

        #endregion
    }
}
