/*
 * Fills help desk notification templates for a work order and sends the result by e-mail.
 * Subclasses supply the work order and Notify. Notify implementations go through NotifyViaEmail,
 * which skips a missing template, a missing address or a suppressed technician, then builds the
 * message through the overridable GetEmailMessage, tags it with the work order and passes it to
 * Email.Send. The static manual methods work on their own: they use fixed template names and the
 * configured from address. They format text messages by truncation and e-mails as HTML, and they
 * throw where NotifyViaEmail only logs. Both paths fill placeholders from the same
 * GetPlaceholderValues.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using BrariVan.Core.BOM.ChangeManagement;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.BOM.SystemLog;
using BrariVan.Core.DAO.Notification;
using BrariVan.Core.DataAccess;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Core.SystemNotification
{
    /// <summary>
    /// Base of the help desk's notifiers: fills a notification template for a work order and sends
    /// it by e-mail. Also builds and sends the manual requestor / technician messages.
    /// </summary>
    public abstract class HelpDeskNotifier
    {
        private const string ManualNotificationTemplateName = "ManualNotification";
        private const string ManualRequestForChangeTemplateName = "ManualRequestForChange";
        /// <summary>
        /// Body limit for technician text messages, applied by TruncationDecorator after the
        /// placeholders are filled.
        /// </summary>
        private const int TextMessageMaximumLength = 160;

        private readonly DBSession _dbSession;
        private readonly FromAddress _fromAddress;
        private readonly bool _notifyCurrentTechnician;
        private readonly Context _logContext;
        private readonly RulesPolicy _policy;

        /// <param name="notifyCurrentTechnician">When false, a technician is not notified about
        /// work done under his own login (see ShouldSuppressTechnicianNotification).</param>
        /// <param name="logContext">The source named in the log entries of this notifier.</param>
        /// <param name="policy">The policy that caused the notification (its name fills {PolicyName}); may be null.</param>
        protected HelpDeskNotifier(DBSession dbSession, FromAddress fromAddress, bool notifyCurrentTechnician, Context logContext, RulesPolicy policy)
        {
            _dbSession = dbSession;
            _fromAddress = fromAddress;
            _notifyCurrentTechnician = notifyCurrentTechnician;
            _logContext = logContext;
            _policy = policy;
        }

        protected DBSession DBSession
        {
            get { return _dbSession; }
        }

        protected FromAddress FromAddress
        {
            get { return _fromAddress; }
        }

        /// <summary>
        /// Each read calls GetWorkOrder again; NotifyViaEmail reads it twice per message, once
        /// inside GetEmailMessage and once for the reference.
        /// </summary>
        protected WorkOrder WorkOrder
        {
            get { return GetWorkOrder(); }
        }

        protected abstract WorkOrder GetWorkOrder();

        /// <summary>
        /// Sends this notifier's notifications.
        /// </summary>
        public abstract void Notify();

        /// <summary>
        /// The message for one recipient: the filled template as HTML.
        /// </summary>
        protected virtual Message GetEmailMessage(Template template, ToAddress toAddress, RecipientType recipientType)
        {
            // Passes no change request, so a {ChangeRequestStatus} placeholder fills empty here.
            // {PolicyName} comes from the policy given to the constructor.
            MessageBuilder builder = GetPlainTextEmailMessageBuilder(DBSession, WorkOrder, null, FromAddress, template, toAddress, recipientType);
            return new HtmlDecorator(builder).BuildMessage();
        }

        /// <summary>
        /// True when the technician with this display name is the user the session runs for and
        /// this notifier does not notify the current technician.
        /// </summary>
        protected virtual bool ShouldSuppressTechnicianNotification(string displayName)
        {
            // Matching ignores case. A null credential set or an empty display name never
            // suppresses, and neither does a notifier built with notifyCurrentTechnician true.
            return !_notifyCurrentTechnician
                && DBSession.Credentials != null
                && !String.IsNullOrEmpty(displayName)
                && String.Equals(displayName, DBSession.Credentials.FullName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A builder of the template's subject and body with the placeholders filled from the work
        /// order, the change request, the recipient and the policy.
        /// </summary>
        protected MessageBuilder GetPlainTextEmailMessageBuilder(DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange,
            FromAddress fromAddress, Template template, ToAddress toAddress, RecipientType recipientType)
        {
            // Always builds with a subject (text-message mode off); the policy used is the
            // instance's, not a parameter.
            return new TemplateMessageBuilder(template, fromAddress, toAddress,
                GetPlaceholderValues(workOrder, requestForChange, toAddress, _policy), false);
        }

        /// <summary>
        /// Builds the message for the recipient and sends it. Nothing is sent when the template or
        /// the recipient address is missing, or when a technician notification is suppressed.
        /// Send failures propagate to the caller.
        /// </summary>
        protected void NotifyViaEmail(Template template, ToAddress toAddress, RecipientType recipientType)
        {
            // These checks log and return instead of throwing, so one missing template or address
            // does not stop a notifier's other recipients; the manual path throws in the same
            // cases.
            if (template == null)
            {
                Log.Warn("{0}: no notification template for {1}; nothing sent.", _logContext, recipientType);
                return;
            }
            if (toAddress == null || String.IsNullOrWhiteSpace(toAddress.Address))
            {
                Log.Warn("{0}: the {1} of notification '{2}' has no e-mail address; nothing sent.", _logContext, recipientType, template.Name);
                return;
            }
            // Suppression applies only to the assigned technician; requestors and other recipient
            // types are always sent to.
            if (recipientType == RecipientType.AssignedTechnician && ShouldSuppressTechnicianNotification(toAddress.DisplayName))
            {
                Log.Debug("{0}: notification '{1}' to technician {2} suppressed.", _logContext, template.Name, toAddress.DisplayName);
                return;
            }

            Message message = GetEmailMessage(template, toAddress, recipientType);
            WorkOrder workOrder = WorkOrder;
            // Without a work order the message is still sent, just without the
            // X-BrariVan-Reference header.
            if (workOrder != null)
            {
                message.AddReference(NotificationReferenceType.WorkOrder, workOrder.Id);
            }
            // A NotificationException from Send propagates, so the success entry below is written
            // only for messages actually handed to the client.
            Email.Send(message);
            Log.Info("{0}: notification '{1}' sent to {2}.", _logContext, template.Name, toAddress.Address);
        }

        /// <summary>
        /// The template of this name for the recipient type, or null when there is none.
        /// </summary>
        public static Template GetTemplate(DBSession dbSession, string templateName, RecipientType recipientType)
        {
            // The DAO takes the recipient type as its numeric enum value.
            return TemplateDAO.Instance().GetTemplate(dbSession, templateName, (int)recipientType);
        }

        #region Manual notifications

        public static Message BuildRequestorManualEmailMessage(DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange)
        {
            // A change request whose status is NotRequested counts as none, so the ordinary manual
            // template is chosen.
            bool isRequestForChange = requestForChange != null && requestForChange.Status != RequestForChangeStatusType.NotRequested;
            string templateName = isRequestForChange ? ManualRequestForChangeTemplateName : ManualNotificationTemplateName;
            ToAddress toAddress = GetRequestorAddress(workOrder);
            return BuildManualMessage(dbSession, workOrder, requestForChange, templateName, RecipientType.Requestor, toAddress, false);
        }

        public static Message BuildAssignedTechnicianManualEmailMessage(DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange)
        {
            ToAddress toAddress = GetAssignedTechnicianAddress(dbSession, workOrder, false);
            return BuildManualMessage(dbSession, workOrder, requestForChange, ManualNotificationTemplateName, RecipientType.AssignedTechnician, toAddress, false);
        }

        public static Message BuildAssignedTechnicianManualTextMessage(DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange)
        {
            // The text-message flag makes the lookup read the technician's text-message gateway
            // column instead of his e-mail column.
            ToAddress toAddress = GetAssignedTechnicianAddress(dbSession, workOrder, true);
            return BuildManualMessage(dbSession, workOrder, requestForChange, ManualNotificationTemplateName, RecipientType.AssignedTechnician, toAddress, true);
        }

        public static void SendRequestorManualEmail(DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange)
        {
            SendManualMessage(BuildRequestorManualEmailMessage(dbSession, workOrder, requestForChange), workOrder);
        }

        public static void SendAssignedTechnicianManualEmail(DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange)
        {
            SendManualMessage(BuildAssignedTechnicianManualEmailMessage(dbSession, workOrder, requestForChange), workOrder);
        }

        public static void SendAssignedTechnicianManualTextMessage(DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange)
        {
            SendManualMessage(BuildAssignedTechnicianManualTextMessage(dbSession, workOrder, requestForChange), workOrder);
        }

        private static void SendManualMessage(Message message, WorkOrder workOrder)
        {
            // The manual senders build the message before this check, so an unknown requestor or a
            // technician without an address in WORKSTAT only fails here.
            if (!message.HasToAddress)
                throw new NotificationException("Work order " + workOrder.Id + " has no address for this recipient.");
            // Manual messages are always tagged with their work order, whereas NotifyViaEmail does
            // so only when one exists.
            message.AddReference(NotificationReferenceType.WorkOrder, workOrder.Id);
            Email.Send(message);
        }

        private static Message BuildManualMessage(DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange,
            string templateName, RecipientType recipientType, ToAddress toAddress, bool isTextMessage)
        {
            Template template = GetTemplate(dbSession, templateName, recipientType);
            if (template == null)
                throw new NotificationException("There is no notification template '" + templateName + "' for " + recipientType + ".");

            // The from address is read from the current configuration on each build, not from a
            // notifier instance.
            var configuration = global::BrariVan.Business.Administration.Administration.ConfigurationManager.EmailNotificationConfiguration;
            FromAddress fromAddress = new FromAddress(configuration.FromAddress, configuration.FromAddressDisplayName);

            MessageBuilder builder = new TemplateMessageBuilder(template, fromAddress, toAddress,
                GetPlaceholderValues(workOrder, requestForChange, toAddress, null), isTextMessage);
            // Text messages stay plain and are cut to 160 characters (their subject is already
            // left out by the builder); e-mails are converted to HTML.
            if (isTextMessage)
                builder = new TruncationDecorator(builder, TextMessageMaximumLength);
            else
                builder = new HtmlDecorator(builder);
            return builder.BuildMessage();
        }

        #endregion

        #region Recipients and placeholders

        private static ToAddress GetRequestorAddress(WorkOrder workOrder)
        {
            if (workOrder.Requestor == null)
                return null;
            string name = workOrder.Requestor.Name;
            // The requestor's reply-back address wins; the linked user's e-mail is used only when
            // that is blank, and the user's full name only when the requestor has no name.
            string address = workOrder.Requestor.ReplyBack == null ? null : workOrder.Requestor.ReplyBack.Address;
            var user = workOrder.Requestor.User;
            if (user != null)
            {
                if (String.IsNullOrWhiteSpace(address) && user.Email != null)
                    address = user.Email.Address;
                if (String.IsNullOrWhiteSpace(name))
                    name = user.FullName;
            }
            return new ToAddress(address, name);
        }

        /// <summary>
        /// The assigned technician's e-mail address, or his text-message (e-mail-to-text gateway)
        /// address, from the technician table.
        /// </summary>
        private static ToAddress GetAssignedTechnicianAddress(DBSession dbSession, WorkOrder workOrder, bool textMessage)
        {
            // Returns an address object with a null address rather than null, so the built message
            // carries an entry without an address.
            if (workOrder.AssignedTechnician == null || String.IsNullOrEmpty(workOrder.AssignedTechnician.Name))
                return new ToAddress(null, null);
            string name = workOrder.AssignedTechnician.Name;
            // The flag picks the column (TEXTMESSAGEADDRESS or EMAIL); the technician name is
            // passed as parameter @p0, and only the first matching row is read.
            DataTable rows = dbSession.Select(
                "SELECT " + (textMessage ? "TEXTMESSAGEADDRESS" : "EMAIL") + " FROM WORKSTAT WHERE NAME = @p0", name);
            // No matching row and a NULL column both give a null address.
            string address = rows.Rows.Count == 0 || rows.Rows[0][0] == DBNull.Value ? null : (string)rows.Rows[0][0];
            return new ToAddress(address, name);
        }

        private static IDictionary<string, string> GetPlaceholderValues(WorkOrder workOrder, RequestForChange requestForChange, ToAddress toAddress, RulesPolicy policy)
        {
            // Keys ignore case, so a template's {workorderid} matches "WorkOrderId".
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (workOrder != null)
            {
                ToAddress requestor = GetRequestorAddress(workOrder);
                values["WorkOrderId"] = workOrder.Id.ToString(CultureInfo.InvariantCulture);
                values["Summary"] = workOrder.Summary;
                values["Status"] = workOrder.Status == null ? null : workOrder.Status.LocalizedName;
                values["AssignedTechnician"] = workOrder.AssignedTechnician == null ? null : workOrder.AssignedTechnician.Name;
                values["Requestor"] = requestor == null ? null : requestor.DisplayName;
                // Formatted with the invariant culture's general short pattern (month/day/year,
                // 24-hour time), whatever the recipient's locale.
                values["ExpectedCompletionDate"] = workOrder.ExpectedCompletionDate.HasValue
                    ? workOrder.ExpectedCompletionDate.Value.ToString("g", CultureInfo.InvariantCulture) : null;
            }
            // These three are set even without a work order. The change status is the enum member
            // name, not a localized text as for Status above.
            values["ChangeRequestStatus"] = requestForChange == null ? null : requestForChange.Status.ToString();
            values["RecipientName"] = toAddress == null ? null : toAddress.DisplayName;
            values["PolicyName"] = policy == null ? null : policy.Name;
            return values;
        }

        #endregion
    }
}
