using System;
using BrariVan.Core.Localization;

namespace BrariVan.Core.BOM.SystemHealth
{
    public enum HealthStatusType
    {
        OK = 0,
        Warning = 1,
        Error = 2
    }

    /// <summary>
    /// One monitored item of the system's health (a service, a mailbox, disk space ...) and its
    /// current status.
    /// </summary>
    public class HealthItem
    {
        /// <summary>The item's fixed name; it also names its support article.</summary>
        public string Name { get; set; }

        public LocalizedString LocalizedName { get; set; }

        public LocalizedString StatusDescription { get; set; }

        public HealthStatusType StatusType { get; set; }
    }
}
