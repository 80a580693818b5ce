/*
 * Covers turning received e-mail into incidents. A message goes through the enabled policy with
 * the lowest ordinal among those that match. APPEND subjects that name an archived work order are
 * handled, as is mail that matches no policy. Policies and monitor addresses are stored, found and
 * deleted. The mail monitor's receive runs, the inbox is processed, and a monitor keeps going
 * after failing cycles. Mail, Policy, LastIncidentId and LogCount build inputs and read results.
 * Checks go through the component, the SystemLog table, files written to MailFolder and the test
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using BrariVan.Business.HelpDesk;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Configuration;
using BrariVan.Core.ServiceManagement;
using BrariVan.Core.DataAccess;
using Xunit;

namespace HelpDesk.Tests
{
    public class EmailRequestTests : TestDatabase
    {
        /// <summary>
        /// Builds a message with one To address displayed as "Help Desk" and a body derived from
        /// the subject.
        /// </summary>
        private static Message Mail(string from, string fromName, string to, string subject)
        {
            Message message = new Message();
            message.FromAddress = new FromAddress(from, fromName);
            message.ToAddresses.Add(new ToAddress(to, "Help Desk"));
            message.Subject = subject;
            message.Body = "Body of " + subject;
            return message;
        }

        /// <summary>
        /// The policy matches on the To address and on a subject regular expression.
        /// </summary>
        private static EmailRequestPolicy Policy(string name, int ordinal, string to, string subjectPattern)
        {
            EmailRequestPolicy policy = new EmailRequestPolicy { Name = name, MatchingOrdinal = ordinal };
            policy.MatchCriteria.Add(new EmailAddressMatchCriteriaElement("ToAddress", true, to));
            policy.MatchCriteria.Add(new RegExMatchCriteriaElement("Subject", true, subjectPattern));
            return policy;
        }

        private static int LastIncidentId(DBSession session)
        {
            object id = session.Scalar("SELECT MAX(WOID) FROM TASKS WHERE WorkOrderTypeId = 0");
            // MAX over no rows gives DBNull, mapped to 0, which the tests read as "no incident
            // yet".
            return id is DBNull ? 0 : Convert.ToInt32(id);
        }

        private static int LogCount(DBSession session, int messageId)
        {
            // Counts SystemLog rows carrying the given message id.
            return Convert.ToInt32(session.Scalar("SELECT COUNT(*) FROM SystemLog WHERE MESSAGEID = @p0", messageId));
        }

        [Fact]
        public void ReceivedMessageBecomesAnIncidentByTheLowestOrdinalMatchingPolicy()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                User ann = new User { FullName = "Ann Smith", DisplayName = "Ann", EmailAddress = "ann@example.com", DepartmentName = "Sales", LocationName = "Berlin" };
                session.Save(ann);
                Technician tech = new Technician { Name = "Tom Tech", LoginName = "tom", EmailAddress = "tom@example.com" };
                session.Save(tech);
                IncidentTemplate template = helpDesk.CreateIncidentTemplate(session, new IncidentTemplate { TemplateName = "Printer", NotificationBccAddress = "audit@example.com" });

                // "Later", with ordinal 5, is saved first and also matches the message, so the
                // choice below cannot come from save order.
                EmailRequestPolicy later = Policy("Later", 5, "help@example.com", "printer");
                helpDesk.PersistEmailRequestPolicy(session, later);
                EmailRequestPolicy printers = Policy("Printers", 1, "help@example.com", "printer");
                // These extra criteria must match the sender's stored user record for "Printers"
                // to apply.
                printers.MatchCriteria.Add(new ExactMatchCriteriaElement("Requestor", true, "Ann Smith"));
                printers.MatchCriteria.Add(new ExactMatchCriteriaElement("RequestorDepartment", true, "Sales"));
                printers.MatchCriteria.Add(new ExactMatchCriteriaElement("RequestorLocation", true, "Berlin"));
                printers.TemplateId = template.Id;
                printers.AssignedTechnicianId = tech.Id;
                printers.SendAutoResponse = true;
                helpDesk.PersistEmailRequestPolicy(session, printers);

                Message message = Mail("ann@example.com", "Ann", "help@example.com", "The printer is jammed");
                message.CcAddresses.Add(new CcAddress("boss@example.com", "Boss"));
                // The Cc entry with an empty address is dropped; the other two are joined with a
                // semicolon.
                message.CcAddresses.Add(new CcAddress("", null));
                message.CcAddresses.Add(new CcAddress("it@example.com", null));
                message.Attachments.Add(new Attachment { FileName = "jam.txt", FileData = Encoding.UTF8.GetBytes("paper jam") });
                // The second attachment has the same file name and is stored as "jam (1).txt",
                // with the suffix placed before the extension.
                message.Attachments.Add(new Attachment { FileName = "jam.txt", FileData = Encoding.UTF8.GetBytes("second jam") });

                EmailRequestPolicy found;
                // TryGetPolicy picks "Printers", with ordinal 1, over "Later".
                Assert.True(helpDesk.TryGetPolicy(session, message, out found));
                Assert.Equal("Printers", found.Name);

                helpDesk.ExecuteEmailRequestPolicy(session, message);

                Incident incident = helpDesk.GetIncident(session, LastIncidentId(session));
                Assert.Equal("The printer is jammed", incident.Summary);
                Assert.Equal(ann.Id, incident.Requestor.User.Id);
                Assert.Equal("Tom Tech", incident.AssignedTechnician.Name);
                Assert.Equal("boss@example.com;it@example.com", incident.NotificationCcAddress);
                // The Bcc address comes from the policy's template.
                Assert.Equal("audit@example.com", incident.NotificationBccAddress);
                Assert.Equal(new[] { "jam.txt", "jam (1).txt" }, incident.Attachments.Select(a => a.Name));
                Assert.Equal("paper jam", Encoding.UTF8.GetString(helpDesk.GetWorkOrderAttachment(session, incident.Id, "jam.txt").RawBytes));
                Assert.Equal("second jam", Encoding.UTF8.GetString(helpDesk.GetWorkOrderAttachment(session, incident.Id, "jam (1).txt").RawBytes));
                // A single issue description note names the policy and lists the attachments.
                string note = Assert.Single(incident.IssueDescriptionNotes).Text;
                Assert.Contains("e-mail request policy \"Printers\"", note);
                Assert.Contains("Attachment 1: jam.txt", note);
                Assert.Equal(1, LogCount(session, 6113));

                // Exactly one mail file is written: the auto-response to the sender, from the help
                // desk address, with a link whose subject is APPEND: followed by the new
                // incident's id.
                string receipt = File.ReadAllText(Assert.Single(Directory.GetFiles(MailFolder)));
                Assert.Contains("To: \"Ann\" <ann@example.com>", receipt);
                Assert.Contains("From: \"Help Desk\" <helpdesk@example.com>", receipt);
                Assert.Contains("mailto:helpdesk@example.com?subject=APPEND:" + incident.Id, receipt);
            }
        }

        [Fact]
        public void AppendToAnArchivedWorkOrderFromAnUnknownSenderNamesTheArchivedWorkOrder()
        {
            int archivedId;
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                helpDesk.ExecuteEmailRequestPolicy(session, Mail("old@example.com", "Old", "help@example.com", "First request"));
                archivedId = LastIncidentId(session);
                // The status id is changed directly in SQL before the append arrives.
                session.Execute("UPDATE TASKS SET WorkOrderStatusId = 3 WHERE WOID = @p0", archivedId);
            }
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                helpDesk.ExecuteEmailRequestPolicy(session, Mail("someone.with.a.very.long.address.name@example.com", "X", "help@example.com", "APPEND:" + archivedId));

                Incident incident = helpDesk.GetIncident(session, LastIncidentId(session));
                // The append does not reopen the old work order; it creates a new incident whose
                // summary names it.
                Assert.NotEqual(archivedId, incident.Id);
                Assert.Equal("Information for archived work order " + archivedId, incident.Summary);
                Assert.Null(incident.Requestor.User);
                // No user matches, so the requestor name is the sender's address shortened to end
                // in an ellipsis, while the reply-back address keeps the full value.
                Assert.Equal("someone.with.a.very.long.address.name@example.c...", incident.Requestor.Name);
                Assert.Equal("someone.with.a.very.long.address.name@example.com", incident.Requestor.ReplyBack.Address);
                // No auto-response is written for this message.
                Assert.Empty(Directory.GetFiles(MailFolder));
            }
        }

        [Fact]
        public void MessageMatchingNoPolicyIsLoggedAndMakesNoIncident()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                EmailRequestPolicy defaultPolicy = Assert.Single(helpDesk.FindEmailRequestPoliciesByName(session, "Default"));
                // With the default policy disabled, only "Printers" remains, and it requires the
                // help address, while the message goes to another address.
                defaultPolicy.IsEnabled = false;
                helpDesk.PersistEmailRequestPolicy(session, defaultPolicy);
                helpDesk.PersistEmailRequestPolicy(session, Policy("Printers", 1, "help@example.com", "printer"));

                Message message = Mail("ann@example.com", "Ann", "sales@example.com", "Printer offer");
                EmailRequestPolicy found;
                Assert.False(helpDesk.TryGetPolicy(session, message, out found));
                helpDesk.ExecuteEmailRequestPolicy(session, message);

                // No incident is created; instead one entry is logged under message id 6114.
                Assert.Equal(0, LastIncidentId(session));
                Assert.Equal(1, LogCount(session, 6114));
                // The summary lists sender, recipient and subject, then a blank line, the body and
                // the attachment line. StartsWith lets further text follow.
                Assert.StartsWith("E-mail message that matched no e-mail request policy.\nFrom: Ann <ann@example.com>\nTo: Help Desk <sales@example.com>\nSubject: Printer offer\n\nBody of Printer offer\nNo attachments.",
                    helpDesk.BuildLocalizedEmailSummary(session, message));
            }
        }

        [Fact]
        public void EmailRequestPoliciesArePersistedFoundAndDeletedButNotTheDefault()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                EmailRequestPolicy policy = Policy("Printers", 1, "help@example.com", "printer");
                policy.SendAutoResponse = true;
                helpDesk.PersistEmailRequestPolicy(session, policy);
                EmailRequestPolicy disabled = Policy("Off", 2, "help@example.com", "x");
                disabled.IsEnabled = false;
                helpDesk.PersistEmailRequestPolicy(session, disabled);

                EmailRequestPolicy read = helpDesk.GetEmailRequestPolicy(session, policy.Id);
                Assert.Equal("Printers", read.Name);
                Assert.True(read.SendAutoResponse);
                Assert.Equal("help@example.com", read.MatchCriteria.Single(c => c.Field == "ToAddress").Value);
                // The name lookup in lower case finds "Printers".
                Assert.Equal(policy.Id, Assert.Single(helpDesk.FindEmailRequestPoliciesByName(session, "printers")).Id);
                // The disabled policy is left out; "Printers" comes before "Default".
                Assert.Equal(new[] { "Printers", "Default" }, helpDesk.FindAllEnabledEmailRequestPolicies(session).Select(p => p.Name));

                helpDesk.DeleteEmailRequestPolicy(session, read);
                Assert.Empty(helpDesk.FindEmailRequestPoliciesByName(session, "Printers"));

                EmailRequestPolicy defaultPolicy = Assert.Single(helpDesk.FindEmailRequestPoliciesByName(session, "Default"));
                // Deleting the default policy throws an EmailRequestException with its own error
                // code, and the policy remains.
                EmailRequestException refused = Assert.Throws<EmailRequestException>(() => helpDesk.DeleteEmailRequestPolicy(session, defaultPolicy));
                Assert.Equal(HelpDeskErrorCode.DeleteDefaultEmailRequestPolicyError, refused.ErrorCode);
                Assert.Single(helpDesk.FindEmailRequestPoliciesByName(session, "Default"));
            }
        }

        [Fact]
        public void EmailMonitorAddressesArePersistedFoundAndDeleted()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                EmailMonitorAddress help = new EmailMonitorAddress { EmailAddress = "help@example.com", DisplayName = "Help Desk" };
                helpDesk.PersistEmailMonitorAddress(session, help);
                helpDesk.PersistEmailMonitorAddress(session, new EmailMonitorAddress { EmailAddress = "it@example.com", DisplayName = "IT" });

                Assert.Equal("help@example.com", helpDesk.GetEmailMonitorAddress(session, help.Id).EmailAddress);
                Assert.Equal("Help Desk", helpDesk.GetEmailMonitorAddressInfo(session, help.Id).DisplayName);
                Assert.Equal(2, helpDesk.GetAllEmailMonitorAddresses(session).Count);
                Assert.Equal(new[] { "help@example.com", "it@example.com" }, helpDesk.GetAllEmailMonitorAddressInfos(session).Select(a => a.EmailAddress));
                // Both lookups ignore case, by address and by display name.
                Assert.Equal(help.Id, Assert.Single(helpDesk.FindEmailMonitorAddressesByEmailAddress(session, "HELP@example.com")).Id);
                Assert.Equal(help.Id, Assert.Single(helpDesk.FindEmailMonitorAddressesByDisplayName(session, "help desk")).Id);

                helpDesk.DeleteEmailMonitorAddress(session, help);
                Assert.Equal("it@example.com", Assert.Single(helpDesk.GetAllEmailMonitorAddresses(session)).EmailAddress);
            }
        }

        private static bool IsReceiveRunning()
        {
            // A service management instance with null credentials, disposed right after the query.
            using (ServiceManagement serviceManagement = ServiceManagementFactory.GetInstance(null))
            {
                return serviceManagement.IsReceiveRunning();
            }
        }

        [Fact]
        public void CheckingForMailRestartsAStayConnectedReceiveAndAReceiveInProgressCountsAsSuccess()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                try
                {
                    SystemSettings.Set("MailMonitorStayConnected", "true");
                    // With stay-connected on, the first check starts a receive.
                    helpDesk.CheckEmailRequestMessages(session);
                    Assert.True(IsReceiveRunning());
                    // Checking again while the receive runs still succeeds; both checks are logged
                    // under 6120.
                    helpDesk.CheckEmailRequestMessages(session);
                    Assert.True(IsReceiveRunning());
                    Assert.Equal(2, LogCount(session, 6120));

                    // Stops the receive and waits for it to end, so it is no longer running.
                    helpDesk.StopAndWaitForMailMonitorToCompleteIfRunning();
                    Assert.False(IsReceiveRunning());

                    helpDesk.CheckEmailRequestMessages(session);
                    SystemSettings.Set("MailMonitorStayConnected", "false");
                    // After a check with stay-connected on, stay-connected is switched off and
                    // mail is checked again; that second check is logged once under 6371.
                    helpDesk.CheckEmailRequestMessages(session);
                    Assert.Equal(1, LogCount(session, 6371));
                }
                finally
                {
                    // Stops any receive still running and leaves stay-connected off for the other
                    // tests.
                    SystemSettings.Set("MailMonitorStayConnected", "true");
                    helpDesk.StopAndWaitForMailMonitorToCompleteIfRunning();
                    SystemSettings.Set("MailMonitorStayConnected", "false");
                }
            }
        }

        [Fact]
        public void CheckingForMailTurnsEachMessageInTheInboxIntoAnOpenIncident()
        {
            string inbox = Path.Combine(Folder, "inbox");
            Directory.CreateDirectory(inbox);
            // Two raw messages in the inbox folder: one sender with a display name, one bare
            // address.
            File.WriteAllText(Path.Combine(inbox, "1.eml"), "From: Ann <ann@example.com>\r\nTo: help@example.com\r\nSubject: Water leak in room 4.12\r\n\r\nWater on the floor.\r\n");
            File.WriteAllText(Path.Combine(inbox, "2.eml"), "From: bob@example.com\r\nTo: help@example.com\r\nSubject: Printer jammed\r\n\r\nPaper stuck.\r\n");
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                helpDesk.CheckEmailRequestMessages(session);
            }
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                // The fresh database gives the incidents ids 1 and 2. Sorting makes the check
                // independent of which file became which id; both incidents must be Open.
                Assert.Equal(new[] { "Printer jammed bob@example.com Open", "Water leak in room 4.12 ann@example.com Open" },
                    new[] { 1, 2 }.Select(id => helpDesk.GetIncident(session, id)).Select(i => i.Summary + " " + i.Requestor.ReplyBack.Address + " " + i.Status.Name).OrderBy(s => s));
            }
            Assert.Empty(Directory.GetFiles(inbox));
            // Each processed file leaves the inbox and moves into the processed subfolder.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(inbox, "processed")).Length);
        }

        /// <summary>
        /// A monitor whose every cycle throws; the 10 ms minimum sleep lets three cycles pass
        /// quickly.
        /// </summary>
        private class FailingMonitor : MonitorServiceSessionBase
        {
            public int Cycles;
            public override string ServiceName { get { return "FailingMonitor"; } }
            protected override string MonitorLoginName { get { return "none"; } }
            protected override string MonitorLoginPassword { get { return "none"; } }
            protected override TimeSpan MinimumMonitorCycleSleepInterval { get { return TimeSpan.FromMilliseconds(10); } }

            public override void ExecuteMonitorCycleCore()
            {
                // The cycle runs on the monitor's thread while the test reads Cycles, so the count
                // is incremented atomically.
                Interlocked.Increment(ref Cycles);
                throw new InvalidOperationException("cycle " + Cycles + " failed");
            }
        }

        [Fact]
        public void MonitorCycleThatThrowsIsLoggedAndTheMonitorGoesOn()
        {
            string logFile = Path.Combine(Folder, "monitor.log");
            FailingMonitor monitor = new FailingMonitor { Credentials = SignIn() };
            try
            {
                // Points logging at a file in the test folder, so the failures can be read back;
                // it is reset in finally.
                SystemSettings.Set("LogFile", logFile);
                Assert.True(monitor.Start());
                // Waits up to 10 seconds for three cycles; IsRunning afterwards shows the
                // exceptions did not stop the monitor.
                SpinWait.SpinUntil(() => monitor.Cycles >= 3, TimeSpan.FromSeconds(10));
                Assert.True(monitor.IsRunning);
            }
            finally
            {
                monitor.Stop();
                SystemSettings.Set("LogFile", "");
            }
            Assert.True(monitor.Cycles >= 3);
            // The second cycle's exception message reached the log file.
            Assert.Contains("cycle 2 failed", File.ReadAllText(logFile));
        }
    }
}
