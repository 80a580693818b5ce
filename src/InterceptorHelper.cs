using System;
using System.Configuration;

using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Business.Administration;
using BrariVan.Core.FileStorage;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Configuration;
using BrariVan.Core.BOM.Core;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Localization;
using BrariVan.Core.Rules;
using BrariVan.Core.ServiceManagement;
using BrariVan.Core.Security;
using BrariVan.Utility.Filter;
using BrariVan.Utility.Encryption;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;
using BrariVan.Core.SessionManagement;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
    /// <summary>
    /// Helper class to determine if there's an override for HelpDeskInterceptor Class
    /// from the system.config file. If null, HelpDeskInterceptor Class will be
    /// instantiated.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal static class InterceptorHelper
    {
        /// <summary>
        /// Null means no override is configured, and the default HelpDeskInterceptor is created.
        /// </summary>
        static private Type _interceptorClassReflectedType;
        /// <summary>
        /// Static, so the configured override is read once per process and shared by all wrappers.
        /// </summary>
        static private volatile bool _interceptorClassInitialized = false;
        static private object _interceptorCreationLock = new Object();

        /// <summary>
        /// Get an Instance of HelpDeskInterceptor Class. If there's an override for
        /// the interceptor class from the configuration data file - system.config.
        /// Otherwise HelpDeskInterceptor Class will be instantiated. 
        /// </summary> 
        static public HelpDeskInterceptor GetInterceptorInstance()
        {
            HelpDeskInterceptor instance = null;

            // Double-checked locking, so the configuration is read by only one thread.
            if (!_interceptorClassInitialized)
            {
                lock (_interceptorCreationLock)
                {
                    if (!_interceptorClassInitialized)
                    {
                        // Set after loading, so no other thread sees it before the type. If the
                        // load throws, that caller gets the error, but later calls skip loading
                        // and fall back to the default interceptor.
                        try
                        {
                            String interceptorClassName = null;

                            interceptorClassName = HelpDesk.ConfigurationManager.DeploymentSpec.InterceptorClass;

                            // An empty or null class name means no override.
                            if (ValueUtility.IsNotEmptyOrNullString(interceptorClassName))
                            {
                                //load the overridden Interceptor class
                                _interceptorClassReflectedType = Type.GetType(interceptorClassName);

                                // Type.GetType returns null rather than throwing when the name
                                // cannot be resolved, so the check is made here.
                                if (_interceptorClassReflectedType == null)
                                {
                                    throw new HelpDeskException(ErrorCode.ComponentInitializationError, "Service Interceptor type: " + interceptorClassName);
                                }
                            }
                        }
                        catch (BaseException)
                        {
                            throw;
                        }
                        catch (Exception e)
                        {
                            throw new HelpDeskException(e, ErrorCode.ComponentInitializationError, "Service Interceptor");
                        }
                        finally
                        {
                            _interceptorClassInitialized = true;
                        }
                    }
                }
            }

            //instantiate the Interceptor Class
            if (_interceptorClassReflectedType != null)
            {
                // A new interceptor is created on every call. Only the resolved type is cached,
                // and the override type must derive from HelpDeskInterceptor and have a public
                // parameterless constructor.
                instance = (HelpDeskInterceptor)Activator.CreateInstance(_interceptorClassReflectedType);
            }
            else
            {
                instance = new HelpDeskInterceptor();
            }

            return instance;
        }
    }
}
