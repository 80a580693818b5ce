/*
 * Wraps a concrete help desk implementation so that every public HelpDesk call runs the same
 * pipeline: start a trace stopwatch, call the optional Observer's Pre hook, delegate to
 * _interceptor, call the Post hook, then end the trace. A BaseException passes through unchanged,
 * and any other exception is wrapped in a HelpDeskException. OnInit must run before any service
 * call, because it builds _interceptor. It gets the implementation through a creation strategy,
 * which is read from configuration only once for all instances. It then wraps the implementation
 * in HelpDeskSecure and attaches it to an interceptor from InterceptorHelper. OnDispose clears
 * _interceptor and Observer, so service calls made afterwards fail with a wrapped
 * NullReferenceException.
 */
using System;

using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Utility.Common;
using Logging = BrariVan.Utility.Common.Logging;
using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
    /// <summary>
    /// <para>
    ///   Implements a local business service that provides HelpDesk services and functionality. This class is 
    ///   used by the BrariVan.Business.HelpDesk.HelpDesk.Implementation object factory to decide which component 
    ///   to load as the concrete local HelpDesk implementation.
    /// </para>
    /// </summary>
    /// <pattern>
    /// BrariVan.Core.BOM.AbstractWrapper
    /// </pattern>
    /// <stereotype>
    /// Service
    /// </stereotype>
    /// <seealso cref="BrariVan.Business.HelpDesk.HelpDesk">
    /// </seealso>
    public sealed partial class HelpDeskLocal : HelpDesk
    {
        #region Fields
        /// <summary>
        /// Static, so one lock is shared by every HelpDeskLocal instance: it serializes
        /// creation-strategy setup, singleton reinitialization, and the register, dispose and
        /// release calls across all of them.
        /// </summary>
        private static Object ObjectLock = new Object();
        /// <summary>
        /// Static throttle for dispose warnings: after one failed dispose is logged, later failures
        /// stay silent until a dispose succeeds and sets it back to true.
        /// </summary>
        private static bool _logOnDisposeError = true;
        /// <summary>
        /// Same throttle as _logOnDisposeError, but for OnRelease; it is reset only by a release
        /// that succeeds.
        /// </summary>
        private static bool _logOnReleaseError = true;
        #endregion

        #region Methods
        #region Public Overrides

        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.GetEmailMonitorAddress
        /// </summary>
        public override BrariVan.Core.BOM.HelpDesk.EmailMonitorAddress GetEmailMonitorAddress(DBSession session, object id)
        {
            // Declared outside the try so it can be returned after it; it is definitely assigned
            // there because each catch block ends by throwing.
            BrariVan.Core.BOM.HelpDesk.EmailMonitorAddress returnValue;
            try
            {
                // TraceOut is only reached on success, so a call that throws leaves this stopwatch
                // without a matching trace-out entry.
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                // Observer is optional, and the hooks run only when one is attached; an exception
                // thrown by a Pre hook stops the interceptor call and is wrapped like any other
                // exception.
                if (Observer != null)
                {
                    Observer.PreGetEmailMonitorAddress(session, id);
                }
                // _interceptor is null until OnInit has run, and again after OnDispose; the
                // resulting NullReferenceException is caught below and surfaces as a
                // HelpDeskException.
                returnValue = _interceptor.GetEmailMonitorAddress(session, id);
                if (Observer != null)
                {
                    // The Post hook gets the same arguments as the Pre hook but not the returned
                    // object, so an observer cannot inspect or replace the result here.
                    Observer.PostGetEmailMonitorAddress(session, id);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                // A bare rethrow keeps the original stack trace and stops framework exceptions
                // from being wrapped twice.
                throw;
            }
            catch (Exception e)
            {
                // Any non-framework exception (null reference, data access and so on) becomes a
                // HelpDeskException carrying the original as its cause.
                throw new HelpDeskException(e);
            }
            return returnValue;
        }
        #endregion
        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.GetEmailMonitorAddressInfo
        /// </summary>
        public override BrariVan.Core.BOM.HelpDesk.EmailMonitorAddressInfo GetEmailMonitorAddressInfo(DBSession session, object id)
        {
            BrariVan.Core.BOM.HelpDesk.EmailMonitorAddressInfo returnValue;
            try
            {
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreGetEmailMonitorAddressInfo(session, id);
                }
                // Same pipeline as GetEmailMonitorAddress; the id is passed to the interceptor as
                // an untyped object, without any check at this layer.
                returnValue = _interceptor.GetEmailMonitorAddressInfo(session, id);
                if (Observer != null)
                {
                    Observer.PostGetEmailMonitorAddressInfo(session, id);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
            return returnValue;
        }
        #endregion
        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.ConvertEmailMonitorAddressInfoToEmailMonitorAddress
        /// </summary>
        public override BrariVan.Core.BOM.HelpDesk.EmailMonitorAddress Convert(DBSession session, BrariVan.Core.BOM.HelpDesk.EmailMonitorAddressInfo info)
        {
            BrariVan.Core.BOM.HelpDesk.EmailMonitorAddress returnValue;
            try
            {
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreConvert(session, info);
                }
                // The info object is handed on as received; no null check is made here, so how
                // null is treated depends on the interceptor chain.
                returnValue = _interceptor.Convert(session, info);
                if (Observer != null)
                {
                    Observer.PostConvert(session, info);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
            return returnValue;
        }
        #endregion
        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.PersistEmailMonitorAddress
        /// </summary>
        public override void PersistEmailMonitorAddress(DBSession session, BrariVan.Core.BOM.HelpDesk.EmailMonitorAddress o)
        {
            // A void operation, so there is no returnValue; the try/catch still applies the same
            // exception translation.
            try
            {
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PrePersistEmailMonitorAddress(session, o);
                }
                // If the interceptor throws, the Post hook and TraceOut are skipped; observers
                // therefore see the Post call only for a persist that succeeded.
                _interceptor.PersistEmailMonitorAddress(session, o);
                if (Observer != null)
                {
                    Observer.PostPersistEmailMonitorAddress(session, o);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
        }
        #endregion
        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.DeleteEmailMonitorAddress
        /// </summary>
        public override void DeleteEmailMonitorAddress(DBSession session, BrariVan.Core.BOM.HelpDesk.EmailMonitorAddress o)
        {
            try
            {
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreDeleteEmailMonitorAddress(session, o);
                }
                // Delete follows the same order as persist: Pre hook, then interceptor, then Post
                // hook only on success.
                _interceptor.DeleteEmailMonitorAddress(session, o);
                if (Observer != null)
                {
                    Observer.PostDeleteEmailMonitorAddress(session, o);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
        }
        #endregion
        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.GetAllEmailMonitorAddresses
        /// </summary>
        public override BrariVan.Core.BOM.HelpDesk.EmailMonitorAddressCollection GetAllEmailMonitorAddresses(DBSession session)
        {
            BrariVan.Core.BOM.HelpDesk.EmailMonitorAddressCollection returnValue;
            try
            {
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreGetAllEmailMonitorAddresses(session);
                }
                // The collection comes back from the interceptor as is; this wrapper neither
                // copies it nor filters it.
                returnValue = _interceptor.GetAllEmailMonitorAddresses(session);
                if (Observer != null)
                {
                    Observer.PostGetAllEmailMonitorAddresses(session);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
            return returnValue;
        }
        #endregion
        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.GetAllEmailMonitorAddressInfos
        /// </summary>
        public override BrariVan.Core.BOM.HelpDesk.EmailMonitorAddressInfoCollection GetAllEmailMonitorAddressInfos(DBSession session)
        {
            BrariVan.Core.BOM.HelpDesk.EmailMonitorAddressInfoCollection returnValue;
            try
            {
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreGetAllEmailMonitorAddressInfos(session);
                }
                // Returns the info collection rather than full EmailMonitorAddress objects;
                // Convert above maps a single info to the full object.
                returnValue = _interceptor.GetAllEmailMonitorAddressInfos(session);
                if (Observer != null)
                {
                    Observer.PostGetAllEmailMonitorAddressInfos(session);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
            return returnValue;
        }
        #endregion
        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.FindEmailMonitorAddressesByEmailAddress
        /// </summary>
        public override BrariVan.Core.BOM.HelpDesk.EmailMonitorAddressCollection FindEmailMonitorAddressesByEmailAddress(DBSession session, String emailAddress)
        {
            BrariVan.Core.BOM.HelpDesk.EmailMonitorAddressCollection returnValue;
            try
            {
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreFindEmailMonitorAddressesByEmailAddress(session, emailAddress);
                }
                // The emailAddress string is forwarded unchanged; whatever matching or case rules
                // apply are set further down the chain.
                returnValue = _interceptor.FindEmailMonitorAddressesByEmailAddress(session, emailAddress);
                if (Observer != null)
                {
                    Observer.PostFindEmailMonitorAddressesByEmailAddress(session, emailAddress);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
            return returnValue;
        }
        #endregion
        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.FindEmailMonitorAddressesByDisplayName
        /// </summary>
        public override BrariVan.Core.BOM.HelpDesk.EmailMonitorAddressCollection FindEmailMonitorAddressesByDisplayName(DBSession session, String name)
        {
            BrariVan.Core.BOM.HelpDesk.EmailMonitorAddressCollection returnValue;
            try
            {
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreFindEmailMonitorAddressesByDisplayName(session, name);
                }
                // The display name is forwarded unchanged, just as emailAddress is in the previous
                // method.
                returnValue = _interceptor.FindEmailMonitorAddressesByDisplayName(session, name);
                if (Observer != null)
                {
                    Observer.PostFindEmailMonitorAddressesByDisplayName(session, name);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
            return returnValue;
        }
        #endregion
        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.GetEmailRequestPolicy
        /// </summary>
        public override BrariVan.Core.BOM.HelpDesk.EmailRequestPolicy GetEmailRequestPolicy(DBSession session, object id)
        {
            BrariVan.Core.BOM.HelpDesk.EmailRequestPolicy returnValue;
            try
            {
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreGetEmailRequestPolicy(session, id);
                }
                // Same lookup-by-id pipeline as the email monitor address getters, but for request
                // policies.
                returnValue = _interceptor.GetEmailRequestPolicy(session, id);
                if (Observer != null)
                {
                    Observer.PostGetEmailRequestPolicy(session, id);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
            return returnValue;
        }
        #endregion
        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.FindEmailRequestPoliciesByName
        /// </summary>
        public override BrariVan.Core.BOM.HelpDesk.EmailRequestPolicyCollection FindEmailRequestPoliciesByName(DBSession session, String policyName)
        {
            BrariVan.Core.BOM.HelpDesk.EmailRequestPolicyCollection returnValue;
            try
            {
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreFindEmailRequestPoliciesByName(session, policyName);
                }
                // policyName reaches the interceptor and both observer hooks unchanged.
                returnValue = _interceptor.FindEmailRequestPoliciesByName(session, policyName);
                if (Observer != null)
                {
                    Observer.PostFindEmailRequestPoliciesByName(session, policyName);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
            return returnValue;
        }
        #endregion
        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.FindAllEnabledEmailRequestPolicies
        /// </summary>
        public override BrariVan.Core.BOM.HelpDesk.EmailRequestPolicyCollection FindAllEnabledEmailRequestPolicies(DBSession session)
        {
            BrariVan.Core.BOM.HelpDesk.EmailRequestPolicyCollection returnValue;
            try
            {
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreFindAllEnabledEmailRequestPolicies(session);
                }
                // Takes only the session, so any "enabled" filtering happens further down the
                // chain and not in this wrapper.
                returnValue = _interceptor.FindAllEnabledEmailRequestPolicies(session);
                if (Observer != null)
                {
                    Observer.PostFindAllEnabledEmailRequestPolicies(session);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
            return returnValue;
        }
        #endregion
        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.GetMasterSchedule
        /// </summary>
        public override OperatingSchedule GetMasterSchedule(DBSession session)
        {
            OperatingSchedule returnValue;
            try
            {
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreGetMasterSchedule(session);
                }
                // The master schedule is returned as an OperatingSchedule; the OperatingDay class
                // builds a single day's window from an object of this type.
                returnValue = _interceptor.GetMasterSchedule(session);
                if (Observer != null)
                {
                    Observer.PostGetMasterSchedule(session);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
            return returnValue;
        }
        #endregion
        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.GetTemplate
        /// </summary>
        public override Template GetTemplate(DBSession session, String templateName, Int32 recipientType)
        {
            Template returnValue;
            try
            {
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreGetTemplate(session, templateName, recipientType);
                }
                // recipientType is an Int32 passed straight through; no range check is made at
                // this layer.
                returnValue = _interceptor.GetTemplate(session, templateName, recipientType);
                if (Observer != null)
                {
                    Observer.PostGetTemplate(session, templateName, recipientType);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
            return returnValue;
        }
        #endregion
        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.FindRulesPolicies
        /// </summary>
        public override RulesPolicyCollection FindRulesPolicies(DBSession session, String context, String name)
        {
            RulesPolicyCollection returnValue;
            try
            {
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreFindRulesPolicies(session, context, name);
                }
                // Both context and name are forwarded to the interceptor and to both observer
                // hooks, in the same order.
                returnValue = _interceptor.FindRulesPolicies(session, context, name);
                if (Observer != null)
                {
                    Observer.PostFindRulesPolicies(session, context, name);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
            return returnValue;
        }
        #endregion
        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.GetTaskBrowseViewCount
        /// </summary>
        public override int GetTaskBrowseViewCount(DBSession session)
        {
            int returnValue;
            try
            {
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreGetTaskBrowseViewCount(session);
                }
                // A value-type result, so it is returned directly, and a failed call can never
                // yield a partial count.
                returnValue = _interceptor.GetTaskBrowseViewCount(session);
                if (Observer != null)
                {
                    Observer.PostGetTaskBrowseViewCount(session);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
            return returnValue;
        }
        #endregion
        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.GetTaskBrowseViews
        /// </summary>
        public override System.Collections.IList GetTaskBrowseViews(DBSession session, System.Collections.IList parameters, System.Collections.IList orders, int pageSize, int pageNum)
        {
            System.Collections.IList returnValue;
            try
            {
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreGetTaskBrowseViews(session, parameters, orders, pageSize, pageNum);
                }
                // The paging values pageSize and pageNum are forwarded without validation; the
                // filter and order lists are passed as untyped IList instances.
                returnValue = _interceptor.GetTaskBrowseViews(session, parameters, orders, pageSize, pageNum);
                if (Observer != null)
                {
                    Observer.PostGetTaskBrowseViews(session, parameters, orders, pageSize, pageNum);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
            return returnValue;
        }
        #endregion
        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.GetWorkOrderSchedule
        /// </summary>
        public override WorkOrderSchedule GetWorkOrderSchedule(DBSession session, object id)
        {
            WorkOrderSchedule returnValue;
            try
            {
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreGetWorkOrderSchedule(session, id);
                }
                // Work order schedules use the same id-based get pipeline as the other entities.
                returnValue = _interceptor.GetWorkOrderSchedule(session, id);
                if (Observer != null)
                {
                    Observer.PostGetWorkOrderSchedule(session, id);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
            return returnValue;
        }
        #endregion
        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.DeleteWorkOrderSchedule
        /// </summary>
        public override void DeleteWorkOrderSchedule(DBSession session, WorkOrderSchedule o)
        {
            try
            {
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreDeleteWorkOrderSchedule(session, o);
                }
                // Delete goes through the interceptor and, from there, to the HelpDeskSecure
                // delegator that InitializeInterceptorInstance attached.
                _interceptor.DeleteWorkOrderSchedule(session, o);
                if (Observer != null)
                {
                    Observer.PostDeleteWorkOrderSchedule(session, o);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
        }
        #endregion
        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.PersistWorkOrderSchedule
        /// </summary>
        public override void PersistWorkOrderSchedule(DBSession session, WorkOrderSchedule o)
        {
            try
            {
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PrePersistWorkOrderSchedule(session, o);
                }
                // Persist for work order schedules; like the other void methods, it reports
                // failure only by throwing.
                _interceptor.PersistWorkOrderSchedule(session, o);
                if (Observer != null)
                {
                    Observer.PostPersistWorkOrderSchedule(session, o);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
        }
        #endregion
        #region Class: HelpDesk
        /// <summary>
        /// See BrariVan.Business.HelpDesk.HelpDesk.GetAllEnabledWorkOrderSchedules
        /// </summary>
        public override WorkOrderScheduleCollection GetAllEnabledWorkOrderSchedules(DBSession session)
        {
            WorkOrderScheduleCollection returnValue;
            try
            {
                Stopwatch watch = Logging.Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null)
                {
                    Observer.PreGetAllEnabledWorkOrderSchedules(session);
                }
                // Returns the collection from the interceptor unchanged; this is the last HelpDesk
                // operation before the lifecycle members.
                returnValue = _interceptor.GetAllEnabledWorkOrderSchedules(session);
                if (Observer != null)
                {
                    Observer.PostGetAllEnabledWorkOrderSchedules(session);
                }
                Logging.Log.TraceOut(ServiceLoggingCategory, watch);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
            return returnValue;
        }
        #endregion
        #region Dispose
        /// <summary>
        /// To dispose of any instance resources (Unmanaged Resources only, since this is a Local Wrapper)
        /// </summary>
        public override void Dispose()
        {
            // Suppresses finalization after the first dispose; further calls to Dispose pass
            // through but do no work, because of the _disposed check.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the current instance.
        /// </summary>
        /// <param name="disposeManagedResources">A managed resouce flag to dispose of any managed
        /// resources(not used)</param>
        private void Dispose(bool disposeManagedResources)
        {
            // Check to see if Dispose has already been called.
            if (!this._disposed)
            {
                // OnDispose catches exceptions from the interceptor itself, so _disposed is
                // normally set even when interceptor cleanup fails; the disposeManagedResources
                // flag is never read.
                OnDispose();
                this._disposed = true;
            }
        }
        #endregion

        #region ComponentLifecycle Interface

        /// <summary>
        /// To initialize the instance of HelpDeskLocal, the Wrapper for the Concrete 
        /// Implementation object. It initializes both the instance returned by the
        /// ObjectBuilder and the SecureDelegator Interceptor. This object is initialized at the 
        /// system level when the component is first loaded. Users of the component would use
        /// this constructor.
        /// </summary>
        /// <param name="initData">BrariVan initialization data contain at least the user's Security 
        /// Credentials. It is used to verify the user permission to access an operation.</param>
        public override void OnInit(Object initData)
        {
            // The cast runs outside the try, so an initData of the wrong type raises an
            // InvalidCastException that is not wrapped; a null initData gives null credentials
            // without an error.
            _credentials = (SecurityCredentials)initData;
            try
            {
                // Create and assign an instance of the concrete implementation to the decorator interceptor
                InitializeInterceptorInstance();                
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Failures during setup (a strategy class that cannot be loaded, a missing
                // configuration parameter) are reported as ComponentInitializationError, tagged
                // with this wrapper's name.
                throw new HelpDeskException(e, ErrorCode.ComponentInitializationError, "HelpDeskLocal");
            }
        }

        /// <summary>
        /// To Reinitialize the instance of HelpDeskLocal, the Wrapper for the Concrete 
        /// Implementation object. It Reinitializes both the instance returned by the
        /// ObjectBuilder and the SecureDelegator Interceptor. This object is 
        /// initialized at the system level when the component is first loaded. Users 
        /// of the component would use this constructor. This operation is mostly used
        /// to reinitialize a singleton object.
        /// </summary>
        /// <param name="initData">BrariVan initialization data contain at least the user's Security 
        /// Credentials. It is used to verify the user permission to access an operation.</param>
        public override void OnReinit(Object initData)
        {
            // Does nothing unless a strategy has already been set up and it is the singleton
            // strategy, because only then is there a single shared implementation to refresh.
            if (IsCreationStrategyInitialized && 
                CreationStrategy is SingletonInstanceCreationStrategy)
            {
                lock (ObjectLock)
                {
                    // Takes the shared singleton instance and reinitializes it with the
                    // credentials stored by OnInit; the initData argument is not read in this
                    // method.
                    HelpDeskImpl impl = (HelpDeskImpl)CreationStrategy.GetInstance(ImplementationClassName);
                    impl.OnReinit(_credentials);
                }
            }
        }

        /// <summary>
        /// Wire the HelpDeskLocal to the SecureDelegator decorated interceptor. 
        /// </summary>
        private void InitializeInterceptorInstance()
        {
            // The order matters: the implementation must exist before it can be wrapped in
            // HelpDeskSecure, and the interceptor receives its credentials before the secure
            // delegator is attached.
            HelpDeskImpl instance = GetImplementationInstance();
            IHelpDeskSecureDelegator SecureDelegator = new HelpDeskSecure(instance);
            // InterceptorHelper returns a new interceptor on every call, so each HelpDeskLocal
            // owns its own interceptor even when the implementation is a shared singleton.
            _interceptor = InterceptorHelper.GetInterceptorInstance();
            _interceptor.OnInit(_credentials);
            _interceptor.SecureDelegator = SecureDelegator;
        }
        /// <summary>
        /// Get the concrete implementation HelpDeskImpl instance. 
        /// </summary>
        /// <returns>An instance of HelpDeskImpl.</returns>
        private HelpDeskImpl GetImplementationInstance()
        {
            HelpDeskImpl instance = null;
            // Keeps its zero value unless this particular call is the one that reads the
            // configuration; that value is what ends up in CreationStrategyType below.
            InstanceCreationStrategyType type = 0;
            // Double-checked locking: the first check avoids the lock on the common path, and the
            // second one inside the lock stops two threads from both building the strategy.
            if (!IsCreationStrategyInitialized)
            {
                lock (ObjectLock)
                {
                    if (!IsCreationStrategyInitialized)
                    {
                        // Both the implementation class name and the strategy type are read from
                        // the deployment spec, and both are stored for use by later calls.
                        ImplementationClassName = HelpDesk.ConfigurationManager.DeploymentSpec.ImplementationClass;
                        type = HelpDesk.ConfigurationManager.DeploymentSpec.InstanceCreationStrategy;
                        ConfigurationSection frameworkConfigurationSection = RampComponentConfiguration.GetComponentFrameworkConfigurationSection();
                        // Builds the parameter name from the strategy type's name; a type named X
                        // looks up the parameter XInstanceCreationStrategy, and its Class
                        // attribute gives the strategy class to load.
                        string instanceCreationStrategyClassName = frameworkConfigurationSection.GetParameter(type.ToString() + "InstanceCreationStrategy").GetAttribute("Class").Value;
                        // Type.GetType returns null for a class it cannot resolve, and
                        // Activator.CreateInstance then throws; OnInit turns that into a
                        // ComponentInitializationError.
                        Type instanceCreationStrategyType = Type.GetType(instanceCreationStrategyClassName);
                        CreationStrategy = (IInstanceCreationStrategy)Activator.CreateInstance(instanceCreationStrategyType);
                        Logging.Log.Debug(ServiceLoggingCategory, "Using " + CreationStrategy + " to obtain instance of HelpDeskImpl");
                    }
                    // This check also runs when another thread has already initialized the
                    // strategy inside the lock, so a null strategy fails loudly here instead of
                    // later.
                    if (CreationStrategy == null)
                    {
                        throw new HelpDeskException(ErrorCode.ComponentInitializationError, "HelpDesk Strategy");
                    }
                    // Create and Initialize SingletonInstance
                    if (CreationStrategy is SingletonInstanceCreationStrategy)
                    {
                        // The singleton is fetched and initialized only once, under the lock, with
                        // the credentials of the first caller that sets up the strategy.
                        instance = (HelpDeskImpl)CreationStrategy.GetInstance(ImplementationClassName);
                        instance.OnInit(_credentials);
                    }
                    // Set only after the strategy and any singleton are ready; if anything above
                    // throws, the flag stays false and the next caller tries again.
                    IsCreationStrategyInitialized = true;
                }
            }
            if (instance == null)
            {
                // Reached on every call after the first, and on a first call whose strategy is not
                // the singleton one; an instance that is already set skips this lookup.
                instance = (HelpDeskImpl)CreationStrategy.GetInstance(ImplementationClassName);
                // Only always-create instances are initialized here; a singleton was initialized
                // when the strategy was set up, and an instance from any other strategy is
                // returned as the strategy gives it.
                if (CreationStrategy is AlwaysCreateInstanceCreationStrategy)
                {
                    instance.OnInit(_credentials);
                }
            }
            instance.CreationStrategyType = type;
            return instance;
        }

        /// <summary>
        /// To perform any registration and set up required by HelpDeskLocal. This is used 
        /// by derived classes only.
        /// </summary>
        public override void OnRegister()
        {
            try
            {
                // Runs under the global lock, so registration never overlaps with dispose or
                // release on any instance; a null interceptor surfaces as a wrapped
                // HelpDeskException.
                lock (ObjectLock)
                {
                    _interceptor.OnRegister();
                }
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HelpDeskException(e);
            }
        }

        /// <summary>
        /// To perform any cleanup and finalization method that is called before 
        /// removing the component.
        /// </summary>
        public override void OnDispose()
        {
            try
            {
                lock (ObjectLock)
                {
                    // The null check lets OnDispose run again after an earlier dispose, or before
                    // OnInit, without touching a missing interceptor.
                    if (_interceptor != null)
                    {
                        _interceptor.OnDispose();
                    }
                    // Reset on success, so that the next failure after a working dispose is logged
                    // again.
                    _logOnDisposeError = true;
                }
            }
            catch (Exception ex)
            {
                // Error handling in case the object is not present,
                // which can result in a null reference exception.
                if (_logOnDisposeError)
                {
                    Logging.Log.Warn(ServiceLoggingCategory, "Problems disposing Local Wrapper. Details: " + ex.Message);
                    _logOnDisposeError = false;
                }
            }
            finally
            {
                // Runs whether or not cleanup succeeded, which keeps the wrapper from holding the
                // interceptor or the observer after disposal.
                _interceptor = null;
                Observer = null;
            }
        }

        /// <summary>
        /// To perform any cleanup method that is needed when moving from an active 
        /// state to an inactive state.
        /// </summary>
        public override void OnRelease()
        {
            try
            {
                lock (ObjectLock)
                {
                    // Unlike OnDispose, release keeps _interceptor and Observer, so the wrapper
                    // stays usable after OnRelease returns.
                    if (_interceptor != null)
                    {
                        _interceptor.OnRelease();
                    }
                    _logOnReleaseError = true;
                }
            }
            catch (Exception ex)
            {
                // Error handling in case the object is not present,
                // which can result in a null reference exception.
                if (_logOnReleaseError)
                {
                    // Logged only while _logOnReleaseError is true, so a run of release failures
                    // produces a single warning until a release succeeds.
                    Logging.Log.Warn(ServiceLoggingCategory, "Problems releasing Local Wrapper. Details: " + ex.Message);
                    _logOnReleaseError = false;
                }
            }
        }
        #endregion
        #endregion
        #endregion
    }    
}
