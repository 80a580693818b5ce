namespace BrariVan.Core.BOM.SystemLog
{
    /// <summary>
    /// Where a system-log entry comes from.
    /// </summary>
    public enum Context
    {
        Internal = 1,
        System = 2,
        ServiceManager = 3,
        FromHelpDesk = 4,
        FromEmailMonitor = 5,
        HelpDeskAdministrator = 6,
        WorkOrder = 7
    }

    /// <summary>
    /// The kind of a system-log entry. Information, Informational and Info are one kind.
    /// </summary>
    public enum EventType
    {
        Error = 1,
        Warning = 2,
        Information = 3,
        Informational = Information,
        Info = Information,
        Audit = 4
    }
}
