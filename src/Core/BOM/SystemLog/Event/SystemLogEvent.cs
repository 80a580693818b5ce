using System;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.BOM.SystemLog.Event
{
    /// <summary>
    /// One row of the system log (table SystemLog): when, where from, what kind, the message and its details.
    /// </summary>
    [Table("SystemLog")]
    public class SystemLogEvent
    {
        [Column("SystemLogId", Key = true)]
        public int Id { get; set; }

        [Column("LOGDATE")]
        public DateTime LogDate { get; set; }

        [Column("CONTEXT")]
        public Context Context { get; set; }

        [Column("EVENTTYPE")]
        public EventType EventType { get; set; }

        /// <summary>The message id of the text, null for text that came already localized.</summary>
        [Column("MESSAGEID")]
        public int? MessageId { get; set; }

        [Column("MESSAGE")]
        public string Message { get; set; }

        [Column("DETAILS")]
        public string Details { get; set; }

        [Column("MACHINENAME")]
        public string MachineName { get; set; }
    }
}
