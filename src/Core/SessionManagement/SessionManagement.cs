using System;
using System.Data;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Core.SessionManagement
{
    /// <summary>
    /// What the help desk knows about a signed-in client: the technician it works as.
    /// </summary>
    public class ClientSessionInfo
    {
        public ClientSessionInfo(int clientIdentifier)
        {
            ClientIdentifier = clientIdentifier;
        }

        /// <summary>The technician id (WORKSTAT.WS_NUM) of the client.</summary>
        public int ClientIdentifier { get; private set; }
    }

    public static class SessionManagementFactory
    {
        public static SessionManagement GetInstance()
        {
            return new SessionManagement();
        }
    }

    public class SessionManagement
    {
        internal SessionManagement()
        {
        }

        /// <summary>
        /// The client's technician: the one linked to its login (SECUSER.WS_NUM), else the technician whose login
        /// name is the principal name.
        /// </summary>
        /// <exception cref="BaseException">NoClientSession: the credentials belong to no technician.</exception>
        public ClientSessionInfo GetClientSessionInfo(SecurityCredentials credentials)
        {
            if (!credentials.IsComponent)
            {
                DBSession session = DBSession.OpenNew(null);
                try
                {
                    using (session.Connect())
                    {
                        object technicianId = session.Scalar(
                            "SELECT WS_NUM FROM SECUSER WHERE LOGINNAME = @p0 COLLATE NOCASE AND WS_NUM IS NOT NULL " +
                            "UNION ALL SELECT WS_NUM FROM WORKSTAT WHERE LOGINNAME = @p0 COLLATE NOCASE LIMIT 1",
                            credentials.PrincipalName);
                        if (technicianId != null && technicianId != DBNull.Value)
                        {
                            return new ClientSessionInfo(Convert.ToInt32(technicianId));
                        }
                    }
                }
                finally
                {
                    session.Close();
                }
            }
            throw new BaseException(CredentialsErrorCode.NoClientSession, credentials.PrincipalName);
        }
    }
}
