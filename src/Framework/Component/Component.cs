using System;
using System.Collections.Generic;
using BrariVan.Core.Configuration;

namespace BrariVan.Framework.Component
{
    /// <summary>
    /// How a component's implementation instances are obtained. The value 0 (Singleton) is the one HelpDeskLocal
    /// stamps on implementations it did not set up itself; it is not Private, so a shared instance is never disposed
    /// by one of its users.
    /// </summary>
    public enum InstanceCreationStrategyType
    {
        Singleton = 0,
        AlwaysCreate = 1,
        Private = 2
    }

    public enum ComponentInstanceType
    {
        Local
    }

    /// <summary>
    /// Life cycle of a component implementation, driven by its wrapper.
    /// </summary>
    public interface IComponentImpl
    {
        InstanceCreationStrategyType CreationStrategyType { get; }

        void OnInit(object initData);

        void OnReinit(object initData);

        void OnRegister();

        void OnDispose();

        void OnRelease();
    }

    /// <summary>
    /// Marks a class as a component of the framework.
    /// </summary>
    public interface IFrameworkComponent
    {
    }

    /// <summary>
    /// Gives the instance of an implementation class (a type name Type.GetType resolves).
    /// </summary>
    public interface IInstanceCreationStrategy
    {
        object GetInstance(string className);
    }

    /// <summary>
    /// One shared instance per class name.
    /// </summary>
    public sealed class SingletonInstanceCreationStrategy : IInstanceCreationStrategy
    {
        private readonly Dictionary<string, object> _instances = new Dictionary<string, object>(StringComparer.Ordinal);

        public object GetInstance(string className)
        {
            lock (_instances)
            {
                object instance;
                if (!_instances.TryGetValue(className, out instance))
                {
                    instance = InstanceFactory.Create(className);
                    _instances[className] = instance;
                }
                return instance;
            }
        }

        public override string ToString()
        {
            return "SingletonInstanceCreationStrategy";
        }
    }

    /// <summary>
    /// A new instance on every call.
    /// </summary>
    public sealed class AlwaysCreateInstanceCreationStrategy : IInstanceCreationStrategy
    {
        public object GetInstance(string className)
        {
            return InstanceFactory.Create(className);
        }

        public override string ToString()
        {
            return "AlwaysCreateInstanceCreationStrategy";
        }
    }

    internal static class InstanceFactory
    {
        public static object Create(string className)
        {
            Type type = Type.GetType(className, true);
            return Activator.CreateInstance(type, true);
        }
    }

    /// <summary>
    /// Describes a running component instance.
    /// </summary>
    public class InstanceInformation
    {
        public InstanceInformation(string application, string componentName, string componentType, string serviceName,
            string host, string port, string protocol, string implementationClass, string instanceType, string version)
        {
            Application = application;
            ComponentName = componentName;
            ComponentType = componentType;
            ServiceName = serviceName;
            Host = host;
            Port = port;
            Protocol = protocol;
            ImplementationClass = implementationClass;
            InstanceType = instanceType;
            Version = version;
        }

        public string Application { get; private set; }
        public string ComponentName { get; private set; }
        public string ComponentType { get; private set; }
        public string ServiceName { get; private set; }
        public string Host { get; private set; }
        public string Port { get; private set; }
        public string Protocol { get; private set; }
        public string ImplementationClass { get; private set; }
        public string InstanceType { get; private set; }
        public string Version { get; private set; }

        public override string ToString()
        {
            return ComponentName + " (" + ImplementationClass + ", " + InstanceType + ", " + Version + ") on " + Host;
        }
    }

    /// <summary>
    /// The component framework's settings: section "ComponentFramework" of system.config, with a parameter
    /// "&lt;InstanceCreationStrategyType&gt;InstanceCreationStrategy" per strategy whose Class attribute is the
    /// assembly-qualified strategy type name.
    /// </summary>
    public static class RampComponentConfiguration
    {
        public const string SectionName = "ComponentFramework";

        public static ConfigurationSection GetComponentFrameworkConfigurationSection()
        {
            return SystemSettings.GetSection(SectionName);
        }
    }
}
