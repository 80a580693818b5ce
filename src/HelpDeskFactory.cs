using System;
using BrariVan.Core.Credential;

namespace BrariVan.Business.HelpDesk
{
    /// <summary>
    /// Hands out the help desk for a signed-in caller: a HelpDeskLocal initialised with the caller's credentials,
    /// which builds HelpDeskImpl through the configured creation strategy, HelpDeskSecure and the interceptor.
    /// The caller disposes it.
    /// </summary>
    public static class HelpDeskFactory
    {
        public static HelpDesk GetInstance(SecurityCredentials credentials)
        {
            var helpDesk = new HelpDeskImpl.HelpDeskLocal();
            try
            {
                helpDesk.OnInit(credentials);
            }
            catch
            {
                helpDesk.Dispose();
                throw;
            }
            return helpDesk;
        }
    }
}
