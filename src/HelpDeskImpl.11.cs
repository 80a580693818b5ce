/*
 * Exposes help desk reference data through the HelpDesk component: knowledge base types, work
 * order statuses, lifecycle states and policies, skill routing policies, auto log entries, notes,
 * note categories, asset info and email monitor addresses. Each method forwards its call, with the
 * caller's DBSession, to the Instance() of the matching DAO and returns the DAO's result
 * unchanged. No method here keeps state or adds logic, so any filtering, locking or validation
 * happens in the DAO. Every method translates errors the same way: BaseException-derived
 * exceptions pass through as thrown, and any other exception is wrapped in a new
 * HelpDeskException.
 */
using System;

using BrariVan.Core.BOM;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Query;
using BrariVan.Core.DAO;
using BrariVan.Core.DAO.HelpDesk;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Security;
using BrariVan.Core.SystemNotification;
using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
    /// <summary>
    /// Class implementing HelpDesk component.
    /// </summary>
    internal sealed partial class HelpDeskImpl : HelpDesk, IComponentImpl, IFrameworkComponent
    {

        #region KnowledgeBaseType related functions for HelpDesk

        /// <summary>
        /// Obtain Knowledge base type by type id
        /// </summary>
        public override KnowledgeBaseType GetKnowledgeBaseType(DBSession session, object id)
        {
            // This overload passes no lock flag. The three-argument overload below forwards
            // obtainLock, so use that one when the caller must choose that behaviour.
            try
            {
                // Instance() is called again on every invocation and nothing is cached in this
                // class, so the DAO accessor alone decides which object serves the call.
                return KnowledgeBaseTypeDAO.Instance().Retrieve(session, id);
            }
            catch (BaseException)
            {
                // A bare throw keeps the original exception object and its stack trace. C#
                // requires this more specific clause to come before catch (Exception); otherwise
                // the general clause would swallow BaseException subclasses and wrap them.
                throw;
            }
            catch (Exception ex)
            {
                // Only exceptions outside the BaseException hierarchy reach this clause, for
                // example a runtime or data provider error. The original is handed to the
                // HelpDeskException constructor, so unexpected failures leave the component as one
                // known type.
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Obtain Knowledge base type by type id
        /// </summary>
        public override KnowledgeBaseType GetKnowledgeBaseType(DBSession session, object id, bool obtainLock)
        {
            try
            {
                // The flag is forwarded unchanged to the DAO's three-argument Retrieve. This
                // method does not call LockKnowledgeBaseType or UnlockKnowledgeBaseType itself.
                return KnowledgeBaseTypeDAO.Instance().Retrieve(session, id, obtainLock);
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
        /// Convert Info to Knowledge base type
        /// </summary>
        public override KnowledgeBaseType Convert(DBSession session, KnowledgeBaseTypeInfo info)
        {
            try
            {
                // Convert is overloaded in this class by parameter type. A KnowledgeBaseTypeInfo
                // argument binds here, and each other Info type binds to the overload for its own
                // DAO.
                return KnowledgeBaseTypeDAO.Instance().Convert(session, info);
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
        /// Get all knowledge Base Types
        /// </summary>
        public override KnowledgeBaseTypeCollection GetAllKnowledgeBaseTypes(DBSession session)
        {
            try
            {
                // The DAO's collection is returned exactly as produced, with no filter applied
                // here. GetAllWorkOrderStatuses below is different: it asks for choosable entries
                // only.
                return KnowledgeBaseTypeDAO.Instance().GetAll(session);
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
        /// Take out a lock for a Knowledge base type 
        /// </summary>
        public override bool LockKnowledgeBaseType(DBSession session, KnowledgeBaseType lockableObject)
        {
            try
            {
                // The DAO's bool is returned without interpretation, so the caller has to inspect
                // it to learn whether the lock was taken. An exception is a separate outcome from
                // a false result.
                return KnowledgeBaseTypeDAO.Instance().Lock(session, lockableObject);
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
        /// Release a lock for a Knowledge base type
        /// </summary>
        public override bool UnlockKnowledgeBaseType(DBSession session, KnowledgeBaseType lockableObject)
        {
            try
            {
                // This is the counterpart of LockKnowledgeBaseType and takes the same session and
                // object types. The DAO's bool result again passes back unchanged for the caller
                // to check.
                return KnowledgeBaseTypeDAO.Instance().Unlock(session, lockableObject);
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


        #endregion

        #region WorkOrderStatus related functions for HelpDesk

        /// <summary>
        /// This method has no XML summary. It adds a new status through the DAO and hands back the
        /// DAO's result rather than the argument.
        /// </summary>
        public override WorkOrderStatus CreateWorkOrderStatus(DBSession session, WorkOrderStatus workOrderStatusToCreate)
        {
            try
            {
                // CreateAndLoad both creates the status and loads it, and its return value is
                // passed on. Callers should therefore keep the returned object, which may differ
                // from workOrderStatusToCreate.
                return WorkOrderStatusDAO.Instance().CreateAndLoad(session, workOrderStatusToCreate);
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

        public override WorkOrderStatusCollection GetAllWorkOrderStatuses(DBSession session)
        {
            try
            {
                // Despite the method name, this calls GetAllChoosable rather than a plain GetAll.
                // Any status that the DAO's choosable selection leaves out will not appear in the
                // result.
                return WorkOrderStatusDAO.Instance().GetAllChoosable(session);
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
        
        public override WorkOrderStatusInfoCollection GetAllWorkOrderStatusInfos(DBSession session)
        {
            try
            {
                // This uses the same choosable selection as GetAllWorkOrderStatuses but returns
                // lighter Info objects. Convert(session, WorkOrderStatusInfo) below turns one of
                // them into a full WorkOrderStatus.
                return WorkOrderStatusDAO.Instance().GetAllChoosableInfos(session);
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
        
        public override WorkOrderStatusCollection GetAllWorkOrderStatusParents(DBSession session)
        {
            try
            {
                // This uses the DAO's parentable selection, which is a separate query from the
                // choosable one. Do not assume the two result sets match.
                return WorkOrderStatusDAO.Instance().GetAllParentable(session);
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

        public override void PersistWorkOrderStatus(DBSession session, WorkOrderStatus workOrderStatus)
        {
            try
            {
                // Persist returns nothing. The only sign of failure the caller gets is an
                // exception from one of the two catch clauses below.
                WorkOrderStatusDAO.Instance().Persist(session, workOrderStatus);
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

        public override void DeleteWorkOrderStatus(DBSession session, WorkOrderStatus o)
        {
            try
            {
                // The status object goes straight to the DAO's Delete. This method does not check
                // whether anything still refers to the status.
                WorkOrderStatusDAO.Instance().Delete(session, o);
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

        public override WorkOrderStatus Convert(DBSession session, WorkOrderStatusInfo info)
        {
            try
            {
                // This overload is chosen when the argument is a WorkOrderStatusInfo. It typically
                // pairs with GetAllWorkOrderStatusInfos or GetWorkOrderStatusInfo to obtain the
                // full object.
                return WorkOrderStatusDAO.Instance().Convert(session, info);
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

        public override WorkOrderStatusInfo GetWorkOrderStatusInfo(DBSession session, object id)
        {
            try
            {
                // RetrieveInfo is used here rather than Retrieve, so the caller receives the Info
                // form of the status for the given id.
                return WorkOrderStatusDAO.Instance().RetrieveInfo(session, id);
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

        public override WorkOrderStatusCollection FindWorkOrderStatusByName(DBSession session, String name)
        {
            try
            {
                // The name string reaches the DAO without trimming or a null check here. Because
                // the result is a collection, zero matches and several matches are both valid
                // outcomes.
                return WorkOrderStatusDAO.Instance().FindByName(session, name);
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

        #endregion

        #region WorkOrderLifecycle related functions for HelpDesk

        /// <summary>
        /// This has the same save pattern as work order statuses, but goes through the lifecycle
        /// state DAO.
        /// </summary>
        public override void PersistWorkOrderLifecycleState(DBSession session, WorkOrderLifecycleState workOrderLifecycleState)
        {
            try
            {
                // The state object is passed by reference to Persist exactly as the caller built
                // it; this method sets no field first.
                WorkOrderLifecycleStateDAO.Instance().Persist(session, workOrderLifecycleState);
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

        public override WorkOrderLifecycleState GetWorkOrderLifecycleState(DBSession session, object id)
        {
            try
            {
                // This is a plain Retrieve by id. Any lock or Info variant would have to come from
                // the DAO, because this method exposes neither.
                return WorkOrderLifecycleStateDAO.Instance().Retrieve(session, id);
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

        #endregion

        #region WorkOrderLifecyclePolicy related functions for HelpDesk

        public override WorkOrderLifecyclePolicy GetWorkOrderLifecyclePolicy(DBSession session, object id)
        {
            try
            {
                // The id is typed object, as in the other getters, and is forwarded without
                // conversion, so its expected runtime type is set by the DAO.
                return WorkOrderLifecyclePolicyDAO.Instance().Retrieve(session, id);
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

        public override WorkOrderLifecyclePolicyCollection GetAllWorkOrderLifecyclePolicies(DBSession session)
        {
            try
            {
                // Policies are listed with the DAO's plain GetAll, without the choosable or
                // parentable selection used for statuses.
                return WorkOrderLifecyclePolicyDAO.Instance().GetAll(session);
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

        #endregion

        #region SkillRoutingPolicy related functions

        public override SkillRoutingPolicy GetSkillRoutingPolicy(DBSession session, object id)
        {
            try
            {
                // This is a single retrieval by id against the skill routing policy DAO, wrapped
                // in the shared exception translation.
                return SkillRoutingPolicyDAO.Instance().Retrieve(session, id);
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

        #endregion

        #region WorkOrder Auto Log Entry related functions for HelpDesk

        /// <summary>
        /// Get all Auto log Entries for WorkOrders
        /// </summary>
        public override WorkOrderAutoLogEntryCollection GetAllAutoLogEntries(DBSession session)
        {
            try 
            {
                // This returns entries for every work order at once. GetAllWorkOrderAutoLogEntries
                // below narrows the list to one work order.
                return WorkOrderAutoLogEntryDAO.Instance().GetAll(session);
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
        /// Get all AutoLogEntries for a particular work order.
        /// </summary>
        public override AutoLogEntryCollection GetAllWorkOrderAutoLogEntries(DBSession session, Int32 workOrderId)
        {
            // Unlike most getters here, the id is typed Int32. The return type is
            // AutoLogEntryCollection, not the WorkOrderAutoLogEntryCollection that
            // GetAllAutoLogEntries returns.
            try
            {
                // The filtering by work order happens inside the DAO's GetByWorkOrderId. This
                // method passes the integer through untouched.
                return WorkOrderAutoLogEntryDAO.Instance().GetByWorkOrderId(session, workOrderId);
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

        #endregion

        #region WorkOrderNote

        /// <summary>
        /// Get a WorkOrderNote by its id.
        /// </summary>
        public override WorkOrderNote GetWorkOrderNote(DBSession session, object id)
        {
            try
            {
                // This retrieves one note by id. For several notes, GetWorkOrderNotes below does
                // it in a single DAO call.
                return WorkOrderNoteDAO.Instance().Retrieve(session, id);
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
        /// Get a collection of work order notes.
        /// </summary>
        public override WorkOrderNoteCollection GetWorkOrderNotes(DBSession session, IdCollection ids)
        {
            try
            {
                // All requested ids go to the DAO together as one IdCollection. How empty
                // collections or unknown ids are handled is decided inside Get.
                return WorkOrderNoteDAO.Instance().Get(session, ids);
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
		/// Get all WorkOrderNotes that are queued emails to be sent out
		/// </summary>
		public override WorkOrderNoteCollection GetQueuedMessageNotes(DBSession session)
		{
			try
			{
				// Only the session is passed. Which notes count as queued messages is decided
				// entirely by the DAO query.
				return WorkOrderNoteDAO.Instance().GetQueuedMessageNotes(session);
			}
			catch(BaseException)
			{
				throw;
			}
			catch(Exception e)
			{
				// This clause names its variable e rather than ex, but it behaves the same as
				// every other wrapping clause in this class.
				throw new HelpDeskException(e);
			}
		}

        #endregion

        #region WorkOrderNoteCategory related functions for HelpDesk

        /// <summary>
        /// create a WorkOrderNoteCategory
        /// </summary>
        public override WorkOrderNoteCategory CreateWorkOrderNoteCategory(DBSession session, WorkOrderNoteCategory notecat)
        {
            try
            {
                // As with work order statuses, the result of CreateAndLoad is returned, so the
                // caller should use it in place of the notecat argument.
                return WorkOrderNoteCategoryDAO.Instance().CreateAndLoad(session, notecat);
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

        public override void PersistWorkOrderNoteCategory(DBSession session, WorkOrderNoteCategory notecat)
        {
            try
            {
                // This saves an existing category as passed in. Nothing is returned, and failures
                // surface only through the catch clauses.
                WorkOrderNoteCategoryDAO.Instance().Persist(session, notecat);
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

        public override WorkOrderNoteCategoryCollection GetAllWorkOrderNoteCategories(DBSession session)
        {
            try
            {
                // This is the unfiltered category list from the general note category DAO. The
                // issue description, technician and resolution lists below each come from their
                // own DAO.
                return WorkOrderNoteCategoryDAO.Instance().GetAll(session);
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

        public override WorkOrderNoteCategory GetWorkOrderNoteCategory(DBSession session, object id)
        {
            try
            {
                // This is a full object lookup by id. GetWorkOrderNoteCategoryInfo below returns
                // the Info form for the same id.
                return WorkOrderNoteCategoryDAO.Instance().Retrieve(session, id);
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

        public override WorkOrderNoteCategory Convert(DBSession session, WorkOrderNoteCategoryInfo info)
        {
            try
            {
                // This overload is chosen when the argument is a WorkOrderNoteCategoryInfo. The
                // subtype Info classes below bind to their own overloads.
                return WorkOrderNoteCategoryDAO.Instance().Convert(session, info);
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

        public override WorkOrderNoteCategoryCollection FindWorkOrderNoteCategoriesByName(DBSession session, String desc)
        {
            try
            {
                // The desc argument is forwarded as the name to match, and the DAO decides whether
                // matching is exact or partial.
                return WorkOrderNoteCategoryDAO.Instance().FindWorkOrderNoteCategoriesByName(session, desc);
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

        public override WorkOrderNoteCategoryInfo GetWorkOrderNoteCategoryInfo(DBSession session, object id)
        {
            try
            {
                // RetrieveInfo gives the Info form. It can be passed back to Convert above to get
                // a full WorkOrderNoteCategory.
                return WorkOrderNoteCategoryDAO.Instance().RetrieveInfo(session, id);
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
        /// Get all of the issue description work order note categories.
        /// </summary>
        public override IssueDescriptionWorkOrderNoteCategoryCollection GetIssueDescriptionNoteCategories(DBSession session)
        {
            try
            {
                // Issue description categories are read through their own DAO, not through
                // WorkOrderNoteCategoryDAO, so this list is separate from
                // GetAllWorkOrderNoteCategories.
                return IssueDescriptionWorkOrderNoteCategoryDAO.Instance().GetAll(session);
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
        /// Convert the Info object into an issue description work order note category object.
        /// </summary>
        public override IssueDescriptionWorkOrderNoteCategory Convert(DBSession session, IssueDescriptionWorkOrderNoteCategoryInfo info)
        {
            try
            {
                // This overload binds when the argument is an
                // IssueDescriptionWorkOrderNoteCategoryInfo and returns the subtype, not the
                // general note category.
                return IssueDescriptionWorkOrderNoteCategoryDAO.Instance().Convert(session, info);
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
        /// Get the info object for the specified issue description note category.
        /// </summary>
        public override IssueDescriptionWorkOrderNoteCategoryInfo GetIssueDescriptionNoteCategoryInfo(DBSession session, object id)
        {
            try
            {
                // This returns the Info form of an issue description category by id, again through
                // the subtype's DAO.
                return IssueDescriptionWorkOrderNoteCategoryDAO.Instance().RetrieveInfo(session, id);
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

        public override IssueDescriptionWorkOrderNoteCategory GetIssueDescriptionNoteCategory(DBSession session, object id)
        {
            try
            {
                // This is the full object counterpart of GetIssueDescriptionNoteCategoryInfo and
                // uses Retrieve for the same id.
                return IssueDescriptionWorkOrderNoteCategoryDAO.Instance().Retrieve(session, id);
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

        public override IssueDescriptionWorkOrderNoteCategoryCollection FindIssueDescriptionWorkOrderNoteCategoriesByName(DBSession session, String desc)
        {
            try
            {
                // The name search runs in the issue description DAO, so only categories of that
                // subtype can match.
                return IssueDescriptionWorkOrderNoteCategoryDAO.Instance().FindIssueDescriptionWorkOrderNoteCategoriesByName(session, desc);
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

        public override void DeleteIssueDescriptionWorkOrderNoteCategory(DBSession session, IssueDescriptionWorkOrderNoteCategory o)
        {
            try
            {
                // Deletion is delegated without any usage check. The general note category section
                // above offers no matching delete.
                IssueDescriptionWorkOrderNoteCategoryDAO.Instance().Delete(session, o);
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
        /// Get all of the technician work order note categories.
        /// </summary>
        public override TechnicianWorkOrderNoteCategoryCollection GetTechnicianNoteCategories(DBSession session)
        {
            try
            {
                // The technician categories follow the same get, convert, info, retrieve, find and
                // delete set as the issue description ones, backed by the technician DAO.
                return TechnicianWorkOrderNoteCategoryDAO.Instance().GetAll(session);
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
        /// Convert the Info object into a technician work order note category object.
        /// </summary>
        public override TechnicianWorkOrderNoteCategory Convert(DBSession session, TechnicianWorkOrderNoteCategoryInfo info)
        {
            try
            {
                // This overload binds on TechnicianWorkOrderNoteCategoryInfo, so passing an issue
                // description or resolution Info selects a different DAO.
                return TechnicianWorkOrderNoteCategoryDAO.Instance().Convert(session, info);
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
        /// Get the info object for the specified technician note category.
        /// </summary>
        public override TechnicianWorkOrderNoteCategoryInfo GetTechnicianNoteCategoryInfo(DBSession session, object id)
        {
            try
            {
                // This returns the Info form of a technician category by id.
                return TechnicianWorkOrderNoteCategoryDAO.Instance().RetrieveInfo(session, id);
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

        public override TechnicianWorkOrderNoteCategory GetTechnicianNoteCategory(DBSession session, object id)
        {
            try
            {
                // This returns the full technician category by id.
                return TechnicianWorkOrderNoteCategoryDAO.Instance().Retrieve(session, id);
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

        public override TechnicianWorkOrderNoteCategoryCollection FindTechnicianWorkOrderNoteCategoriesByName(DBSession session, String desc)
        {
            try
            {
                // The technician DAO performs the name search, so results are limited to that
                // subtype.
                return TechnicianWorkOrderNoteCategoryDAO.Instance().FindTechnicianWorkOrderNoteCategoriesByName(session, desc);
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

        public override void DeleteTechnicianWorkOrderNoteCategory(DBSession session, TechnicianWorkOrderNoteCategory o)
        {
            try
            {
                // The object is forwarded to the technician DAO's Delete with no prior check here.
                TechnicianWorkOrderNoteCategoryDAO.Instance().Delete(session, o);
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
        /// Get all of the resolution work order note categories.
        /// </summary>
        public override ResolutionWorkOrderNoteCategoryCollection GetResolutionNoteCategories(DBSession session)
        {
            try
            {
                // Resolution categories mirror the technician set above, here backed by
                // ResolutionWorkOrderNoteCategoryDAO.
                return ResolutionWorkOrderNoteCategoryDAO.Instance().GetAll(session);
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
        /// Convert the Info object into a resolution work order note category object.
        /// </summary>
        public override ResolutionWorkOrderNoteCategory Convert(DBSession session, ResolutionWorkOrderNoteCategoryInfo info)
        {
            try
            {
                // This overload binds on ResolutionWorkOrderNoteCategoryInfo and returns the
                // resolution subtype.
                return ResolutionWorkOrderNoteCategoryDAO.Instance().Convert(session, info);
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
        /// Get the info object for the specified resolution note category.
        /// </summary>
        public override ResolutionWorkOrderNoteCategoryInfo GetResolutionNoteCategoryInfo(DBSession session, object id)
        {
            try
            {
                // This returns the Info form of a resolution category by id.
                return ResolutionWorkOrderNoteCategoryDAO.Instance().RetrieveInfo(session, id);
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

        public override ResolutionWorkOrderNoteCategory GetResolutionNoteCategory(DBSession session, object id)
        {
            try
            {
                // This returns the full resolution category by id.
                return ResolutionWorkOrderNoteCategoryDAO.Instance().Retrieve(session, id);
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

        public override ResolutionWorkOrderNoteCategoryCollection FindResolutionWorkOrderNoteCategoriesByName(DBSession session, String desc)
        {
            try
            {
                // Matching happens in the resolution DAO, so only resolution categories are
                // returned.
                return ResolutionWorkOrderNoteCategoryDAO.Instance().FindResolutionWorkOrderNoteCategoriesByName(session, desc);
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

        public override void DeleteResolutionWorkOrderNoteCategory(DBSession session, ResolutionWorkOrderNoteCategory o)
        {
            try
            {
                // Deletion goes to the resolution DAO unchanged.
                ResolutionWorkOrderNoteCategoryDAO.Instance().Delete(session, o);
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

        #endregion

        #region WorkOrderAssetInfo related
        /// <summary>
        /// Although the type name ends in Info, this getter calls the DAO's Retrieve rather than
        /// RetrieveInfo.
        /// </summary>
        public override WorkOrderAssetInfo GetWorkOrderAssetInfo(DBSession session, object id)
        {
            try
            {
                return WorkOrderAssetInfoDAO.Instance().Retrieve(session, id);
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
        #endregion

        #region EmailMonitorAddress related
        /// <summary>
        /// Gets an EmailMonitorAddress object by its id.
        /// </summary>
        public override EmailMonitorAddress GetEmailMonitorAddress(DBSession session, object id)
        {
            try
            {
                // This returns the full EmailMonitorAddress for the id. The Info variant follows.
                return EmailMonitorAddressDAO.Instance().Retrieve(session, id);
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
        /// Gets an EmailMonitorAddressInfo object by its id.
        /// </summary>
        public override EmailMonitorAddressInfo GetEmailMonitorAddressInfo(DBSession session, object id)
        {
            try
            {
                // RetrieveInfo returns the Info form, which Convert below can expand into a full
                // object.
                return EmailMonitorAddressDAO.Instance().RetrieveInfo(session, id);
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
        /// Create an EmailMonitorAddress object using the given EmailMonitorAddressInfo object.
        /// </summary>
        public override EmailMonitorAddress Convert(DBSession session, EmailMonitorAddressInfo info)
        {
            try
            {
                // This overload binds on EmailMonitorAddressInfo and is the only Info-to-object
                // path for email monitor addresses shown here.
                return EmailMonitorAddressDAO.Instance().Convert(session, info);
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
        /// Persist the given EmailMonitorAddress object.
        /// </summary>
        public override void PersistEmailMonitorAddress(DBSession session, EmailMonitorAddress o)
        {
            try
            {
                // This saves the given address object. Nothing is returned, so success is
                // signalled only by the absence of an exception.
                EmailMonitorAddressDAO.Instance().Persist(session, o);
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
        #endregion

    }
}
