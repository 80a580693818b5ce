/*
 * Hosts the two monitor services as a console process. It opens the database once, starts each
 * monitor and blocks until Ctrl+C sets a stop event, then stops them all and exits 0. If no
 * monitor started, it exits 1 straight away.
 */
using System;
using System.IO;
using System.Threading;
using BrariVan.Business.HelpDesk.HelpDeskImpl.ScheduledWorkOrders;
using BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle;
using BrariVan.Core.DataAccess;
using BrariVan.Core.ServiceManagement;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Host
{
    /// <summary>
    /// Runs the help desk monitor services (the work order lifecycle monitor and the work order schedule monitor)
    /// until Ctrl+C. The settings come from system.config beside the program.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The file is checked before the session opens, so the log line can report whether it
            // existed beforehand.
            bool isNew = !File.Exists(ConnectionManager.DatabasePath);
            using (DBSession session = DBSession.OpenNew(null))
            using (session.Connect())
            {
                Log.InfoForce("Database {0}{1}.", ConnectionManager.DatabasePath, isNew ? " created" : "");
            }

            MonitorServiceSessionBase[] monitors = { new WorkOrderLifecycleMonitor(), new WorkOrderScheduleMonitor() };
            using (ManualResetEvent stop = new ManualResetEvent(false))
            {
                // Setting Cancel keeps Ctrl+C from ending the process, so control returns past
                // WaitOne and the monitors get stopped.
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                int started = 0;
                foreach (MonitorServiceSessionBase monitor in monitors)
                {
                    if (monitor.Start())
                    {
                        started++;
                        Log.InfoForce("{0} started.", monitor.ServiceName);
                    }
                }
                if (started == 0)
                {
                    return 1;
                }
                stop.WaitOne();
            }
            // Stop runs on every monitor, including any whose Start returned false.
            foreach (MonitorServiceSessionBase monitor in monitors)
            {
                monitor.Stop();
            }
            return 0;
        }
    }
}
