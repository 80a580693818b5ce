/*
 * Exposes help desk operations on work order types, incidents, assignments, service level
 * agreements, previews and knowledge base search, with each public override handing its arguments
 * unchanged to the `_interceptor` field and returning its result. Every method follows the same
 * order: `Log.TraceIn`, the optional `Observer` pre-hook, the interceptor call, the post-hook,
 * then `Log.TraceOut`. `Observer`, `_interceptor`, `Log` and `ServiceLoggingCategory` are shared
 * by all the wrappers and are declared elsewhere in the class. Exceptions of the `BaseException`
 * family pass through untouched, and any other exception is wrapped in a `HelpDeskException`. On
 * any exception the post-hook and the trace-out are skipped.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Data;
using System.Collections;
using BrariVan.Utility.Filter;
using BrariVan.Utility.Encryption;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.SystemHealth;
using BrariVan.Core.DataAccess;
using BrariVan.Core.DAO;
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Core.FileStorage;
using BrariVan.Core.ServiceManagement;
using BrariVan.Core.SessionManagement;
using BrariVan.Core.SystemLog;
using BrariVan.Core.SystemNotification;
using BrariVan.Core.Licensing;
using BrariVan.Core.Rules;
using BrariVan.Core.Localization;
using BrariVan.Core.Search;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;
namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
	/// <summary>
	/// A local implementation of the HelpDesk service that handles its service operations.
	/// </summary>
	public sealed partial class HelpDeskLocal
		: HelpDesk
	{
		#region Public Methods

		/// <inheritdoc/>
		public override WorkOrderTypeInfoCollection GetAllParentWorkOrderTypeInfos(DBSession dbSession)
		{
			// Everything from the trace-in to the return sits inside this try, so an exception
			// thrown by the observer hooks is handled exactly like one thrown by the interceptor.
			try
			{
				// `TraceIn` runs before the pre-hook and `TraceOut` after the post-hook, so the
				// span between the two trace calls covers both observer hooks as well as the
				// interceptor work.
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				// `Observer` is optional, and with no observer the call goes straight to the
				// interceptor. A pre-hook that throws stops the operation before the interceptor
				// is reached.
				if (Observer != null) Observer.PreGetAllParentWorkOrderTypeInfos(dbSession);
				
				// All the real work is done by `_interceptor`. This method adds only tracing,
				// observer calls and exception wrapping around it.
				WorkOrderTypeInfoCollection output = _interceptor.GetAllParentWorkOrderTypeInfos(dbSession);

				// The post-hook gets the original arguments but not `output`, so an observer
				// cannot see or replace the collection being returned.
				if (Observer != null) Observer.PostGetAllParentWorkOrderTypeInfos(dbSession);
				
				// The trace-out is reached only on success. When anything above throws, control
				// jumps to a catch and no trace-out is written for this watch.
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
			}
			catch (BaseException)
			{
				// A plain `throw` keeps the original stack trace and avoids wrapping an exception
				// that already belongs to the `BaseException` family a second time.
				throw;
			}
			catch (Exception ex)
			{
				// Any other exception type becomes a `HelpDeskException` carrying the original, so
				// callers do not see the raw exception type from lower layers.
				throw new HelpDeskException(ex);
			}
		}

		/// <inheritdoc/>
		public override WorkOrderTypeInfoCollection GetAllWorkOrderSubTypeInfos(DBSession dbSession)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreGetAllWorkOrderSubTypeInfos(dbSession);
				
				// Sub-types come back in the same `WorkOrderTypeInfoCollection` type as parent
				// types and categories. The three lookups differ only in which interceptor and
				// observer members they call.
				WorkOrderTypeInfoCollection output = _interceptor.GetAllWorkOrderSubTypeInfos(dbSession);

				if (Observer != null) Observer.PostGetAllWorkOrderSubTypeInfos(dbSession);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception ex)
			{
				// Wrapped exactly like the parent-type lookup, so a failure in any of the three
				// type lookups reaches callers in the same form.
				throw new HelpDeskException(ex);
			}
		}

		/// <inheritdoc/>
		public override WorkOrderTypeInfoCollection GetAllWorkOrderCategoryInfos(DBSession dbSession)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				// Each wrapper calls matching `PreX` and `PostX` members on the observer type, so
				// adding an operation here also needs those two members for this code to compile.
				if (Observer != null) Observer.PreGetAllWorkOrderCategoryInfos(dbSession);
				
				WorkOrderTypeInfoCollection output = _interceptor.GetAllWorkOrderCategoryInfos(dbSession);

				if (Observer != null) Observer.PostGetAllWorkOrderCategoryInfos(dbSession);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override IdCollection GetParentIncidents(DBSession session, IdCollection workOrderIds)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreGetParentIncidents(session, workOrderIds);
				
				// `workOrderIds` is forwarded without any null or empty check. Whatever the
				// interceptor does with an empty collection is what the caller receives.
				IdCollection output = _interceptor.GetParentIncidents(session, workOrderIds);

				if (Observer != null) Observer.PostGetParentIncidents(session, workOrderIds);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override void DeleteServiceLevelAgreement(
			DBSession dbSession,
			ServiceLevelAgreement serviceLevelAgreement)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreDeleteServiceLevelAgreement(dbSession, serviceLevelAgreement);
				
				// As a void operation there is no output, so success is signalled only by no
				// exception reaching the caller.
				_interceptor.DeleteServiceLevelAgreement(dbSession, serviceLevelAgreement);

				// The post-hook runs only after the interceptor's delete call returned normally,
				// so reaching it means that call did not throw.
				if (Observer != null) Observer.PostDeleteServiceLevelAgreement(dbSession, serviceLevelAgreement);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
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

		/// <inheritdoc/>
		public override void HandleHealthItemStatusChanged(DBSession dbSession, HealthItem healthItem, HealthStatusType oldStatusType)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreHandleHealthItemStatusChanged(dbSession, healthItem, oldStatusType);
				
				// The previous status travels with the health item to both hooks and the
				// interceptor. This wrapper reads neither value.
				_interceptor.HandleHealthItemStatusChanged(dbSession, healthItem, oldStatusType);

				if (Observer != null) Observer.PostHandleHealthItemStatusChanged(dbSession, healthItem, oldStatusType);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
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

		/// <inheritdoc/>
		public override WorkOrderNoteInfo FindWorkOrderDescription(DBSession dbSession, int workOrderId)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreFindWorkOrderDescription(dbSession, workOrderId);
				
				// `workOrderId` is not range-checked here: zero or a negative id reaches the
				// interceptor as is, and a null result would be returned unchanged.
				WorkOrderNoteInfo output = _interceptor.FindWorkOrderDescription(dbSession, workOrderId);

				if (Observer != null) Observer.PostFindWorkOrderDescription(dbSession, workOrderId);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override WorkOrderNoteInfo FindLastWorkOrderNote(DBSession dbSession, int workOrderId)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreFindLastWorkOrderNote(dbSession, workOrderId);
				
				// Returns the same `WorkOrderNoteInfo` type as `FindWorkOrderDescription`. Apart
				// from the interceptor and observer members it calls, this wrapper is identical to
				// that one.
				WorkOrderNoteInfo output = _interceptor.FindLastWorkOrderNote(dbSession, workOrderId);

				if (Observer != null) Observer.PostFindLastWorkOrderNote(dbSession, workOrderId);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override bool VerifyOpenWorkOrderAction(DBSession dbSession, int workOrderId, out OpenWorkOrderFailureReason failureReason)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				// `failureReason` is an out parameter, so the pre-hook must assign it, and the
				// interceptor call below then overwrites that value.
				if (Observer != null) Observer.PreVerifyOpenWorkOrderAction(dbSession, workOrderId, out failureReason);
				
				// The interceptor's bool becomes the return value, and the interceptor also
				// assigns `failureReason`.
				bool output = _interceptor.VerifyOpenWorkOrderAction(dbSession, workOrderId, out failureReason);

				// Being an out argument again, `failureReason` is reassigned by the post-hook.
				// With an observer present the caller gets the post-hook's value rather than the
				// interceptor's, and with no observer the interceptor's value stands.
				if (Observer != null) Observer.PostVerifyOpenWorkOrderAction(dbSession, workOrderId, out failureReason);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception ex)
			{
				// Because of this wrapping, a failure during verification reaches the caller as a
				// `HelpDeskException` rather than as a false result with a reason.
				throw new HelpDeskException(ex);
			}
		}

		/// <inheritdoc/>
		public override string GetWorkOrderPreview(DBSession dbSession, int workOrderId)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreGetWorkOrderPreview(dbSession, workOrderId);
				
				// The preview string comes straight from the interceptor, with no formatting,
				// trimming or null replacement done here.
				string output = _interceptor.GetWorkOrderPreview(dbSession, workOrderId);

				if (Observer != null) Observer.PostGetWorkOrderPreview(dbSession, workOrderId);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override string GetSolutionPreview(DBSession dbSession, int solutionId)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreGetSolutionPreview(dbSession, solutionId);
				
				// Same shape as `GetWorkOrderPreview`, but keyed by `solutionId` and routed to the
				// solution members of the interceptor and observer.
				string output = _interceptor.GetSolutionPreview(dbSession, solutionId);

				if (Observer != null) Observer.PostGetSolutionPreview(dbSession, solutionId);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override KnowledgeBaseSearchHandler SearchKnowledgeBase2(DBSession session, string searchTerms)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				// `searchTerms` is passed exactly as given, with no trimming or empty check, so an
				// empty or null string reaches both the hook and the interceptor.
				if (Observer != null) Observer.PreSearchKnowledgeBase2(session, searchTerms);
				
				// The returned `KnowledgeBaseSearchHandler` is the type that
				// `GetKnowledgeBaseSearchResults2` takes, so a caller can hand it on to fetch the
				// results.
				KnowledgeBaseSearchHandler output = _interceptor.SearchKnowledgeBase2(session, searchTerms);

				if (Observer != null) Observer.PostSearchKnowledgeBase2(session, searchTerms);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override DataSet GetKnowledgeBaseSearchResults2(DBSession session, KnowledgeBaseSearchHandler searchHandler)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreGetKnowledgeBaseSearchResults2(session, searchHandler);
				
				// Results come back as an untyped `DataSet` whose tables and columns are set by
				// the interceptor, not by this wrapper.
				DataSet output = _interceptor.GetKnowledgeBaseSearchResults2(session, searchHandler);

				if (Observer != null) Observer.PostGetKnowledgeBaseSearchResults2(session, searchHandler);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override string GetEventPolicyAndSlaName(DBSession session, WorkOrder workOrder)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreGetEventPolicyAndSlaName(session, workOrder);
				
				// Takes the whole `WorkOrder` rather than an id, and hands that same argument to
				// both hooks and the interceptor.
				string output = _interceptor.GetEventPolicyAndSlaName(session, workOrder);

				if (Observer != null) Observer.PostGetEventPolicyAndSlaName(session, workOrder);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override void DeleteIncident(
			DBSession session,
			Incident o)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreDeleteIncident(session, o);
				
				// Deletion is delegated in full, and this wrapper does not call `LockIncident`
				// before deleting.
				_interceptor.DeleteIncident(session, o);

				if (Observer != null) Observer.PostDeleteIncident(session, o);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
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

		/// <inheritdoc/>
		public override Incident GetIncident(
			DBSession session,
			object id)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreGetIncident(session, id);
				
				// `id` is typed `object`, so its accepted forms are decided by the interceptor.
				// This overload calls the two-argument interceptor and observer members, not the
				// lock-taking ones.
				Incident output = _interceptor.GetIncident(session, id);

				if (Observer != null) Observer.PostGetIncident(session, id);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override Incident GetIncident(
			DBSession session,
			object id,
			bool obtainLock)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				// `obtainLock` reaches the three-argument `PreGetIncident` overload, so an
				// observer can tell this call apart from the two-argument `GetIncident`.
				if (Observer != null) Observer.PreGetIncident(session, id, obtainLock);
				
				// Whether a lock is actually taken is left to the interceptor, because the flag is
				// not inspected here.
				Incident output = _interceptor.GetIncident(session, id, obtainLock);

				if (Observer != null) Observer.PostGetIncident(session, id, obtainLock);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override bool LockIncident(
			DBSession session,
			Incident lockableObject)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreLockIncident(session, lockableObject);
				
				// The interceptor's bool is returned unchanged. A false result is not turned into
				// an exception, so callers must check it themselves.
				bool output = _interceptor.LockIncident(session, lockableObject);

				if (Observer != null) Observer.PostLockIncident(session, lockableObject);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override bool UnlockIncident(
			DBSession session,
			Incident lockableObject)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreUnlockIncident(session, lockableObject);
				
				// Mirrors `LockIncident` through the unlock members. The result bool is likewise
				// returned without inspection.
				bool output = _interceptor.UnlockIncident(session, lockableObject);

				if (Observer != null) Observer.PostUnlockIncident(session, lockableObject);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override Incident Convert(DBSession session, IncidentInfo info)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				// `PreConvert` and `PostConvert` are overloaded on the observer. The static type
				// `IncidentInfo` of `info` selects the incident overload, while the `Assignment`
				// `Convert` further down selects the `AssignmentInfo` one.
				if (Observer != null) Observer.PreConvert(session, info);
				
				Incident output = _interceptor.Convert(session, info);

				if (Observer != null) Observer.PostConvert(session, info);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override int GetAssignmentsCount(DBSession session, int incidentId)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreGetAssignmentsCount(session, incidentId);
				
				// No check is made on `incidentId`, so zero or negative ids are forwarded as is
				// and the count is whatever the interceptor returns.
				int output = _interceptor.GetAssignmentsCount(session, incidentId);

				if (Observer != null) Observer.PostGetAssignmentsCount(session, incidentId);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override int GetOpenAssignmentsCount(DBSession session, int incidentId)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreGetOpenAssignmentsCount(session, incidentId);

				// Goes through its own interceptor member rather than counting the result of
				// `FindOpenAssignments`, and this wrapper shares no cached result between the two.
				int output = _interceptor.GetOpenAssignmentsCount(session, incidentId);

				if (Observer != null) Observer.PostGetOpenAssignmentsCount(session, incidentId);

				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override AssignmentCollection FindOpenAssignments(DBSession session, int incidentId)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreFindOpenAssignments(session, incidentId);
				
				// Takes the same `incidentId` as `GetOpenAssignmentsCount`, but returns the
				// `AssignmentCollection` itself instead of a number.
				AssignmentCollection output = _interceptor.FindOpenAssignments(session, incidentId);

				if (Observer != null) Observer.PostFindOpenAssignments(session, incidentId);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override IList FindAssignmentSummaries(DBSession session, int parentId)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreFindAssignmentSummaries(session, parentId);
				
				// The return type is a non-generic `IList`, so its item type is not fixed by the
				// signature. `parentId` is forwarded unchanged to both hooks and the interceptor.
				IList output = _interceptor.FindAssignmentSummaries(session, parentId);

				if (Observer != null) Observer.PostFindAssignmentSummaries(session, parentId);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override void DeleteAssignment(
			DBSession session,
			Assignment o)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreDeleteAssignment(session, o);
				
				// A void delete of a single `Assignment`, so, like `DeleteIncident`, success is
				// known only from no exception reaching the caller.
				_interceptor.DeleteAssignment(session, o);

				if (Observer != null) Observer.PostDeleteAssignment(session, o);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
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

		/// <inheritdoc/>
		public override Assignment GetAssignment(
			DBSession session,
			object id)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreGetAssignment(session, id);
				
				// This two-argument overload calls the two-argument interceptor and observer
				// members. The `obtainLock` overload below uses the three-argument ones.
				Assignment output = _interceptor.GetAssignment(session, id);

				if (Observer != null) Observer.PostGetAssignment(session, id);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override Assignment GetAssignment(
			DBSession session,
			object id,
			bool obtainLock)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreGetAssignment(session, id, obtainLock);
				
				// `obtainLock` is forwarded unchanged. This wrapper keeps no record of which
				// assignments were requested with a lock.
				Assignment output = _interceptor.GetAssignment(session, id, obtainLock);

				if (Observer != null) Observer.PostGetAssignment(session, id, obtainLock);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override bool LockAssignment(
			DBSession session,
			Assignment lockableObject)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreLockAssignment(session, lockableObject);
				
				// The lock result is returned as is, with a false value not raised as an
				// exception.
				bool output = _interceptor.LockAssignment(session, lockableObject);

				if (Observer != null) Observer.PostLockAssignment(session, lockableObject);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override AssignmentInfo GetAssignmentInfo(
			DBSession session,
			object id)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreGetAssignmentInfo(session, id);
				
				// Returns the `AssignmentInfo` form, which `Convert(DBSession, AssignmentInfo)`
				// below takes to build an `Assignment`.
				AssignmentInfo output = _interceptor.GetAssignmentInfo(session, id);

				if (Observer != null) Observer.PostGetAssignmentInfo(session, id);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override bool UnlockAssignment(
			DBSession session,
			Assignment lockableObject)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreUnlockAssignment(session, lockableObject);
				
				// Mirrors `LockAssignment` through the unlock members, returning the interceptor's
				// bool without inspecting it.
				bool output = _interceptor.UnlockAssignment(session, lockableObject);

				if (Observer != null) Observer.PostUnlockAssignment(session, lockableObject);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override Assignment Convert(DBSession session, AssignmentInfo info)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				// Overload resolution on the observer picks the `AssignmentInfo` forms of
				// `PreConvert` and `PostConvert` here, because `info` is statically an
				// `AssignmentInfo`.
				if (Observer != null) Observer.PreConvert(session, info);
				
				Assignment output = _interceptor.Convert(session, info);

				if (Observer != null) Observer.PostConvert(session, info);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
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

		/// <inheritdoc/>
		public override AssignmentCollection FindAllAssignments(DBSession session, int incidentId)
		{
			try
			{
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreFindAllAssignments(session, incidentId);
				
				// Both this method and `FindOpenAssignments` return an `AssignmentCollection` for
				// an incident id, but each calls its own interceptor member.
				AssignmentCollection output = _interceptor.FindAllAssignments(session, incidentId);

				if (Observer != null) Observer.PostFindAllAssignments(session, incidentId);
				
				Log.TraceOut(ServiceLoggingCategory, watch);
				return output;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception ex)
			{
				// As in every wrapper above, only exceptions outside the `BaseException` family
				// are wrapped, so a `BaseException` raised while listing assignments reaches the
				// caller unchanged.
				throw new HelpDeskException(ex);
			}
		}

		#endregion
	}
}
