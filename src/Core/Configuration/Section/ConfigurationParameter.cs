/*
 * Holds one parameter of a configuration section as a fixed name and value, plus its list of named
 * attributes. FromXml builds it from a parameter element by reading each attribute child, and
 * GetAttribute finds one of those attributes by name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace BrariVan.Core.Configuration.Section
{
    /// <summary>
    /// A &lt;parameter name value&gt; of a configuration section, with its &lt;attribute name value&gt; children.
    /// The value is the value attribute, else the element's text.
    /// </summary>
    public class ConfigurationParameter
    {
        /// <summary>
        /// This is the list given to the constructor itself, not a copy, so later changes to that
        /// list show through GetAttribute.
        /// </summary>
        private readonly List<ConfigurationParameterAttribute> _attributes;

        public ConfigurationParameter(string name, string value, List<ConfigurationParameterAttribute> attributes)
        {
            Name = name;
            Value = value;
            _attributes = attributes;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }

        /// <summary>
        /// The attribute with this name, or null.
        /// </summary>
        public ConfigurationParameterAttribute GetAttribute(string name)
        {
            // This is a linear search that ignores case; when names repeat, the first one in
            // document order wins.
            foreach (ConfigurationParameterAttribute attribute in _attributes)
            {
                if (string.Equals(attribute.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return attribute;
                }
            }
            return null;
        }

        internal static ConfigurationParameter FromXml(XElement element)
        {
            List<ConfigurationParameterAttribute> attributes = new List<ConfigurationParameterAttribute>();
            foreach (XElement attributeElement in element.Elements("attribute"))
            {
                attributes.Add(new ConfigurationParameterAttribute(
                    (string)attributeElement.Attribute("name"),
                    (string)attributeElement.Attribute("value") ?? attributeElement.Value));
            }
            // A value attribute wins even when it is empty. Without one, the element's text is
            // used only when there are no child elements, so a parameter whose text is 25 gives
            // "25", while a parameter with only attribute children and no value attribute gives
            // null.
            string value = (string)element.Attribute("value");
            if (value == null && !element.HasElements)
            {
                value = element.Value;
            }
            return new ConfigurationParameter((string)element.Attribute("name"), value, attributes);
        }
    }

    public class ConfigurationParameterAttribute
    {
        public ConfigurationParameterAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}
