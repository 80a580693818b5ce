/*
 * Tests how the help desk builds and sends e-mail and text-message notifications for a work order,
 * checking the messages it writes as files into MailFolder. NewIncident sets up a requestor, a
 * technician with both an e-mail and a text-message address, and a persisted incident with a long
 * summary. SentTo finds the one written file addressed to a recipient, and Body strips that file's
 * headers. Some tests count the files in MailFolder or expect it to be empty, so they rely on it
 * holding only what the current test produced.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.DataAccess;
using BrariVan.Core.FileStorage;
using BrariVan.Core.SystemNotification;
using Xunit;

namespace HelpDesk.Tests
{
    public class NotificationTests : TestDatabase
    {
        /// <summary>
        /// The text is over 160 characters, so it exercises text-message truncation. The requestor
        /// e-mail subject is also expected to start with its opening words.
        /// </summary>
        private const string LongSummary = "The printer on the third floor prints every page twice and then jams, the toner light blinks, "
            + "and the display shows an error code nobody here has seen before in any manual";

        /// <summary>An incident of requestor Ann, assigned to technician Tom (e-mail and text-message address).</summary>
        private static Incident NewIncident(BrariVan.Business.HelpDesk.HelpDesk helpDesk, DBSession session)
        {
            // The requestor user is saved before the incident refers to it.
            User ann = new User { FullName = "Ann Smith", EmailAddress = "ann@example.com" };
            session.Save(ann);
            // The text-message address is set by a raw update of the WORKSTAT row, matched by
            // name. The technician name passed to BuildWorkOrder below must therefore be the same
            // name saved here.
            session.Save(new Technician { Name = "Tom Tech", LoginName = "tom", EmailAddress = "tom@example.com" });
            session.Execute("UPDATE WORKSTAT SET TEXTMESSAGEADDRESS = '5551234@sms.example.com' WHERE NAME = 'Tom Tech'");

            Incident incident = (Incident)helpDesk.BuildWorkOrder(new Incident(), new TechnicianInfo("Tom Tech"));
            incident.Summary = LongSummary;
            incident.Requestor.User = ann;
            helpDesk.PersistWorkOrder(session, incident);
            return incident;
        }

        /// <summary>The one sent message addressed to this recipient: its headers and body as written to the pickup folder.</summary>
        private string SentTo(string address)
        {
            // A file matches on either an X-Receiver header or the address in angle brackets.
            // Single throws when no file or more than one file matches, so each recipient must
            // have received exactly one message.
            return Directory.GetFiles(MailFolder).Select(File.ReadAllText)
                .Single(text => text.Contains("X-Receiver: " + address) || text.Contains("<" + address + ">"));
        }

        /// <summary>
        /// Returns everything after the first blank line (CRLF CRLF), which separates the headers
        /// from the body, and drops one trailing CRLF. For example, 'H: v\r\n\r\nhi\r\n' gives
        /// 'hi'.
        /// </summary>
        private static string Body(string sent)
        {
            string body = sent.Substring(sent.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4);
            return body.EndsWith("\r\n") ? body.Substring(0, body.Length - 2) : body;
        }

        /// <summary>
        /// Sends the three manual notifications with a null third argument and expects exactly
        /// three files. The requestor gets an HTML e-mail carrying the work order id in its subject
        /// and reference header. The technician gets an e-mail naming the assigned technician. The
        /// text-message address gets a plain-text message.
        /// </summary>
        [Fact]
        public void ManualEmailsAndTextMessageGoToTheRequestorAndTechnician()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                Incident incident = NewIncident(helpDesk, session);

                helpDesk.SendRequestorManualEmail(session, incident, null);
                helpDesk.SendTechnicianManualEmail(session, incident, null);
                helpDesk.SendTechnicianManualTextMessage(session, incident, null);

                Assert.Equal(3, Directory.GetFiles(MailFolder).Length);
                string requestorMail = SentTo("ann@example.com");
                Assert.Contains("Subject: Work order " + incident.Id + ": The printer", requestorMail);
                Assert.Contains("Content-Type: text/html", requestorMail);
                Assert.Contains("Dear Ann Smith,<br/>", requestorMail);
                Assert.Contains("X-BrariVan-Reference: WorkOrder:" + incident.Id, requestorMail);
                Assert.Contains("Assigned technician: Tom Tech", SentTo("tom@example.com"));

                string text = SentTo("5551234@sms.example.com");
                Assert.Contains("Content-Type: text/plain", text);
                // The long summary pushes the body past 160 characters, and the body is expected
                // to be cut to exactly 160.
                Assert.Equal(160, Body(text).Length);
                Assert.StartsWith("Dear Tom Tech,", Body(text));
            }
        }

        /// <summary>
        /// The assigned technician is expected to get the ManualNotification template. Change
        /// management gets ManualRequestForChange, whose own RecipientType is Requestor. Building a
        /// message only resolves the destination from the note's recipient type: the e-mail address
        /// for the requestor, and the text-message address, with no subject, for a text message.
        /// Nothing is written to MailFolder.
        /// </summary>
        [Fact]
        public void ManualMessageIsBuiltFromTheTemplateOfTheRecipientType()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                Incident incident = NewIncident(helpDesk, session);

                Assert.Equal("ManualNotification", helpDesk.GetManualNotificationTemplate(session, RecipientType.AssignedTechnician).Name);
                Template changeTemplate = helpDesk.GetManualNotificationTemplate(session, RecipientType.ChangeManagement);
                Assert.Equal("ManualRequestForChange", changeTemplate.Name);
                Assert.Equal(RecipientType.Requestor, changeTemplate.RecipientType);

                Message email = helpDesk.BuildManualNotificationMessageFromTemplate(session, incident,
                    new EmailMessageWorkOrderNote { RecipientType = RecipientType.Requestor });
                Assert.Equal("ann@example.com", email.ToAddressValue);

                Message text = helpDesk.BuildManualNotificationMessageFromTemplate(session, incident,
                    new EmailMessageWorkOrderNote { RecipientType = RecipientType.AssignedTechnician, IsTextMessage = true });
                Assert.Equal("5551234@sms.example.com", text.ToAddressValue);
                Assert.Null(text.Subject);
                Assert.Empty(Directory.GetFiles(MailFolder));
            }
        }

        /// <summary>
        /// The attachment is both stored in file storage and listed on the incident before the note
        /// is saved. The sent mail is expected to carry the attachment's name and its bytes in
        /// base64. A work order tag is appended to the subject, a reply banner with that tag
        /// appears in the HTML body, and the note text appears as an HTML line.
        /// </summary>
        [Fact]
        public void EmailNoteIsSentAsHtmlWithTheWorkOrderAttachments()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                Incident incident = NewIncident(helpDesk, session);
                helpDesk.AddWorkOrderAttachment(session, incident.Id, "log.txt", new FileContent(Encoding.UTF8.GetBytes("error 42")));
                incident.Attachments.Add(new WorkOrderAttachment { Name = "log.txt", Size = 8 });
                EmailMessageWorkOrderNote note = new EmailMessageWorkOrderNote("Tom Tech")
                {
                    ToAddress = "ann@example.com", CcAddress = "boss@example.com", MessageSubject = "Your printer",
                    Text = "We ordered a new drum.", MessageTemplateText = "Regards, Tom", IncludeAttachments = true
                };
                incident.AddNote(note);
                helpDesk.PersistWorkOrder(session, incident);

                helpDesk.SendWorkOrderMessageNoteNotification(session, note);

                string sent = SentTo("ann@example.com");
                Assert.Contains("Subject: Your printer - [[WO#" + incident.Id + "]]", sent);
                Assert.Contains("Cc: boss@example.com", sent);
                Assert.Contains("Content-Type: text/html", sent);
                Assert.Contains("***** Reply to this email to append information to [[WO#" + incident.Id + "]] *****<br/>", sent);
                Assert.Contains("We ordered a new drum.<br/>", sent);
                Assert.Contains("name=log.txt", sent);
                Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("error 42")), sent);
            }
        }

        /// <summary>
        /// For a text-message note the subject is dropped, and the body is exactly the first 160
        /// characters of the note text.
        /// </summary>
        [Fact]
        public void TextMessageNoteIsCutTo160Characters()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                Incident incident = NewIncident(helpDesk, session);
                EmailMessageWorkOrderNote note = new EmailMessageWorkOrderNote("Tom Tech")
                {
                    ToAddress = "5551234@sms.example.com", IsTextMessage = true, MessageSubject = "ignored", Text = LongSummary,
                    IncludeAttachments = true
                };
                incident.AddNote(note);
                helpDesk.PersistWorkOrder(session, incident);

                helpDesk.SendWorkOrderMessageNoteNotification(session, note);

                string sent = SentTo("5551234@sms.example.com");
                Assert.DoesNotContain("Subject:", sent);
                Assert.Equal(LongSummary.Substring(0, 160), Body(sent));
            }
        }

        /// <summary>
        /// Sending to a malformed address is expected to throw NotificationException before any
        /// file is written. The note is added to the incident, but the work order is not persisted
        /// here.
        /// </summary>
        [Fact]
        public void NoteToAnAddressThatIsNotValidIsRefused()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                Incident incident = NewIncident(helpDesk, session);
                EmailMessageWorkOrderNote note = new EmailMessageWorkOrderNote("Tom Tech") { ToAddress = "ann at example", MessageSubject = "x", Text = "y" };
                incident.AddNote(note);

                Assert.Throws<NotificationException>(() => helpDesk.SendWorkOrderMessageNoteNotification(session, note));
                Assert.Empty(Directory.GetFiles(MailFolder));
            }
        }
    }
}
