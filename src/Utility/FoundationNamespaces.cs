// Namespaces of the foundation area that the component's files import but use nothing from. Each needs one type
// to exist (an import of a missing namespace does not compile); the names are distinct so that no two clash
// where the namespaces are imported together.

namespace BrariVan.Utility.Common.IO
{
    internal static class CommonIONamespace
    {
    }
}

namespace BrariVan.Utility.Common.CommonResources
{
    internal static class CommonResourcesNamespace
    {
    }
}

namespace BrariVan.Utility.URI
{
    internal static class UriNamespace
    {
    }
}

namespace BrariVan.Framework.Cache
{
    internal static class CacheNamespace
    {
    }
}

namespace BrariVan.Core.SessionManagement.Data
{
    internal static class SessionManagementDataNamespace
    {
    }
}

namespace BrariVan.Core.BOM.Logging
{
    internal static class BomLoggingNamespace
    {
    }
}
