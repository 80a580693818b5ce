// Namespaces of the services area that the component imports but uses nothing from
// (HelpDeskImpl.2.cs): each needs one type to exist.

namespace BrariVan.Core.BOM.Search
{
    internal static class BomSearchNamespace
    {
    }
}

namespace BrariVan.Core.BOM.HelpDesk.Search
{
    internal static class BomHelpDeskSearchNamespace
    {
    }
}

namespace BrariVan.Core.BOM.SystemNotification
{
    internal static class BomSystemNotificationNamespace
    {
    }
}

namespace BrariVan.Core.ServiceManagement.WorkOrder
{
    internal static class ServiceManagementWorkOrderNamespace
    {
    }
}
