// Namespaces that only the help desk component's files import (HelpDeskLocal.2.cs, .5.cs, HelpDeskImpl.2.cs, .7.cs,
// .8.cs, .11.cs, .InternalMethods.cs, InterceptorHelper.cs) and from which they use nothing. A using of a missing
// namespace does not compile, so each holds one empty internal type, named after the namespace so that no name
// clashes where they are imported together.

namespace BrariVan.Business.HelpDesk.Util
{
    /// <summary>
    /// Each placeholder is static, so it can't be instantiated or given instance members, and
    /// internal, so it stays out of the assembly's public types.
    /// </summary>
    internal static class BusinessHelpDeskUtilNamespace
    {
    }
}

namespace BrariVan.Business.HelpDesk.Resources
{
    internal static class BusinessHelpDeskResourcesNamespace
    {
    }
}

namespace BrariVan.Business.HelpDesk.HelpDeskImpl.Exceptions
{
    /// <summary>
    /// The type name joins the namespace segments after BrariVan and adds Namespace, so
    /// BrariVan.Business.HelpDesk.HelpDeskImpl.Exceptions becomes
    /// BusinessHelpDeskHelpDeskImplExceptionsNamespace, which is unique because the namespaces
    /// differ.
    /// </summary>
    internal static class BusinessHelpDeskHelpDeskImplExceptionsNamespace
    {
    }
}

namespace BrariVan.Core.Control
{
    internal static class CoreControlNamespace
    {
    }
}

namespace BrariVan.Core.BOM.Configuration
{
    internal static class CoreBOMConfigurationNamespace
    {
    }
}

namespace BrariVan.Core.BOM.Configuration.Ticketing
{
    /// <summary>
    /// Ticketing needs its own type: the placeholder in BrariVan.Core.BOM.Configuration does not by
    /// itself bring this child namespace into existence.
    /// </summary>
    internal static class CoreBOMConfigurationTicketingNamespace
    {
    }
}

namespace BrariVan.Core.BOM.Licensing
{
    internal static class CoreBOMLicensingNamespace
    {
    }
}

namespace BrariVan.Core.BOM.Credential
{
    internal static class CoreBOMCredentialNamespace
    {
    }
}

namespace BrariVan.Core.BOM.TableId
{
    internal static class CoreBOMTableIdNamespace
    {
    }
}

namespace BrariVan.Core.BOM.Security
{
    internal static class CoreBOMSecurityNamespace
    {
    }
}

namespace BrariVan.Core.BOM.UsageIntelligence
{
    internal static class CoreBOMUsageIntelligenceNamespace
    {
    }
}

namespace BrariVan.Core.BOM.CaretOid
{
    internal static class CoreBOMCaretOidNamespace
    {
    }
}

namespace BrariVan.Core.BOM.Web
{
    internal static class CoreBOMWebNamespace
    {
    }
}

namespace BrariVan.Core.MessageBroadcast
{
    internal static class CoreMessageBroadcastNamespace
    {
    }
}

namespace BrariVan.Core.IntelligentNotification
{
    internal static class CoreIntelligentNotificationNamespace
    {
    }
}

namespace BrariVan.Core.SystemAccountSecurity
{
    internal static class CoreSystemAccountSecurityNamespace
    {
    }
}

namespace BrariVan.Core.UsageIntelligence
{
    internal static class CoreUsageIntelligenceNamespace
    {
    }
}

namespace BrariVan.Core.UsersInteractionService
{
    internal static class CoreUsersInteractionServiceNamespace
    {
    }
}

namespace BrariVan.Core.CoreResource
{
    internal static class CoreCoreResourceNamespace
    {
    }
}

namespace BrariVan.Core.BOM.Query
{
    /// <summary>
    /// Each new empty import needs a block like this one, with a type name built the same way;
    /// removing a block breaks compilation of every file that imports that namespace, unless some
    /// other type is declared in it.
    /// </summary>
    internal static class CoreBOMQueryNamespace
    {
    }
}

namespace BrariVan.Core.BOM.HelpDesk.Report
{
    internal static class CoreBOMHelpDeskReportNamespace
    {
    }
}

namespace BrariVan.Core.BOM.SupportingEntities
{
    internal static class CoreBOMSupportingEntitiesNamespace
    {
    }
}

namespace BrariVan.Core.BOM.Tasking
{
    internal static class CoreBOMTaskingNamespace
    {
    }
}

namespace BrariVan.Core.BOM.Core
{
    /// <summary>
    /// BrariVan.Core.BOM.Core gives CoreBOMCoreNamespace, which differs from
    /// CoreCoreResourceNamespace for BrariVan.Core.CoreResource because the segments differ.
    /// </summary>
    internal static class CoreBOMCoreNamespace
    {
    }
}
