// Namespaces under BrariVan.Core.DAO that the component's files import but take no type from.
// Each holds one internal marker type (unique names, so imports never clash).

namespace BrariVan.Core.DAO.CaretOid
{
    /// <summary>
    /// Being static and empty, the class can never be created or hold state. It is there only so
    /// that the enclosing namespace is declared in this assembly, because a using directive that
    /// names an undeclared namespace does not compile.
    /// </summary>
    internal static class CaretOidDAONamespace
    {
    }
}

namespace BrariVan.Core.DAO.Common
{
    internal static class CommonDAONamespace
    {
    }
}

namespace BrariVan.Core.DAO.Configuration
{
    internal static class ConfigurationDAONamespace
    {
    }
}

namespace BrariVan.Core.DAO.Configuration.Ticketing
{
    internal static class ConfigurationTicketingDAONamespace
    {
    }
}

namespace BrariVan.Core.DAO.Credential
{
    internal static class CredentialDAONamespace
    {
    }
}

namespace BrariVan.Core.DAO.FileStorage
{
    internal static class FileStorageDAONamespace
    {
    }
}

namespace BrariVan.Core.DAO.Licensing
{
    internal static class LicensingDAONamespace
    {
    }
}

namespace BrariVan.Core.DAO.Search
{
    internal static class SearchDAONamespace
    {
    }
}

namespace BrariVan.Core.DAO.Security
{
    internal static class SecurityDAONamespace
    {
    }
}

namespace BrariVan.Core.DAO.System
{
    /// <summary>
    /// Inside BrariVan.Core.DAO, the simple name System resolves to this namespace instead of the
    /// framework's. Code nested there must therefore write global::System to reach framework types,
    /// as the HelpDesk DAOs do for Convert.
    /// </summary>
    internal static class SystemDAONamespace
    {
    }
}

namespace BrariVan.Core.DAO.SystemNotification
{
    internal static class SystemNotificationDAONamespace
    {
    }
}

namespace BrariVan.Core.DAO.TableId
{
    internal static class TableIdDAONamespace
    {
    }
}

namespace BrariVan.Core.DAO.UsageIntelligence
{
    internal static class UsageIntelligenceDAONamespace
    {
    }
}
