/*
 * Gives each test instance its own temporary folder and points the process-wide settings at a
 * database, file storage, mail pickup folder and inbox inside it. It offers helpers to sign in,
 * add users with chosen rights, and open help desks and sessions. The settings are static, so the
 * assembly-wide switch turns off parallel tests, which would otherwise overwrite each other's
 * paths.
 */
using System;
using System.IO;
using BrariVan.Business.HelpDesk;
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Security;
using BrariVan.Utility.Encryption;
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
        /// <summary>
        /// A new GUID in "N" form gives a distinct folder for each instance.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "helpdesk-tests", Guid.NewGuid().ToString("N"));

        public TestDatabase()
        {
            Directory.CreateDirectory(Folder);
            SystemSettings.Set("DatabasePath", Path.Combine(Folder, "helpdesk.db"));
            SystemSettings.Set("FileStoragePath", Path.Combine(Folder, "files"));
            // The property only builds a path, so using it before the folder exists is fine.
            SystemSettings.Set("SmtpPickupDirectory", MailFolder);
            SystemSettings.Set("MailInboxDirectory", Path.Combine(Folder, "inbox"));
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

        /// <summary>Signs in a new login (password "secret") that holds the given rights only (tables SECUSER, SECRIGHT).</summary>
        public SecurityCredentials AddUser(string loginName, params string[] rights)
        {
            using (DBSession session = Session())
            {
                // INSERT OR IGNORE leaves an existing login's row and password hash unchanged; the
                // rights below are still added.
                session.Execute("INSERT OR IGNORE INTO SECUSER (LOGINNAME, FULLNAME, PASSWORDHASH) VALUES (@p0, @p0, @p1)", loginName, PasswordEncryptor.Hash("secret"));
                foreach (string right in rights)
                {
                    session.Execute("INSERT INTO SECRIGHT (PRINCIPALNAME, ISCOMPONENT, OPERATION, PERMISSION) VALUES (@p0, 0, @p1, 0)", loginName, right);
                }
            }
            return SignIn(loginName, "secret");
        }

        public BrariVan.Business.HelpDesk.HelpDesk HelpDesk(SecurityCredentials credentials = null)
        {
            // Without credentials, the default admin login is used, and a new sign-in happens on
            // each call.
            return HelpDeskFactory.GetInstance(credentials ?? SignIn());
        }

        public DBSession Session(SecurityCredentials credentials = null)
        {
            return DBSession.OpenNew(credentials ?? SignIn());
        }

        public void Dispose()
        {
            // Pooled SQLite connections can keep the database file open, so the pools are cleared
            // before the delete. A failed delete is ignored so that it does not fail the test.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
