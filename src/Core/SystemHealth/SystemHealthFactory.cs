using System;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.Credential;

namespace BrariVan.Core.SystemHealth
{
    public static class SystemHealthFactory
    {
        public static BrariVan.Business.SystemHealth.SystemHealth GetInstance(SecurityCredentials credentials)
        {
            return new BrariVan.Business.SystemHealth.SystemHealthService(credentials);
        }
    }

    /// <summary>
    /// Whether a health item that turns to Error opens a work order, and the technician it is
    /// assigned to (null: none configured).
    /// </summary>
    public class SystemHealthWorkOrderGenerationConfiguration
    {
        public SystemHealthWorkOrderGenerationConfiguration(bool isWorkOrderGenerationEnabled, TechnicianInfo technicianInfo)
        {
            IsWorkOrderGenerationEnabled = isWorkOrderGenerationEnabled;
            TechnicianInfo = technicianInfo;
        }

        public bool IsWorkOrderGenerationEnabled { get; private set; }

        public TechnicianInfo TechnicianInfo { get; private set; }
    }
}
