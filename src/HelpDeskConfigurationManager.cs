using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using BrariVan.Core.Configuration;
using BrariVan.Framework.Component;

namespace BrariVan.Business.HelpDesk
{
    /// <summary>
    /// The help desk configuration objects read by the monitors (WorkOrderLifecycleMonitor). The component itself
    /// reaches its objects through HelpDesk.ConfigurationManager; EmailMonitorConfiguration is the same in both.
    /// </summary>
    public static class ConfigurationManager
    {
        public static WorkOrderLifecycleConfiguration WorkOrderLifecycleConfiguration
        {
            get { return WorkOrderLifecycleConfiguration.Load(); }
        }

        public static EmailMonitorSettingsConfiguration EmailMonitorConfiguration
        {
            get { return EmailMonitorSettingsConfiguration.Load(); }
        }
    }

    /// <summary>
    /// Reads single values from a section of system.config; a missing section or parameter gives null.
    /// </summary>
    internal static class HelpDeskSettings
    {
        internal static string Get(string sectionName, string parameterName)
        {
            return SystemSettings.GetSection(sectionName).GetStringParameterValue(parameterName);
        }

        internal static bool GetBool(string sectionName, string parameterName, bool defaultValue)
        {
            bool value;
            return bool.TryParse(Get(sectionName, parameterName), out value) ? value : defaultValue;
        }

        internal static TEnum GetEnum<TEnum>(string sectionName, string parameterName, TEnum defaultValue) where TEnum : struct
        {
            string text = Get(sectionName, parameterName);
            if (string.IsNullOrWhiteSpace(text))
            {
                return defaultValue;
            }
            TEnum value;
            if (!Enum.TryParse(text.Trim(), true, out value))
            {
                throw new FormatException(string.Format("system.config section {0}: {1} = '{2}' is not a {3} value",
                    sectionName, parameterName, text, typeof(TEnum).Name));
            }
            return value;
        }
    }

    /// <summary>
    /// Section "HelpDesk.DeploymentSpec": which class implements the component (ImplementationClass,
    /// assembly-qualified, created by the creation strategy named by InstanceCreationStrategy) and which
    /// interceptor class wraps it (InterceptorClass, empty for HelpDeskInterceptor itself).
    /// </summary>
    public sealed class DeploymentSpecification
    {
        internal const string SectionName = "HelpDesk.DeploymentSpec";

        public string ImplementationClass { get; private set; }

        public string InterceptorClass { get; private set; }

        public InstanceCreationStrategyType InstanceCreationStrategy { get; private set; }

        internal static DeploymentSpecification Load()
        {
            string implementationClass = HelpDeskSettings.Get(SectionName, "ImplementationClass");
            if (string.IsNullOrWhiteSpace(implementationClass))
            {
                implementationClass = typeof(HelpDeskImpl.HelpDeskImpl).AssemblyQualifiedName;
            }
            return new DeploymentSpecification
            {
                ImplementationClass = implementationClass,
                InterceptorClass = HelpDeskSettings.Get(SectionName, "InterceptorClass") ?? string.Empty,
                // AlwaysCreate: each HelpDeskLocal gets its own HelpDeskImpl, so the per-thread credentials of
                // nested help desk calls stay apart.
                InstanceCreationStrategy = HelpDeskSettings.GetEnum(SectionName, "InstanceCreationStrategy",
                    InstanceCreationStrategyType.AlwaysCreate)
            };
        }
    }

    /// <summary>
    /// Section "HelpDesk.Notes": NotesSort is the direction work order notes are sorted by creation date
    /// (Ascending or Descending; Descending when missing).
    /// </summary>
    public sealed class NotesConfiguration
    {
        internal const string SectionName = "HelpDesk.Notes";

        public ListSortDirection NotesSort { get; private set; }

        internal static NotesConfiguration Load()
        {
            return new NotesConfiguration
            {
                NotesSort = HelpDeskSettings.GetEnum(SectionName, "NotesSort", ListSortDirection.Descending)
            };
        }
    }

    /// <summary>
    /// Section "HelpDesk.EmailMonitor": IncludeUpdateAndStatusCheckLinks adds the mailto links for updating a
    /// work order and checking its status to the e-mails sent to requestors (false when missing).
    /// </summary>
    public sealed class EmailMonitorSettingsConfiguration
    {
        internal const string SectionName = "HelpDesk.EmailMonitor";

        public bool IncludeUpdateAndStatusCheckLinks { get; private set; }

        internal static EmailMonitorSettingsConfiguration Load()
        {
            return new EmailMonitorSettingsConfiguration
            {
                IncludeUpdateAndStatusCheckLinks = HelpDeskSettings.GetBool(SectionName, "IncludeUpdateAndStatusCheckLinks", false)
            };
        }
    }

    public enum WorkOrderNotificationEventType
    {
        TaskOverdue
    }

    public enum WorkOrderNotificationFrequency
    {
        Once,
        Recurring
    }

    /// <summary>
    /// Section "HelpDesk.WorkOrderLifecycle":
    /// MonitoringThreshold (TimeSpan, invariant "d.hh:mm:ss"; 30 days when missing) limits the lifecycle monitor
    /// to work orders monitored within that time; "NotificationFrequency.&lt;event type&gt;" (Once or Recurring;
    /// Once when missing) says whether a notification repeats; RetroEnabledRules is a comma separated list of the
    /// lifecycle rule names that also fire for work orders whose policy was applied after their last monitoring.
    /// </summary>
    public sealed class WorkOrderLifecycleConfiguration
    {
        internal const string SectionName = "HelpDesk.WorkOrderLifecycle";

        private readonly Dictionary<WorkOrderNotificationEventType, WorkOrderNotificationFrequency> _frequencies =
            new Dictionary<WorkOrderNotificationEventType, WorkOrderNotificationFrequency>();

        private readonly HashSet<string> _retroEnabledRules = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public TimeSpan MonitoringThreshold { get; private set; }

        public WorkOrderNotificationFrequency GetNotificationFrequency(WorkOrderNotificationEventType eventType)
        {
            WorkOrderNotificationFrequency frequency;
            return _frequencies.TryGetValue(eventType, out frequency) ? frequency : WorkOrderNotificationFrequency.Once;
        }

        public bool IsRuleRetroEnabled(string ruleName)
        {
            return ruleName != null && _retroEnabledRules.Contains(ruleName.Trim());
        }

        internal static WorkOrderLifecycleConfiguration Load()
        {
            var configuration = new WorkOrderLifecycleConfiguration();

            string threshold = HelpDeskSettings.Get(SectionName, "MonitoringThreshold");
            configuration.MonitoringThreshold = string.IsNullOrWhiteSpace(threshold)
                ? TimeSpan.FromDays(30)
                : TimeSpan.Parse(threshold.Trim(), CultureInfo.InvariantCulture);

            foreach (WorkOrderNotificationEventType eventType in Enum.GetValues(typeof(WorkOrderNotificationEventType)))
            {
                configuration._frequencies[eventType] = HelpDeskSettings.GetEnum(SectionName,
                    "NotificationFrequency." + eventType, WorkOrderNotificationFrequency.Once);
            }

            string rules = HelpDeskSettings.Get(SectionName, "RetroEnabledRules");
            if (!string.IsNullOrWhiteSpace(rules))
            {
                foreach (string rule in rules.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    configuration._retroEnabledRules.Add(rule);
                }
            }
            return configuration;
        }
    }
}
