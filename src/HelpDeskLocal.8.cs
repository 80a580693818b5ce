/*
 * Wraps the help-desk note, note-category and work-order-asset operations of the HelpDesk contract
 * so that every call passes through tracing, optional observer hooks and one error policy before
 * it reaches the object held in _interceptor. In each method, Log.TraceIn starts a timing value,
 * the Observer's Pre hook sees the arguments, the call is forwarded to _interceptor through the
 * HelpDesk type, the Post hook sees the same arguments, and Log.TraceOut closes the timing.
 * Exceptions that are already BaseException pass up unchanged, and any other exception is wrapped
 * in HelpDeskException. The methods share only Observer, _interceptor and ServiceLoggingCategory
 * and keep no state between calls.
 */
using System;

using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.FileStorage;
using BrariVan.Core.Licensing;
using BrariVan.Core.Rules;
using BrariVan.Core.Security;
using BrariVan.Core.ServiceManagement;
using BrariVan.Core.SessionManagement;
using BrariVan.Core.SystemLog;
using BrariVan.Core.SystemHealth;
using BrariVan.Core.SystemNotification;
using BrariVan.Core.Localization;
using BrariVan.Business.Administration;
using BrariVan.Business.ChangeManagement;
using BrariVan.Business.Inventory;
using BrariVan.Business.HelpDesk;
using BrariVan.Utility.Filter;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
	public sealed partial class HelpDeskLocal : BrariVan.Business.HelpDesk.HelpDesk
	{
		#region Methods
		public override WorkOrderNote GetWorkOrderNote(DBSession session, object id)
		{
			// returnValue is declared outside the try so it can be returned after the block. The
			// compiler accepts the final return because both catch clauses end by throwing, so the
			// return is reached only after the assignment inside the try.
			WorkOrderNote returnValue;
			try
			{
				// The value from Log.TraceIn is kept so that Log.TraceOut can be handed the same
				// value at the end. The pair brackets one call of this method.
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				// Observer is optional. With no observer attached, both hooks are skipped and the
				// call still goes through. A Pre hook that throws stops the method before
				// _interceptor is reached.
				if (Observer != null) {
					Observer.PreGetWorkOrderNote(session, id);
				}
				// _interceptor does the real work. The cast to the HelpDesk base type lets this
				// line call its override of the same member. If _interceptor is not a HelpDesk,
				// the cast exception is thrown inside the try and ends up wrapped by the second
				// catch.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).GetWorkOrderNote(session, id);
				// The Post hook gets the same session and id but not returnValue. It runs only
				// when the forwarded call returned normally.
				if (Observer != null) {
					Observer.PostGetWorkOrderNote(session, id);
				}
				// This line is skipped whenever anything above throws, so a failed call leaves a
				// TraceIn with no matching TraceOut.
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				// A BaseException is rethrown with a bare throw, which keeps its type and stack
				// trace. Callers can still catch the specific framework exception instead of a
				// wrapper.
				throw;
			}
			catch (Exception ex)
			{
				// Anything not derived from BaseException is turned into a HelpDeskException built
				// from the caught exception. This covers a failing cast and a hook or delegate
				// that throws a plain runtime error, so callers see one exception family from this
				// service.
				throw new HelpDeskException(ex);
			}
			// Whatever _interceptor returned, including null, goes back to the caller. This layer
			// does not check or replace it.
			return returnValue;
		}
		// GetWorkOrderNote
		public override WorkOrderNoteCollection GetWorkOrderNotes(DBSession session, IdCollection ids)
		{
			WorkOrderNoteCollection returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					// ids is handed on exactly as received. This wrapper does not reject a null or
					// empty collection and does not remove duplicate ids, so how those cases
					// behave is decided by the observer and _interceptor.
					Observer.PreGetWorkOrderNotes(session, ids);
				}
				// The collection built by _interceptor is returned without being counted or
				// filtered. An empty result is passed back the same as a full one.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).GetWorkOrderNotes(session, ids);
				if (Observer != null) {
					Observer.PostGetWorkOrderNotes(session, ids);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				// The error policy is the same as GetWorkOrderNote's: framework exceptions pass
				// through untouched, and others are wrapped in HelpDeskException below.
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// GetWorkOrderNotes
		public override WorkOrderNoteCollection GetQueuedMessageNotes(DBSession session)
		{
			WorkOrderNoteCollection returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				// This operation takes no arguments besides the session, so the Pre and Post hooks
				// receive only the session to identify the call.
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					Observer.PreGetQueuedMessageNotes(session);
				}
				// The queued-message notes come back as a WorkOrderNoteCollection, the same
				// collection type GetWorkOrderNotes returns. Callers can handle both results
				// alike.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).GetQueuedMessageNotes(session);
				if (Observer != null) {
					Observer.PostGetQueuedMessageNotes(session);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// GetQueuedMessageNotes
		public override WorkOrderNoteCategory CreateWorkOrderNoteCategory(DBSession session, WorkOrderNoteCategory o)
		{
			WorkOrderNoteCategory returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					// The Pre hook receives o before _interceptor handles it, so an observer can
					// inspect the category that is about to be created.
					Observer.PreCreateWorkOrderNoteCategory(session, o);
				}
				// The created category is whatever _interceptor returns. The code does not assume
				// it is the same object as o.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).CreateWorkOrderNoteCategory(session, o);
				if (Observer != null) {
					// The Post hook is handed the original argument o, not returnValue. An
					// observer that needs the created result cannot get it from this hook.
					Observer.PostCreateWorkOrderNoteCategory(session, o);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// CreateWorkOrderNoteCategory
		public override void PersistWorkOrderNoteCategory(DBSession session, WorkOrderNoteCategory o)
		{
			// A void operation follows the same sequence without a result variable. Success is
			// signalled only by returning without an exception.
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					Observer.PrePersistWorkOrderNoteCategory(session, o);
				}
				((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).PersistWorkOrderNoteCategory(session, o);
				// The Post hook fires only after the persist call returned. An observer therefore
				// hears of saves that did not throw, and sees nothing for a failed save.
				if (Observer != null) {
					Observer.PostPersistWorkOrderNoteCategory(session, o);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				// A non-framework failure during the save reaches the caller as HelpDeskException.
				// A caller cannot tell from the type alone whether the hook or the save failed.
				throw new HelpDeskException(ex);
			}
		} // PersistWorkOrderNoteCategory
		public override WorkOrderNoteCategoryCollection GetAllWorkOrderNoteCategories(DBSession session)
		{
			WorkOrderNoteCategoryCollection returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					// This is a parameterless listing like GetQueuedMessageNotes, so the hooks see
					// only the session.
					Observer.PreGetAllWorkOrderNoteCategories(session);
				}
				// The full category list comes straight from _interceptor. No paging or filtering
				// is applied at this layer.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).GetAllWorkOrderNoteCategories(session);
				if (Observer != null) {
					Observer.PostGetAllWorkOrderNoteCategories(session);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// GetAllWorkOrderNoteCategories
		public override WorkOrderNoteCategory GetWorkOrderNoteCategory(DBSession session, object id)
		{
			WorkOrderNoteCategory returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					// id is typed object and passed through unchanged. Its expected type and the
					// handling of null or unknown ids belong to _interceptor.
					Observer.PreGetWorkOrderNoteCategory(session, id);
				}
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).GetWorkOrderNoteCategory(session, id);
				if (Observer != null) {
					Observer.PostGetWorkOrderNoteCategory(session, id);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// GetWorkOrderNoteCategory
		public override WorkOrderNoteCategory Convert(DBSession session, WorkOrderNoteCategoryInfo info)
		{
			WorkOrderNoteCategory returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					// PreConvert and PostConvert are overloaded like Convert itself. The overload
					// called is fixed at compile time by the static type of info, here
					// WorkOrderNoteCategoryInfo.
					Observer.PreConvert(session, info);
				}
				// The forwarded call is also bound to the WorkOrderNoteCategoryInfo overload. Each
				// of the four Convert wrappers in this file reaches a different Convert member on
				// _interceptor.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).Convert(session, info);
				if (Observer != null) {
					Observer.PostConvert(session, info);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// Convert
		public override WorkOrderNoteCategoryCollection FindWorkOrderNoteCategoriesByName(DBSession session, string desc)
		{
			WorkOrderNoteCategoryCollection returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				// desc is forwarded unchanged. A null or empty string is not rejected or trimmed
				// here, so how it matches names is up to _interceptor.
				if (Observer != null) {
					Observer.PreFindWorkOrderNoteCategoriesByName(session, desc);
				}
				// The matching categories are returned as a collection. When nothing matches, the
				// result is whatever _interceptor gives back, which this wrapper passes on without
				// a check.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).FindWorkOrderNoteCategoriesByName(session, desc);
				if (Observer != null) {
					Observer.PostFindWorkOrderNoteCategoriesByName(session, desc);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// FindWorkOrderNoteCategoriesByName
		public override WorkOrderNoteCategoryInfo GetWorkOrderNoteCategoryInfo(DBSession session, object id)
		{
			WorkOrderNoteCategoryInfo returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					Observer.PreGetWorkOrderNoteCategoryInfo(session, id);
				}
				// The call returns the Info form of a category rather than the category object.
				// The Convert overload above is the wrapper that turns such an Info into a
				// WorkOrderNoteCategory.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).GetWorkOrderNoteCategoryInfo(session, id);
				if (Observer != null) {
					Observer.PostGetWorkOrderNoteCategoryInfo(session, id);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// GetWorkOrderNoteCategoryInfo
		public override IssueDescriptionWorkOrderNoteCategoryCollection GetIssueDescriptionNoteCategories(DBSession session)
		{
			IssueDescriptionWorkOrderNoteCategoryCollection returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					Observer.PreGetIssueDescriptionNoteCategories(session);
				}
				// Issue-description categories have their own collection type, so this listing is
				// separate from GetAllWorkOrderNoteCategories and goes to a different member of
				// _interceptor.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).GetIssueDescriptionNoteCategories(session);
				if (Observer != null) {
					Observer.PostGetIssueDescriptionNoteCategories(session);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// GetIssueDescriptionNoteCategories
		public override IssueDescriptionWorkOrderNoteCategory Convert(DBSession session, IssueDescriptionWorkOrderNoteCategoryInfo info)
		{
			IssueDescriptionWorkOrderNoteCategory returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					// The hook names match the other Convert wrappers. An observer overload taking
					// IssueDescriptionWorkOrderNoteCategoryInfo is the only thing that tells this
					// conversion apart.
					Observer.PreConvert(session, info);
				}
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).Convert(session, info);
				if (Observer != null) {
					Observer.PostConvert(session, info);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// Convert
		public override IssueDescriptionWorkOrderNoteCategoryInfo GetIssueDescriptionNoteCategoryInfo(DBSession session, object id)
		{
			IssueDescriptionWorkOrderNoteCategoryInfo returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					Observer.PreGetIssueDescriptionNoteCategoryInfo(session, id);
				}
				// This returns the Info form for the issue-description category. The Convert
				// wrapper just above turns such an Info into the category object.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).GetIssueDescriptionNoteCategoryInfo(session, id);
				if (Observer != null) {
					Observer.PostGetIssueDescriptionNoteCategoryInfo(session, id);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// GetIssueDescriptionNoteCategoryInfo
		public override IssueDescriptionWorkOrderNoteCategory GetIssueDescriptionNoteCategory(DBSession session, object id)
		{
			IssueDescriptionWorkOrderNoteCategory returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					Observer.PreGetIssueDescriptionNoteCategory(session, id);
				}
				// The lookup goes through with the object-typed id as given. Any id validation
				// happens in _interceptor, not here.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).GetIssueDescriptionNoteCategory(session, id);
				if (Observer != null) {
					Observer.PostGetIssueDescriptionNoteCategory(session, id);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// GetIssueDescriptionNoteCategory
		public override IssueDescriptionWorkOrderNoteCategoryCollection FindIssueDescriptionWorkOrderNoteCategoriesByName(DBSession session, string desc)
		{
			IssueDescriptionWorkOrderNoteCategoryCollection returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					Observer.PreFindIssueDescriptionWorkOrderNoteCategoriesByName(session, desc);
				}
				// This is the issue-description counterpart of FindWorkOrderNoteCategoriesByName.
				// desc gets the same pass-through treatment, with no null or empty check.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).FindIssueDescriptionWorkOrderNoteCategoriesByName(session, desc);
				if (Observer != null) {
					Observer.PostFindIssueDescriptionWorkOrderNoteCategoriesByName(session, desc);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// FindIssueDescriptionWorkOrderNoteCategoriesByName
		public override void DeleteIssueDescriptionWorkOrderNoteCategory(DBSession session, IssueDescriptionWorkOrderNoteCategory o)
		{
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					// The Pre hook runs before the delete, so the observer still sees o as it was.
					// If the hook throws, _interceptor is never asked to delete.
					Observer.PreDeleteIssueDescriptionWorkOrderNoteCategory(session, o);
				}
				((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).DeleteIssueDescriptionWorkOrderNoteCategory(session, o);
				if (Observer != null) {
					// This hook is reached only when the delete returned without throwing. A
					// failed delete produces no Post notification.
					Observer.PostDeleteIssueDescriptionWorkOrderNoteCategory(session, o);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
		} // DeleteIssueDescriptionWorkOrderNoteCategory
		public override TechnicianWorkOrderNoteCategoryCollection GetTechnicianNoteCategories(DBSession session)
		{
			TechnicianWorkOrderNoteCategoryCollection returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					// The technician categories follow the same pattern as the issue-description
					// ones: a typed collection fetched with only the session.
					Observer.PreGetTechnicianNoteCategories(session);
				}
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).GetTechnicianNoteCategories(session);
				if (Observer != null) {
					Observer.PostGetTechnicianNoteCategories(session);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// GetTechnicianNoteCategories
		public override TechnicianWorkOrderNoteCategory Convert(DBSession session, TechnicianWorkOrderNoteCategoryInfo info)
		{
			TechnicianWorkOrderNoteCategory returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					Observer.PreConvert(session, info);
				}
				// This call binds to the TechnicianWorkOrderNoteCategoryInfo overload of Convert,
				// matching the PreConvert overload chosen two lines up.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).Convert(session, info);
				if (Observer != null) {
					Observer.PostConvert(session, info);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// Convert
		public override TechnicianWorkOrderNoteCategoryInfo GetTechnicianNoteCategoryInfo(DBSession session, object id)
		{
			TechnicianWorkOrderNoteCategoryInfo returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					Observer.PreGetTechnicianNoteCategoryInfo(session, id);
				}
				// The Info lookup for technician categories takes the id through unchanged. The
				// result, or null, is returned as is.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).GetTechnicianNoteCategoryInfo(session, id);
				if (Observer != null) {
					Observer.PostGetTechnicianNoteCategoryInfo(session, id);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// GetTechnicianNoteCategoryInfo
		public override TechnicianWorkOrderNoteCategory GetTechnicianNoteCategory(DBSession session, object id)
		{
			TechnicianWorkOrderNoteCategory returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					Observer.PreGetTechnicianNoteCategory(session, id);
				}
				// Any exception thrown from this lookup is sorted by the two catch clauses below,
				// as in every other wrapper here.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).GetTechnicianNoteCategory(session, id);
				if (Observer != null) {
					Observer.PostGetTechnicianNoteCategory(session, id);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// GetTechnicianNoteCategory
		public override TechnicianWorkOrderNoteCategoryCollection FindTechnicianWorkOrderNoteCategoriesByName(DBSession session, string desc)
		{
			TechnicianWorkOrderNoteCategoryCollection returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					Observer.PreFindTechnicianWorkOrderNoteCategoriesByName(session, desc);
				}
				// The technician name search forwards desc unchanged. Empty or null search text
				// reaches _interceptor as given.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).FindTechnicianWorkOrderNoteCategoriesByName(session, desc);
				if (Observer != null) {
					Observer.PostFindTechnicianWorkOrderNoteCategoriesByName(session, desc);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// FindTechnicianWorkOrderNoteCategoriesByName
		public override void DeleteTechnicianWorkOrderNoteCategory(DBSession session, TechnicianWorkOrderNoteCategory o)
		{
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					// As with the other deletes, a throwing Pre hook prevents the delete from
					// being attempted.
					Observer.PreDeleteTechnicianWorkOrderNoteCategory(session, o);
				}
				((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).DeleteTechnicianWorkOrderNoteCategory(session, o);
				if (Observer != null) {
					// The observer is told of the deletion only after _interceptor finished it
					// without an exception.
					Observer.PostDeleteTechnicianWorkOrderNoteCategory(session, o);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
		} // DeleteTechnicianWorkOrderNoteCategory
		public override ResolutionWorkOrderNoteCategoryCollection GetResolutionNoteCategories(DBSession session)
		{
			ResolutionWorkOrderNoteCategoryCollection returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					// The resolution categories are the third typed family next to
					// issue-description and technician. This listing also takes only the session.
					Observer.PreGetResolutionNoteCategories(session);
				}
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).GetResolutionNoteCategories(session);
				if (Observer != null) {
					Observer.PostGetResolutionNoteCategories(session);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// GetResolutionNoteCategories
		public override ResolutionWorkOrderNoteCategory Convert(DBSession session, ResolutionWorkOrderNoteCategoryInfo info)
		{
			ResolutionWorkOrderNoteCategory returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					Observer.PreConvert(session, info);
				}
				// This binds to the ResolutionWorkOrderNoteCategoryInfo overload. Changing the
				// parameter type of this wrapper would change which Convert and hook overloads are
				// called.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).Convert(session, info);
				if (Observer != null) {
					Observer.PostConvert(session, info);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// Convert
		public override ResolutionWorkOrderNoteCategoryInfo GetResolutionNoteCategoryInfo(DBSession session, object id)
		{
			ResolutionWorkOrderNoteCategoryInfo returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					Observer.PreGetResolutionNoteCategoryInfo(session, id);
				}
				// This Info lookup for resolution categories passes the id through as given, like
				// its technician and issue-description counterparts.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).GetResolutionNoteCategoryInfo(session, id);
				if (Observer != null) {
					Observer.PostGetResolutionNoteCategoryInfo(session, id);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// GetResolutionNoteCategoryInfo
		public override ResolutionWorkOrderNoteCategory GetResolutionNoteCategory(DBSession session, object id)
		{
			ResolutionWorkOrderNoteCategory returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					Observer.PreGetResolutionNoteCategory(session, id);
				}
				// The category returned by _interceptor goes back unchanged. Nothing here caches
				// it, so each call forwards again.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).GetResolutionNoteCategory(session, id);
				if (Observer != null) {
					Observer.PostGetResolutionNoteCategory(session, id);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// GetResolutionNoteCategory
		public override ResolutionWorkOrderNoteCategoryCollection FindResolutionWorkOrderNoteCategoriesByName(DBSession session, string desc)
		{
			ResolutionWorkOrderNoteCategoryCollection returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					Observer.PreFindResolutionWorkOrderNoteCategoriesByName(session, desc);
				}
				// The resolution name search forwards desc unchanged, so matching rules and empty
				// input are handled by _interceptor.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).FindResolutionWorkOrderNoteCategoriesByName(session, desc);
				if (Observer != null) {
					Observer.PostFindResolutionWorkOrderNoteCategoriesByName(session, desc);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			return returnValue;
		}
		// FindResolutionWorkOrderNoteCategoriesByName
		public override void DeleteResolutionWorkOrderNoteCategory(DBSession session, ResolutionWorkOrderNoteCategory o)
		{
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					// The Pre hook precedes the delete. An observer exception here stops the
					// delete and is wrapped unless it is a BaseException.
					Observer.PreDeleteResolutionWorkOrderNoteCategory(session, o);
				}
				((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).DeleteResolutionWorkOrderNoteCategory(session, o);
				if (Observer != null) {
					// The Post hook sees the same o that was passed in, after the delete has
					// returned normally.
					Observer.PostDeleteResolutionWorkOrderNoteCategory(session, o);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
		} // DeleteResolutionWorkOrderNoteCategory
		public override BrariVan.Core.BOM.HelpDesk.WorkOrderAssetInfo GetWorkOrderAssetInfo(DBSession session, object id)
		{
			// The type is written fully qualified as
			// BrariVan.Core.BOM.HelpDesk.WorkOrderAssetInfo, so the name resolves to that
			// namespace whatever the other using directives bring in.
			BrariVan.Core.BOM.HelpDesk.WorkOrderAssetInfo returnValue;
			try
			{
				Stopwatch loggingTimeSpan;
				loggingTimeSpan = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) {
					Observer.PreGetWorkOrderAssetInfo(session, id);
				}
				// The cast-and-forward step matches every other wrapper in this file. Only the
				// member name and the return type differ.
				returnValue = ((BrariVan.Business.HelpDesk.HelpDesk)_interceptor).GetWorkOrderAssetInfo(session, id);
				if (Observer != null) {
					Observer.PostGetWorkOrderAssetInfo(session, id);
				}
				Log.TraceOut(ServiceLoggingCategory, loggingTimeSpan);
			}
			catch (BaseException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
			// The asset info from _interceptor is returned as is. A null result is not turned into
			// an exception here.
			return returnValue;
		}
		#endregion
	}
	// HelpDeskLocal
}
// BrariVan.Business.HelpDesk.HelpDeskImpl
