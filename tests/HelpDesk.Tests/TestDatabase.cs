using System;
using System.IO;
using BrariVan.Business.HelpDesk;
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Security;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HelpDesk.Tests
{
    /// <summary>
    /// A fresh database, file storage and mail pickup folder for each test class, and the calls a caller makes to
    /// sign in and get a help desk.
    /// </summary>
    public class TestDatabase : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "helpdesk-tests", Guid.NewGuid().ToString("N"));

        public TestDatabase()
        {
            Directory.CreateDirectory(Folder);
            SystemSettings.Set("DatabasePath", Path.Combine(Folder, "helpdesk.db"));
            SystemSettings.Set("FileStoragePath", Path.Combine(Folder, "files"));
            SystemSettings.Set("SmtpPickupDirectory", MailFolder);
            Directory.CreateDirectory(MailFolder);
        }

        public string MailFolder
        {
            get { return Path.Combine(Folder, "mail"); }
        }

        public SecurityCredentials SignIn(string loginName = "admin", string password = "admin")
        {
            using (Security security = SecurityFactory.GetInstance())
            {
                return security.Authenticate(loginName, password);
            }
        }

        public BrariVan.Business.HelpDesk.HelpDesk HelpDesk(SecurityCredentials credentials = null)
        {
            return HelpDeskFactory.GetInstance(credentials ?? SignIn());
        }

        public DBSession Session(SecurityCredentials credentials = null)
        {
            return DBSession.OpenNew(credentials ?? SignIn());
        }

        public void Dispose()
        {
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
