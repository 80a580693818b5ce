namespace BrariVan.Business.HelpDesk
{
    public static class HelpDeskConstants
    {
        /// <summary>
        /// Name of the placeholder technician that e-mail requests are built with before a policy or template
        /// assigns a real one (EmailRequestManagementContextAuthority).
        /// </summary>
        public const string EmailMonitorUser = "EmailMonitor";
    }
}
