/*
 * Wraps each help-desk call for assignment lookups, incident templates, assignment templates and
 * work orders in the same envelope, and `_interceptor` produces every result. Each method gets a
 * Stopwatch from `Log.TraceIn`, calls the matching Pre hook on `Observer` if one is set, and
 * passes its arguments unchanged to the interceptor method of the same name. It then calls the
 * matching Post hook, hands the Stopwatch to `Log.TraceOut` and returns the interceptor's value
 * untouched. Exceptions derived from `BaseException` pass through as thrown, and any other
 * exception is wrapped in a `HelpDeskException`, including one from a hook or from `TraceIn`. The
 * methods share only `Observer`, `_interceptor` and `ServiceLoggingCategory`, and none keeps data
 * between calls.
 */
using System;
using System.Collections;
using BrariVan.Business.Administration.Admin;
using BrariVan.Business.HelpDesk.Util;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Security;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;
using BrariVan.Business.HelpDesk;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
	public sealed partial class HelpDeskLocal : BrariVan.Business.HelpDesk.HelpDesk {

		#region ChangeManager
		
		/// <summary>
		/// Returns the assignment infos the interceptor finds for `incidentId`. The id is passed on
		/// without a range check, so the interceptor alone decides what zero or a negative id
		/// yields.
		/// </summary>
		public override AssignmentInfoCollection FindAllAssignmentInfos(DBSession session, int incidentId)
		{
			try
			{
				// `TraceIn` runs inside the try, so a failure while opening the trace is converted
				// by the catch blocks like any other. The Stopwatch it returns is the one that
				// must reach `TraceOut` on this same path.
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				// `Observer` is optional: when it is null, the call goes straight to the
				// interceptor and no hooks fire. The field is read again before the Post hook
				// rather than held in a local.
				if (Observer != null)
				{
					// The Pre hook runs before any work. If it throws, the interceptor is never
					// reached and the exception leaves through the catch blocks below.
					Observer.PreFindAllAssignmentInfos(session, incidentId);
				}

				// The reference the interceptor returns is the one the caller gets, null included;
				// nothing here checks or filters it.
				AssignmentInfoCollection retVal = _interceptor.FindAllAssignmentInfos(session, incidentId);
				
				if (Observer != null)
				{
					// The Post hook gets the original arguments, not `retVal`, so an observer can
					// neither see nor replace the result. It is skipped whenever the interceptor
					// throws.
					Observer.PostFindAllAssignmentInfos(session, incidentId);
				}
				// `TraceOut` is reached only on the success path. When any earlier step throws,
				// the trace opened by `TraceIn` gets no matching `TraceOut` call.
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				// A bare throw rethrows `BaseException` subclasses with their original stack
				// trace, so domain errors reach the caller unwrapped. This clause must stay above
				// `catch (Exception)`, because C# rejects a catch for a derived type placed after
				// its base.
				throw;
			}
			catch (Exception exception)
			{
				// Any other exception becomes a `HelpDeskException` built from the original. For
				// example, an `InvalidCastException` raised by the interceptor or by a hook
				// reaches the caller as a `HelpDeskException`.
				throw new HelpDeskException(exception);
			}
		}


		#endregion ChangeManager


		#region IncidentTemplate

		/// <summary>
		/// Returns the object the interceptor hands back, not `o` itself. Both hooks receive `o`,
		/// never the returned template.
		/// </summary>
		public override IncidentTemplate CreateIncidentTemplate(DBSession session, IncidentTemplate o)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreCreateIncidentTemplate(session, o);
				}

				// Whatever the interceptor builds from `o` is what this method returns, so a
				// caller that keeps using `o` does not see it.
				IncidentTemplate retVal = _interceptor.CreateIncidentTemplate(session, o);
				
				if (Observer != null)
				{
					Observer.PostCreateIncidentTemplate(session, o);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Returns nothing, so success shows only as the absence of an exception. The Post hook
		/// firing means the interceptor call completed.
		/// </summary>
		public override void PersistIncidentTemplate(DBSession session, IncidentTemplate o)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PrePersistIncidentTemplate(session, o);
				}

				// Any change to `o` happens inside the interceptor call; this wrapper never
				// touches the template.
				_interceptor.PersistIncidentTemplate(session, o);
				
				if (Observer != null)
				{
					Observer.PostPersistIncidentTemplate(session, o);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// The delete hooks receive the template object rather than an id, so the observer sees the
		/// object exactly as the caller passed it.
		/// </summary>
		public override void DeleteIncidentTemplate(DBSession session, IncidentTemplate o)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreDeleteIncidentTemplate(session, o);
				}

				// If deletion fails, the Post hook below is skipped, so observers are told of a
				// delete only after the interceptor returns normally.
				_interceptor.DeleteIncidentTemplate(session, o);
				
				if (Observer != null)
				{
					Observer.PostDeleteIncidentTemplate(session, o);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Fetches by an untyped id object that is forwarded as given, so the id types accepted are
		/// whatever the interceptor accepts. This overload calls the interceptor's two-argument
		/// form, not the `obtainLock` form with false.
		/// </summary>
		public override IncidentTemplate GetIncidentTemplate(DBSession session, object id)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreGetIncidentTemplate(session,  id);
				}

				IncidentTemplate retVal = _interceptor.GetIncidentTemplate(session, id);
				
				if (Observer != null)
				{
					Observer.PostGetIncidentTemplate(session,  id);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Sends `obtainLock` to both hooks and to the interceptor, so observers can tell a locking
		/// read from a plain one. The extra bool argument also selects the three-argument hook
		/// overloads.
		/// </summary>
		public override IncidentTemplate GetIncidentTemplate(DBSession session, object id, bool obtainLock)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreGetIncidentTemplate(session,  id,  obtainLock);
				}

				// Whether a lock is taken, and on which session, is decided entirely by the
				// interceptor; this wrapper only passes the flag along.
				IncidentTemplate retVal = _interceptor.GetIncidentTemplate(session, id, obtainLock);
				
				if (Observer != null)
				{
					Observer.PostGetIncidentTemplate(session,  id,  obtainLock);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}



		/// <summary>
		/// Returns the Info form of a template for one id, going through the same envelope as
		/// `GetIncidentTemplate` but with its own hook pair.
		/// </summary>
		public override IncidentTemplateInfo GetIncidentTemplateInfo(DBSession session, object id)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreGetIncidentTemplateInfo(session, id);
				}

				IncidentTemplateInfo retVal = _interceptor.GetIncidentTemplateInfo(session, id);
				
				if (Observer != null)
				{
					Observer.PostGetIncidentTemplateInfo(session, id);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}


		/// <summary>
		/// The bool from the interceptor is returned unchanged. The Post hook runs whether it is
		/// true or false, so being called does not tell an observer that the lock was taken.
		/// </summary>
		public override bool LockIncidentTemplate(DBSession session, IncidentTemplate lockableObject)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreLockIncidentTemplate(session, lockableObject);
				}

				// A false result here is a normal return, not an exception, so callers must check
				// it themselves.
				bool retVal = _interceptor.LockIncidentTemplate(session, lockableObject);
				
				if (Observer != null)
				{
					Observer.PostLockIncidentTemplate(session, lockableObject);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Mirrors `LockIncidentTemplate`. Pairing a successful lock with this call on the same
		/// object is left to the caller, because nothing here records which locks are held.
		/// </summary>
		public override bool UnlockIncidentTemplate(DBSession session, IncidentTemplate lockableObject)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreUnlockIncidentTemplate(session, lockableObject);
				}

				bool retVal = _interceptor.UnlockIncidentTemplate(session, lockableObject);
				
				if (Observer != null)
				{
					Observer.PostUnlockIncidentTemplate(session, lockableObject);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Turns an `IncidentTemplateInfo` into a full `IncidentTemplate`. `ConvertTemplate` is
		/// overloaded on the info type, and the compiler picks this overload, with the matching
		/// hook and interceptor overloads, from the argument's static type.
		/// </summary>
		public override IncidentTemplate ConvertTemplate(DBSession session, IncidentTemplateInfo info)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					// Resolves to the `IncidentTemplateInfo` overload of `PreConvertTemplate`
					// because `info` is declared with that type here.
					Observer.PreConvertTemplate(session, info);
				}

				IncidentTemplate retVal = _interceptor.ConvertTemplate(session, info);
				
				if (Observer != null)
				{
					Observer.PostConvertTemplate(session, info);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Takes only the session, so the hooks receive nothing but the session. Whatever
		/// collection the interceptor returns, empty or not, is passed straight back.
		/// </summary>
		public override IncidentTemplateCollection GetAllIncidentTemplates(DBSession session)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreGetAllIncidentTemplates(session);
				}

				IncidentTemplateCollection retVal = _interceptor.GetAllIncidentTemplates(session);
				
				if (Observer != null)
				{
					Observer.PostGetAllIncidentTemplates(session);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Same envelope as `GetAllIncidentTemplates`, but it yields the Info collection through
		/// its own interceptor call and hook pair.
		/// </summary>
		public override IncidentTemplateInfoCollection GetAllIncidentTemplateInfos(DBSession session)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreGetAllIncidentTemplateInfos(session);
				}

				IncidentTemplateInfoCollection retVal = _interceptor.GetAllIncidentTemplateInfos(session);
				
				if (Observer != null)
				{
					Observer.PostGetAllIncidentTemplateInfos(session);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}
		#endregion IncidentTemplate


		#region AssignmentTemplate

		/// <summary>
		/// Works like `CreateIncidentTemplate` for assignment templates: the caller gets the
		/// interceptor's returned object, and both hooks get `o`.
		/// </summary>
		public override AssignmentTemplate CreateAssignmentTemplate(DBSession session, AssignmentTemplate o)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreCreateAssignmentTemplate(session, o);
				}

				AssignmentTemplate retVal = _interceptor.CreateAssignmentTemplate(session, o);
				
				if (Observer != null)
				{
					Observer.PostCreateAssignmentTemplate(session, o);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Saves `o` through the interceptor with no return value. A `BaseException` from the save
		/// reaches the caller as thrown.
		/// </summary>
		public override void PersistAssignmentTemplate(DBSession session, AssignmentTemplate o)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PrePersistAssignmentTemplate(session, o);
				}

				_interceptor.PersistAssignmentTemplate(session, o);
				
				if (Observer != null)
				{
					Observer.PostPersistAssignmentTemplate(session, o);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Deletes through the interceptor. As in the other void methods, the last step on success
		/// is `TraceOut`.
		/// </summary>
		public override void DeleteAssignmentTemplate(DBSession session, AssignmentTemplate o)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreDeleteAssignmentTemplate(session, o);
				}

				_interceptor.DeleteAssignmentTemplate(session, o);
				
				if (Observer != null)
				{
					Observer.PostDeleteAssignmentTemplate(session, o);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Untyped id lookup. It calls the interceptor's two-argument overload, so any lock
		/// handling there is separate from the `obtainLock` overload below.
		/// </summary>
		public override AssignmentTemplate GetAssignmentTemplate(DBSession session, object id)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreGetAssignmentTemplate(session,  id);
				}

				AssignmentTemplate retVal = _interceptor.GetAssignmentTemplate(session, id);
				
				if (Observer != null)
				{
					Observer.PostGetAssignmentTemplate(session,  id);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Passes `obtainLock` unchanged to the three-argument hooks and to the interceptor,
		/// keeping locking reads distinct for observers.
		/// </summary>
		public override AssignmentTemplate GetAssignmentTemplate(DBSession session, object id, bool obtainLock)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreGetAssignmentTemplate(session,  id,  obtainLock);
				}

				AssignmentTemplate retVal = _interceptor.GetAssignmentTemplate(session, id, obtainLock);
				
				if (Observer != null)
				{
					Observer.PostGetAssignmentTemplate(session,  id,  obtainLock);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}


		/// <summary>
		/// Returns the interceptor's lock result as is. A false is not turned into an exception, so
		/// callers must check it.
		/// </summary>
		public override bool LockAssignmentTemplate(DBSession session, AssignmentTemplate lockableObject)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreLockAssignmentTemplate(session, lockableObject);
				}

				bool retVal = _interceptor.LockAssignmentTemplate(session, lockableObject);
				
				if (Observer != null)
				{
					Observer.PostLockAssignmentTemplate(session, lockableObject);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Releases through the interceptor and returns its bool. The Post hook fires for both true
		/// and false.
		/// </summary>
		public override bool UnlockAssignmentTemplate(DBSession session, AssignmentTemplate lockableObject)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreUnlockAssignmentTemplate(session, lockableObject);
				}

				bool retVal = _interceptor.UnlockAssignmentTemplate(session, lockableObject);
				
				if (Observer != null)
				{
					Observer.PostUnlockAssignmentTemplate(session, lockableObject);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Overload of `ConvertTemplate` for `AssignmentTemplateInfo`. Because `info` has that
		/// static type, the assignment-template overloads of the hooks and interceptor are the ones
		/// called.
		/// </summary>
		public override AssignmentTemplate ConvertTemplate(DBSession session, AssignmentTemplateInfo info)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					// Picks the `AssignmentTemplateInfo` overload of `PreConvertTemplate`; passing
					// the same object typed as a base class would change which overload is bound.
					Observer.PreConvertTemplate(session, info);
				}

				AssignmentTemplate retVal = _interceptor.ConvertTemplate(session, info);
				
				if (Observer != null)
				{
					Observer.PostConvertTemplate(session, info);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Returns every assignment template the interceptor supplies, with no filtering by
		/// incident template; `FindAllAssignmentTemplates` is the filtered form.
		/// </summary>
		public override AssignmentTemplateCollection GetAllAssignmentTemplates(DBSession session)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreGetAllAssignmentTemplates(session);
				}

				AssignmentTemplateCollection retVal = _interceptor.GetAllAssignmentTemplates(session);
				
				if (Observer != null)
				{
					Observer.PostGetAllAssignmentTemplates(session);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Same envelope as `GetAllAssignmentTemplates`, but it returns the lighter Info
		/// collection.
		/// </summary>
		public override AssignmentTemplateInfoCollection GetAllAssignmentTemplateInfos(DBSession session)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreGetAllAssignmentTemplateInfos(session);
				}

				AssignmentTemplateInfoCollection retVal = _interceptor.GetAllAssignmentTemplateInfos(session);
				
				if (Observer != null)
				{
					Observer.PostGetAllAssignmentTemplateInfos(session);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Narrows assignment templates to one incident template id. The hooks receive that id
		/// rather than the result, and the id is not checked here.
		/// </summary>
		public override AssignmentTemplateCollection FindAllAssignmentTemplates(DBSession session, int incidentTemplateId)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreFindAllAssignmentTemplates(session, incidentTemplateId);
				}

				// The collection comes straight from the interceptor; an id with no matches yields
				// whatever the interceptor returns for that case.
				AssignmentTemplateCollection retVal = _interceptor.FindAllAssignmentTemplates(session, incidentTemplateId);
				
				if (Observer != null)
				{
					Observer.PostFindAllAssignmentTemplates(session, incidentTemplateId);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Returns the interceptor's count unchanged, with no clamping or caching.
		/// </summary>
		public override int GetAssignmentTemplateCount(DBSession session, int incidentTemplateId)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreGetAssignmentTemplateCount(session, incidentTemplateId);
				}

				int retVal = _interceptor.GetAssignmentTemplateCount(session, incidentTemplateId);
				
				if (Observer != null)
				{
					Observer.PostGetAssignmentTemplateCount(session, incidentTemplateId);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Same shape as `GetAssignmentTemplateCount`, but it calls the interceptor's open-only
		/// count. Reading both counts therefore takes two separate interceptor calls.
		/// </summary>
		public override int GetOpenAssignmentTemplateCount(DBSession session, int incidentTemplateId)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreGetOpenAssignmentTemplateCount(session, incidentTemplateId);
				}

				int retVal = _interceptor.GetOpenAssignmentTemplateCount(session, incidentTemplateId);
				
				if (Observer != null)
				{
					Observer.PostGetOpenAssignmentTemplateCount(session, incidentTemplateId);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}
		#endregion AssignmentTemplate

		#region Work Order

		/// <summary>
		/// The fully qualified `DBSession` here names the same `BrariVan.Core.DataAccess` type
		/// imported above, so this signature matches the other methods.
		/// </summary>
		public override WorkOrderInfo GetWorkOrderInfo(BrariVan.Core.DataAccess.DBSession session, object id)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreGetWorkOrderInfo(session, id);
				}

				// The returned `WorkOrderInfo` is the interceptor's object, null included, and the
				// hooks never see it.
				WorkOrderInfo retVal = _interceptor.GetWorkOrderInfo(session, id);
				
				if (Observer != null)
				{
					Observer.PostGetWorkOrderInfo(session, id);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Batch lookup: the whole `IdCollection` goes to both hooks and to the interceptor in one
		/// call. An empty collection still passes through the full envelope.
		/// </summary>
		public override WorkOrderInfoCollection GetWorkOrderInfos(DBSession session, IdCollection ids)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreGetWorkOrderInfos(session, ids);
				}

				WorkOrderInfoCollection retVal = _interceptor.GetWorkOrderInfos(session, ids);
				
				if (Observer != null)
				{
					Observer.PostGetWorkOrderInfos(session, ids);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Named `Convert` rather than `ConvertTemplate`, with `PreConvert` and `PostConvert` as
		/// its hooks. The `WorkOrderInfo` argument type selects those hook overloads.
		/// </summary>
		public override WorkOrder Convert(DBSession session, WorkOrderInfo info)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreConvert(session, info);
				}

				WorkOrder retVal = _interceptor.Convert(session, info);
				
				if (Observer != null)
				{
					Observer.PostConvert(session, info);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Takes a lock on a work order through the interceptor and returns its bool unchanged. A
		/// refused lock is a false return, not an exception.
		/// </summary>
		public override bool LockWorkOrder(DBSession session, WorkOrder lockableObject)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreLockWorkOrder(session, lockableObject);
				}

				bool retVal = _interceptor.LockWorkOrder(session, lockableObject);
				
				if (Observer != null)
				{
					Observer.PostLockWorkOrder(session, lockableObject);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}

		/// <summary>
		/// Releases a work-order lock. As with the template unlocks, nothing here checks that this
		/// caller holds the lock.
		/// </summary>
		public override bool UnlockWorkOrder(DBSession session, WorkOrder lockableObject)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreUnlockWorkOrder(session, lockableObject);
				}

				bool retVal = _interceptor.UnlockWorkOrder(session, lockableObject);
				
				if (Observer != null)
				{
					Observer.PostUnlockWorkOrder(session, lockableObject);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}
		#endregion Work Order

		#region Bullet

		/// <summary>
		/// Returns a non-generic `IList` from `System.Collections`, so callers must cast the
		/// elements. The interceptor alone decides what the items are and how they relate to `ids`.
		/// </summary>
		public override IList GetAssignmentsForIncidentList(DBSession session, IdCollection ids)
		{
			try
			{
				Stopwatch timer = BrariVan.Utility.Common.Logging.Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null)
				{
					Observer.PreGetAssignmentsForIncidentList(session, ids);
				}

				// The list is passed back as the interceptor built it. The Post hook receives
				// `ids` again, not the list.
				IList retVal = _interceptor.GetAssignmentsForIncidentList(session, ids);
				
				if (Observer != null)
				{
					Observer.PostGetAssignmentsForIncidentList(session, ids);
				}
				BrariVan.Utility.Common.Logging.Log.TraceOut(ServiceLoggingCategory, timer);
				return retVal;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new HelpDeskException(exception);
			}
		}
		#endregion Bullet
	}
}
