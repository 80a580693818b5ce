/*
 * Gives the help desk operations for assignment templates, work orders, work order permissions and
 * statuses, work order types, solutions, service level agreements and knowledge base types. Every
 * method has the same shape: it passes the caller's DBSession and arguments straight to one call
 * on the matching DAO, which it gets through that DAO's Instance() method, and returns that result
 * unchanged. Any BaseException goes on as it is, and any other exception is wrapped in a
 * HelpDeskException. None of these methods reads or writes instance state, so they can be called
 * in any order. The session, and any transaction or lock scope it carries, stays with the caller
 * because nothing here opens, commits or closes it.
 */
using System;
using System.Collections.Generic;
using System.Text;

using BrariVan.Business.HelpDesk;
using BrariVan.Core.DAO.HelpDesk;

using System.Collections;
using BrariVan.Core.BOM;
using BrariVan.Core.DataAccess;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.DAO;
using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
    internal sealed partial class HelpDeskImpl : BrariVan.Business.HelpDesk.HelpDesk, BrariVan.Framework.Component.IComponentImpl, BrariVan.Framework.Component.IFrameworkComponent
    {

        #region AssignmentTemplate

        /// <summary>
        /// Hands back the object that CreateAndLoad returns, not o itself, so callers should use
        /// the return value. Whether the result is the same instance as o is up to the DAO.
        /// </summary>
        public override AssignmentTemplate CreateAssignmentTemplate(DBSession session, AssignmentTemplate o)
        {
            // The try covers only the single DAO call, so any exception raised by the data layer
            // reaches the two catch clauses below.
            try
            {
                // Instance() is called again on every request, and this class caches no DAO
                // reference in a field.
                return AssignmentTemplateDAO.Instance().CreateAndLoad(session, o);
            }
            catch (BaseException)
            {
                // A bare throw rethrows the BaseException with its original type and stack trace.
                // An error already in the framework's own exception family is therefore not
                // wrapped a second time.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception, such as an InvalidOperationException from the data layer,
                // is replaced by a HelpDeskException built from it. This clause must stay after
                // the BaseException clause, because C# rejects a catch already covered by an
                // earlier, broader one.
                throw new HelpDeskException(ex);
            }
        }

        /// <summary>
        /// Returns nothing, so a failed write is reported only through an exception: the DAO's own
        /// BaseException or a wrapped HelpDeskException.
        /// </summary>
        public override void PersistAssignmentTemplate(DBSession session, AssignmentTemplate o)
        {
            try
            {
                AssignmentTemplateDAO.Instance().Persist(session, o);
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
        /// Deletes through the same DAO that created and persisted the template. Nothing here
        /// checks whether o still exists or is locked before the call.
        /// </summary>
        public override void DeleteAssignmentTemplate(DBSession session, AssignmentTemplate o)
        {
            try
            {
                AssignmentTemplateDAO.Instance().Delete(session, o);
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
        /// This overload calls the two-argument Retrieve, not the three-argument one with false.
        /// Any default locking on a plain read is the DAO's own behaviour.
        /// </summary>
        public override AssignmentTemplate GetAssignmentTemplate(DBSession session, object id)
        {
            try
            {
                return AssignmentTemplateDAO.Instance().Retrieve(session, id);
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
        /// obtainLock is forwarded untouched to the three-argument Retrieve. LockAssignmentTemplate
        /// and UnlockAssignmentTemplate below go to the same DAO.
        /// </summary>
        public override AssignmentTemplate GetAssignmentTemplate(DBSession session, object id, bool obtainLock)
        {
            try
            {
                return AssignmentTemplateDAO.Instance().Retrieve(session, id, obtainLock);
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
        /// Returns the DAO's boolean as it is. This method adds no retry or wait, so a false result
        /// is left for the caller to handle.
        /// </summary>
        public override bool LockAssignmentTemplate(DBSession session, AssignmentTemplate lockableObject)
        {
            try
            {
                return AssignmentTemplateDAO.Instance().Lock(session, lockableObject);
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
        /// Counterpart of LockAssignmentTemplate for the same session and object. No finally block
        /// here releases a lock if the caller's later code throws.
        /// </summary>
        public override bool UnlockAssignmentTemplate(DBSession session, AssignmentTemplate lockableObject)
        {
            try
            {
                return AssignmentTemplateDAO.Instance().Unlock(session, lockableObject);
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
        /// Has its own name instead of joining the Convert overload set further down. An
        /// AssignmentTemplateInfo argument therefore always reaches AssignmentTemplateDAO.Convert.
        /// </summary>
        public override AssignmentTemplate ConvertTemplate(DBSession session, AssignmentTemplateInfo info)
        {
            try
            {
                return AssignmentTemplateDAO.Instance().Convert(session, info);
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
        /// Returns full AssignmentTemplate objects. GetAllAssignmentTemplateInfos below returns the
        /// Info form, and ConvertTemplate turns a single Info into a full object.
        /// </summary>
        public override AssignmentTemplateCollection GetAllAssignmentTemplates(DBSession session)
        {
            try
            {
                return AssignmentTemplateDAO.Instance().GetAll(session);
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
        /// Lists templates in their Info form through GetAllInfos. A caller who needs a full
        /// template for one entry passes it to ConvertTemplate.
        /// </summary>
        public override AssignmentTemplateInfoCollection GetAllAssignmentTemplateInfos(DBSession session)
        {
            try
            {
                return AssignmentTemplateDAO.Instance().GetAllInfos(session);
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
        /// incidentTemplateId is an int passed with no range check, so zero or negative ids reach
        /// the DAO query unchanged.
        /// </summary>
        public override AssignmentTemplateCollection FindAllAssignmentTemplates(DBSession session, int incidentTemplateId)
        {
            try
            {
                return AssignmentTemplateDAO.Instance().FindAllAssignmentTemplates(session, incidentTemplateId);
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
        /// Uses the same incidentTemplateId as FindAllAssignmentTemplates. The two are separate DAO
        /// calls, so a count and a list read one after the other come from two queries, not one.
        /// </summary>
        public override int GetAssignmentTemplateCount(DBSession session, int incidentTemplateId)
        {
            try
            {
                return AssignmentTemplateDAO.Instance().GetAssignmentTemplateCount(session, incidentTemplateId);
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
        /// Asks the DAO for a separate count instead of deriving it from
        /// GetAssignmentTemplateCount, so the rule for what counts as open lives entirely in
        /// GetOpenAssignmentTemplateCount.
        /// </summary>
        public override int GetOpenAssignmentTemplateCount(DBSession session, int incidentTemplateId)
        {
            try
            {
                return AssignmentTemplateDAO.Instance().GetOpenAssignmentTemplateCount(session, incidentTemplateId);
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

        #endregion AssignmentTemplate


        #region Work Order
        /// <summary>
        /// Returns the Info form of one work order. Convert(DBSession, WorkOrderInfo) below builds
        /// the full WorkOrder from it.
        /// </summary>
        public override WorkOrderInfo GetWorkOrderInfo(DBSession session, object id)
        {
            try
            {
                return WorkOrderDAO.Instance().RetrieveInfo(session, id);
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
        /// Fetches Info objects for a whole IdCollection in one DAO call. An empty set or repeated
        /// ids go to GetInfos exactly as given.
        /// </summary>
        public override WorkOrderInfoCollection GetWorkOrderInfos(DBSession session, IdCollection ids)
        {
            try
            {
                return WorkOrderDAO.Instance().GetInfos(session, ids);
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
        /// One of four Convert overloads in this class. C# picks among them at compile time by the
        /// static type of info, so an argument typed only as object binds to none of them.
        /// </summary>
        public override WorkOrder Convert(DBSession session, WorkOrderInfo info)
        {
            try
            {
                // Conversion is done entirely by WorkOrderDAO.Convert with the caller's session,
                // so any lookups it needs run inside that session.
                return WorkOrderDAO.Instance().Convert(session, info);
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
        /// Locks one work order. BatchLockWorkOrders below does the same for many ids in a single
        /// DAO call.
        /// </summary>
        public override bool LockWorkOrder(DBSession session, WorkOrder lockableObject)
        {
            try
            {
                return WorkOrderDAO.Instance().Lock(session, lockableObject);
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
        /// Releases what LockWorkOrder took, going to the same DAO with the same session argument.
        /// </summary>
        public override bool UnlockWorkOrder(DBSession session, WorkOrder lockableObject)
        {
            try
            {
                return WorkOrderDAO.Instance().Unlock(session, lockableObject);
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
        /// Returns a non-generic IList, so element types are not checked here and callers must cast
        /// each item themselves.
        /// </summary>
        public override IList GetAssignmentsForIncidentList(DBSession session, IdCollection ids)
        {
            try
            {
                return WorkOrderDAO.Instance().FindAssignmentsForIncidentList(session, ids);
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
        /// Same shape as GetAssignmentsForIncidentList, but the ids go to
        /// FindAssignmentsForTemplateList. Which kind of id the collection must hold is decided by
        /// that DAO method.
        /// </summary>
        public override IList GetAssignmentsForTemplateList(DBSession session, IdCollection ids)
        {
            try
            {
                return WorkOrderDAO.Instance().FindAssignmentsForTemplateList(session, ids);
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
        /// Returns the IdCollection the DAO yields, unchanged. This method does not compare it with
        /// the ids passed in.
        /// </summary>
        public override IdCollection BatchUnlockWorkOrders(DBSession session, IdCollection ids)
        {
            try
            {
                return WorkOrderDAO.Instance().BatchUnlock(session, ids);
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
        /// Works like BatchUnlockWorkOrders in the other direction. The returned IdCollection is
        /// passed through with no check against ids, so any meaning of its contents rests on
        /// BatchLock.
        /// </summary>
        public override IdCollection BatchLockWorkOrders(DBSession session, IdCollection ids)
        {
            try
            {
                return WorkOrderDAO.Instance().BatchLock(session, ids);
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
        #endregion Work Order

        #region WorkOrderPermission

        /// <summary>
        /// Reads one permission record by id. This region has no create, persist or lock wrapper,
        /// so permissions are only read through this class.
        /// </summary>
        public override WorkOrderPermission GetWorkOrderPermission(DBSession session, object id)
        {
            try
            {
                return WorkOrderPermissionDAO.Instance().Retrieve(session, id);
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
        /// For the collection form the DAO method is Get, not Retrieve, and all ids go in one call.
        /// </summary>
        public override WorkOrderPermissionCollection GetWorkOrderPermissions(DBSession session, IdCollection ids)
        {
            try
            {
                return WorkOrderPermissionDAO.Instance().Get(session, ids);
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

        #endregion WorkOrderPermission

        #region WorkOrderStatus
        /// <summary>
        /// Looks up a status by id. The two methods below fetch particular statuses without any id.
        /// </summary>
        public override WorkOrderStatus GetWorkOrderStatus(DBSession session, object id)
        {
            try
            {
                return WorkOrderStatusDAO.Instance().Retrieve(session, id);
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
        /// Takes only the session, so which status counts as closed is decided inside
        /// GetClosedStatus.
        /// </summary>
        public override WorkOrderStatus GetClosedWorkOrderStatus(DBSession session)
        {
            try
            {
                return WorkOrderStatusDAO.Instance().GetClosedStatus(session);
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
        /// Counterpart of GetClosedWorkOrderStatus: the choice of open status is left to
        /// GetOpenStatus, and no id or name comes from the caller.
        /// </summary>
        public override WorkOrderStatus GetOpenWorkOrderStatus(DBSession session)
        {
            try
            {
                return WorkOrderStatusDAO.Instance().GetOpenStatus(session);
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
        #endregion WorkOrderStatus

        #region WorkOrderType
        /// <summary>
        /// As with the other CreateAndLoad wrappers, the caller should keep the returned
        /// WorkOrderType.
        /// </summary>
        public override WorkOrderType CreateWorkOrderType(DBSession session, WorkOrderType o)
        {
            try
            {
                return WorkOrderTypeDAO.Instance().CreateAndLoad(session, o);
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
        /// One of two listing calls for work order types. This one uses the DAO's GetAll, while
        /// GetAllTypes further down uses a different DAO method with the same return type.
        /// </summary>
        public override WorkOrderTypeCollection GetAllWorkOrderTypes(DBSession session)
        {
            try
            {
                return WorkOrderTypeDAO.Instance().GetAll(session);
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
        /// Returns the Info form of every type. Convert(DBSession, WorkOrderTypeInfo) below turns
        /// one entry into a full WorkOrderType.
        /// </summary>
        public override WorkOrderTypeInfoCollection GetAllWorkOrderTypeInfos(DBSession session)
        {
            try
            {
                return WorkOrderTypeDAO.Instance().GetAllInfos(session);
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
        /// Persists an existing type. Creating a new one goes through CreateWorkOrderType, whose
        /// result is returned, while this method returns nothing.
        /// </summary>
        public override void PersistWorkOrderType(DBSession session, WorkOrderType o)
        {
            try
            {
                WorkOrderTypeDAO.Instance().Persist(session, o);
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
        /// The WorkOrderTypeInfo overload of Convert. It goes to WorkOrderTypeDAO even though it
        /// shares its name with the work order and solution overloads.
        /// </summary>
        public override WorkOrderType Convert(DBSession session, WorkOrderTypeInfo info)
        {
            try
            {
                return WorkOrderTypeDAO.Instance().Convert(session, info);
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
        /// Reads a single type in Info form by id. Unlike the solution and SLA regions, no id-based
        /// full-object getter sits beside it here.
        /// </summary>
        public override WorkOrderTypeInfo GetWorkOrderTypeInfo(DBSession session, object id)
        {
            try
            {
                return WorkOrderTypeDAO.Instance().RetrieveInfo(session, id);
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
        /// Calls the DAO's GetAllTypes, not GetAll. Any difference from GetAllWorkOrderTypes lies
        /// in those two DAO methods.
        /// </summary>
        public override WorkOrderTypeCollection GetAllTypes(DBSession session)
        {
            try
            {
                return WorkOrderTypeDAO.Instance().GetAllTypes(session);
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
        /// parent is typed as object and forwarded unchanged, including null. Parentless types have
        /// their own method below that calls a different DAO query.
        /// </summary>
        public override WorkOrderTypeCollection FindWorkOrderTypesByNameAndParent(DBSession session, string name, object parent)
        {
            try
            {
                return WorkOrderTypeDAO.Instance().FindByNameAndParent(session, name, parent);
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
        /// Takes no parent argument and calls FindByNameAndNullParent. Callers looking for
        /// top-level types by name use this instead of passing null to the method above.
        /// </summary>
        public override WorkOrderTypeCollection FindWorkOrderTypesByNameAndNullParent(DBSession session, string name)
        {
            try
            {
                return WorkOrderTypeDAO.Instance().FindByNameAndNullParent(session, name);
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
        /// Looks up by name and returns a single WorkOrderType, while the Find methods above return
        /// collections. What happens when no type, or several types, share the name is decided by
        /// GetByName.
        /// </summary>
        public override WorkOrderType GetWorkOrderType(DBSession session, string name)
        {
            try
            {
                return WorkOrderTypeDAO.Instance().GetByName(session, name);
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
        #endregion WorkOrderType

        #region Solution
        /// <summary>
        /// Creates a solution through SolutionDAO.CreateAndLoad and returns the DAO's object, not
        /// o.
        /// </summary>
        public override Solution CreateSolution(DBSession session, Solution o)
        {
            try
            {
                return SolutionDAO.Instance().CreateAndLoad(session, o);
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
        /// Saves changes to an existing solution. It returns nothing, so any failure arrives only
        /// as an exception.
        /// </summary>
        public override void PersistSolution(DBSession session, Solution o)
        {
            try
            {
                SolutionDAO.Instance().Persist(session, o);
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
        /// Plain read without a lock flag, calling the two-argument Retrieve.
        /// </summary>
        public override Solution GetSolution(DBSession session, object id)
        {
            try
            {
                return SolutionDAO.Instance().Retrieve(session, id);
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
        /// Passes obtainLock straight to Retrieve. LockSolution and UnlockSolution below work on an
        /// object already in hand.
        /// </summary>
        public override Solution GetSolution(DBSession session, object id, bool obtainLock)
        {
            try
            {
                return SolutionDAO.Instance().Retrieve(session, id, obtainLock);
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
        /// Returns the Info form of one solution. Convert(DBSession, SolutionInfo) below builds the
        /// full object from it.
        /// </summary>
        public override SolutionInfo GetSolutionInfo(DBSession session, object id)
        {
            try
            {
                return SolutionDAO.Instance().RetrieveInfo(session, id);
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
        /// The SolutionInfo overload of Convert, bound at compile time by the argument's static
        /// type.
        /// </summary>
        public override Solution Convert(DBSession session, SolutionInfo info)
        {
            try
            {
                return SolutionDAO.Instance().Convert(session, info);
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
        /// Lists solutions in Info form. GetAllSolutions below returns full objects through GetAll.
        /// </summary>
        public override SolutionInfoCollection GetAllSolutionInfos(DBSession session)
        {
            try
            {
                return SolutionDAO.Instance().GetAllInfos(session);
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
        /// Full-object listing. For large sets, GetAllSolutionInfos with a later Convert on single
        /// entries is the other path this class offers.
        /// </summary>
        public override SolutionCollection GetAllSolutions(DBSession session)
        {
            try
            {
                return SolutionDAO.Instance().GetAll(session);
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
        /// Returns the DAO's result unchanged. A false value is not turned into an exception here.
        /// </summary>
        public override bool LockSolution(DBSession session, Solution lockableObject)
        {
            try
            {
                return SolutionDAO.Instance().Lock(session, lockableObject);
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
        /// Unlock counterpart of LockSolution. Nothing here ties the two calls together, so pairing
        /// them is up to the caller.
        /// </summary>
        public override bool UnlockSolution(DBSession session, Solution lockableObject)
        {
            try
            {
                return SolutionDAO.Instance().Unlock(session, lockableObject);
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

        #endregion Solution

        #region ServiceLevelAgreement

        /// <summary>
        /// Returns the agreement produced by ServiceLevelAgreementDAO.CreateAndLoad.
        /// </summary>
        public override ServiceLevelAgreement CreateServiceLevelAgreement(DBSession session, ServiceLevelAgreement o)
        {
            try
            {
                return ServiceLevelAgreementDAO.Instance().CreateAndLoad(session, o);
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
        /// Writes an existing agreement back through the DAO. No lock is taken or checked by this
        /// method.
        /// </summary>
        public override void PersistServiceLevelAgreement(DBSession session, ServiceLevelAgreement o)
        {
            try
            {
                ServiceLevelAgreementDAO.Instance().Persist(session, o);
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
        /// Reads by id with no lock flag. This region has no locking variant.
        /// </summary>
        public override ServiceLevelAgreement GetServiceLevelAgreement(DBSession session, object id)
        {
            try
            {
                return ServiceLevelAgreementDAO.Instance().Retrieve(session, id);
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
        /// The ServiceLevelAgreementInfo overload of Convert, the fourth Convert in this class.
        /// </summary>
        public override ServiceLevelAgreement Convert(DBSession session, ServiceLevelAgreementInfo info)
        {
            try
            {
                return ServiceLevelAgreementDAO.Instance().Convert(session, info);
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
        /// Returns every agreement as a full object. GetAllServiceLevelAgreementInfos below is the
        /// Info-form listing.
        /// </summary>
        public override ServiceLevelAgreementCollection GetAllServiceLevelAgreements(DBSession session)
        {
            try
            {
                return ServiceLevelAgreementDAO.Instance().GetAll(session);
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
        /// Info-form listing of all agreements through GetAllInfos.
        /// </summary>
        public override ServiceLevelAgreementInfoCollection GetAllServiceLevelAgreementInfos(DBSession session)
        {
            try
            {
                return ServiceLevelAgreementDAO.Instance().GetAllInfos(session);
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
        /// Reads one agreement in Info form by id through RetrieveInfo.
        /// </summary>
        public override ServiceLevelAgreementInfo GetServiceLevelAgreementInfo(DBSession session, object id)
        {
            try
            {
                return ServiceLevelAgreementDAO.Instance().RetrieveInfo(session, id);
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
        /// Returns a collection, not a single agreement, so more than one match or none at all is
        /// possible as far as this method's signature goes. Matching is done by FindByName.
        /// </summary>
        public override ServiceLevelAgreementCollection FindSlaByName(DBSession session, string slaName)
        {
            try
            {
                return ServiceLevelAgreementDAO.Instance().FindByName(session, slaName);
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

        #endregion ServiceLevelAgreement

        #region KnowledgeBaseType
        /// <summary>
        /// For knowledge base types this class offers create, persist and delete, each going to
        /// KnowledgeBaseTypeDAO with the caller's session.
        /// </summary>
        public override KnowledgeBaseType CreateKnowledgeBaseType(DBSession session, KnowledgeBaseType o)
        {
            try
            {
                return KnowledgeBaseTypeDAO.Instance().CreateAndLoad(session, o);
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
        /// Persists changes and returns nothing. A BaseException from the DAO reaches the caller
        /// unwrapped.
        /// </summary>
        public override void PersistKnowledgeBaseType(DBSession session, KnowledgeBaseType o)
        {
            try
            {
                KnowledgeBaseTypeDAO.Instance().Persist(session, o);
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
        /// Deletes the given type. Any exception that is not a BaseException, for example from a
        /// constraint the data layer enforces, comes back wrapped in a HelpDeskException.
        /// </summary>
        public override void DeleteKnowledgeBaseType(DBSession session, KnowledgeBaseType o)
        {
            try
            {
                KnowledgeBaseTypeDAO.Instance().Delete(session, o);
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
        #endregion KnowledgeBaseType

    }
}
