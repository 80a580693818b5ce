/*
 * Wraps another message builder and, after that builder produces its message, adds work order
 * reply features to the result. When the message has a sender address, it puts a banner carrying
 * the work order key above the body. It also appends mailto links that mail that sender with
 * APPEND, STATUS or ALLSTATUS in the subject. It can copy the work order's notification CC and BCC
 * addresses onto the message. Without a sender address, only the CC and BCC step runs and an error
 * is logged.
 */
using System;
using System.Linq;
using System.Text;
using BrariVan.Core.SystemNotification;
using BrariVan.Core.Localization;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.BOM.HelpDesk;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
    internal class MailToLinksDecorator : MessageDecorator
    {
        private const string DashString = "-";
        /// <summary>
        /// With work order 42 this yields a link to the sender whose subject is APPEND:42; the
        /// status link instead puts STATUS in the subject and 42 in the body, and the all-status
        /// link sends only ALLSTATUS.
        /// </summary>
        private const string AppendMailToText = "<A HREF=\"mailto:{0}?subject={1}:{2}\">{3}</A>";
        private const string StatusMailToText = "<A HREF=\"mailto:{0}?subject={1}&body={2}\">{3}</A>";
        private const string AllStatusMailToText = "<A HREF=\"mailto:{0}?subject={1}\">{2}</A>";

        /// <summary>
        /// Label ids for the localizer; each is passed together with the default text declared just
        /// after it.
        /// </summary>
        private const int AppendTextMetadataId = 3738;
        private const string AppendHyperlinkDefaultText = "Click on this link to submit additional information related to this workorder:";
        private const string AppendKeyword = "APPEND";

        private const int AppendReplyTextMetadataId = 8409;
        private const string AppendReplyDefaultText = "Reply to this email to append information to {0}";
        /// <summary>
        /// Public so other code can build the same key; work order 42 formats as [[WO#42]].
        /// </summary>
        public const string AppendWOKey = "[[WO#{0}]]";

        private const int StatusTextMetadataId = 3739;
        private const string StatusHyperlinkDefaultText = "Click on this link to request an updated status for this workorder:";
        private const string StatusKeyword = "STATUS";

        private const int AllStatusTextMetadataId = 3740;
        private const string AllStatusHyperlinkDefaultText = "Click on this link to request an updated status for all of your recent workorders:";
        private const string AllStatusKeyword = "ALLSTATUS";

        private WorkOrder _workOrder;
        private bool _includeCcAndBcc;

        #region Properties

        public WorkOrder WorkOrder
        {
            get { return _workOrder; }
            set { _workOrder = value; }
        }

        public bool IncludeCcAndBcc
        {
            get { return _includeCcAndBcc; }
            set { _includeCcAndBcc = value; }
        }

        #endregion

        #region Constructors
        
        /// <summary>
        /// CC and BCC copying stays on unless the caller passes false.
        /// </summary>
        public MailToLinksDecorator(MessageBuilder messageBuilder, WorkOrder workOrder, bool includeCcAndBcc = true)
            :base(messageBuilder)
        {
            _workOrder = workOrder;
            _includeCcAndBcc = includeCcAndBcc;
        }

        #endregion

        public override BrariVan.Core.BOM.Notification.Message BuildMessage()
        {
            ILocalizer localizer = Localization.GetDefaultLocalizer();
            Core.BOM.Notification.Message message = base.BuildMessage();
            // Both the reply banner and the link block need a non-empty sender address, because
            // replies and mailto links are aimed at it.
            bool hasFromAddress = message.FromAddress != null && Utility.Common.ValueUtility.IsNotEmptyOrNullString(message.FromAddress.Address);
            //Add reply to append block.
            if (hasFromAddress && _workOrder != null)
            {
                // The banner names the work order, so it is added only when there is one.
                string appendReplyBody = BuildAppendReplyTextForBody(_workOrder.Id);
                // The banner goes above the existing body, separated from it by one more line
                // break.
                message.Body = appendReplyBody + Environment.NewLine + message.Body;
            }

            //Conditionally add CC and BCC addresses
            if (_workOrder != null && IncludeCcAndBcc)
            {
                // Each field is added as one entry exactly as stored; null or empty values are
                // skipped.
                bool hasNotificationCcAddress = Utility.Common.ValueUtility.IsNotEmptyOrNullString(_workOrder.NotificationCcAddress);
                bool hasNotificationBccAddress = Utility.Common.ValueUtility.IsNotEmptyOrNullString(_workOrder.NotificationBccAddress);
                if (hasNotificationCcAddress)
                {
                    message.CcAddresses.Add(_workOrder.NotificationCcAddress);
                }
                if (hasNotificationBccAddress)
                {
                    message.BccAddresses.Add(_workOrder.NotificationBccAddress);
                }
            }

            //Add markers for new features.
            if (hasFromAddress)
            {
                StringBuilder bodyBuilder = new StringBuilder(message.Body);
                string mailTo = message.FromAddress.Address;

                bodyBuilder.AppendLine();
                bodyBuilder.AppendLine();
                // Pads a single dash out to 40 dashes as a separator line, with two line breaks
                // before and after it.
                bodyBuilder.Append(DashString.PadRight(40, Convert.ToChar(DashString)));
                bodyBuilder.AppendLine();
                bodyBuilder.AppendLine();

                // The append and status links carry the work order id, so they need a work order.
                if (_workOrder != null)
                {
                    // Both work order links use the same sender and id; only the keyword and where
                    // the id sits differ.
                    string appendHyperlinkText = localizer.GetLabelLocalized(AppendTextMetadataId, AppendHyperlinkDefaultText); 
                    bodyBuilder.Append(string.Format(AppendMailToText, mailTo,AppendKeyword, _workOrder.Id, appendHyperlinkText));
                    bodyBuilder.AppendLine();
                    bodyBuilder.AppendLine();

                    string statusHyperlinkText = localizer.GetLabelLocalized(StatusTextMetadataId, StatusHyperlinkDefaultText);
                    bodyBuilder.Append(string.Format(StatusMailToText, mailTo, StatusKeyword, _workOrder.Id, statusHyperlinkText));
                    bodyBuilder.AppendLine();
                    bodyBuilder.AppendLine();
                }

                string allStatusHyperlinkText = localizer.GetLabelLocalized(AllStatusTextMetadataId, AllStatusHyperlinkDefaultText);
                // The all-status link carries no work order id, so it is added even when there is
                // no work order.
                bodyBuilder.Append(string.Format(AllStatusMailToText, mailTo, AllStatusKeyword, allStatusHyperlinkText));

                message.Body = bodyBuilder.ToString();
            }
            else
            {
                // The message is still returned, with no banner and no links.
                Utility.Common.Logging.Log.Error("Could not append status links because configuration does not define a 'FromAddress'.");
            }

            return message;
        }

        /// <summary>
        /// For work order 42 with the default label this returns "***** Reply to this email to
        /// append information to [[WO#42]] *****" followed by a blank line; the key appears only
        /// where the localized label has a {0} placeholder.
        /// </summary>
        public static string BuildAppendReplyTextForBody(int workOrderId)
        {
            ILocalizer localizer = Localization.GetDefaultLocalizer();
            string appendReplyWorkOrderKey = string.Format(AppendWOKey, workOrderId);
            string appendReplyText = string.Format(localizer.GetLabelLocalized(AppendReplyTextMetadataId, AppendReplyDefaultText), appendReplyWorkOrderKey);
            StringBuilder bodyBuilder = new StringBuilder();
            bodyBuilder.AppendLine("***** " + appendReplyText + " *****");
            bodyBuilder.AppendLine();
            return bodyBuilder.ToString();
        }
    }
}
