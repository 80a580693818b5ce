// Stand-in for the service manager's mail monitor (outside this program), which reads the help
// desk mailbox and hands each message to HelpDesk.ExecuteEmailRequestPolicy. There is no mailbox
// here: a requested receive finds no mail. With MailMonitorStayConnected = true in system.config
// (the MAPI "stay connected" mode) a receive stays running until it is cancelled; otherwise it
// ends at once. The state is shared by the whole process, like the one mail monitor it stands for.
using System;
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Core.ServiceManagement
{
    public static class ServiceManagementFactory
    {
        public static ServiceManagement GetInstance(SecurityCredentials credentials)
        {
            return new ServiceManagement();
        }
    }

    public class ServiceManagement : IDisposable
    {
        private static readonly object Sync = new object();
        private static int _lastActionId;
        private static bool _receiveRunning;

        internal ServiceManagement()
        {
        }

        /// <summary>
        /// Asks the mail monitor to receive mail now; returns the id of the request. Throws
        /// ServiceManagementException(ReceiveAlreadyInProgress) while a receive is running.
        /// </summary>
        public int RequestEmailReceive()
        {
            lock (Sync)
            {
                if (_receiveRunning)
                    throw new ServiceManagementException(ServiceManagementErrorCode.ReceiveAlreadyInProgress);
                _lastActionId++;
                _receiveRunning = IsMAPIStayConnectedEnabled();
                Log.Info("Mail receive {0} requested: no mailbox is connected, no mail received.", _lastActionId);
                return _lastActionId;
            }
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
