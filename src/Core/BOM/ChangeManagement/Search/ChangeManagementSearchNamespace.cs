// Imported by HelpDeskImpl.2.cs, which uses nothing from it; a using of a missing namespace does not compile.

namespace BrariVan.Core.BOM.ChangeManagement.Search
{
    internal static class CoreBOMChangeManagementSearchNamespace
    {
    }
}
