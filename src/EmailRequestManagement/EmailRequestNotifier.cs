/*
 * Sends an acknowledgement email back to whoever sent an inbound email request. Notify picks the
 * requestor receipt template, addresses it to the inbound message's sender and hands off to the
 * base notifier's email path. GetEmailMessage builds the body from the work order and any linked
 * request for change. That request for change is looked up through change management on first use
 * and then kept on the instance.
 */
using System;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.BOM.SystemLog;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Localization;
using BrariVan.Utility.Common.Logging;
using BrariVan.Core.SystemNotification;
using BrariVan.Core.BOM.Rules;
using BrariVan.Business.ChangeManagement;
using BrariVan.Core.BOM.ChangeManagement;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.EmailRequestManagement
{
    internal class EmailRequestNotifier : HelpDeskNotifier
    {
        private WorkOrder _workOrder;
        private Message _inboundMessage;
        private RequestForChange _requestForChange;

        #region Properties

        protected Message InboundMessage
        {
            get
            {
                return _inboundMessage;
            }
            set
            {
                _inboundMessage = value;
            }
        }
        /// <summary>
        /// Loaded on first read and kept; a null result is not kept, so each later read repeats the
        /// change management lookup.
        /// </summary>
        private RequestForChange RequestForChange
        {
            get
            {
                if (_requestForChange == null)
                {
                    _requestForChange = GetRequestForChange();
                }
                return _requestForChange;
            }
        }

        #endregion

        #region Constructors

        public EmailRequestNotifier(DBSession dbSession, FromAddress fromAddress, RulesPolicy policy, WorkOrder workOrder, Message inboundMessage)
            : base(dbSession, fromAddress, false, Context.FromEmailMonitor, policy)
        {
            _workOrder = workOrder;
            _inboundMessage = inboundMessage;

        }
        #endregion

        /// <summary>
        /// The plain-text builder is innermost, the mailto link decorator wraps it when enabled,
        /// and the HTML decorator always wraps whichever builder came before it.
        /// </summary>
        protected override Message GetEmailMessage(Template template, ToAddress toAddress, RecipientType recipientType)
        {
            MessageBuilder messageBuilder =
                GetPlainTextEmailMessageBuilder(DBSession, WorkOrder, RequestForChange, FromAddress, template, toAddress, recipientType);

            // When this is off, the receipt gets no APPEND or STATUS links and no work order CC or
            // BCC addresses, since MailToLinksDecorator supplies both.
            bool includeLinksInEmail = HelpDesk.ConfigurationManager.EmailMonitorConfiguration.IncludeUpdateAndStatusCheckLinks;
            if (includeLinksInEmail)
            {
                messageBuilder = new MailToLinksDecorator(messageBuilder, WorkOrder);
            }
            messageBuilder = new HtmlDecorator(messageBuilder);
            Message message = messageBuilder.BuildMessage();
            return message;
        }

        protected override WorkOrder GetWorkOrder()
        {
            return _workOrder;
        }

        private RequestForChange GetRequestForChange()
        {
            RequestForChange requestForChange = null;
            // The change management instance is disposed after this single query; the method's
            // return value is ignored and only the out parameter is kept.
            using (ChangeManagement.ChangeManagement changeManagement = ChangeManagementFactory.GetInstance(DBSession.Credentials))
            {
                changeManagement.IsChangeControlled(DBSession, WorkOrder, out requestForChange);
            }
            return requestForChange;
        }

        public override void Notify()
        {
            Template template = GetTemplate(DBSession, "EmailRequestReceipt", RecipientType.Requestor);
            // The receipt goes to the address and display name the request came from, not to any
            // address stored on the work order.
            ToAddress toAddress = new ToAddress(InboundMessage.FromAddress.Address, InboundMessage.FromAddress.DisplayName);

            Log.Debug("About to send Notification Message: From {0} to {1}", FromAddress.Address, toAddress.Address);
            NotifyViaEmail(template, toAddress, RecipientType.Requestor);
        }

        #region Unused Methods

        /// <summary>
        /// Throws on every call, so no path through this notifier may ask about suppressing
        /// technician notifications.
        /// </summary>
        protected override bool ShouldSuppressTechnicianNotification(string displayName)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
