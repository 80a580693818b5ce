using System;
using System.Collections.Generic;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Security.UserDirectoryImpl;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Encryption;

namespace BrariVan.Core.Security
{
    /// <summary>
    /// An operation whose use is granted per user or component (table SECRIGHT, by Name). Sets of operations are
    /// static instances, e.g. HelpDeskSecurableOperations.AddWorkOrder.
    /// </summary>
    public class SecurableOperation
    {
        public SecurableOperation(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override bool Equals(object obj)
        {
            SecurableOperation other = obj as SecurableOperation;
            return other != null && string.Equals(other.Name, Name, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The level of a right on an operation (SECRIGHT.PERMISSION).
    /// </summary>
    public enum SecurableOperationPermission
    {
        Use = 0
    }

    public static class AdministrationSecurableOperations
    {
        public static readonly SecurableOperation AdministratorSecurity = new SecurableOperation("AdministratorSecurity");
    }

    /// <summary>
    /// Thrown when a sign-in is refused (unknown name, wrong password, disabled account: all look the same).
    /// </summary>
    public class AuthenticationException : BaseException
    {
        public AuthenticationException(string principalName)
            : base(CredentialsErrorCode.InvalidCredentials, principalName)
        {
        }
    }

    /// <summary>
    /// Thrown when the caller lacks the right for an operation.
    /// </summary>
    public class AuthorizationException : BaseException
    {
        public AuthorizationException()
            : base(CredentialsErrorCode.NotAuthorized)
        {
        }

        public AuthorizationException(string principalName, string operationName)
            : base(CredentialsErrorCode.NotAuthorized, principalName, operationName)
        {
        }
    }

    /// <summary>
    /// Rights checks. They fail closed: no credentials, no operation or no matching right means not authorized.
    /// </summary>
    public static class UserSecurity
    {
        public static bool IsAuthorized(SecurityCredentials credentials, SecurableOperation operation, SecurableOperationPermission permission)
        {
            return credentials != null && operation != null && credentials.HasRight(Security.RightKey(operation.Name, (int)permission));
        }

        /// <exception cref="AuthorizationException">The credentials do not hold Use on the operation.</exception>
        public static void AssertSecurableOperation(SecurityCredentials credentials, SecurableOperation operation)
        {
            if (!IsAuthorized(credentials, operation, SecurableOperationPermission.Use))
            {
                throw new AuthorizationException(credentials == null ? null : credentials.PrincipalName,
                    operation == null ? null : operation.Name);
            }
        }
    }

    public static class SecurityFactory
    {
        public static Security GetInstance()
        {
            return new Security();
        }
    }

    /// <summary>
    /// Signs users and components in against the accounts in the database (SECUSER, SECCOMPONENT, SECRIGHT) and
    /// returns their credentials with the rights they hold.
    /// </summary>
    public sealed class Security : IDisposable
    {
        private readonly DatabaseUserDirectory _directory = new DatabaseUserDirectory();

        internal Security()
        {
        }

        /// <summary>
        /// Signs a component in: it must have an account and present the password
        /// ComponentEncryption.CreateComponentPassword gives for its name.
        /// </summary>
        /// <exception cref="AuthenticationException">Unknown component or wrong password.</exception>
        public SecurityCredentials Authenticate(ComponentName componentName)
        {
            return WithSession(session =>
            {
                DirectoryAccount account = _directory.FindComponent(session, componentName.Name);
                if (account == null || !ComponentEncryption.IsComponentPassword(componentName.Name, componentName.Password))
                {
                    throw new AuthenticationException(componentName.Name);
                }
                return CreateCredentials(session, account, true);
            });
        }

        /// <summary>
        /// Signs a user in with login name and password.
        /// </summary>
        /// <exception cref="AuthenticationException">Unknown or disabled login, or wrong password.</exception>
        public SecurityCredentials Authenticate(string loginName, string password)
        {
            return WithSession(session =>
            {
                DirectoryAccount account = _directory.FindUser(session, loginName);
                if (account == null || !account.IsEnabled || !PasswordEncryptor.Verify(password, account.PasswordHash))
                {
                    throw new AuthenticationException(loginName);
                }
                return CreateCredentials(session, account, false);
            });
        }

        public void Dispose()
        {
        }

        internal static string RightKey(string operationName, int permission)
        {
            return operationName + "/" + permission;
        }

        private SecurityCredentials CreateCredentials(DBSession session, DirectoryAccount account, bool isComponent)
        {
            List<string> rights = new List<string>();
            foreach (KeyValuePair<string, int> right in _directory.GetRights(session, account.LoginName, isComponent))
            {
                rights.Add(RightKey(right.Key, right.Value));
            }
            return new SecurityCredentials(account.LoginName, account.FullName ?? account.LoginName,
                isComponent, account.IsAdministrator, rights);
        }

        private SecurityCredentials WithSession(Func<DBSession, SecurityCredentials> work)
        {
            DBSession session = DBSession.OpenNew(null);
            try
            {
                using (session.Connect())
                {
                    return work(session);
                }
            }
            finally
            {
                session.Close();
            }
        }
    }
}
