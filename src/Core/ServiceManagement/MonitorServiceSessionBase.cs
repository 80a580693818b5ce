using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using BrariVan.Core.Credential;
using BrariVan.Core.Licensing;
using BrariVan.Core.Security;
using BrariVan.Utility.Common.Logging;
using BrariVan.Utility.Encryption;

namespace BrariVan.Core.ServiceManagement
{
    /// <summary>
    /// Base of the monitor services. Start signs the monitor in when it has no credentials, checks
    /// the licence item LicenseKey names (when set), runs PreStartNotification and then runs
    /// ExecuteMonitorCycleCore at once and again after each MinimumMonitorCycleSleepInterval on a
    /// background thread, until Stop. What a cycle throws is logged and the monitor goes on.
    /// </summary>
    public abstract class MonitorServiceSessionBase
    {
        private readonly object _sync = new object();
        private readonly AutoResetEvent _wakeUp = new AutoResetEvent(false);
        private Thread _thread;
        private volatile bool _isRunning;
        private volatile bool _isRequestedMonitorCycle;

        public abstract string ServiceName { get; }

        protected abstract string MonitorLoginName { get; }

        /// <summary>
        /// The stored (encrypted) password of the monitor account. Not decoded: the monitor signs
        /// in as a component account (see Start).
        /// </summary>
        protected abstract string MonitorLoginPassword { get; }

        protected virtual TimeSpan MinimumMonitorCycleSleepInterval
        {
            get { return TimeSpan.FromMinutes(1); }
        }

        /// <summary>
        /// The credentials the cycles run with; Start signs in when they are null.
        /// </summary>
        public SecurityCredentials Credentials { get; set; }

        /// <summary>
        /// The name of the licence item the monitor needs; null or empty: none.
        /// </summary>
        public string LicenseKey { get; protected set; }

        /// <summary>
        /// True from Start (or during RunMonitorCycle) until Stop.
        /// </summary>
        public bool IsRunning
        {
            get { return _isRunning; }
        }

        /// <summary>
        /// True during a cycle that was asked for (RunMonitorCycle(true)).
        /// </summary>
        public bool IsRequestedMonitorCycle
        {
            get { return _isRequestedMonitorCycle; }
        }

        /// <summary>
        /// One cycle of the monitor's work.
        /// </summary>
        public abstract void ExecuteMonitorCycleCore();

        /// <summary>
        /// Runs once before the first cycle, with Credentials set.
        /// </summary>
        protected virtual void PreStartNotification()
        {
            Log.Info("{0} starting as {1}.", ServiceName, Credentials.PrincipalName);
        }

        /// <summary>
        /// Starts the monitor; false (logged) when it may not run: sign-in failed or the licence
        /// refuses its LicenseKey.
        /// </summary>
        public bool Start()
        {
            lock (_sync)
            {
                if (_isRunning)
                    return true;
                if (!Prepare())
                    return false;
                _isRunning = true;
                _thread = new Thread(RunLoop);
                _thread.IsBackground = true;
                _thread.Name = ServiceName;
                _thread.Start();
            }
            return true;
        }

        /// <summary>
        /// Stops the monitor and waits for a running cycle to end (the cycle stops at its next
        /// IsRunning check).
        /// </summary>
        public void Stop()
        {
            Thread thread;
            lock (_sync)
            {
                if (!_isRunning)
                    return;
                _isRunning = false;
                thread = _thread;
                _thread = null;
            }
            _wakeUp.Set();
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join();
            Log.Info("{0} stopped.", ServiceName);
        }

        /// <summary>
        /// Runs one cycle on the calling thread, after the same sign-in, licence check and
        /// PreStartNotification as Start; false when the monitor may not run. Not while started.
        /// </summary>
        public bool RunMonitorCycle(bool isRequested)
        {
            lock (_sync)
            {
                if (_isRunning)
                    throw new InvalidOperationException(ServiceName + " is already running.");
                if (!Prepare())
                    return false;
                _isRunning = true;
            }
            try
            {
                RunCycle(isRequested);
            }
            finally
            {
                _isRunning = false;
            }
            return true;
        }

        private bool Prepare()
        {
            try
            {
                if (Credentials == null)
                    Credentials = SignIn();
                if (!IsLicensed())
                {
                    Log.Error("{0} is not licensed (licence item {1}); it does not run.", ServiceName, LicenseKey);
                    return false;
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "{0} could not start.", ServiceName);
                return false;
            }
            PreStartNotification();
            return true;
        }

        /// <summary>
        /// Signs the monitor account in the way the component signs itself in.
        /// </summary>
        private SecurityCredentials SignIn()
        {
            using (var security = SecurityFactory.GetInstance())
            {
                return security.Authenticate(new ComponentName(MonitorLoginName, ComponentEncryption.CreateComponentPassword(MonitorLoginName)));
            }
        }

        private bool IsLicensed()
        {
            if (String.IsNullOrEmpty(LicenseKey))
                return true;
            LicenseItemName item = FindLicenseItem(LicenseKey);
            if (item == null)
                return false;
            using (var licensing = LicensingFactory.GetInstance(Credentials))
            {
                return licensing.GetLicense().IsItemLicensed(item);
            }
        }

        /// <summary>
        /// The LicenseItemName instance whose Name is the key.
        /// </summary>
        private static LicenseItemName FindLicenseItem(string name)
        {
            return typeof(LicenseItemName).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(f => f.GetValue(null)).OfType<LicenseItemName>().FirstOrDefault(i => i.Name == name);
        }

        private void RunLoop()
        {
            while (_isRunning)
            {
                RunCycle(false);
                if (!_isRunning)
                    break;
                _wakeUp.WaitOne(MinimumMonitorCycleSleepInterval);
            }
        }

        private void RunCycle(bool isRequested)
        {
            _isRequestedMonitorCycle = isRequested;
            try
            {
                Log.Info("{0}: monitor cycle started.", ServiceName);
                ExecuteMonitorCycleCore();
                Log.Info("{0}: monitor cycle finished.", ServiceName);
            }
            catch (Exception e)
            {
                Log.Error(e, "{0}: the monitor cycle failed.", ServiceName);
            }
            finally
            {
                _isRequestedMonitorCycle = false;
            }
        }
    }
}
