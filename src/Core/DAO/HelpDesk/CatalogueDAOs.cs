/*
 * Data access for the help-desk catalogue: work order statuses and types, knowledge-base topics
 * and solutions, service level agreements, e-mail monitor addresses, work order lifecycle states
 * and schedules. Each concrete DAO is a singleton reached through Instance() and builds on
 * DAOBase's Query, Retrieve and Persist, taking a session on every call. Query text is a SQL
 * condition with @p0-style parameters, and names are matched with COLLATE NOCASE or ordinal
 * ignore-case comparison. The type and topic DAOs reread their whole table on each read to rebuild
 * parent and child links in memory. Lifecycle states are read from a view and written back by a
 * saver registered with DBSession, and schedules fill in their last work order's dates from TASKS
 * after loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.DAO.HelpDesk
{
    /// <summary>
    /// Helpers shared by the status, type, knowledge-base, SLA, lifecycle, schedule and e-mail monitor
    /// DAOs.
    /// </summary>
    internal static class CatalogueData
    {
        /// <summary>
        /// Null and DBNull both mean no date. Any other value is converted to a double with the
        /// invariant culture and handed to DatabaseDialectHelper.FromJulian.
        /// </summary>
        internal static DateTime? ToDateTime(object julianDay)
        {
            if (julianDay == null || julianDay is DBNull)
            {
                return null;
            }
            return DatabaseDialectHelper.FromJulian(Convert.ToDouble(julianDay, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Only the id is bound as a parameter, while the table and key column are spliced into the
        /// SQL text; the caller in this file passes the names EntityMap gives for the entity. Any
        /// count above zero means the row exists.
        /// </summary>
        internal static bool RowExists(DBSession session, string table, string keyColumn, int id)
        {
            object count = session.Scalar("SELECT COUNT(*) FROM " + table + " WHERE " + keyColumn + " = @p0", id);
            return Convert.ToInt32(count, CultureInfo.InvariantCulture) > 0;
        }
    }

    /// <summary>
    /// The DAOs of the lockable catalogue objects (knowledge-base topics and solutions): batch lock
    /// and unlock by id, and an object that was deleted holds no lock any more, so unlocking it
    /// succeeds (DeleteSolution unlocks after deleting).
    /// </summary>
    public abstract class LockableCatalogueDAO<T> : DAOBase<T> where T : LockableBusinessObject
    {
        /// <summary>
        /// The row check runs only after the base unlock has failed. If the row still exists, the
        /// failure stands. If it is gone, the lock fields are cleared on the object alone and true
        /// is returned, with nothing written.
        /// </summary>
        public override bool Unlock(DBSession session, T o)
        {
            if (base.Unlock(session, o))
            {
                return true;
            }
            // The key is unboxed to int, so T's key must be an int; any other key type throws
            // InvalidCastException here.
            EntityMap map = EntityMap.For(typeof(T));
            if (CatalogueData.RowExists(session, map.Table, map.Key.Name, (int)map.GetKey(o)))
            {
                return false;
            }
            o.LockedBy = null;
            o.WasLocked = false;
            return true;
        }

        /// <summary>
        /// Locks each object; returns the ids that could not be locked (missing or held by another
        /// owner).
        /// </summary>
        public IdCollection BatchLock(DBSession session, IdCollection ids)
        {
            // The loop carries on after a failure, so one bad id does not stop the rest. Locks
            // already taken are kept, and an empty id list returns an empty collection.
            IdCollection failed = new IdCollection();
            foreach (int id in ids)
            {
                T entity = session.Get<T>(id);
                if (entity == null || !Lock(session, entity))
                {
                    failed.Add(id);
                }
            }
            return failed;
        }

        /// <summary>
        /// Unlocks each object; returns the ids that could not be unlocked. A row that no longer
        /// exists holds no lock and is skipped.
        /// </summary>
        public IdCollection BatchUnlock(DBSession session, IdCollection ids)
        {
            IdCollection failed = new IdCollection();
            foreach (int id in ids)
            {
                // Unlike BatchLock, an id that Get cannot find is not reported as failed.
                T entity = session.Get<T>(id);
                if (entity != null && !Unlock(session, entity))
                {
                    failed.Add(id);
                }
            }
            return failed;
        }
    }

    /// <summary>
    /// Statuses form two levels through PARENTSTATUSID, and each belongs to a system status such as
    /// Open or Closed. Every finder orders its results by WorkOrderStatusId.
    /// </summary>
    public class WorkOrderStatusDAO : DAOBase<WorkOrderStatus>
    {
        private static readonly WorkOrderStatusDAO _instance = new WorkOrderStatusDAO();

        public static WorkOrderStatusDAO Instance()
        {
            return _instance;
        }

        /// <summary>
        /// Looks up by info.Id only and ignores the name, unlike WorkOrderTypeDAO.Convert.
        /// </summary>
        public WorkOrderStatus Convert(DBSession session, WorkOrderStatusInfo info)
        {
            return Retrieve(session, info.Id);
        }

        /// <summary>
        /// Rereads the saved row by o.Id, so o.Id must be set once Persist returns.
        /// </summary>
        public WorkOrderStatus CreateAndLoad(DBSession session, WorkOrderStatus o)
        {
            Persist(session, o);
            return Retrieve(session, o.Id);
        }

        public WorkOrderStatusCollection FindByName(DBSession session, string name)
        {
            // Several statuses may share a name that differs only in case, so a collection is
            // returned.
            return ToCollection<WorkOrderStatusCollection>(Query(session, "NAME = @p0 COLLATE NOCASE ORDER BY WorkOrderStatusId", name));
        }

        public WorkOrderStatusCollection GetAllChoosable(DBSession session)
        {
            return ToCollection<WorkOrderStatusCollection>(Query(session, "ISCHOOSABLE = 1 ORDER BY WorkOrderStatusId"));
        }

        public WorkOrderStatusInfoCollection GetAllChoosableInfos(DBSession session)
        {
            return ToInfos<WorkOrderStatusInfoCollection, WorkOrderStatusInfo>(GetAllChoosable(session), ToInfo);
        }

        /// <summary>
        /// The top-level statuses, which other statuses may have as parent.
        /// </summary>
        public WorkOrderStatusCollection GetAllParentable(DBSession session)
        {
            return ToCollection<WorkOrderStatusCollection>(Query(session, "PARENTSTATUSID IS NULL ORDER BY WorkOrderStatusId"));
        }

        public WorkOrderStatus GetClosedStatus(DBSession session)
        {
            return GetDefaultStatus(session, WorkOrderSystemStatus.Closed);
        }

        public WorkOrderStatus GetOpenStatus(DBSession session)
        {
            return GetDefaultStatus(session, WorkOrderSystemStatus.Open);
        }

        public WorkOrderStatusInfo RetrieveInfo(DBSession session, object id)
        {
            return ToInfo(Retrieve(session, id));
        }

        /// <summary>
        /// The default status of the system status, else its first choosable one, else its first.
        /// </summary>
        private WorkOrderStatus GetDefaultStatus(DBSession session, WorkOrderSystemStatus systemStatus)
        {
            List<WorkOrderStatus> statuses = Query(session, "SYSTEMSTATUS = @p0 ORDER BY ISDEFAULT DESC, ISCHOOSABLE DESC, WorkOrderStatusId", (int)systemStatus);
            // An empty match throws instead of returning null, so GetOpenStatus and
            // GetClosedStatus never return null.
            if (statuses.Count == 0)
            {
                throw new ObjectNotFoundException(String.Format("No work order status with system status {0} exists.", systemStatus));
            }
            return statuses[0];
        }

        private static WorkOrderStatusInfo ToInfo(WorkOrderStatus status)
        {
            return new WorkOrderStatusInfo { Id = status.Id, Name = status.Name };
        }
    }

    /// <summary>
    /// Every load links the whole type tree (Parent, Refinements), so any node handed out carries
    /// its parent and its refinements.
    /// </summary>
    public class WorkOrderTypeDAO : DAOBase<WorkOrderType>
    {
        private static readonly WorkOrderTypeDAO _instance = new WorkOrderTypeDAO();

        public static WorkOrderTypeDAO Instance()
        {
            return _instance;
        }

        /// <summary>
        /// LoadTree's list is discarded; the call is made for the Parent and Refinements links it
        /// sets on the nodes the session loads.
        /// </summary>
        public override WorkOrderType Retrieve(DBSession session, object id)
        {
            WorkOrderType type = base.Retrieve(session, id);
            LoadTree(session);
            return type;
        }

        /// <summary>
        /// Saves the node, then its refinements under it.
        /// </summary>
        public override void Persist(DBSession session, WorkOrderType o)
        {
            if (o.Parent != null && o.Parent.Id != 0)
            {
                o.ParentId = o.Parent.Id;
            }
            // Saving this node before the loop gives it an id, which each refinement then picks up
            // as ParentId through the Parent set just below.
            base.Persist(session, o);
            foreach (WorkOrderType refinement in o.Refinements)
            {
                refinement.Parent = o;
                Persist(session, refinement);
            }
        }

        /// <summary>
        /// An Id of 0 marks an info with no stored id, so the lookup falls back to the name;
        /// GetByName throws when nothing matches.
        /// </summary>
        public WorkOrderType Convert(DBSession session, WorkOrderTypeInfo info)
        {
            return info.Id != 0 ? Retrieve(session, info.Id) : GetByName(session, info.Name);
        }

        public WorkOrderType CreateAndLoad(DBSession session, WorkOrderType o)
        {
            Persist(session, o);
            return Retrieve(session, o.Id);
        }

        /// <summary>
        /// Filtering happens in memory on the loaded tree, not in SQL.
        /// </summary>
        public WorkOrderTypeCollection FindByNameAndNullParent(DBSession session, string name)
        {
            return ToCollection<WorkOrderTypeCollection>(LoadTree(session).Where(t => t.ParentId == null && NameEquals(t, name)));
        }

        /// <summary>
        /// parent may be a WorkOrderType, a WorkOrderTypeInfo (by id, or by name when it has none),
        /// a type name or an id.
        /// </summary>
        public WorkOrderTypeCollection FindByNameAndParent(DBSession session, string name, object parent)
        {
            List<WorkOrderType> all = LoadTree(session);
            HashSet<int> parentIds = ResolveParentIds(all, parent);
            return ToCollection<WorkOrderTypeCollection>(all.Where(t => t.ParentId.HasValue && parentIds.Contains(t.ParentId.Value) && NameEquals(t, name)));
        }

        public WorkOrderTypeInfoCollection FindTypeInfos(DBSession session, IdCollection ids)
        {
            // Ids not found in the tree are dropped without error, and the infos come in the
            // tree's NAME order, not in the order of ids.
            return ToInfos<WorkOrderTypeInfoCollection, WorkOrderTypeInfo>(LoadTree(session).Where(t => ids.Contains(t.Id)), ToInfo);
        }

        /// <summary>
        /// Every node of the tree (types, subtypes and categories).
        /// </summary>
        public WorkOrderTypeCollection GetAll(DBSession session)
        {
            return ToCollection<WorkOrderTypeCollection>(LoadTree(session));
        }

        /// <summary>
        /// The distinct names of the categories (nodes two levels below a type).
        /// </summary>
        public IList GetAllCategories(DBSession session)
        {
            return NamesAtLevel(LoadTree(session), 2);
        }

        public WorkOrderTypeInfoCollection GetAllInfos(DBSession session)
        {
            return ToInfos<WorkOrderTypeInfoCollection, WorkOrderTypeInfo>(LoadTree(session), ToInfo);
        }

        /// <summary>
        /// The distinct names of the subtypes (nodes one level below a type).
        /// </summary>
        public IList GetAllSubTypes(DBSession session)
        {
            return NamesAtLevel(LoadTree(session), 1);
        }

        /// <summary>
        /// The top-level types, each with its subtypes and their categories as Refinements.
        /// </summary>
        public WorkOrderTypeCollection GetAllTypes(DBSession session)
        {
            return ToCollection<WorkOrderTypeCollection>(LoadTree(session).Where(t => t.ParentId == null));
        }

        /// <summary>
        /// The node with that name, top-level types first; ObjectNotFoundException when none.
        /// </summary>
        public WorkOrderType GetByName(DBSession session, string name)
        {
            // OrderBy is a stable sort, so among nodes at the same depth the NAME-then-id order of
            // LoadTree decides. Example: a subtype named "Printer" wins over a category named
            // "Printer", whatever their ids.
            WorkOrderType type = LoadTree(session).Where(t => NameEquals(t, name)).OrderBy(Level).FirstOrDefault();
            if (type == null)
            {
                throw new ObjectNotFoundException(String.Format("Work order type \"{0}\" was not found.", name));
            }
            return type;
        }

        public WorkOrderTypeInfo RetrieveInfo(DBSession session, object id)
        {
            return ToInfo(Retrieve(session, id));
        }

        /// <summary>
        /// Every Refinements list is cleared first, so nodes kept from an earlier load are not
        /// filled twice. Each node is then added to its parent's list in the query's NAME order and
        /// linked through LinkParent. A ParentId with no matching row passes null to LinkParent,
        /// even though ParentId still holds a value.
        /// </summary>
        private List<WorkOrderType> LoadTree(DBSession session)
        {
            List<WorkOrderType> all = Query(session, "ORDER BY NAME, WorkOrderTypeNodeId");
            Dictionary<int, WorkOrderType> byId = all.ToDictionary(t => t.Id);
            foreach (WorkOrderType type in all)
            {
                type.Refinements.Clear();
            }
            foreach (WorkOrderType type in all)
            {
                WorkOrderType parent = null;
                if (type.ParentId.HasValue && byId.TryGetValue(type.ParentId.Value, out parent))
                {
                    parent.Refinements.Add(type);
                }
                type.LinkParent(parent);
            }
            return all;
        }

        /// <summary>
        /// Counts Parent hops to the root: a top-level type is 0, a subtype 1 and a category 2. The
        /// cap of 100 ends the walk if the parent chain loops, so such a node reports 100.
        /// </summary>
        private static int Level(WorkOrderType type)
        {
            int level = 0;
            for (WorkOrderType parent = type.Parent; parent != null && level < 100; parent = parent.Parent)
            {
                level++;
            }
            return level;
        }

        /// <summary>
        /// Distinct keeps the first spelling it meets, which follows the tree's NAME order; the
        /// result is then sorted ignoring case.
        /// </summary>
        private static IList NamesAtLevel(IEnumerable<WorkOrderType> types, int level)
        {
            return types.Where(t => Level(t) == level)
                .Select(t => t.Name)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(n => n, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// A WorkOrderType is taken by its Id even when that is 0. An info without an id is matched
        /// by name only. A null parent passes through every branch and gives an empty set, so
        /// FindByNameAndParent then finds nothing.
        /// </summary>
        private static HashSet<int> ResolveParentIds(List<WorkOrderType> all, object parent)
        {
            HashSet<int> ids = new HashSet<int>();
            WorkOrderType parentType = parent as WorkOrderType;
            WorkOrderTypeInfo parentInfo = parent as WorkOrderTypeInfo;
            if (parentType != null)
            {
                ids.Add(parentType.Id);
            }
            else if (parentInfo != null && parentInfo.Id != 0)
            {
                ids.Add(parentInfo.Id);
            }
            else if (parentInfo != null || parent is string)
            {
                string parentName = parentInfo != null ? parentInfo.Name : (string)parent;
                int id;
                // Only a bare string is tried as a number, never an info's name.
                if (parentInfo == null && Int32.TryParse(parentName, NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                {
                    ids.Add(id);
                }
                foreach (WorkOrderType type in all.Where(t => NameEquals(t, parentName)))
                {
                    ids.Add(type.Id);
                }
            }
            else if (parent != null)
            {
                // Any other object, such as a boxed int or long, is converted to an int; a value
                // that cannot be converted, or is out of int range, throws.
                ids.Add(global::System.Convert.ToInt32(parent, CultureInfo.InvariantCulture));
            }
            return ids;
        }

        /// <summary>
        /// A null name matches only a node whose Name is also null.
        /// </summary>
        private static bool NameEquals(WorkOrderType type, string name)
        {
            return String.Equals(type.Name, name, StringComparison.OrdinalIgnoreCase);
        }

        private static WorkOrderTypeInfo ToInfo(WorkOrderType type)
        {
            return new WorkOrderTypeInfo(type.Name) { Id = type.Id };
        }
    }

    /// <summary>
    /// Every load links the topic tree, so a topic carries its child topics (KnowledgeBaseTypes).
    /// </summary>
    public class KnowledgeBaseTypeDAO : LockableCatalogueDAO<KnowledgeBaseType>
    {
        private static readonly KnowledgeBaseTypeDAO _instance = new KnowledgeBaseTypeDAO();

        public static KnowledgeBaseTypeDAO Instance()
        {
            return _instance;
        }

        /// <summary>
        /// As in WorkOrderTypeDAO, the tree is reloaded after the fetch for its links, and the list
        /// is discarded.
        /// </summary>
        public override KnowledgeBaseType Retrieve(DBSession session, object id)
        {
            KnowledgeBaseType topic = base.Retrieve(session, id);
            LoadTree(session);
            return topic;
        }

        public KnowledgeBaseType Convert(DBSession session, KnowledgeBaseTypeInfo info)
        {
            return Retrieve(session, info.Id);
        }

        public KnowledgeBaseType CreateAndLoad(DBSession session, KnowledgeBaseType o)
        {
            Persist(session, o);
            return Retrieve(session, o.Id);
        }

        public KnowledgeBaseTypeCollection GetAll(DBSession session)
        {
            return ToCollection<KnowledgeBaseTypeCollection>(LoadTree(session));
        }

        /// <summary>
        /// Topics get only child lists, with no Parent link. A topic that names itself as parent is
        /// skipped so it does not become its own child. A parent id with no row leaves the topic
        /// out of every list.
        /// </summary>
        private List<KnowledgeBaseType> LoadTree(DBSession session)
        {
            List<KnowledgeBaseType> all = Query(session, "ORDER BY NAME, KB_TYPEID");
            Dictionary<int, KnowledgeBaseType> byId = all.ToDictionary(t => t.Id);
            foreach (KnowledgeBaseType topic in all)
            {
                topic.KnowledgeBaseTypes.Clear();
            }
            foreach (KnowledgeBaseType topic in all)
            {
                KnowledgeBaseType parent;
                if (topic.ParentId.HasValue && topic.ParentId.Value != topic.Id && byId.TryGetValue(topic.ParentId.Value, out parent))
                {
                    parent.KnowledgeBaseTypes.Add(topic);
                }
            }
            return all;
        }
    }

    public class SolutionDAO : LockableCatalogueDAO<Solution>
    {
        private static readonly SolutionDAO _instance = new SolutionDAO();

        public static SolutionDAO Instance()
        {
            return _instance;
        }

        /// <summary>
        /// Stamps LastUpdatedDate and saves.
        /// </summary>
        public override void Persist(DBSession session, Solution o)
        {
            o.LastUpdatedDate = DateTime.Now;
            base.Persist(session, o);
        }

        public Solution Convert(DBSession session, SolutionInfo info)
        {
            return Retrieve(session, info.Id);
        }

        public Solution CreateAndLoad(DBSession session, Solution o)
        {
            Persist(session, o);
            return Retrieve(session, o.Id);
        }

        public SolutionCollection GetAll(DBSession session)
        {
            return ToCollection<SolutionCollection>(Query(session, "ORDER BY SOLUTIONID"));
        }

        public SolutionInfoCollection GetAllInfos(DBSession session)
        {
            return ToInfos<SolutionInfoCollection, SolutionInfo>(GetAll(session), ToInfo);
        }

        /// <summary>
        /// The number of solutions of the topic that SetSolutionStateForTopic's update changes: not
        /// yet in the state and with COMPFLAG NULL.
        /// </summary>
        public int GetSolutionCountForStateUpdate(DBSession session, int topicId, int solutionStateType)
        {
            object count = session.Scalar(
                "SELECT COUNT(*) FROM SOLUTION WHERE KB_TYPEID = @p0 AND SOLUTIONVISIBILITYTYPEID != @p1 AND COMPFLAG IS NULL",
                topicId, solutionStateType);
            // global:: is needed because the class's own Convert method hides System.Convert, and
            // the name System inside BrariVan.Core.DAO resolves to the BrariVan.Core.DAO.System
            // namespace.
            return global::System.Convert.ToInt32(count, CultureInfo.InvariantCulture);
        }

        public SolutionInfo RetrieveInfo(DBSession session, object id)
        {
            return ToInfo(Retrieve(session, id));
        }

        private static SolutionInfo ToInfo(Solution solution)
        {
            return new SolutionInfo { Id = solution.Id, Title = solution.Title };
        }
    }

    public class ServiceLevelAgreementDAO : DAOBase<ServiceLevelAgreement>
    {
        private static readonly ServiceLevelAgreementDAO _instance = new ServiceLevelAgreementDAO();

        public static ServiceLevelAgreementDAO Instance()
        {
            return _instance;
        }

        public ServiceLevelAgreement Convert(DBSession session, ServiceLevelAgreementInfo info)
        {
            return Retrieve(session, info.Id);
        }

        public ServiceLevelAgreement CreateAndLoad(DBSession session, ServiceLevelAgreement o)
        {
            Persist(session, o);
            return Retrieve(session, o.Id);
        }

        /// <summary>
        /// Agreements whose name or identifier name is the given one.
        /// </summary>
        public ServiceLevelAgreementCollection FindByName(DBSession session, string name)
        {
            return ToCollection<ServiceLevelAgreementCollection>(Query(session,
                "NAME = @p0 COLLATE NOCASE OR IDENTIFIERNAME = @p0 COLLATE NOCASE ORDER BY ServiceLevelAgreementId", name));
        }

        public ServiceLevelAgreementCollection GetAll(DBSession session)
        {
            return ToCollection<ServiceLevelAgreementCollection>(Query(session, "ORDER BY ServiceLevelAgreementId"));
        }

        public ServiceLevelAgreementInfoCollection GetAllInfos(DBSession session)
        {
            return ToInfos<ServiceLevelAgreementInfoCollection, ServiceLevelAgreementInfo>(GetAll(session), ToInfo);
        }

        public ServiceLevelAgreementInfo RetrieveInfo(DBSession session, object id)
        {
            return ToInfo(Retrieve(session, id));
        }

        /// <summary>
        /// Only Id and IdentifierName are copied; Name stays out of the info.
        /// </summary>
        private static ServiceLevelAgreementInfo ToInfo(ServiceLevelAgreement agreement)
        {
            return new ServiceLevelAgreementInfo { Id = agreement.Id, IdentifierName = agreement.IdentifierName };
        }
    }

    public class EmailMonitorAddressDAO : DAOBase<EmailMonitorAddress>
    {
        private static readonly EmailMonitorAddressDAO _instance = new EmailMonitorAddressDAO();

        public static EmailMonitorAddressDAO Instance()
        {
            return _instance;
        }

        public EmailMonitorAddress Convert(DBSession session, EmailMonitorAddressInfo info)
        {
            return Retrieve(session, info.Id);
        }

        /// <summary>
        /// Both finders ignore case and may return several rows, ordered by id.
        /// </summary>
        public EmailMonitorAddressCollection FindByDisplayName(DBSession session, string name)
        {
            return ToCollection<EmailMonitorAddressCollection>(Query(session, "DISPLAYNAME = @p0 COLLATE NOCASE ORDER BY EmailMonitorAddressId", name));
        }

        public EmailMonitorAddressCollection FindByEmailAddress(DBSession session, string address)
        {
            return ToCollection<EmailMonitorAddressCollection>(Query(session, "EMAILADDRESS = @p0 COLLATE NOCASE ORDER BY EmailMonitorAddressId", address));
        }

        public EmailMonitorAddressCollection GetAll(DBSession session)
        {
            return ToCollection<EmailMonitorAddressCollection>(Query(session, "ORDER BY EmailMonitorAddressId"));
        }

        public EmailMonitorAddressInfoCollection GetAllInfos(DBSession session)
        {
            return ToInfos<EmailMonitorAddressInfoCollection, EmailMonitorAddressInfo>(GetAll(session), ToInfo);
        }

        public EmailMonitorAddressInfo RetrieveInfo(DBSession session, object id)
        {
            return ToInfo(Retrieve(session, id));
        }

        private static EmailMonitorAddressInfo ToInfo(EmailMonitorAddress address)
        {
            return new EmailMonitorAddressInfo { Id = address.Id, EmailAddress = address.EmailAddress, DisplayName = address.DisplayName };
        }
    }

    /// <summary>
    /// Lifecycle states are read from the view vWorkOrderLifecycleState; what the monitor records
    /// (last visit, policy applied date, and the policy, status and technician the work order has
    /// after the rules ran) is written to the table WorkOrderLifecycleState, and new events to
    /// WorkOrderEvent.
    /// </summary>
    public class WorkOrderLifecycleStateDAO : DAOBase<WorkOrderLifecycleState>
    {
        private static readonly WorkOrderLifecycleStateDAO _instance = new WorkOrderLifecycleStateDAO();

        /// <summary>
        /// Runs once, before the class is first used. The _instance initializer has run by then, so
        /// the lambda can call _instance.
        /// </summary>
        static WorkOrderLifecycleStateDAO()
        {
            // The view cannot be updated: a state tracked by a session is saved through Persist when
            // the monitor stamped it or recorded events.
            DBSession.RegisterSaver(typeof(WorkOrderLifecycleState), (session, o) =>
            {
                WorkOrderLifecycleState state = (WorkOrderLifecycleState)o;
                // An event with Id 0 has not been saved yet. A state with neither a recorded visit
                // nor new events is left unwritten.
                if (state.IsVisitRecorded || state.WorkOrderEvents.Any(e => e.Id == 0))
                {
                    _instance.Persist(session, state);
                }
            });
        }

        public static WorkOrderLifecycleStateDAO Instance()
        {
            return _instance;
        }

        /// <summary>
        /// Evaluated against the current time, like each candidate from FindMonitoringCandidates.
        /// </summary>
        public override WorkOrderLifecycleState Retrieve(DBSession session, object id)
        {
            WorkOrderLifecycleState state = base.Retrieve(session, id);
            state.Evaluate(DateTime.Now);
            return state;
        }

        /// <summary>
        /// The states of work orders under a policy where something happened since the monitor's
        /// last visit (see WorkOrderLifecycleState); completed work orders only until the visit
        /// after their completion.
        /// </summary>
        public WorkOrderLifecycleStateCollection FindMonitoringCandidates(DBSession session)
        {
            // One timestamp for the whole batch, so every candidate is evaluated against the same
            // instant.
            DateTime now = DateTime.Now;
            WorkOrderLifecycleStateCollection candidates = new WorkOrderLifecycleStateCollection();
            // The SQL filter is coarse: it keeps states under a policy that are open, never
            // monitored, or completed after the last visit. A completed work order passes only
            // until a visit is recorded after its completion. NeedsMonitoring then narrows the
            // list.
            foreach (WorkOrderLifecycleState state in Query(session,
                "PolicyId IS NOT NULL AND (IsCompleted = 0 OR LastMonitoredDate IS NULL OR CompletedStatusDate > LastMonitoredDate) ORDER BY WOID"))
            {
                state.Evaluate(now);
                if (state.NeedsMonitoring)
                {
                    candidates.Add(state);
                }
            }
            return candidates;
        }

        public override void Persist(DBSession session, WorkOrderLifecycleState o)
        {
            o.RecordVisit();
            session.Execute(
                "INSERT OR REPLACE INTO WorkOrderLifecycleState (WOID, LastMonitoredDate, PolicyAppliedDate, MonitoredPolicyId, MonitoredStatusId, MonitoredTechnicianId) "
                + "SELECT WOID, @p1, @p2, PolicyId, WorkOrderStatusId, TechnicianId FROM vWorkOrderLifecycleState WHERE WOID = @p0",
                o.Id, o.LastMonitoredDate, o.PolicyAppliedDate);
            foreach (WorkOrderEvent workOrderEvent in o.WorkOrderEvents)
            {
                // Only events with Id 0 are saved, each tagged with this state's id as
                // WorkOrderId.
                if (workOrderEvent.Id == 0)
                {
                    workOrderEvent.WorkOrderId = o.Id;
                    session.Save(workOrderEvent);
                }
            }
        }
    }

    public class WorkOrderScheduleDAO : DAOBase<WorkOrderSchedule>
    {
        private static readonly WorkOrderScheduleDAO _instance = new WorkOrderScheduleDAO();

        public static WorkOrderScheduleDAO Instance()
        {
            return _instance;
        }

        /// <summary>
        /// Fills in the last work order's dates, as GetAllEnabledSchedules does for each schedule.
        /// </summary>
        public override WorkOrderSchedule Retrieve(DBSession session, object id)
        {
            WorkOrderSchedule schedule = base.Retrieve(session, id);
            LoadLastWorkOrder(session, schedule);
            return schedule;
        }

        public WorkOrderScheduleCollection GetAllEnabledSchedules(DBSession session)
        {
            WorkOrderScheduleCollection schedules = new WorkOrderScheduleCollection();
            foreach (WorkOrderSchedule schedule in Query(session, "ISENABLED = 1 ORDER BY WorkOrderScheduleId"))
            {
                LoadLastWorkOrder(session, schedule);
                schedules.Add(schedule);
            }
            return schedules;
        }

        /// <summary>
        /// Reads when the last created work order was created and completed; a work order deleted
        /// since leaves the schedule without a last work order.
        /// </summary>
        private static void LoadLastWorkOrder(DBSession session, WorkOrderSchedule schedule)
        {
            if (schedule.LastWorkOrder == null)
            {
                return;
            }
            // Only the first matching row of TASKS is read.
            DataTable table = session.Select("SELECT OPENDATE, COMPLETED FROM TASKS WHERE WOID = @p0", schedule.LastWorkOrder.Id);
            if (table.Rows.Count == 0)
            {
                schedule.LastWorkOrder = null;
                return;
            }
            // A NULL COMPLETED gives a null CompletedDate through ToDateTime.
            schedule.LastWorkOrder.CreatedDate = CatalogueData.ToDateTime(table.Rows[0]["OPENDATE"]);
            schedule.LastWorkOrder.CompletedDate = CatalogueData.ToDateTime(table.Rows[0]["COMPLETED"]);
        }
    }
}
