using System;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Core.SystemHealth;

namespace BrariVan.Business.SystemHealth
{
    /// <summary>
    /// The system health service (SystemHealthFactory.GetInstance).
    /// </summary>
    public abstract class SystemHealth : IDisposable
    {
        /// <summary>
        /// The address of the support article about a health item.
        /// </summary>
        public abstract string GetHealthItemSupportArticleUrl(string healthItemName);

        public abstract void Dispose();
    }

    internal sealed class SystemHealthService : SystemHealth
    {
        /// <param name="credentials">Not checked: the support article addresses are public.</param>
        public SystemHealthService(SecurityCredentials credentials)
        {
        }

        /// <summary>
        /// SupportArticleBaseUrl of the SystemHealth section followed by the escaped item name.
        /// </summary>
        public override string GetHealthItemSupportArticleUrl(string healthItemName)
        {
            return ConfigurationManager.GetParameter("SupportArticleBaseUrl") + Uri.EscapeDataString(healthItemName);
        }

        public override void Dispose()
        {
        }
    }

    /// <summary>
    /// The settings of the SystemHealth section of system.config.
    /// </summary>
    public static class ConfigurationManager
    {
        private const string SectionName = "SystemHealth";

        /// <summary>
        /// Parameters WorkOrderGenerationEnabled ("true"/"false", default false) and
        /// WorkOrderTechnician (a technician name; empty: none).
        /// </summary>
        public static SystemHealthWorkOrderGenerationConfiguration WorkOrderGenerationConfiguration
        {
            get
            {
                bool enabled;
                if (!Boolean.TryParse(GetParameter("WorkOrderGenerationEnabled"), out enabled))
                    enabled = false;
                string technician = GetParameter("WorkOrderTechnician");
                return new SystemHealthWorkOrderGenerationConfiguration(enabled,
                    String.IsNullOrWhiteSpace(technician) ? null : new TechnicianInfo(technician.Trim()));
            }
        }

        internal static string GetParameter(string name)
        {
            ConfigurationSection section = SystemSettings.GetSection(SectionName);
            return section == null ? null : section.GetStringParameterValue(name);
        }
    }
}
