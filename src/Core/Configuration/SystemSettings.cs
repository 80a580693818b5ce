using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using BrariVan.Core.Configuration.Section;

namespace BrariVan.Core.Configuration
{
    /// <summary>
    /// The settings of system.config: the file named by the HELPDESK_CONFIG environment variable, else system.config in
    /// the application folder. A missing file reads as empty. Values set with Set override the file in this process.
    /// </summary>
    public static class SystemSettings
    {
        public const string ConfigFileVariable = "HELPDESK_CONFIG";

        private static readonly object SyncRoot = new object();
        private static readonly Dictionary<string, string> Overrides = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static Dictionary<string, string> _settings;
        private static Dictionary<string, ConfigurationSection> _sections;
        private static string _configFolder;

        /// <summary>
        /// The value of the &lt;add key value&gt; element of &lt;settings&gt;, or null.
        /// </summary>
        public static string Get(string key)
        {
            lock (SyncRoot)
            {
                Load();
                string value;
                if (Overrides.TryGetValue(key, out value) || _settings.TryGetValue(key, out value))
                {
                    return value;
                }
                return null;
            }
        }

        /// <summary>
        /// The value of a path setting, relative paths resolved against the folder of system.config. Null or empty
        /// values are returned as they are.
        /// </summary>
        public static string GetPath(string key)
        {
            string value = Get(key);
            if (string.IsNullOrEmpty(value) || Path.IsPathRooted(value))
            {
                return value;
            }
            lock (SyncRoot)
            {
                return Path.GetFullPath(Path.Combine(_configFolder, value));
            }
        }

        /// <summary>
        /// Overrides a setting in this process; a key "Section/Parameter" overrides that parameter's value of a section.
        /// </summary>
        public static void Set(string key, string value)
        {
            lock (SyncRoot)
            {
                Overrides[key] = value;
            }
        }

        internal static string GetOverride(string key)
        {
            lock (SyncRoot)
            {
                string value;
                return Overrides.TryGetValue(key, out value) ? value : null;
            }
        }

        /// <summary>
        /// The &lt;section name="..."&gt; element; a section the file does not have reads as empty.
        /// </summary>
        public static ConfigurationSection GetSection(string name)
        {
            lock (SyncRoot)
            {
                Load();
                ConfigurationSection section;
                if (!_sections.TryGetValue(name, out section))
                {
                    section = new ConfigurationSection(name, new List<ConfigurationParameter>());
                }
                return section;
            }
        }

        private static void Load()
        {
            if (_settings != null)
            {
                return;
            }
            Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, ConfigurationSection> sections = new Dictionary<string, ConfigurationSection>(StringComparer.OrdinalIgnoreCase);
            string file = Environment.GetEnvironmentVariable(ConfigFileVariable);
            if (string.IsNullOrEmpty(file))
            {
                file = Path.Combine(AppContext.BaseDirectory, "system.config");
            }
            file = Path.GetFullPath(file);
            _configFolder = Path.GetDirectoryName(file);
            if (File.Exists(file))
            {
                XElement root = XDocument.Load(file).Root;
                foreach (XElement settingsElement in root.Elements("settings"))
                {
                    foreach (XElement add in settingsElement.Elements("add"))
                    {
                        string key = (string)add.Attribute("key");
                        if (!string.IsNullOrEmpty(key))
                        {
                            settings[key] = (string)add.Attribute("value") ?? string.Empty;
                        }
                    }
                }
                foreach (XElement sectionElement in root.Elements("section"))
                {
                    string name = (string)sectionElement.Attribute("name");
                    if (string.IsNullOrEmpty(name))
                    {
                        continue;
                    }
                    List<ConfigurationParameter> parameters = new List<ConfigurationParameter>();
                    foreach (XElement parameterElement in sectionElement.Elements("parameter"))
                    {
                        parameters.Add(ConfigurationParameter.FromXml(parameterElement));
                    }
                    sections[name] = new ConfigurationSection(name, parameters);
                }
            }
            _sections = sections;
            _settings = settings;
        }
    }

    /// <summary>
    /// A named group of parameters of system.config.
    /// </summary>
    public class ConfigurationSection
    {
        private readonly List<ConfigurationParameter> _parameters;

        public ConfigurationSection(string name, List<ConfigurationParameter> parameters)
        {
            Name = name;
            _parameters = parameters;
        }

        public string Name { get; private set; }

        /// <summary>
        /// The parameter with this name, or null.
        /// </summary>
        public ConfigurationParameter GetParameter(string name)
        {
            foreach (ConfigurationParameter parameter in _parameters)
            {
                if (string.Equals(parameter.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return parameter;
                }
            }
            return null;
        }

        /// <summary>
        /// The value of the parameter with this name, or null when the section does not have it.
        /// </summary>
        public string GetStringParameterValue(string name)
        {
            string overridden = SystemSettings.GetOverride(Name + "/" + name);
            if (overridden != null)
            {
                return overridden;
            }
            ConfigurationParameter parameter = GetParameter(name);
            return parameter == null ? null : parameter.Value;
        }
    }
}
