/*
 * Carries the identity and rights a caller signed in with, a component's name and password pair,
 * and the error codes and exception for credential failures. Rights are fixed when the credentials
 * are built and are checked afterwards through HasRight.
 */
using System;
using System.Collections.Generic;
using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Core.Credential
{
    /// <summary>
    /// Who a caller is, with the rights found at sign-in. Built only by BrariVan.Core.Security.Security.Authenticate.
    /// </summary>
    public sealed class SecurityCredentials
    {
        private readonly HashSet<string> _rights;

        internal SecurityCredentials(string principalName, string fullName, bool isComponent, bool isAdministrator, IEnumerable<string> rights)
        {
            PrincipalName = principalName;
            FullName = fullName;
            IsComponent = isComponent;
            IsAdministrator = isAdministrator;
            // Rights compare ignoring case, so "Tasks/Edit" and "tasks/edit" are one entry and
            // duplicates collapse. A null rights sequence makes the HashSet constructor throw.
            _rights = new HashSet<string>(rights, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The login name (user) or component name.</summary>
        public string PrincipalName { get; private set; }

        public string FullName { get; private set; }

        public bool IsComponent { get; private set; }

        internal bool IsAdministrator { get; private set; }

        /// <summary>True when the principal was granted the right ("operation/permission") at sign-in.</summary>
        internal bool HasRight(string right)
        {
            // Administrators pass every check without a lookup; anyone else needs the right to be
            // in the set taken at construction.
            return IsAdministrator || _rights.Contains(right);
        }

        public override string ToString()
        {
            // Only the principal name is returned, so formatting these credentials gives the login
            // or component name, not the full name.
            return PrincipalName;
        }
    }

    /// <summary>
    /// A component's sign-in: its name and the password ComponentEncryption derives from it.
    /// </summary>
    public sealed class ComponentName
    {
        public ComponentName(string name, string password)
        {
            Name = name;
            Password = password;
        }

        public string Name { get; private set; }

        public string Password { get; private set; }
    }

    public class CredentialsErrorCode : ErrorCode
    {
        /// <summary>
        /// Each code pairs a name with a distinct id from 3001 to 3004 and hands both to ErrorCode.
        /// </summary>
        public static readonly CredentialsErrorCode NoCredentialsInContext = new CredentialsErrorCode("NoCredentialsInContext", 3001);
        public static readonly CredentialsErrorCode InvalidCredentials = new CredentialsErrorCode("InvalidCredentials", 3002);
        public static readonly CredentialsErrorCode NotAuthorized = new CredentialsErrorCode("NotAuthorized", 3003);
        public static readonly CredentialsErrorCode NoClientSession = new CredentialsErrorCode("NoClientSession", 3004);

        public CredentialsErrorCode(string name, int id)
            : base(name, id)
        {
        }
    }

    public class CredentialsNotInContextException : BaseException
    {
        /// <summary>
        /// The code and the format arguments go unchanged to BaseException.
        /// </summary>
        public CredentialsNotInContextException(ErrorCode code, params object[] args)
            : base(code, args)
        {
        }
    }
}
