/*
 * Forwards each help desk operation in this part of the class to the _interceptor object, wrapping
 * every call in the same envelope. Each method starts a trace with Log.TraceIn, lets Observer,
 * when it is set, see the arguments before and after the forwarded call, ends the trace with
 * Log.TraceOut and returns whatever _interceptor produced. Exceptions that are already
 * BaseException are rethrown unchanged, and any other exception is wrapped in a HelpDeskException,
 * so callers see only those two kinds. For out results the Pre hook must assign them, _interceptor
 * then assigns them again, and the Post hook receives them by ref and may replace them before the
 * method returns.
 */
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.ChangeManagement;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.DataAccess;
using BrariVan.Core.FileStorage;
using BrariVan.Core.DAO;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;
using BrariVan.Framework.ErrorHandling;
using System;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Notification;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl {
	/// <summary> 
	/// HelpDeskLocal class deriving from HelpDesk.
	/// <seealso cref="HelpDesk"/> for details.
	/// </summary>
	public sealed partial class HelpDeskLocal : HelpDesk {
 
		/// <summary><seealso cref="HelpDesk.EnumerateTopicsChildren"/> for details.</summary>
		public override bool EnumerateTopicsChildren(DBSession dbSession, KnowledgeBaseType topic, out IdCollection topics, out IdCollection solutions) {
			// The try covers the whole body, including the trace and observer calls, so an
			// exception thrown by Log or Observer goes through the same two catches as one thrown
			// by _interceptor.
			try {
				// The watch started here is handed to TraceOut below. TraceOut is reached only
				// when every earlier step returns normally, so a call that throws leaves this
				// watch without a matching TraceOut.
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				// Because topics and solutions are out parameters, C# requires the Pre hook to
				// assign both. Whatever it assigns is discarded, since _interceptor must assign
				// both again on the next line.
				if (Observer != null) Observer.PreEnumerateTopicsChildren(dbSession, topic, out topics, out solutions);
				// The result is held in a local so that the Post hook and TraceOut can run before
				// it is returned.
				bool result = _interceptor.EnumerateTopicsChildren(dbSession, topic, out topics, out solutions);
				// Post receives both collections by ref, so an observer can replace either one
				// after _interceptor has filled it. The caller then gets the observer's
				// collections together with the bool _interceptor returned.
				if (Observer != null) Observer.PostEnumerateTopicsChildren(dbSession, topic, ref topics, ref solutions);
				Log.TraceOut(ServiceLoggingCategory, watch);
				return result;
			} catch (BaseException) {
				// A bare throw keeps the original stack trace. This catch has to come before the
				// System.Exception catch, because C# rejects a general catch placed ahead of a
				// more specific one.
				throw;
			} catch (System.Exception ex) {
				// Any exception not derived from BaseException, whether from Log, Observer or
				// _interceptor, is wrapped, with the original passed to the HelpDeskException
				// constructor.
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.SetSolutionStateForTopic"/> for details.</summary>
		public override bool SetSolutionStateForTopic(DBSession dbSession, int topicId, SolutionStateType solutionStateType) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				// Pre and Post receive only the three inputs. Neither hook sees the bool
				// _interceptor returns, so an observer cannot change the result here.
				if (Observer != null) Observer.PreSetSolutionStateForTopic(dbSession, topicId, solutionStateType);
				bool result = _interceptor.SetSolutionStateForTopic(dbSession, topicId, solutionStateType);
				// Post runs only when _interceptor returned without throwing, so its call implies
				// the state change completed.
				if (Observer != null) Observer.PostSetSolutionStateForTopic(dbSession, topicId, solutionStateType);
				Log.TraceOut(ServiceLoggingCategory, watch);
				return result;
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.SetSolutionState"/> for details.</summary>
		public override void SetSolutionState(DBSession dbSession, int solutionId, SolutionStateType solutionStateType) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreSetSolutionState(dbSession, solutionId, solutionStateType);
				// There is no result to hold, so after the Post hook and TraceOut the method
				// simply ends.
				_interceptor.SetSolutionState(dbSession, solutionId, solutionStateType);
				if (Observer != null) Observer.PostSetSolutionState(dbSession, solutionId, solutionStateType);
				Log.TraceOut(ServiceLoggingCategory, watch);
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.SendRequestorManualEmail"/> for details.</summary>
		public override void SendRequestorManualEmail(DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreSendRequestorManualEmail(dbSession, workOrder, requestForChange);
				// The same workOrder and requestForChange arguments reach Pre, _interceptor and
				// Post, always in that order.
				_interceptor.SendRequestorManualEmail(dbSession, workOrder, requestForChange);
				if (Observer != null) Observer.PostSendRequestorManualEmail(dbSession, workOrder, requestForChange);
				Log.TraceOut(ServiceLoggingCategory, watch);
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.SendTechnicianManualEmail"/> for details.</summary>
		public override void SendTechnicianManualEmail(DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreSendTechnicianManualEmail(dbSession, workOrder, requestForChange);
				// Same envelope as the requestor variant: Pre runs before the send is forwarded
				// and Post only after it returns.
				_interceptor.SendTechnicianManualEmail(dbSession, workOrder, requestForChange);
				if (Observer != null) Observer.PostSendTechnicianManualEmail(dbSession, workOrder, requestForChange);
				Log.TraceOut(ServiceLoggingCategory, watch);
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.SendTechnicianManualTextMessage"/> for details.</summary>
		public override void SendTechnicianManualTextMessage(DBSession dbSession, WorkOrder workOrder, RequestForChange requestForChange) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreSendTechnicianManualTextMessage(dbSession, workOrder, requestForChange);
				// If Pre throws, the text message is never forwarded to _interceptor, and the
				// exception is rethrown or wrapped by the catches below.
				_interceptor.SendTechnicianManualTextMessage(dbSession, workOrder, requestForChange);
				if (Observer != null) Observer.PostSendTechnicianManualTextMessage(dbSession, workOrder, requestForChange);
				Log.TraceOut(ServiceLoggingCategory, watch);
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.AddWorkOrderAttachment"/> for details.</summary>
		public override void AddWorkOrderAttachment(DBSession dbSession, int workOrderId, string attachmentName, FileContent fileContent) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreAddWorkOrderAttachment(dbSession, workOrderId, attachmentName, fileContent);
				// attachmentName and fileContent are passed along without checks here, so any
				// validation of empty names or content happens inside _interceptor or the
				// observer.
				_interceptor.AddWorkOrderAttachment(dbSession, workOrderId, attachmentName, fileContent);
				if (Observer != null) Observer.PostAddWorkOrderAttachment(dbSession, workOrderId, attachmentName, fileContent);
				Log.TraceOut(ServiceLoggingCategory, watch);
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.GetWorkOrderAttachment"/> for details.</summary>
		public override FileContent GetWorkOrderAttachment(DBSession dbSession, int workOrderId, string attachmentName) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreGetWorkOrderAttachment(dbSession, workOrderId, attachmentName);
				FileContent result = _interceptor.GetWorkOrderAttachment(dbSession, workOrderId, attachmentName);
				// Post receives only the inputs and not the FileContent just returned. Unlike the
				// out-parameter methods, an observer can neither inspect nor replace the
				// attachment here.
				if (Observer != null) Observer.PostGetWorkOrderAttachment(dbSession, workOrderId, attachmentName);
				Log.TraceOut(ServiceLoggingCategory, watch);
				return result;
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.GetSolutionAttachment"/> for details.</summary>
		public override FileContent GetSolutionAttachment(DBSession dbSession, int solutionId, string attachmentName) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreGetSolutionAttachment(dbSession, solutionId, attachmentName);
				// This is the same shape as GetWorkOrderAttachment, keyed by solutionId instead of
				// a work order id, and the FileContent from _interceptor is returned as is.
				FileContent result = _interceptor.GetSolutionAttachment(dbSession, solutionId, attachmentName);
				if (Observer != null) Observer.PostGetSolutionAttachment(dbSession, solutionId, attachmentName);
				Log.TraceOut(ServiceLoggingCategory, watch);
				return result;
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.StoreAttachmentsFromTemplate"/> for details.</summary>
		public override void StoreAttachmentsFromTemplate(Incident incident, AssignmentCollection assignments) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				// This operation takes no DBSession, so Pre, _interceptor and Post are all called
				// with just incident and assignments.
				if (Observer != null) Observer.PreStoreAttachmentsFromTemplate(incident, assignments);
				_interceptor.StoreAttachmentsFromTemplate(incident, assignments);
				if (Observer != null) Observer.PostStoreAttachmentsFromTemplate(incident, assignments);
				Log.TraceOut(ServiceLoggingCategory, watch);
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.PersistWorkOrderLifecyclePolicy"/> for details.</summary>
		public override void PersistWorkOrderLifecyclePolicy(DBSession dbSession, WorkOrderLifecyclePolicy workOrderLifecyclePolicy) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PrePersistWorkOrderLifecyclePolicy(dbSession, workOrderLifecyclePolicy);
				// The policy object is forwarded as given. Pre sees it before _interceptor
				// persists it, and Post sees the same argument afterwards.
				_interceptor.PersistWorkOrderLifecyclePolicy(dbSession, workOrderLifecyclePolicy);
				if (Observer != null) Observer.PostPersistWorkOrderLifecyclePolicy(dbSession, workOrderLifecyclePolicy);
				Log.TraceOut(ServiceLoggingCategory, watch);
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.DeleteWorkOrderLifecyclePolicy"/> for details.</summary>
		public override void DeleteWorkOrderLifecyclePolicy(DBSession dbSession, WorkOrderLifecyclePolicy workOrderLifecyclePolicy) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreDeleteWorkOrderLifecyclePolicy(dbSession, workOrderLifecyclePolicy);
				// Delete mirrors Persist: the hooks get the same two arguments, and Post runs only
				// when the delete call returned without an exception.
				_interceptor.DeleteWorkOrderLifecyclePolicy(dbSession, workOrderLifecyclePolicy);
				if (Observer != null) Observer.PostDeleteWorkOrderLifecyclePolicy(dbSession, workOrderLifecyclePolicy);
				Log.TraceOut(ServiceLoggingCategory, watch);
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.PersistSkillRoutingPolicy"/> for details.</summary>
		public override void PersistSkillRoutingPolicy(DBSession dbSession, SkillRoutingPolicy skillRoutingPolicy) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PrePersistSkillRoutingPolicy(dbSession, skillRoutingPolicy);
				// This follows the same envelope as the work order lifecycle policy methods,
				// applied to a SkillRoutingPolicy.
				_interceptor.PersistSkillRoutingPolicy(dbSession, skillRoutingPolicy);
				if (Observer != null) Observer.PostPersistSkillRoutingPolicy(dbSession, skillRoutingPolicy);
				Log.TraceOut(ServiceLoggingCategory, watch);
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.DeleteSkillRoutingPolicy"/> for details.</summary>
		public override void DeleteSkillRoutingPolicy(DBSession dbSession, SkillRoutingPolicy skillRoutingPolicy) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreDeleteSkillRoutingPolicy(dbSession, skillRoutingPolicy);
				// If _interceptor throws here, Post is skipped and the exception leaves through
				// the catches, wrapped unless it is already a BaseException.
				_interceptor.DeleteSkillRoutingPolicy(dbSession, skillRoutingPolicy);
				if (Observer != null) Observer.PostDeleteSkillRoutingPolicy(dbSession, skillRoutingPolicy);
				Log.TraceOut(ServiceLoggingCategory, watch);
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.TryGetSkillRoutingTechnician"/> for details.</summary>
		public override bool TryGetSkillRoutingTechnician(DBSession dbSession, string requestor, string department, string location, string type, string subType, string category, string priority, out string skillRoutingTechnician) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				// The out string must be assigned by Pre to satisfy C#, but that value is
				// overwritten when _interceptor assigns skillRoutingTechnician on the next line.
				if (Observer != null) Observer.PreTryGetSkillRoutingTechnician(dbSession, requestor, department, location, type, subType, category, priority, out skillRoutingTechnician);
				bool result = _interceptor.TryGetSkillRoutingTechnician(dbSession, requestor, department, location, type, subType, category, priority, out skillRoutingTechnician);
				// Post gets the technician by ref and may replace it, while the bool from
				// _interceptor stays unchanged. For example, if _interceptor sets "a" and returns
				// true and Post sets "b", the caller receives true with "b".
				if (Observer != null) Observer.PostTryGetSkillRoutingTechnician(dbSession, requestor, department, location, type, subType, category, priority, ref skillRoutingTechnician);
				Log.TraceOut(ServiceLoggingCategory, watch);
				return result;
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.ShouldApplySkillRoutingPolicy"/> for details.</summary>
		public override bool ShouldApplySkillRoutingPolicy(DBSession dbSession, string requestor, string department, string location, string type, string subType, string category, string priority, bool isWorkOrderNewAndUnsaved, bool hasSkillRoutingExecuted, string lastSkillRoutingTechnician, string assignedTechnician, out string newSkillRoutingTechnician) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				// As in TryGetSkillRoutingTechnician, the out value Pre assigns is only there to
				// satisfy C#; the value that counts comes from _interceptor.
				if (Observer != null) Observer.PreShouldApplySkillRoutingPolicy(dbSession, requestor, department, location, type, subType, category, priority, isWorkOrderNewAndUnsaved, hasSkillRoutingExecuted, lastSkillRoutingTechnician, assignedTechnician, out newSkillRoutingTechnician);
				bool result = _interceptor.ShouldApplySkillRoutingPolicy(dbSession, requestor, department, location, type, subType, category, priority, isWorkOrderNewAndUnsaved, hasSkillRoutingExecuted, lastSkillRoutingTechnician, assignedTechnician, out newSkillRoutingTechnician);
				// All twelve inputs go to Post unchanged. Only newSkillRoutingTechnician is passed
				// by ref, so it is the one value an observer can alter before the caller sees it.
				if (Observer != null) Observer.PostShouldApplySkillRoutingPolicy(dbSession, requestor, department, location, type, subType, category, priority, isWorkOrderNewAndUnsaved, hasSkillRoutingExecuted, lastSkillRoutingTechnician, assignedTechnician, ref newSkillRoutingTechnician);
				Log.TraceOut(ServiceLoggingCategory, watch);
				return result;
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.GetTechnicianRate"/> for details.</summary>
		public override double? GetTechnicianRate(DBSession session, TechnicianInfo technicianInfo) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreGetTechnicianRate(session, technicianInfo);
				// The nullable rate is returned exactly as _interceptor produced it, null
				// included; Post does not receive it.
				double? result = _interceptor.GetTechnicianRate(session, technicianInfo);
				if (Observer != null) Observer.PostGetTechnicianRate(session, technicianInfo);
				Log.TraceOut(ServiceLoggingCategory, watch);
				return result;
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.IsDuplicatePolicyCriteria"/> for details.</summary>
		public override bool IsDuplicatePolicyCriteria(DBSession dbSession, RulesPolicy policy, out RulesPolicy duplicatePolicy) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				// duplicatePolicy has to be assigned by Pre because it is out, and _interceptor
				// then assigns it again.
				if (Observer != null) Observer.PreIsDuplicatePolicyCriteria(dbSession, policy, out duplicatePolicy);
				bool result = _interceptor.IsDuplicatePolicyCriteria(dbSession, policy, out duplicatePolicy);
				// Post may replace duplicatePolicy through ref, but the bool reporting whether a
				// duplicate exists still comes from _interceptor.
				if (Observer != null) Observer.PostIsDuplicatePolicyCriteria(dbSession, policy, ref duplicatePolicy);
				Log.TraceOut(ServiceLoggingCategory, watch);
				return result;
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.IsDuplicatePolicyName"/> for details.</summary>
		public override bool IsDuplicatePolicyName(DBSession dbSession, RulesPolicy policy) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreIsDuplicatePolicyName(dbSession, policy);
				// The bool from _interceptor is returned untouched; both hooks see only dbSession
				// and policy.
				bool result = _interceptor.IsDuplicatePolicyName(dbSession, policy);
				if (Observer != null) Observer.PostIsDuplicatePolicyName(dbSession, policy);
				Log.TraceOut(ServiceLoggingCategory, watch);
				return result;
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.SearchKnowledgeBase"/> for details.</summary>
		public override KnowledgeBaseSearchHandler SearchKnowledgeBase(string searchTerms, bool isTechnician) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreSearchKnowledgeBase(searchTerms, isTechnician);
				// No DBSession is involved. The handler returned here is what
				// GetKnowledgeBaseSearchResults below takes as its argument.
				KnowledgeBaseSearchHandler result = _interceptor.SearchKnowledgeBase(searchTerms, isTechnician);
				if (Observer != null) Observer.PostSearchKnowledgeBase(searchTerms, isTechnician);
				Log.TraceOut(ServiceLoggingCategory, watch);
				return result;
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.GetKnowledgeBaseSearchResults"/> for details.</summary>
		public override object GetKnowledgeBaseSearchResults(KnowledgeBaseSearchHandler searchHandler) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreGetKnowledgeBaseSearchResults(searchHandler);
				// The results come back typed as object and are returned without any cast or
				// inspection here.
				object result = _interceptor.GetKnowledgeBaseSearchResults(searchHandler);
				if (Observer != null) Observer.PostGetKnowledgeBaseSearchResults(searchHandler);
				Log.TraceOut(ServiceLoggingCategory, watch);
				return result;
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.TryGetPolicy"/> for details.</summary>
		public override bool TryGetPolicy(DBSession session, Message message, out EmailRequestPolicy matchingEmailRequestPolicy) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				// Pre must assign matchingEmailRequestPolicy, and that value is superseded when
				// _interceptor assigns its own.
				if (Observer != null) Observer.PreTryGetPolicy(session, message, out matchingEmailRequestPolicy);
				bool result = _interceptor.TryGetPolicy(session, message, out matchingEmailRequestPolicy);
				// Post receives the matching policy by ref, so an observer can substitute it while
				// the bool result from _interceptor stays unchanged.
				if (Observer != null) Observer.PostTryGetPolicy(session, message, ref matchingEmailRequestPolicy);
				Log.TraceOut(ServiceLoggingCategory, watch);
				return result;
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.ExecuteEmailRequestPolicy"/> for details.</summary>
		public override void ExecuteEmailRequestPolicy(DBSession session, Message message) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreExecuteEmailRequestPolicy(session, message);
				// Only session and message are forwarded; any policy lookup is left to
				// _interceptor, and nothing is returned.
				_interceptor.ExecuteEmailRequestPolicy(session, message);
				if (Observer != null) Observer.PostExecuteEmailRequestPolicy(session, message);
				Log.TraceOut(ServiceLoggingCategory, watch);
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.BuildLocalizedEmailSummary"/> for details.</summary>
		public override string BuildLocalizedEmailSummary(DBSession session, Message message) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreBuildLocalizedEmailSummary(session, message);
				// The summary string is returned as _interceptor built it; Post sees only session
				// and message.
				string result = _interceptor.BuildLocalizedEmailSummary(session, message);
				if (Observer != null) Observer.PostBuildLocalizedEmailSummary(session, message);
				Log.TraceOut(ServiceLoggingCategory, watch);
				return result;
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.CheckEmailRequestMessages"/> for details.</summary>
		public override void CheckEmailRequestMessages(DBSession session) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreCheckEmailRequestMessages(session);
				// The session is the only input, and the Pre hook, the check and the Post hook all
				// run on the calling thread in sequence.
				_interceptor.CheckEmailRequestMessages(session);
				if (Observer != null) Observer.PostCheckEmailRequestMessages(session);
				Log.TraceOut(ServiceLoggingCategory, watch);
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.PersistEmailRequestPolicy"/> for details.</summary>
		public override void PersistEmailRequestPolicy(DBSession session, EmailRequestPolicy emailRequestPolicy) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PrePersistEmailRequestPolicy(session, emailRequestPolicy);
				// The policy is forwarded unchanged, and the hooks see the same instance that
				// _interceptor persists.
				_interceptor.PersistEmailRequestPolicy(session, emailRequestPolicy);
				if (Observer != null) Observer.PostPersistEmailRequestPolicy(session, emailRequestPolicy);
				Log.TraceOut(ServiceLoggingCategory, watch);
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.DeleteEmailRequestPolicy"/> for details.</summary>
		public override void DeleteEmailRequestPolicy(DBSession session, EmailRequestPolicy emailRequestPolicy) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreDeleteEmailRequestPolicy(session, emailRequestPolicy);
				// Delete mirrors Persist for email request policies, with the same hook order and
				// error handling.
				_interceptor.DeleteEmailRequestPolicy(session, emailRequestPolicy);
				if (Observer != null) Observer.PostDeleteEmailRequestPolicy(session, emailRequestPolicy);
				Log.TraceOut(ServiceLoggingCategory, watch);
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.StopAndWaitForMailMonitorToCompleteIfRunning"/> for details.</summary>
		public override void StopAndWaitForMailMonitorToCompleteIfRunning() {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreStopAndWaitForMailMonitorToCompleteIfRunning();
				// This method takes no arguments and neither do its hooks. The caller stays in
				// this call for as long as _interceptor takes to return, and Post runs only after
				// that.
				_interceptor.StopAndWaitForMailMonitorToCompleteIfRunning();
				if (Observer != null) Observer.PostStopAndWaitForMailMonitorToCompleteIfRunning();
				Log.TraceOut(ServiceLoggingCategory, watch);
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

		/// <summary><seealso cref="HelpDesk.AddTimeToDateTime"/> for details.</summary>
		public override System.DateTime AddTimeToDateTime(DBSession dbSession, System.DateTime dateTime, int days, int hours, int minutes, bool shouldObeyOperatingSchedule) {
			try {
				Stopwatch watch = Log.TraceIn(ServiceLoggingCategory);
				if (Observer != null) Observer.PreAddTimeToDateTime(dbSession, dateTime, days, hours, minutes, shouldObeyOperatingSchedule);
				// System.DateTime is a value type, so the dateTime that Post receives is the
				// caller's original input and not the computed result, which only reaches the
				// caller through the return.
				System.DateTime result = _interceptor.AddTimeToDateTime(dbSession, dateTime, days, hours, minutes, shouldObeyOperatingSchedule);
				if (Observer != null) Observer.PostAddTimeToDateTime(dbSession, dateTime, days, hours, minutes, shouldObeyOperatingSchedule);
				Log.TraceOut(ServiceLoggingCategory, watch);
				return result;
			} catch (BaseException) {
				throw;
			} catch (System.Exception ex) {
				throw new HelpDeskException(ex);
			}
		}

	}
}
