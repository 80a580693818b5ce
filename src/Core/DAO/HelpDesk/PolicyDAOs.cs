/*
 * Thin singleton wrappers over RulesPolicyDAO for three kinds of rule policy. Each Retrieve passes
 * the id through with its own policy type. The finders call FindByContext with one fixed context
 * string and copy the results into a typed collection. Private constructors leave Instance() as
 * the only way to get a DAO. SkillRoutingPolicyDAO has Retrieve only, with no finder and no
 * context constant.
 */
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.DAO.Rules;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.DAO.HelpDesk
{
    /// <summary>
    /// Lifecycle policies (context "WorkOrderLifecycle"), stored through RulesPolicyDAO.
    /// </summary>
    public class WorkOrderLifecyclePolicyDAO
    {
        /// <summary>
        /// GetAll finds policies only if they are stored under exactly this context string.
        /// </summary>
        private const string Context = "WorkOrderLifecycle";
        private static readonly WorkOrderLifecyclePolicyDAO _instance = new WorkOrderLifecyclePolicyDAO();

        private WorkOrderLifecyclePolicyDAO()
        {
        }

        public static WorkOrderLifecyclePolicyDAO Instance()
        {
            return _instance;
        }

        public WorkOrderLifecyclePolicy Retrieve(DBSession dbSession, object id)
        {
            return RulesPolicyDAO.Instance().Retrieve<WorkOrderLifecyclePolicy>(dbSession, id);
        }

        public WorkOrderLifecyclePolicyCollection GetAll(DBSession dbSession)
        {
            WorkOrderLifecyclePolicyCollection policies = new WorkOrderLifecyclePolicyCollection();
            // A null condition lists every policy in the context.
            policies.AddRange(RulesPolicyDAO.Instance().FindByContext<WorkOrderLifecyclePolicy>(dbSession, Context, null));
            return policies;
        }
    }

    /// <summary>
    /// Skill routing policies (context "SkillRouting"), stored through RulesPolicyDAO.
    /// </summary>
    public class SkillRoutingPolicyDAO
    {
        private static readonly SkillRoutingPolicyDAO _instance = new SkillRoutingPolicyDAO();

        private SkillRoutingPolicyDAO()
        {
        }

        public static SkillRoutingPolicyDAO Instance()
        {
            return _instance;
        }

        public SkillRoutingPolicy Retrieve(DBSession dbSession, object id)
        {
            return RulesPolicyDAO.Instance().Retrieve<SkillRoutingPolicy>(dbSession, id);
        }
    }

    /// <summary>
    /// E-mail request policies (context "EmailRequestManagement"), stored through RulesPolicyDAO;
    /// lists come by ascending MatchingOrdinal.
    /// </summary>
    public class EmailRequestPolicyDAO
    {
        private const string Context = "EmailRequestManagement";
        private static readonly EmailRequestPolicyDAO _instance = new EmailRequestPolicyDAO();

        private EmailRequestPolicyDAO()
        {
        }

        public static EmailRequestPolicyDAO Instance()
        {
            return _instance;
        }

        public EmailRequestPolicy Retrieve(DBSession dbSession, object id)
        {
            return RulesPolicyDAO.Instance().Retrieve<EmailRequestPolicy>(dbSession, id);
        }

        /// <summary>
        /// The policies with that name (ignoring case).
        /// </summary>
        public EmailRequestPolicyCollection FindEmailRequestPoliciesByName(DBSession dbSession, string name)
        {
            EmailRequestPolicyCollection policies = new EmailRequestPolicyCollection();
            // The name is bound as @p1 of the condition text. NOCASE may return several policies
            // whose names differ only in case.
            policies.AddRange(RulesPolicyDAO.Instance().FindByContext<EmailRequestPolicy>(dbSession, Context, "NAME = @p1 COLLATE NOCASE", name));
            return policies;
        }

        public EmailRequestPolicyCollection FindAllEnabledEmailRequestPolicies(DBSession dbSession)
        {
            EmailRequestPolicyCollection policies = new EmailRequestPolicyCollection();
            // Any non-zero ISENABLED counts as enabled, not just 1.
            policies.AddRange(RulesPolicyDAO.Instance().FindByContext<EmailRequestPolicy>(dbSession, Context, "ISENABLED <> 0"));
            return policies;
        }
    }
}
