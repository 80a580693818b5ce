// Stand-in for the service manager's mail monitor (outside this program), which reads the help
// desk mailbox and hands each message to HelpDesk.ExecuteEmailRequestPolicy. The mailbox here is
// the folder MailInboxDirectory of system.config: a requested receive reads each *.eml file there
// (MimeKit), hands it to ExecuteEmailRequestPolicy on a session of its own with the credentials
// given to ServiceManagementFactory.GetInstance, saves that session and moves the file into the
// subfolder "processed"; a message that fails stays and is logged. Answering status requests (the
// STATUS / ALLSTATUS links MailToLinksDecorator writes) is the real mail monitor's own work and is
// not rebuilt. With MailMonitorStayConnected = true in system.config (the MAPI "stay connected"
// mode) a receive stays running until it is cancelled; otherwise it ends when the folder is read.
// The state is shared by the whole process, like the one mail monitor it stands for.
using System;
using System.IO;
using System.Linq;
using BrariVan.Business.HelpDesk;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Utility.Common.Logging;
using MimeKit;

namespace BrariVan.Core.ServiceManagement
{
    public static class ServiceManagementFactory
    {
        public static ServiceManagement GetInstance(SecurityCredentials credentials)
        {
            return new ServiceManagement(credentials);
        }
    }

    public class ServiceManagement : IDisposable
    {
        private static readonly object Sync = new object();
        private static int _lastActionId;
        private static bool _receiveRunning;
        private readonly SecurityCredentials _credentials;

        internal ServiceManagement(SecurityCredentials credentials)
        {
            _credentials = credentials;
        }

        /// <summary>
        /// Asks the mail monitor to receive mail now; returns the id of the request. Throws
        /// ServiceManagementException(ReceiveAlreadyInProgress) while a receive is running.
        /// </summary>
        public int RequestEmailReceive()
        {
            int actionId;
            lock (Sync)
            {
                if (_receiveRunning)
                    throw new ServiceManagementException(ServiceManagementErrorCode.ReceiveAlreadyInProgress);
                _receiveRunning = true;
                actionId = ++_lastActionId;
            }
            try
            {
                Receive(actionId);
            }
            finally
            {
                lock (Sync)
                {
                    _receiveRunning = _receiveRunning && IsMAPIStayConnectedEnabled();
                }
            }
            return actionId;
        }

        private void Receive(int actionId)
        {
            string inbox = SystemSettings.GetPath("MailInboxDirectory");
            string processed = Path.Combine(inbox, "processed");
            Directory.CreateDirectory(processed);
            string[] files = Directory.GetFiles(inbox, "*.eml");
            Log.Info("Mail receive {0} requested: {1} message(s) in {2}.", actionId, files.Length, inbox);
            foreach (string file in files)
            {
                try
                {
                    Message message = ToMessage(MimeMessage.Load(file));
                    using (HelpDesk helpDesk = HelpDeskFactory.GetInstance(_credentials))
                    using (DBSession session = DBSession.OpenNew(_credentials))
                    {
                        helpDesk.ExecuteEmailRequestPolicy(session, message);
                        session.SaveChanges();
                    }
                    File.Move(file, Path.Combine(processed, Path.GetFileName(file)), true);
                }
                catch (Exception e)
                {
                    Log.Error(e, "Mail receive {0}: the message {1} could not be processed and stays in the inbox.", actionId, file);
                }
            }
        }

        private static Message ToMessage(MimeMessage mail)
        {
            Message message = new Message();
            MailboxAddress from = mail.From.Mailboxes.First();
            message.FromAddress = new FromAddress(from.Address, from.Name);
            foreach (MailboxAddress to in mail.To.Mailboxes)
                message.ToAddresses.Add(new ToAddress(to.Address, to.Name));
            foreach (MailboxAddress cc in mail.Cc.Mailboxes)
                message.CcAddresses.Add(new CcAddress(cc.Address, cc.Name));
            message.Subject = mail.Subject;
            message.Body = mail.TextBody;
            foreach (MimePart part in mail.Attachments.OfType<MimePart>())
            {
                using (MemoryStream data = new MemoryStream())
                {
                    part.Content.DecodeTo(data);
                    message.Attachments.Add(new Attachment { FileName = part.FileName, FileData = data.ToArray() });
                }
            }
            return message;
        }

        public bool IsMAPIStayConnectedEnabled()
        {
            bool stayConnected;
            return Boolean.TryParse(SystemSettings.Get("MailMonitorStayConnected"), out stayConnected) && stayConnected;
        }

        public bool IsReceiveRunning()
        {
            lock (Sync)
            {
                return _receiveRunning;
            }
        }

        /// <summary>
        /// Ends a running receive.
        /// </summary>
        public void CancelReceiveRequest()
        {
            lock (Sync)
            {
                _receiveRunning = false;
            }
        }

        public void Dispose()
        {
        }
    }
}
