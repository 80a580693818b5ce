using System;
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
    /// Writes each entry at once on a connection of its own. While a session of the calling thread holds a transaction
    /// (SQLite lets one connection write at a time) the entry is written right after that transaction ends, so the
    /// caller neither waits nor loses the entry when it rolls back.
    /// </summary>
    internal static class SystemLogWriter
    {
        public static void Write(SystemLogEvent entry)
        {
            DBSession.AfterThreadTransactions(() => Insert(entry));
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
            catch (Exception ex)
            {
                Log.Error(ex, "Could not write the system log entry \"{0}\".", entry.Message);
            }
            finally
            {
                session.Close();
            }
        }
    }
}
