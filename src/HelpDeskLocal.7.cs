/*
 * Routes help-desk service calls for service level agreements, knowledge base types, work order
 * statuses, lifecycle states and policies, skill routing policies and auto log entries through one
 * fixed wrapper, then hands each call to the _interceptor object, which produces the actual
 * result. Each method opens a trace timer for ServiceLoggingCategory, calls the matching Pre hook
 * on Observer when one is set, delegates to _interceptor with the same arguments, calls the
 * matching Post hook, closes the trace and returns the interceptor's value untouched. Observer and
 * _interceptor are members shared by all these methods and are read on each call. A BaseException
 * passes out unchanged, while any other exception is wrapped in a HelpDeskException, so callers
 * see one of those two families.
 */
#region

using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.DataAccess;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;
using Stopwatch = BrariVan.Utility.Common.Stopwatch;

#endregion

#region

#endregion

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
    public sealed partial class HelpDeskLocal : HelpDesk
    {
        /// <summary>
        /// Builds a ServiceLevelAgreement from an info object by passing both arguments to
        /// _interceptor.Convert. Overload resolution on the info argument's type picks this version
        /// over the KnowledgeBaseTypeInfo and WorkOrderStatusInfo overloads below. The same rule
        /// selects which PreConvert and PostConvert overload the observer receives.
        /// </summary>
        public override ServiceLevelAgreement Convert(
            DBSession session,
            ServiceLevelAgreementInfo info)
        {
            // The try covers the trace call and both observer hooks as well as the delegated call,
            // so a failure in any of them goes through the same two catch clauses below.
            try
            {
                // The Stopwatch type here comes from the BrariVan utility library through the alias
                // above, not from System.Diagnostics, which is also imported.
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                // The null check lets the service run with no observer attached. The Pre hook runs
                // before any work is delegated, so an exception thrown from it means _interceptor
                // is never called.
                if (Observer != null)
                    Observer.PreConvert(session, info);

                // All real work happens in _interceptor; this layer adds no validation of session
                // or info and hands them over as received.
                ServiceLevelAgreement ret = _interceptor.Convert(
                    session,
                    info);

                // The Post hook gets the same inputs as the Pre hook but not ret, so an observer
                // cannot see or replace the converted object. It runs only if the interceptor
                // returned normally.
                if (Observer != null)
                    Observer.PostConvert(session, info);

                // TraceOut is reached only on success. When any earlier step throws, control jumps
                // to a catch clause and no closing trace entry is written for the call.
                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                // A bare throw keeps the original exception object and its stack trace, so errors
                // already in the BaseException hierarchy reach the caller unchanged rather than
                // being wrapped a second time.
                throw;
            }
            catch (Exception ex)
            {
                // Anything else is wrapped. For example, if the interceptor throws a
                // NullReferenceException, the caller receives a HelpDeskException built from ex,
                // and by then the Post hook and TraceOut have both been skipped.
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Returns the interceptor's collection of service level agreements as the same reference,
        /// with no copying or filtering here. The observer hooks take only the session, since there
        /// is no other argument to report.
        /// </summary>
        public override ServiceLevelAgreementCollection
            GetAllServiceLevelAgreements(DBSession session)
        {
            try
            {
                // log holds the timer from TraceIn and must be handed back to TraceOut. It is a
                // local, so concurrent calls each keep their own timer.
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreGetAllServiceLevelAgreements(session);

                ServiceLevelAgreementCollection ret = _interceptor.
                    GetAllServiceLevelAgreements(session);

                if (Observer != null)
                    Observer.PostGetAllServiceLevelAgreements(session);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Mirrors GetAllServiceLevelAgreements but returns a ServiceLevelAgreementInfoCollection.
        /// It has its own Pre and Post hooks, so an observer can tell the two calls apart.
        /// </summary>
        public override ServiceLevelAgreementInfoCollection
            GetAllServiceLevelAgreementInfos(DBSession session
            )
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreGetAllServiceLevelAgreementInfos(session);

                ServiceLevelAgreementInfoCollection ret = _interceptor.
                    GetAllServiceLevelAgreementInfos(session);

                if (Observer != null)
                    Observer.PostGetAllServiceLevelAgreementInfos(session);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Looks up one agreement's info by id. The id is typed Object, so any key shape goes
        /// straight to _interceptor and to both hooks. No conversion or null check happens at this
        /// level, and the interceptor decides what a missing id yields.
        /// </summary>
        public override ServiceLevelAgreementInfo GetServiceLevelAgreementInfo(
            DBSession session,
            Object id)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreGetServiceLevelAgreementInfo(session, id);

                ServiceLevelAgreementInfo ret =
                    _interceptor.GetServiceLevelAgreementInfo(session, id);

                if (Observer != null)
                    Observer.PostGetServiceLevelAgreementInfo(session, id);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Searches agreements by name and returns a collection rather than a single item, so
        /// several matches or none can come back. slaName, including a null or empty string, is
        /// passed to the interceptor as is.
        /// </summary>
        public override ServiceLevelAgreementCollection FindSlaByName(
            DBSession session,
            String slaName)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreFindSlaByName(session, slaName);

                ServiceLevelAgreementCollection ret = _interceptor.
                    FindSlaByName(session, slaName);

                if (Observer != null)
                    Observer.PostFindSlaByName(session, slaName);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Creates a knowledge base type by handing o to the interceptor and returns the
        /// interceptor's object. That object need not be the same reference as o, and nothing here
        /// compares them.
        /// </summary>
        public override KnowledgeBaseType CreateKnowledgeBaseType(DBSession session,
                                                                  KnowledgeBaseType o
            )
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreCreateKnowledgeBaseType(session, o);

                KnowledgeBaseType ret =
                    _interceptor.CreateKnowledgeBaseType(session, o);

                if (Observer != null)
                    Observer.PostCreateKnowledgeBaseType(session, o);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Hands o to the interceptor's persist call. As a void method it has no ret, so success is
        /// signalled only by returning without an exception, and the Post hook runs only in that
        /// case.
        /// </summary>
        public override void PersistKnowledgeBaseType(DBSession session,
                                                      KnowledgeBaseType o)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PrePersistKnowledgeBaseType(session, o);

                // There is no return value to capture, so the interceptor call stands alone
                // between the two hooks.
                _interceptor.PersistKnowledgeBaseType(session, o);

                if (Observer != null)
                    Observer.PostPersistKnowledgeBaseType(session, o);

                Log.TraceOut(ServiceLoggingCategory, log);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Passes o to the interceptor's delete call. Pre runs before that call and Post after it.
        /// If the delete throws, Post is skipped, so this hook pair never reports a failed delete.
        /// </summary>
        public override void DeleteKnowledgeBaseType(DBSession session,
                                                     KnowledgeBaseType o)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreDeleteKnowledgeBaseType(session, o);

                _interceptor.DeleteKnowledgeBaseType(session, o);

                if (Observer != null)
                    Observer.PostDeleteKnowledgeBaseType(session, o);

                Log.TraceOut(ServiceLoggingCategory, log);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Fetches a knowledge base type by id with no lock flag. It calls the two-argument
        /// interceptor and observer overloads, not the obtainLock overload below with false.
        /// </summary>
        public override KnowledgeBaseType GetKnowledgeBaseType(DBSession session,
                                                               Object id)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreGetKnowledgeBaseType(session, id);

                KnowledgeBaseType ret =
                    _interceptor.GetKnowledgeBaseType(session, id);

                if (Observer != null)
                    Observer.PostGetKnowledgeBaseType(session, id);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Forwards obtainLock unchanged to the interceptor and to both hooks, so the observer
        /// learns whether a lock was requested. This method does nothing with the flag beyond
        /// passing it on.
        /// </summary>
        public override KnowledgeBaseType GetKnowledgeBaseType(
            DBSession session,
            Object id,
            Boolean
                obtainLock)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreGetKnowledgeBaseType(session, id, obtainLock);

                // The three-argument interceptor call is made for both true and false; no branch
                // here skips it.
                KnowledgeBaseType ret = _interceptor.GetKnowledgeBaseType(
                    session,
                    id,
                    obtainLock);

                if (Observer != null)
                    Observer.PostGetKnowledgeBaseType(session, id, obtainLock);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Second Convert overload, selected when the argument is a KnowledgeBaseTypeInfo. It
        /// shares the PreConvert and PostConvert hook names with the other overloads, and the
        /// static type of info decides which hook overload runs.
        /// </summary>
        public override KnowledgeBaseType Convert(DBSession session,
                                                  KnowledgeBaseTypeInfo info)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreConvert(session, info);

                KnowledgeBaseType ret = _interceptor.Convert(session, info);

                if (Observer != null)
                    Observer.PostConvert(session, info);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Returns the interceptor's collection of knowledge base types unchanged. An empty or null
        /// result reaches the caller as is, because no count or null check is made here.
        /// </summary>
        public override KnowledgeBaseTypeCollection GetAllKnowledgeBaseTypes(
            DBSession session)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreGetAllKnowledgeBaseTypes(session);

                KnowledgeBaseTypeCollection ret = _interceptor.
                    GetAllKnowledgeBaseTypes(session);

                if (Observer != null)
                    Observer.PostGetAllKnowledgeBaseTypes(session);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Returns the interceptor's Boolean result for the lock request. The Post hook runs
        /// whether the result is true or false, so an observer sees the attempt but not its
        /// outcome, which only ret holds.
        /// </summary>
        public override bool LockKnowledgeBaseType(DBSession session,
                                                   KnowledgeBaseType
                                                       lockableObject)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreLockKnowledgeBaseType(session, lockableObject);

                // Boolean and bool are the same type, so ret is returned without any conversion.
                Boolean ret =
                    _interceptor.LockKnowledgeBaseType(
                        session,
                        lockableObject);

                if (Observer != null)
                    Observer.PostLockKnowledgeBaseType(
                        session,
                        lockableObject);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Releases a lock the same way LockKnowledgeBaseType takes one: it passes the Boolean
        /// through, keeps the same hook order, and never gives the Post hook the true or false
        /// result.
        /// </summary>
        public override bool UnlockKnowledgeBaseType(DBSession session,
                                                     KnowledgeBaseType
                                                         lockableObject)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreUnlockKnowledgeBaseType(
                        session,
                        lockableObject);

                Boolean ret =
                    _interceptor.UnlockKnowledgeBaseType(session, lockableObject);

                if (Observer != null)
                    Observer.PostUnlockKnowledgeBaseType(
                        session,
                        lockableObject);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Creates a work order status through the interceptor and returns the interceptor's
        /// object. As with CreateKnowledgeBaseType, that reference is not checked against o.
        /// </summary>
        public override WorkOrderStatus CreateWorkOrderStatus(DBSession session,
                                                              WorkOrderStatus o
            )
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreCreateWorkOrderStatus(session, o);

                WorkOrderStatus ret = _interceptor.CreateWorkOrderStatus(
                    session,
                    o);

                if (Observer != null)
                    Observer.PostCreateWorkOrderStatus(session, o);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Returns the interceptor's WorkOrderStatusCollection with session-only hooks.
        /// </summary>
        public override WorkOrderStatusCollection GetAllWorkOrderStatuses(DBSession
                                                                              session
            )
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreGetAllWorkOrderStatuses(session);

                WorkOrderStatusCollection ret =
                    _interceptor.GetAllWorkOrderStatuses(session);

                if (Observer != null)
                    Observer.PostGetAllWorkOrderStatuses(session);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Returns a WorkOrderStatusInfoCollection rather than a WorkOrderStatusCollection. Its
        /// hooks are separate from those of GetAllWorkOrderStatuses.
        /// </summary>
        public override WorkOrderStatusInfoCollection GetAllWorkOrderStatusInfos(
            DBSession session)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreGetAllWorkOrderStatusInfos(session);

                WorkOrderStatusInfoCollection ret = _interceptor.
                    GetAllWorkOrderStatusInfos(session);

                if (Observer != null)
                    Observer.PostGetAllWorkOrderStatusInfos(session);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Returns a WorkOrderStatusCollection, like GetAllWorkOrderStatuses, but through its own
        /// interceptor call and hooks. The interceptor decides which statuses are included, not
        /// this method.
        /// </summary>
        public override WorkOrderStatusCollection GetAllWorkOrderStatusParents(
            DBSession session
            )
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreGetAllWorkOrderStatusParents(
                        session);

                WorkOrderStatusCollection ret = _interceptor.
                    GetAllWorkOrderStatusParents(session);

                if (Observer != null)
                    Observer.PostGetAllWorkOrderStatusParents(
                        session);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Passes o through to the interceptor's persist call, with the same Pre, delegate, Post
        /// and trace sequence as the other methods.
        /// </summary>
        public override void PersistWorkOrderStatus(DBSession session,
                                                    WorkOrderStatus o)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PrePersistWorkOrderStatus(session, o);

                _interceptor.PersistWorkOrderStatus(session, o);

                if (Observer != null)
                    Observer.PostPersistWorkOrderStatus(session, o);

                Log.TraceOut(ServiceLoggingCategory, log);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Delete call for work order statuses. As with DeleteKnowledgeBaseType, a failure skips
        /// the Post hook and surfaces either as the original BaseException or as a wrapping
        /// HelpDeskException.
        /// </summary>
        public override void DeleteWorkOrderStatus(DBSession session,
                                                   WorkOrderStatus o)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreDeleteWorkOrderStatus(session, o);

                _interceptor.DeleteWorkOrderStatus(session, o);

                if (Observer != null)
                    Observer.PostDeleteWorkOrderStatus(session, o);

                Log.TraceOut(ServiceLoggingCategory, log);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Third Convert overload, for WorkOrderStatusInfo. It is built the same way as the two
        /// above it and returns the interceptor's WorkOrderStatus directly.
        /// </summary>
        public override WorkOrderStatus Convert(DBSession session,
                                                WorkOrderStatusInfo info)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreConvert(session, info);

                WorkOrderStatus ret = _interceptor.Convert(session, info);

                if (Observer != null)
                    Observer.PostConvert(session, info);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Gets one status info by an Object id and returns the interceptor's value with no null
        /// check.
        /// </summary>
        public override WorkOrderStatusInfo GetWorkOrderStatusInfo(DBSession session,
                                                                   Object id)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreGetWorkOrderStatusInfo(session, id);

                WorkOrderStatusInfo ret =
                    _interceptor.GetWorkOrderStatusInfo(session, id);

                if (Observer != null)
                    Observer.PostGetWorkOrderStatusInfo(session, id);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Name search for work order statuses that returns a collection, so zero, one or several
        /// matches are all valid results from the interceptor.
        /// </summary>
        public override WorkOrderStatusCollection FindWorkOrderStatusByName(
            DBSession session,
            String name)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreFindWorkOrderStatusByName(session, name);

                WorkOrderStatusCollection ret =
                    _interceptor.FindWorkOrderStatusByName(session, name);

                if (Observer != null)
                    Observer.PostFindWorkOrderStatusByName(session, name);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Passes a lifecycle state to the interceptor's persist call. As a void method, it reports
        /// success only by returning without an exception.
        /// </summary>
        public override void PersistWorkOrderLifecycleState(DBSession session,
                                                            WorkOrderLifecycleState
                                                                o)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PrePersistWorkOrderLifecycleState(session, o);

                _interceptor.PersistWorkOrderLifecycleState(session, o);

                if (Observer != null)
                    Observer.PostPersistWorkOrderLifecycleState(session, o);

                Log.TraceOut(ServiceLoggingCategory, log);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Looks up a lifecycle state by Object id, which is passed to the interceptor and both
        /// hooks without inspection.
        /// </summary>
        public override WorkOrderLifecycleState GetWorkOrderLifecycleState(
            DBSession session,
            Object id)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreGetWorkOrderLifecycleState(session, id);

                WorkOrderLifecycleState ret =
                    _interceptor.GetWorkOrderLifecycleState(session, id);

                if (Observer != null)
                    Observer.PostGetWorkOrderLifecycleState(session, id);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Looks up a single lifecycle policy by id. GetAllWorkOrderLifecyclePolicies below returns
        /// the whole set through a separate interceptor call.
        /// </summary>
        public override WorkOrderLifecyclePolicy GetWorkOrderLifecyclePolicy(
            DBSession
                session,
            Object id)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreGetWorkOrderLifecyclePolicy(session, id);

                WorkOrderLifecyclePolicy ret =
                    _interceptor.GetWorkOrderLifecyclePolicy(session, id);

                if (Observer != null)
                    Observer.PostGetWorkOrderLifecyclePolicy(session, id);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Returns the interceptor's lifecycle policy collection with session-only hooks.
        /// </summary>
        public override WorkOrderLifecyclePolicyCollection
            GetAllWorkOrderLifecyclePolicies(DBSession session)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreGetAllWorkOrderLifecyclePolicies(session);

                WorkOrderLifecyclePolicyCollection ret = _interceptor.
                    GetAllWorkOrderLifecyclePolicies(session);

                if (Observer != null)
                    Observer.PostGetAllWorkOrderLifecyclePolicies(session);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Looks up a skill routing policy by Object id, following the same wrapper steps as the
        /// lookups above.
        /// </summary>
        public override SkillRoutingPolicy GetSkillRoutingPolicy(DBSession session,
                                                                 Object id)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreGetSkillRoutingPolicy(session, id);

                SkillRoutingPolicy ret =
                    _interceptor.GetSkillRoutingPolicy(session, id);

                if (Observer != null)
                    Observer.PostGetSkillRoutingPolicy(session, id);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Takes only the session and returns a WorkOrderAutoLogEntryCollection.
        /// GetAllWorkOrderAutoLogEntries below takes a work order id and returns an
        /// AutoLogEntryCollection. The method whose name contains WorkOrder is the one returning
        /// the plain AutoLogEntryCollection, so check the return type before choosing between them.
        /// </summary>
        public override WorkOrderAutoLogEntryCollection GetAllAutoLogEntries(DBSession
                                                                                 session
            )
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreGetAllAutoLogEntries(session);

                WorkOrderAutoLogEntryCollection ret =
                    _interceptor.GetAllAutoLogEntries(session);

                if (Observer != null)
                    Observer.PostGetAllAutoLogEntries(session);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// The only method here keyed by a typed Int32 id instead of Object. workOrderId is passed
        /// unchanged to the interceptor and both hooks, so a value such as 0 or a negative number
        /// reaches the interceptor with no range check.
        /// </summary>
        public override AutoLogEntryCollection GetAllWorkOrderAutoLogEntries(
            DBSession
                session,
            Int32 workOrderId)
        {
            try
            {
                Stopwatch log = Log.TraceIn(ServiceLoggingCategory);

                if (Observer != null)
                    Observer.PreGetAllWorkOrderAutoLogEntries(session, workOrderId);

                AutoLogEntryCollection ret = _interceptor.
                    GetAllWorkOrderAutoLogEntries(
                        session,
                        workOrderId);

                if (Observer != null)
                    Observer.PostGetAllWorkOrderAutoLogEntries(session, workOrderId);

                Log.TraceOut(ServiceLoggingCategory, log);

                return ret;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Like every other method here, a failure that is not a BaseException, whether
                // from the interceptor or a hook, is rethrown as a HelpDeskException built from
                // ex.
                throw new HelpDeskException(ex);
            }
        }
    }
}
