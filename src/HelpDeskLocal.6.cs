/*
 * Wraps each help-desk operation in the same envelope: start a trace stopwatch, tell the optional
 * Observer before the call, hand the real work to _interceptor, tell the Observer again after it
 * returns, close the trace and pass the result back unchanged. The class itself holds no per-call
 * state; Observer, _interceptor and ServiceLoggingCategory are read on every call. Exceptions of
 * type BaseException pass through untouched, and any other exception is wrapped in a
 * HelpDeskException. Observer hooks receive the same arguments as the call, never its result.
 */
using System;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Rules;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Business.Administration;
using System.Collections;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl {
    public sealed partial class HelpDeskLocal : HelpDesk {

		/// <summary>
		/// Every method below follows this template, so a change to the envelope here has to be
		/// repeated in each of them. The order is fixed: Pre hook, interceptor call, Post hook,
		/// trace out. The method returns exactly what the interceptor returns, with no filtering or
		/// copying at this layer.
		/// </summary>
		public override IList GetAssignmentsForTemplateList(DBSession session, IdCollection ids) {
		    try {
                // The stopwatch returned by TraceIn is needed later by TraceOut. Because it is a
                // local inside the try, a call that throws never reaches TraceOut, and no
                // trace-out entry is written for it.
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                // Observer may be null, so each hook is guarded separately. Observer is read again
                // before the Post hook rather than cached, so the two checks can see different
                // values if the property changes in between.
                if (Observer != null) {
                    Observer.PreGetAssignmentsForTemplateList(session, ids);			
                }
				// The real work is done by _interceptor. If it throws, the Post hook below is
				// skipped, so observers are only told of completion after a successful call.
				IList returnValue = this._interceptor.GetAssignmentsForTemplateList(session, ids);
                // The Post hook runs before TraceOut, so the time an observer spends here is
                // counted in the traced duration.
                if (Observer != null) {
                    Observer.PostGetAssignmentsForTemplateList(session, ids);						
                }            
				// TraceOut is placed after both hooks. Observer time is therefore included, and
				// this line runs only when no exception was raised.
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				// A bare throw rethrows BaseException-derived errors with their original type and
				// stack. This catch has to come before the general Exception catch, or the
				// wrapping below would also catch framework errors.
				throw;
			} catch (Exception e) {
                // Any other failure, whether from the logger, an observer hook or the interceptor,
                // becomes a HelpDeskException that carries the original as its argument. Callers
                // can therefore catch the framework exception types without handling raw runtime
                // exceptions.
                throw new HelpDeskException(e);
			}
		}

        /// <summary>
        /// The IdCollection comes back from the interceptor as is. Pre and Post hooks see the input
        /// ids, not the returned collection, so an observer that needs the outcome cannot get it
        /// from this layer.
        /// </summary>
        public override IdCollection BatchUnlockWorkOrders(DBSession session, IdCollection ids) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreBatchUnlockWorkOrders(session, ids);			
                }
				// If the interceptor throws partway through, the Post hook does not run, and the
				// caller only gets the exception, wrapped or rethrown.
				IdCollection returnValue = this._interceptor.BatchUnlockWorkOrders(session, ids);
                if (Observer != null) {
                    Observer.PostBatchUnlockWorkOrders(session, ids);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}

        /// <summary>
        /// This mirrors BatchUnlockWorkOrders, with the lock counterparts on both the observer and
        /// the interceptor.
        /// </summary>
        public override IdCollection BatchLockWorkOrders(DBSession session, IdCollection ids) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreBatchLockWorkOrders(session, ids);			
                }
				// As with unlocking, the returned IdCollection is not checked here. Whatever the
				// interceptor reports is passed on unchanged.
				IdCollection returnValue = this._interceptor.BatchLockWorkOrders(session, ids);
                if (Observer != null) {
                    Observer.PostBatchLockWorkOrders(session, ids);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}

        /// <summary>
        /// The id is typed as object and forwarded without validation. A null id reaches the Pre
        /// hook and the interceptor as null.
        /// </summary>
        public override WorkOrderPermission GetWorkOrderPermission(DBSession session, object id) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreGetWorkOrderPermission(session, id);			
                }
				// A null permission from the interceptor is returned unchanged. The Post hook
				// still runs in that case, because only an exception skips it.
				WorkOrderPermission returnValue = this._interceptor.GetWorkOrderPermission(session, id);
                if (Observer != null) {
                    Observer.PostGetWorkOrderPermission(session, id);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}

        /// <summary>
        /// This is the batch form of GetWorkOrderPermission, with one interceptor call for the
        /// whole id collection rather than one call per id.
        /// </summary>
        public override WorkOrderPermissionCollection GetWorkOrderPermissions(DBSession session, IdCollection ids) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreGetWorkOrderPermissions(session, ids);			
                }
				WorkOrderPermissionCollection returnValue = this._interceptor.GetWorkOrderPermissions(session, ids);
                if (Observer != null) {
                    Observer.PostGetWorkOrderPermissions(session, ids);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}

        /// <summary>
        /// The status lookup for a single id goes through the envelope the same way as the other
        /// single-id lookups.
        /// </summary>
        public override WorkOrderStatus GetWorkOrderStatus(DBSession session, object id) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreGetWorkOrderStatus(session, id);			
                }
				WorkOrderStatus returnValue = this._interceptor.GetWorkOrderStatus(session, id);
                if (Observer != null) {
                    Observer.PostGetWorkOrderStatus(session, id);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}

        /// <summary>
        /// This call takes only the session, so the Pre and Post hooks receive just the session.
        /// </summary>
        public override WorkOrderStatus GetClosedWorkOrderStatus(DBSession session) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreGetClosedWorkOrderStatus(session);			
                }
				WorkOrderStatus returnValue = this._interceptor.GetClosedWorkOrderStatus(session);
                if (Observer != null) {
                    Observer.PostGetClosedWorkOrderStatus(session);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}

        /// <summary>
        /// This is the open-status counterpart of GetClosedWorkOrderStatus, with the same
        /// session-only hook signature.
        /// </summary>
        public override WorkOrderStatus GetOpenWorkOrderStatus(DBSession session) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreGetOpenWorkOrderStatus(session);			
                }
				WorkOrderStatus returnValue = this._interceptor.GetOpenWorkOrderStatus(session);
                if (Observer != null) {
                    Observer.PostGetOpenWorkOrderStatus(session);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}

        
        
        /// <summary>
        /// The object passed in goes to the Pre hook, the interceptor and the Post hook. The caller
        /// receives whatever instance the interceptor returns, which this layer does not compare
        /// with o.
        /// </summary>
        public override WorkOrderType CreateWorkOrderType(DBSession session, WorkOrderType o) {
			try {
				Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
				if(Observer != null) {
					Observer.PreCreateWorkOrderType(session, o); 
				}
				// The Post hook is given the original argument o, not returnValue. An observer
				// therefore sees the object as it was passed, including any changes the
				// interceptor made to that same instance.
				WorkOrderType returnValue = this._interceptor.CreateWorkOrderType(session, o);
				if(Observer != null) {
					Observer.PostCreateWorkOrderType(session, o);
				}            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch(Exception e) {
                throw new HelpDeskException(e);
			}
		}

        /// <summary>
        /// This returns the full collection from the interceptor. GetAllTypes further down has the
        /// same return type but goes to a different interceptor and observer method.
        /// </summary>
        public override WorkOrderTypeCollection GetAllWorkOrderTypes(DBSession session) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreGetAllWorkOrderTypes(session);			
                }
				WorkOrderTypeCollection returnValue = this._interceptor.GetAllWorkOrderTypes(session);
                if (Observer != null) {
                    Observer.PostGetAllWorkOrderTypes(session);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}

        /// <summary>
        /// This is the info-collection counterpart of GetAllWorkOrderTypes, using its own observer
        /// hooks.
        /// </summary>
        public override WorkOrderTypeInfoCollection GetAllWorkOrderTypeInfos(DBSession session) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreGetAllWorkOrderTypeInfos(session);			
                }
				WorkOrderTypeInfoCollection returnValue = this._interceptor.GetAllWorkOrderTypeInfos(session);
                if (Observer != null) {
                    Observer.PostGetAllWorkOrderTypeInfos(session);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}
	
        /// <summary>
        /// Because the method returns void, success is known only from the absence of an exception.
        /// The Post hook runs only when the interceptor's persist call returned normally.
        /// </summary>
        public override void PersistWorkOrderType(DBSession session, WorkOrderType o) {
			try {
				Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
				if(Observer != null) {
					Observer.PrePersistWorkOrderType(session, o); 
				}
				// No return value is captured, so the envelope only adds hooks, tracing and
				// exception translation around the persist.
				this._interceptor.PersistWorkOrderType(session, o);
				if(Observer != null) {
					Observer.PostPersistWorkOrderType(session, o);
				}            
				// A void method has no return statement, so the method ends here on success.
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
			} catch (BaseException) {
				throw;
			} catch(Exception e) {
                throw new HelpDeskException(e);
			}
		}
    
        /// <summary>
        /// This is one of two Convert overloads. The compiler picks it when the argument is a
        /// WorkOrderTypeInfo, and the same argument type selects the matching PreConvert and
        /// PostConvert overloads on Observer.
        /// </summary>
        public override WorkOrderType Convert(DBSession session, WorkOrderTypeInfo info) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreConvert(session, info);			
                }
				// The conversion itself is left entirely to the interceptor. This layer neither
				// caches nor checks the converted WorkOrderType.
				WorkOrderType returnValue = this._interceptor.Convert(session, info);
                if (Observer != null) {
                    Observer.PostConvert(session, info);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}
        
        /// <summary>
        /// The single info lookup by id uses the same envelope as GetWorkOrderStatus.
        /// </summary>
        public override WorkOrderTypeInfo GetWorkOrderTypeInfo(DBSession session, object id) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreGetWorkOrderTypeInfo(session, id);			
                }
				WorkOrderTypeInfo returnValue = this._interceptor.GetWorkOrderTypeInfo(session, id);
                if (Observer != null) {
                    Observer.PostGetWorkOrderTypeInfo(session, id);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}

        
        /// <summary>
        /// This forwards to _interceptor.GetAllTypes, not GetAllWorkOrderTypes, so the two methods
        /// can return different results even though they share a return type.
        /// </summary>
        public override WorkOrderTypeCollection GetAllTypes(DBSession session) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreGetAllTypes(session);			
                }
				WorkOrderTypeCollection returnValue = this._interceptor.GetAllTypes(session);
                if (Observer != null) {
                    Observer.PostGetAllTypes(session);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}

        /// <summary>
        /// name and parent are forwarded as given. A null parent is passed straight to the
        /// interceptor here and is not redirected to FindWorkOrderTypesByNameAndNullParent.
        /// </summary>
        public override WorkOrderTypeCollection FindWorkOrderTypesByNameAndParent(DBSession session, string name, object parent) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreFindWorkOrderTypesByNameAndParent(session, name, parent);			
                }
				// All three arguments go to both hooks and the interceptor in the same order, so
				// an observer can record the exact query.
				WorkOrderTypeCollection returnValue = this._interceptor.FindWorkOrderTypesByNameAndParent(session, name, parent);
                if (Observer != null) {
                    Observer.PostFindWorkOrderTypesByNameAndParent(session, name, parent);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}

        /// <summary>
        /// This is a separate entry point for the parent-less search. The interceptor and observer
        /// hooks it calls are distinct from those of the parent-taking search above.
        /// </summary>
        public override WorkOrderTypeCollection FindWorkOrderTypesByNameAndNullParent(DBSession session, string name) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreFindWorkOrderTypesByNameAndNullParent(session, name);			
                }
				WorkOrderTypeCollection returnValue = this._interceptor.FindWorkOrderTypesByNameAndNullParent(session, name);
                if (Observer != null) {
                    Observer.PostFindWorkOrderTypesByNameAndNullParent(session, name);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}

        /// <summary>
        /// This is a lookup by name rather than by id. Its one-string-argument signature lets it
        /// sit next to the object-id overloads without clashing.
        /// </summary>
        public override WorkOrderType GetWorkOrderType(DBSession session, string name) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreGetWorkOrderType(session, name);			
                }
				WorkOrderType returnValue = this._interceptor.GetWorkOrderType(session, name);
                if (Observer != null) {
                    Observer.PostGetWorkOrderType(session, name);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}

        /// <summary>
        /// This uses the same create envelope as CreateWorkOrderType: hooks see the argument o, and
        /// the caller receives the interceptor's return value.
        /// </summary>
        public override Solution CreateSolution(DBSession session, Solution o) {
			try {
				Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
				if(Observer != null) {
					Observer.PreCreateSolution(session, o); 
				}
				Solution returnValue = this._interceptor.CreateSolution(session, o);
				if(Observer != null) {
					Observer.PostCreateSolution(session, o);
				}            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch(Exception e) {
                throw new HelpDeskException(e);
			}
		}

        /// <summary>
        /// This is a void persist, like PersistWorkOrderType. Only a normal return from the
        /// interceptor lets the Post hook and TraceOut run.
        /// </summary>
        public override void PersistSolution(DBSession session, Solution o) {
			try {
				Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
				if(Observer != null) {
					Observer.PrePersistSolution(session, o); 
				}
				this._interceptor.PersistSolution(session, o);
				if(Observer != null) {
					Observer.PostPersistSolution(session, o);
				}            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
			} catch (BaseException) {
				throw;
			} catch(Exception e) {
                throw new HelpDeskException(e);
			}
		}

        /// <summary>
        /// This is the two-argument GetSolution. It calls the two-argument Observer and interceptor
        /// overloads, not the overload with the lock flag.
        /// </summary>
        public override Solution GetSolution(DBSession session, object id) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreGetSolution(session, id);			
                }
				Solution returnValue = this._interceptor.GetSolution(session, id);
                if (Observer != null) {
                    Observer.PostGetSolution(session, id);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}
        
        /// <summary>
        /// obtainLock is passed through to the hooks and the interceptor unchanged. Whether and how
        /// a lock is taken is decided entirely below this layer.
        /// </summary>
        public override Solution GetSolution(DBSession session, object id, bool obtainLock) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreGetSolution(session, id, obtainLock);			
                }
				// If the interceptor throws after acting on obtainLock, this envelope does nothing
				// to undo that. It only rethrows or wraps the exception.
				Solution returnValue = this._interceptor.GetSolution(session, id, obtainLock);
                if (Observer != null) {
                    Observer.PostGetSolution(session, id, obtainLock);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}

        /// <summary>
        /// This returns the info form by id. Convert(DBSession, SolutionInfo) turns such an info
        /// back into a Solution.
        /// </summary>
        public override SolutionInfo GetSolutionInfo(DBSession session, object id) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreGetSolutionInfo(session, id);			
                }
				SolutionInfo returnValue = this._interceptor.GetSolutionInfo(session, id);
                if (Observer != null) {
                    Observer.PostGetSolutionInfo(session, id);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}

        /// <summary>
        /// This is the second Convert overload, chosen for SolutionInfo arguments. Its observer
        /// calls resolve to the SolutionInfo overloads of PreConvert and PostConvert.
        /// </summary>
        public override Solution Convert(DBSession session, SolutionInfo info) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreConvert(session, info);			
                }
				Solution returnValue = this._interceptor.Convert(session, info);
                if (Observer != null) {
                    Observer.PostConvert(session, info);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}
        
        /// <summary>
        /// This returns the collection of solution infos, with session-only hooks.
        /// </summary>
        public override SolutionInfoCollection GetAllSolutionInfos(DBSession session) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreGetAllSolutionInfos(session);			
                }
				SolutionInfoCollection returnValue = this._interceptor.GetAllSolutionInfos(session);
                if (Observer != null) {
                    Observer.PostGetAllSolutionInfos(session);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}

        /// <summary>
        /// This returns the full Solution collection through the matching interceptor method.
        /// </summary>
        public override SolutionCollection GetAllSolutions(DBSession session) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreGetAllSolutions(session);			
                }
				SolutionCollection returnValue = this._interceptor.GetAllSolutions(session);
                if (Observer != null) {
                    Observer.PostGetAllSolutions(session);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}

        /// <summary>
        /// The bool comes straight from the interceptor and is not interpreted here. The Post hook
        /// runs whether it is true or false.
        /// </summary>
        public override bool LockSolution(DBSession session, Solution lockableObject) { 
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreLockSolution(session, lockableObject);			
                }
				// A false result is not turned into an exception. Only a thrown error stops the
				// Post hook and TraceOut.
				bool returnValue = this._interceptor.LockSolution(session, lockableObject);
                if (Observer != null) {
                    Observer.PostLockSolution(session, lockableObject);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}

        /// <summary>
        /// This is the unlock counterpart of LockSolution, with the same pass-through of the bool
        /// result.
        /// </summary>
        public override bool UnlockSolution(DBSession session, Solution lockableObject) { 
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreUnlockSolution(session, lockableObject);			
                }
				bool returnValue = this._interceptor.UnlockSolution(session, lockableObject);
                if (Observer != null) {
                    Observer.PostUnlockSolution(session, lockableObject);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}
        
        /// <summary>
        /// This uses the same create envelope as CreateSolution and CreateWorkOrderType, applied to
        /// service level agreements.
        /// </summary>
        public override ServiceLevelAgreement CreateServiceLevelAgreement(DBSession session, ServiceLevelAgreement o) {
			try {
				Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
				if(Observer != null) {
					Observer.PreCreateServiceLevelAgreement(session, o); 
				}
				ServiceLevelAgreement returnValue = this._interceptor.CreateServiceLevelAgreement(session, o);
				if(Observer != null) {
					Observer.PostCreateServiceLevelAgreement(session, o);
				}            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch(Exception e) {
                throw new HelpDeskException(e);
			}
		}
	
        /// <summary>
        /// This void persist behaves like PersistSolution: success is signalled only by a normal
        /// return.
        /// </summary>
        public override void PersistServiceLevelAgreement(DBSession session, ServiceLevelAgreement o) {
			try {
				Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
				if(Observer != null) {
					Observer.PrePersistServiceLevelAgreement(session, o); 
				}
				this._interceptor.PersistServiceLevelAgreement(session, o);
				if(Observer != null) {
					Observer.PostPersistServiceLevelAgreement(session, o);
				}            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
			} catch (BaseException) {
				throw;
			} catch(Exception e) {
                throw new HelpDeskException(e);
			}
		}
    
        /// <summary>
        /// This by-id lookup of a service level agreement uses the standard envelope. A null result
        /// is returned as is, after the Post hook has run.
        /// </summary>
        public override ServiceLevelAgreement GetServiceLevelAgreement(DBSession session, object id) {
		    try {
                Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
                if (Observer != null) {
                    Observer.PreGetServiceLevelAgreement(session, id);			
                }
				ServiceLevelAgreement returnValue = this._interceptor.GetServiceLevelAgreement(session, id);
                if (Observer != null) {
                    Observer.PostGetServiceLevelAgreement(session, id);						
                }            
				Log.TraceOut(ServiceLoggingCategory, stopwatch);
				return returnValue;
			} catch (BaseException) {
				throw;
			} catch (Exception e) {
                throw new HelpDeskException(e);
			}
		}
    }
}
