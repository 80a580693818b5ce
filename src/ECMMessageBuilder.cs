/*
 * Builds an outgoing mail message from an email work order note and, when asked, attaches the
 * files of the note's parent work order. BuildMessage sets the sender from the email notification
 * configuration, copies the note's To, Cc and Bcc addresses, and assembles the subject and body.
 * Text messages differ from the rest: they get no subject tag, no reply instructions and no
 * attachments. Attachments are read one by one from the "IncidentRepository" file storage through
 * InsertAttachments. A file that cannot be read is logged and left out, and the message is still
 * built.
 */
using System;
using System.Text;

using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.DataAccess;
using BrariVan.Core.FileStorage;
using BrariVan.Core.SystemNotification;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
    /// <summary>
    /// This Message Builder builds an email message from an email work order note,
    /// including the work order's attachments when requested.
    /// </summary>
    public class ECMMessageBuilder : MessageBuilder
    {
        /// <summary>
        /// Both fields are set once by the constructor. The session supplies the credentials used
        /// to open file storage for attachments.
        /// </summary>
        private DBSession _session;
        private EmailMessageWorkOrderNote _note;

        public ECMMessageBuilder(DBSession session, EmailMessageWorkOrderNote note)
        {
            _session = session;
            _note = note;
        }

        /// <inheritdoc />
        public override Message BuildMessage()
        {
            Message message = new Message();

            string fromAddressString = Administration.Administration.ConfigurationManager.EmailNotificationConfiguration.FromAddress;
            string fromDisplayName = Administration.Administration.ConfigurationManager.EmailNotificationConfiguration.FromAddressDisplayName;
            message.FromAddress = new FromAddress(fromAddressString, fromDisplayName);

            message.ToAddresses.Add(_note.ToAddress);
            message.CcAddresses.Add(_note.CcAddress);
            message.BccAddresses.Add(_note.BccAddress);

            // The work order id is appended in a bracketed tag. For example, subject "Printer jam"
            // on work order 42 becomes "Printer jam - [[WO#42]]".
            if (!_note.IsTextMessage)
                message.Subject = _note.MessageSubject + " - " + String.Format("[[WO#{0}]]", _note.Parent.Id);

            StringBuilder bodyBuilder = new StringBuilder();
            if (!_note.IsTextMessage)
            {
                string instructions = MailToLinksDecorator.BuildAppendReplyTextForBody(_note.Parent.Id);
                bodyBuilder.AppendLine(instructions); //Append Reply Text Content so that users not pulling up the Work Order web page can specify a note Text-Category for mail customizations.
                bodyBuilder.AppendLine();
            }

            // The body always holds the note text, a blank line, then the template text, after any
            // reply instructions.
            bodyBuilder.AppendLine(_note.Text);
            bodyBuilder.AppendLine();
            bodyBuilder.AppendLine(_note.MessageTemplateText);
            message.Body = bodyBuilder.ToString();

            // Both conditions must hold for attachments to be read: the note is not a text message
            // and IncludeAttachments compares equal to true.
            if (!_note.IsTextMessage)
                if (_note.IncludeAttachments == true)
                    InsertAttachments(_session, _note.Parent, message);

            return message;
        }

        private void InsertAttachments(DBSession session, WorkOrder workOrder, Message message)
        {
            FileContent fileContent = null;
            foreach (var attachment in workOrder.Attachments)
            {
                // Resetting here keeps a failed read from reusing the previous attachment's
                // content.
                fileContent = null;
                using (Core.FileStorage.FileStorage fs = FileStorageFactory.GetInstance(session.Credentials))
                {
                    string relativeFilePath = FileStoragePath.GetFileStoragePath(attachment.URI);

                    //Load the raw physical entry from the file system.
                    try
                    {
                        fileContent = fs.Get("IncidentRepository", relativeFilePath);
                    }
                    catch (Exception e)
                    {
                        Log.Warn(e, "A problem occured while trying to insert attachment {0} from the repository {1}.",
                            relativeFilePath, "IncidentRepository");
                    }
                }
                // A failed or empty read skips only this attachment, and the loop goes on to the
                // next one.
                if (fileContent == null)
                {
                    continue;
                }

                Attachment a = new Attachment();
                a.FileName = attachment.Name;
                a.FileData = fileContent.RawBytes;
                message.Attachments.Add(a);
            }
        }
    }
}
