using System;
using System.Collections.Generic;
using System.Data;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.Security.UserDirectoryImpl
{
    /// <summary>
    /// A user login or a component account as the directory stores it.
    /// </summary>
    internal sealed class DirectoryAccount
    {
        public string LoginName;
        public string FullName;
        public string PasswordHash;
        public bool IsAdministrator;
        public bool IsEnabled;
    }

    /// <summary>
    /// Reads the accounts and rights kept in the database: SECUSER (logins with password hashes), SECCOMPONENT
    /// (component accounts; their password is derived from the name, nothing is stored) and SECRIGHT (rights by
    /// operation name for either kind).
    /// </summary>
    internal sealed class DatabaseUserDirectory
    {
        public DirectoryAccount FindUser(DBSession session, string loginName)
        {
            DataTable table = session.Select(
                "SELECT LOGINNAME, FULLNAME, PASSWORDHASH, ISADMINISTRATOR, ISENABLED FROM SECUSER WHERE LOGINNAME = @p0 COLLATE NOCASE",
                loginName);
            if (table.Rows.Count == 0)
            {
                return null;
            }
            DataRow row = table.Rows[0];
            DirectoryAccount account = new DirectoryAccount();
            account.LoginName = (string)row["LOGINNAME"];
            account.FullName = row["FULLNAME"] as string;
            account.PasswordHash = row["PASSWORDHASH"] as string;
            account.IsAdministrator = ToNullableInt(row["ISADMINISTRATOR"]) == 1;
            account.IsEnabled = ToNullableInt(row["ISENABLED"]) != 0;
            return account;
        }

        public DirectoryAccount FindComponent(DBSession session, string name)
        {
            DataTable table = session.Select("SELECT NAME, FULLNAME FROM SECCOMPONENT WHERE NAME = @p0 COLLATE NOCASE", name);
            if (table.Rows.Count == 0)
            {
                return null;
            }
            DirectoryAccount account = new DirectoryAccount();
            account.LoginName = (string)table.Rows[0]["NAME"];
            account.FullName = table.Rows[0]["FULLNAME"] as string;
            account.IsEnabled = true;
            return account;
        }

        /// <summary>
        /// The rights of a principal: operation name and permission level.
        /// </summary>
        public List<KeyValuePair<string, int>> GetRights(DBSession session, string principalName, bool isComponent)
        {
            DataTable table = session.Select(
                "SELECT OPERATION, PERMISSION FROM SECRIGHT WHERE PRINCIPALNAME = @p0 COLLATE NOCASE AND ISCOMPONENT = @p1",
                principalName, isComponent ? 1 : 0);
            List<KeyValuePair<string, int>> rights = new List<KeyValuePair<string, int>>();
            foreach (DataRow row in table.Rows)
            {
                rights.Add(new KeyValuePair<string, int>((string)row["OPERATION"], ToNullableInt(row["PERMISSION"]) ?? 0));
            }
            return rights;
        }

        private static int? ToNullableInt(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            return Convert.ToInt32(value);
        }
    }
}
