// Namespaces of the administration and inventory components that the help desk files import (HelpDeskImpl.cs,
// HelpDeskLocal.5.cs) and from which they use nothing. A using of a missing namespace does not compile, so each holds
// one empty internal type, named after the namespace so that no name clashes where they are imported together.

namespace BrariVan.Business.Administration.UserImpl
{
    internal static class BusinessAdministrationUserImplNamespace
    {
    }
}

namespace BrariVan.Business.Administration.Admin
{
    internal static class BusinessAdministrationAdminNamespace
    {
    }
}

namespace BrariVan.Business.Inventory.InventoryImpl
{
    internal static class BusinessInventoryInventoryImplNamespace
    {
    }
}
