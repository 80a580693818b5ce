using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Mail;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.BOM.View;
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Core.DAO.HelpDesk;
using BrariVan.Core.DAO.Rules;
using BrariVan.Core.DAO.View;
using BrariVan.Core.DAO.Administration;
using BrariVan.Core.DAO.Notification;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Security;
using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Encryption;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
    /// <summary>
    /// The implementation HelpDesk
    /// </summary>
    internal sealed partial class HelpDeskImpl : HelpDesk, IComponentImpl, IFrameworkComponent
    {
        #region Class level members

        /// <summary>
        /// Client credentials kept per thread id
        /// </summary>
        private Dictionary<int, SecurityCredentials> ThreadingContextMap = new Dictionary<int, SecurityCredentials>();

        /// <summary>
        /// Lock guarding the credentials map
        /// </summary>
        private object ContextMapLock = new object();

        #endregion

        #region IHelpDeskManagerImpl Members

        /// <summary>
        /// delete the specified email monitor address
        /// </summary>
        /// <param name="session"></param>
        /// <param name="o">the email monitor address to be deleted</param>
        public override void DeleteEmailMonitorAddress(DBSession session, EmailMonitorAddress o)
        {
            // Every operation below follows one pattern: exceptions already derived from
            // BaseException pass through unchanged, and any other exception is wrapped in a
            // HelpDeskException, so callers only see framework exceptions.
            try
            {
                EmailMonitorAddressDAO.Instance().Delete(session, o);
            }
            catch (BaseException)
            {
                // Rethrowing with "throw;" keeps the original stack trace; without this clause a
                // BaseException would be caught by the general handler and wrapped a second time.
                throw;
            }
            catch (Exception e)
            {
                // The original exception is kept as the cause so the data-access detail is not
                // lost.
                throw new HelpDeskException(e);
            }
        }

        /// <summary>
        /// Get all existing email monitor addresses stored in the system
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public override EmailMonitorAddressCollection GetAllEmailMonitorAddresses(DBSession session)
        {
            try
            {
                return EmailMonitorAddressDAO.Instance().GetAll(session);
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
        /// Get all the email address info of the monitors.
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public override EmailMonitorAddressInfoCollection GetAllEmailMonitorAddressInfos(DBSession session)
        {
            try
            {
                return EmailMonitorAddressDAO.Instance().GetAllInfos(session);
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
        /// Find the email monitor addresses by emails
        /// </summary>
        /// <param name="session"></param>
        /// <param name="emailAddress">the email address of monitor</param>
        /// <returns>A collection of found email monitor addresses</returns>
        public override EmailMonitorAddressCollection FindEmailMonitorAddressesByEmailAddress(DBSession session, string emailAddress)
        {
            try
            {
                return EmailMonitorAddressDAO.Instance().FindByEmailAddress(session, emailAddress);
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
        /// Find the email monitor addresses by display names
        /// </summary>
        /// <param name="session"></param>
        /// <param name="name"></param>
        /// <returns>A collection of the email monitor addresses with the display name</returns>
        public override EmailMonitorAddressCollection FindEmailMonitorAddressesByDisplayName(DBSession session, string name)
        {
            try
            {
                return EmailMonitorAddressDAO.Instance().FindByDisplayName(session, name);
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
        /// Get the email request policy by its id
        /// </summary>
        /// <param name="session"></param>
        /// <param name="id">email request policy id</param>
        /// <returns>the email request policy</returns>
        public override EmailRequestPolicy GetEmailRequestPolicy(DBSession session, object id)
        {
            try
            {
                return EmailRequestPolicyDAO.Instance().Retrieve(session, id);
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
        /// Find the email request policies by policy name.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="policyName"></param>
        /// <returns>a collection of email request policy with the specifed name</returns>
        public override EmailRequestPolicyCollection FindEmailRequestPoliciesByName(DBSession session, string policyName)
        {
            try
            {
                return EmailRequestPolicyDAO.Instance().FindEmailRequestPoliciesByName(session, policyName);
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
        /// Find all the email request policies which are enabled
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public override EmailRequestPolicyCollection FindAllEnabledEmailRequestPolicies(DBSession session)
        {
            try
            {
                return EmailRequestPolicyDAO.Instance().FindAllEnabledEmailRequestPolicies(session);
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
        /// Get the master operating schedule.
        /// </summary>
        /// <exception cref="HelpDeskException"></exception>
        /// <param name="session"></param>
        /// <returns></returns>
        public override OperatingSchedule GetMasterSchedule(DBSession session)
        {
            try
            {
                // Errors while reading the master schedule surface as HelpDeskException unless
                // they are already framework exceptions.
                return OperatingScheduleDAO.Instance().GetMasterSchedule(session);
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
        /// Gets the template.
        /// </summary>
        /// <exception cref="HelpDeskException"></exception>
        /// <param name="session"></param>
        /// <param name="templateName">Name of the template.</param>
        /// <param name="recipientType">Type of the recipient.</param>
        /// <returns></returns>
        public override Template GetTemplate(DBSession session, string templateName, int recipientType)
        {
            try
            {
                // The template is looked up by both name and recipient type; the same name may
                // resolve differently for each recipient type.
                return TemplateDAO.Instance().GetTemplate(session, templateName, recipientType);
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
        /// Find the rule policies by context and name 
        /// </summary>
        /// <param name="session"></param>
        /// <param name="context"></param>
        /// <param name="name">The name of policy</param>
        /// <returns>A collection of rule policies.</returns>
        public override RulesPolicyCollection FindRulesPolicies(DBSession session, string context, string name)
        {
            try
            {
                // Both the context and the name are passed to the lookup, so a policy name only
                // matches within its context.
                return RulesPolicyDAO.Instance().FindPoliciesByContextAndName(session, context, name);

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
        /// Gets the number of task browse views.
        /// </summary>
        /// <param name="session"></param>
        /// <exception cref="Exception"></exception>
        /// <returns></returns>
        public override int GetTaskBrowseViewCount(DBSession session)
        {
            try
            {
                return TaskBrowseViewDAO.Instance().GetCount(session);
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
        /// Gets a page of task browse views.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="parameters"></param>
        /// <param name="orders"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageNum"></param>
        /// <exception cref="Exception"></exception>
        /// <returns></returns>
        public override IList GetTaskBrowseViews(DBSession session, IList parameters, IList orders, int pageSize, int pageNum)
        {
            try
            {
                // The page size and page number are forwarded unchanged; their range checks and
                // numbering are left to the data-access layer.
                return TaskBrowseViewDAO.Instance().Retrieve(session, parameters, orders, pageSize, pageNum);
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
        /// Gets the work order schedule.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="id">The schedule id.</param>
        /// <returns></returns>
        public override WorkOrderSchedule GetWorkOrderSchedule(DBSession session, object id)
        {
            try
            {
                return WorkOrderScheduleDAO.Instance().Retrieve(session, id);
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
        /// Deletes the work order schedule.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="o">Object O.</param>
        public override void DeleteWorkOrderSchedule(DBSession session, WorkOrderSchedule o)
        {
            try
            {
                WorkOrderScheduleDAO.Instance().Delete(session, o);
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
        /// Persists the work order schedule.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="o">Object O.</param>
        public override void PersistWorkOrderSchedule(DBSession session, WorkOrderSchedule o)
        {
            try
            {
                // Whether this inserts or updates is decided by the data-access layer; this method
                // only wraps its errors.
                WorkOrderScheduleDAO.Instance().Persist(session, o);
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
        /// Gets the Enabled Schedules.
        /// </summary>
        /// <param name="session"></param>
        /// <returns>Enabled WorkOrderScheduleCollection in a collection</returns>
        public override WorkOrderScheduleCollection GetAllEnabledWorkOrderSchedules(DBSession session)
        {
            try
            {
                return WorkOrderScheduleDAO.Instance().GetAllEnabledSchedules(session);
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

        #region Component members

        /// <summary>
        /// Gets the credentials of this component, authenticating it on first use.
        /// </summary>
        /// <returns>The component credentials</returns>
        [DebuggerNonUserCode]
        internal SecurityCredentials GetComponentCredentials()
        {
            // The component authenticates lazily and caches the result for the life of this
            // instance; after the first successful call the security service is never contacted
            // again. The check and the assignment are not under a lock, so two threads arriving
            // together may both authenticate, and the last result stored wins.
            if (_generatedComponentCredentials != null)
            {
                return _generatedComponentCredentials;
            }
            ComponentName componentName = CreateComponentName();
            // The security object is disposed right after authenticating; only the returned
            // credentials outlive this block.
            using (Security security = SecurityFactory.GetInstance())
            {
                // If Authenticate throws, nothing is cached, so the next call tries again.
                _generatedComponentCredentials = security.Authenticate(componentName);
            }
            return _generatedComponentCredentials;
        }

        /// <summary>
        /// Gets the client credentials stored for the current thread.
        /// </summary>
        /// <exception cref="CredentialsNotInContextException"></exception>
        /// <returns>The client credentials</returns>
        [DebuggerNonUserCode]
        internal SecurityCredentials GetClientCredentialsFromContext()
        {
            lock (ContextMapLock)
            {
                // Credentials are keyed by thread id, so a caller only ever sees credentials set
                // on the same thread. Work that moves to another thread will not find them and
                // gets the exception below.
                int threadId = SystemUtility.CurrentThreadId;
                if (ThreadingContextMap.ContainsKey(threadId))
                {
                    return ThreadingContextMap[threadId];
                }
                // A thread with no stored credentials is an error rather than a null result;
                // callers must set credentials first on that thread.
                throw new CredentialsNotInContextException(CredentialsErrorCode.NoCredentialsInContext, new object[0]);
            }
        }

        /// <summary>
        /// Stores the client credentials for the current thread.
        /// </summary>
        /// <param name="credentials">The client credentials</param>
        [DebuggerNonUserCode]
        internal void SetClientCredentialsInContext(SecurityCredentials credentials)
        {
            lock (ContextMapLock)
            {
                int threadId = SystemUtility.CurrentThreadId;
                // Removing before storing leaves the map with the same result as a plain indexer
                // assignment: one entry per thread, the newest credentials winning. The lock keeps
                // the check and write atomic against other threads.
                if (ThreadingContextMap.ContainsKey(threadId))
                {
                    ThreadingContextMap.Remove(threadId);
                }
                // Passing null stores a null entry, and a later get on this thread then returns
                // null instead of throwing.
                ThreadingContextMap[threadId] = credentials;
            }
        }

        /// <summary>
        /// Removes the client credentials stored for the current thread.
        /// </summary>
        [DebuggerNonUserCode]
        internal void RemoveClientCredentialsFromContext()
        {
            // Entries are never removed automatically, so each thread that sets credentials should
            // call this when done; otherwise the entry stays and a later request on a reused
            // thread would see the old credentials.
            lock (ContextMapLock)
            {
                int threadId = SystemUtility.CurrentThreadId;
                // Removing when nothing is stored is a no-op, so calling this more than once is
                // harmless.
                if (ThreadingContextMap.ContainsKey(threadId))
                {
                    ThreadingContextMap.Remove(threadId);
                }
            }
        }

        /// <summary>
        /// Creates the name and password this component authenticates with.
        /// </summary>
        /// <returns>The component name</returns>
        [DebuggerNonUserCode]
        private ComponentName CreateComponentName()
        {
            // The password is derived from the component name alone, so the same name always
            // yields the same credentials request.
            string componentName = HelpDeskSearchName;
            string password = ComponentEncryption.CreateComponentPassword(componentName);
            return new ComponentName(componentName, password);
        }

        /// <summary>
        /// Gets the instance information of this component.
        /// </summary>
        /// <returns>Always null</returns>
        public override InstanceInformation GetInstanceInformation()
        {
            // Callers must handle a null result; this component reports no instance information.
            return null;
        }

        /// <summary>
        /// Releases the component.
        /// </summary>
        public override void Dispose()
        {
        }

        #endregion
    }
}
