using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Core.BOM.SystemLog;
using BrariVan.Core.BOM.SystemLog.Event;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Localization;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Core.SystemLog
{
    /// <summary>
    /// Message ids of the work order lifecycle monitor's system-log entries.
    /// </summary>
    public static class SystemLogCodes
    {
        public const int HELPDESK_LIFECYCLE_SETTINGS = 8601;
        public const int HELPDESK_LIFECYCLE_WORKORDER_FAILURE = 8602;
        public const int HELPDESK_LIFECYCLE_SYSTEM_FAILURE = 8603;
        public const int HELPDESK_WARN_NO_LIFECYCLE_POLICY = 8604;
        public const int HELPDESK_LIFECYCLE_INVALID_FROM_ADDRESS = 8605;
    }

    /// <summary>
    /// Writes system-log entries (table SystemLog). Message ids name texts of the SystemMessage string table whose
    /// {n} placeholders are filled from the arguments. Entries are written on their own connection, outside any
    /// transaction of the caller, so they survive its rollback; see SystemLogWriter.
    /// </summary>
    public static class SystemLogHelper
    {
        public static void Create(Context context, EventType eventType, int messageId, params string[] args)
        {
            Write(context, eventType, messageId, Message(messageId, args), null);
        }

        public static void Create(Context context, EventType eventType, int messageId, string[] args, string details)
        {
            Write(context, eventType, messageId, Message(messageId, args), details);
        }

        public static void Create(Context context, EventType eventType, int summaryId, int detailsId, params string[] args)
        {
            Write(context, eventType, summaryId, Message(summaryId, args), Message(detailsId, args));
        }

        public static void Create(Context context, EventType eventType, int summaryId, string[] summaryArgs, int detailsId, string[] detailsArgs)
        {
            Write(context, eventType, summaryId, Message(summaryId, summaryArgs), Message(detailsId, detailsArgs));
        }

        public static void Create(Context context, EventType eventType, int summaryId, string[] summaryArgs, int detailsId, string[] detailsArgs, string details)
        {
            string detailsText = Message(detailsId, detailsArgs);
            if (!string.IsNullOrEmpty(details))
            {
                detailsText = detailsText + Environment.NewLine + Environment.NewLine + details;
            }
            Write(context, eventType, summaryId, Message(summaryId, summaryArgs), detailsText);
        }

        public static void Create(Context context, EventType eventType, LocalizedString message, LocalizedString details)
        {
            ILocalizer localizer = Localization.Localization.GetDefaultLocalizer();
            Write(context, eventType, null,
                Localization.Localization.GetLocalizedString(localizer, message),
                Localization.Localization.GetLocalizedString(localizer, details));
        }

        private static string Message(int messageId, string[] args)
        {
            string text = Localization.Localization.GetDefaultLocalizer().GetLocalizedString(messageId, LocalizerDataType.SystemMessage);
            return Localization.Localization.Format(text, args);
        }

        private static void Write(Context context, EventType eventType, int? messageId, string message, string details)
        {
            SystemLogEvent entry = new SystemLogEvent();
            entry.LogDate = DateTime.Now;
            entry.Context = context;
            entry.EventType = eventType;
            entry.MessageId = messageId;
            entry.Message = message;
            entry.Details = details;
            entry.MachineName = Environment.MachineName;
            SystemLogWriter.Write(entry);
        }
    }

    /// <summary>
    /// Writes entries one after another on a thread of its own. The caller waits until its entry is written, but at
    /// most a second: a caller that holds a write transaction on the database would otherwise wait for itself,
    /// since SQLite lets one connection write at a time. Its entry is then written as soon as that transaction ends.
    /// </summary>
    internal static class SystemLogWriter
    {
        private static readonly TimeSpan CallerWait = TimeSpan.FromSeconds(1);
        private const int Attempts = 3;

        private static readonly object SyncRoot = new object();
        private static BlockingCollection<Pending> _queue;
        private static Thread _thread;

        private sealed class Pending
        {
            public SystemLogEvent Entry;
            public TaskCompletionSource<bool> Written = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        public static void Write(SystemLogEvent entry)
        {
            Pending pending = new Pending();
            pending.Entry = entry;
            try
            {
                Queue().Add(pending);
            }
            catch (InvalidOperationException)
            {
                // The process is ending and the writer has stopped taking entries.
                Insert(entry);
                return;
            }
            pending.Written.Task.Wait(CallerWait);
        }

        private static BlockingCollection<Pending> Queue()
        {
            lock (SyncRoot)
            {
                if (_queue == null)
                {
                    _queue = new BlockingCollection<Pending>();
                    _thread = new Thread(Run);
                    _thread.IsBackground = true;
                    _thread.Name = "SystemLogWriter";
                    _thread.Start();
                    AppDomain.CurrentDomain.ProcessExit += (sender, e) => Drain();
                }
                return _queue;
            }
        }

        private static void Run()
        {
            foreach (Pending pending in _queue.GetConsumingEnumerable())
            {
                for (int attempt = 1; attempt <= Attempts; attempt++)
                {
                    try
                    {
                        Insert(pending.Entry);
                        break;
                    }
                    catch (Exception ex)
                    {
                        if (attempt == Attempts)
                        {
                            Log.Error(ex, "Could not write the system log entry \"{0}\".", pending.Entry.Message);
                        }
                    }
                }
                pending.Written.TrySetResult(true);
            }
        }

        private static void Insert(SystemLogEvent entry)
        {
            DBSession session = DBSession.OpenNew(null);
            try
            {
                using (session.Connect())
                {
                    session.Save(entry);
                }
            }
            finally
            {
                session.Close();
            }
        }

        private static void Drain()
        {
            _queue.CompleteAdding();
            _thread.Join(TimeSpan.FromSeconds(10));
        }
    }
}
