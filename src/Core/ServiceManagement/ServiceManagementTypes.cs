/*
 * Defines the monitor service names as string constants, plus the service-management error codes
 * and exception; each code is a static instance pairing a name with a numeric id, and the
 * exception hands such a code and its arguments to BaseException.
 */
using System;
using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Core.ServiceManagement
{
    /// <summary>
    /// The names of the monitor services.
    /// </summary>
    public static class ServicesNames
    {
        public const string WorkOrderMonitor = "WorkOrderMonitor";

        public const string WorkOrderScheduleMonitor = "WorkOrderScheduleMonitor";
    }

    public class ServiceManagementErrorCode : ErrorCode
    {
        /// <summary>A mail receive was requested while one is running.</summary>
        public static readonly ServiceManagementErrorCode ReceiveAlreadyInProgress = new ServiceManagementErrorCode("ReceiveAlreadyInProgress", 5001);

        /// <summary>
        /// Protected, so codes exist only as static fields declared here or in subclasses, like
        /// ReceiveAlreadyInProgress with id 5001.
        /// </summary>
        protected ServiceManagementErrorCode(string name, int id)
            : base(name, id)
        {
        }
    }

    public class ServiceManagementException : BaseException
    {
        public ServiceManagementException(ErrorCode errorCode, params object[] args)
            : base(errorCode, args)
        {
        }
    }
}
