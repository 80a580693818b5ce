/*
 * Turns a notification Message into a System.Net.Mail message and hands it to an SmtpClient. Send
 * first rejects a missing or invalid from address. It then converts the message, splitting and
 * de-duplicating recipient fields, and rejects it if no recipient is left. Finally it sends
 * through a client that either writes pickup files or talks to the configured host. CreateClient
 * reads the settings again on every send, so changes to system.config apply to the next message.
 * Mail-server failures reach callers as NotificationException, which keeps the SmtpException as
 * its inner exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.Mime;
using System.Text;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.Configuration;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common.Logging;
using Attachment = BrariVan.Core.BOM.Notification.Attachment;

namespace BrariVan.Core.SystemNotification
{
    /// <summary>
    /// A message could not be sent. When the mail server refused recipients, InnerException is the
    /// SmtpFailedRecipientException (or SmtpFailedRecipientsException) it raised.
    /// </summary>
    public class NotificationException : BaseException
    {
        public NotificationException(string message)
            : base(message)
        {
        }

        public NotificationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Sends messages through System.Net.Mail.SmtpClient: to the server SmtpHost:SmtpPort of
    /// system.config, or, when SmtpPickupDirectory is set, as .eml files into that folder. Text
    /// messages go out the same way (to an e-mail-to-text gateway address).
    /// </summary>
    public static class Email
    {
        private static readonly char[] AddressSeparators = { ';', ',' };

        public static void Send(Message message)
        {
            // Must come before ToMailMessage, which reads FromAddress.Address without a null
            // check.
            if (message.FromAddress == null || !message.FromAddress.IsValidInternetAddress())
                throw new NotificationException("The message has no valid from address: '" +
                    (message.FromAddress == null ? null : message.FromAddress.Address) + "'.");

            // Disposing the MailMessage also disposes its attachments and the MemoryStreams behind
            // them.
            using (MailMessage mailMessage = ToMailMessage(message))
            {
                // Counted after conversion, because blank entries are skipped and combined entries
                // split; a message whose address fields are all blank or null ends up with zero
                // here.
                if (mailMessage.To.Count + mailMessage.CC.Count + mailMessage.Bcc.Count == 0)
                    throw new NotificationException("The message '" + message.Subject + "' has no recipients.");

                using (SmtpClient client = CreateClient())
                {
                    // Pickup files are meant to be read: the body is written as plain 8-bit text.
                    mailMessage.BodyTransferEncoding = client.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory
                        ? TransferEncoding.EightBit : TransferEncoding.QuotedPrintable;
                    // Only SmtpException is wrapped; errors raised earlier, such as a
                    // FormatException from an unparsable SmtpPort in CreateClient, reach the
                    // caller unchanged.
                    try
                    {
                        client.Send(mailMessage);
                    }
                    catch (SmtpException e)
                    {
                        throw new NotificationException("Sending the message '" + message.Subject + "' failed: " + e.Message, e);
                    }
                }
                // Only the To list is logged; CC and Bcc recipients do not appear.
                Log.Debug("Message '{0}' sent to {1}.", message.Subject, mailMessage.To.ToString());
            }
        }

        private static SmtpClient CreateClient()
        {
            SmtpClient client = new SmtpClient();
            string pickupDirectory = SystemSettings.Get("SmtpPickupDirectory");
            // A pickup folder takes precedence: when both it and SmtpHost are set, the host is
            // ignored and nothing goes over the network.
            if (!String.IsNullOrWhiteSpace(pickupDirectory))
            {
                string folder = SystemSettings.GetPath("SmtpPickupDirectory");
                // SmtpClient needs the folder to exist; CreateDirectory does nothing when it is
                // already there.
                Directory.CreateDirectory(folder);
                client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                client.PickupDirectoryLocation = folder;
                return client;
            }

            string host = SystemSettings.Get("SmtpHost");
            if (String.IsNullOrWhiteSpace(host))
                throw new NotificationException("Neither SmtpHost nor SmtpPickupDirectory is set in system.config.");
            client.DeliveryMethod = SmtpDeliveryMethod.Network;
            client.Host = host;
            string port = SystemSettings.Get("SmtpPort");
            // When SmtpPort is blank the client keeps its default port (25).
            if (!String.IsNullOrWhiteSpace(port))
                client.Port = Int32.Parse(port, CultureInfo.InvariantCulture);
            return client;
        }

        private static MailMessage ToMailMessage(Message message)
        {
            MailMessage mailMessage = new MailMessage();
            // Trimmed so that stray spaces around a stored address do not make MailAddress reject
            // it.
            mailMessage.From = new MailAddress(message.FromAddress.Address.Trim(), message.FromAddress.DisplayName);
            AddRecipients(mailMessage.To, message.ToAddresses);
            AddRecipients(mailMessage.CC, message.CcAddresses);
            AddRecipients(mailMessage.Bcc, message.BccAddresses);
            // MailMessage refuses a subject containing CR or LF, so each break becomes a space;
            // "\r\n" turns into two spaces.
            mailMessage.Subject = RemoveLineBreaks(message.Subject ?? String.Empty);
            mailMessage.SubjectEncoding = Encoding.UTF8;
            mailMessage.Body = message.Body ?? String.Empty;
            mailMessage.BodyEncoding = Encoding.UTF8;
            mailMessage.IsBodyHtml = message.IsBodyHtml;
            foreach (MessageReference reference in message.References)
            {
                // Adds one header per reference; several references give repeated headers with the
                // same name.
                mailMessage.Headers.Add("X-BrariVan-Reference", reference.ToString());
            }
            foreach (Attachment attachment in message.Attachments)
            {
                // An attachment without data is still sent, as an empty file under its name.
                mailMessage.Attachments.Add(new System.Net.Mail.Attachment(
                    new MemoryStream(attachment.FileData ?? new byte[0]), attachment.FileName));
            }
            return mailMessage;
        }

        private static void AddRecipients<T>(MailAddressCollection target, IEnumerable<T> addresses) where T : MessageAddress
        {
            foreach (T entry in addresses)
            {
                if (entry == null || String.IsNullOrWhiteSpace(entry.Address))
                    continue;
                string[] parts = entry.Address.Split(AddressSeparators, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                foreach (string part in parts)
                {
                    // Duplicates are dropped only within the same collection and regardless of
                    // case; the same address in To and CC is kept in both.
                    if (target.Any(a => String.Equals(a.Address, part, StringComparison.OrdinalIgnoreCase)))
                        continue;
                    MailAddress mailAddress;
                    // The display name is used only when the entry holds a single address, because
                    // with several it cannot be told which one it belongs to. One invalid part
                    // fails the whole message.
                    if (!MailAddress.TryCreate(part, parts.Length == 1 ? entry.DisplayName : null, out mailAddress))
                        throw new NotificationException("'" + part + "' is not a valid e-mail address.");
                    target.Add(mailAddress);
                }
            }
        }

        private static string RemoveLineBreaks(string text)
        {
            return text.Replace("\r", " ").Replace("\n", " ");
        }
    }
}
