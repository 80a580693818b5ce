using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Credential;
using BrariVan.Core.DAO.Rules;
using BrariVan.Core.DataAccess;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Core.Rules
{
    public static class RulesFactory
    {
        public static Rules GetInstance(SecurityCredentials credentials)
        {
            return new Rules(credentials);
        }
    }

    /// <summary>
    /// Finds, executes and stores the policies of the rules contexts. Contexts are named by string
    /// ("WorkOrderLifecycle", "SkillRouting", "EmailRequestManagement").
    /// </summary>
    public class Rules : IDisposable
    {
        private static readonly ConcurrentDictionary<string, Type> _authorityTypes = new ConcurrentDictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        private readonly SecurityCredentials _credentials;
        private readonly Dictionary<string, ContextAuthority> _authorities = new Dictionary<string, ContextAuthority>(StringComparer.OrdinalIgnoreCase);

        internal Rules(SecurityCredentials credentials)
        {
            _credentials = credentials;
        }

        /// <summary>
        /// The best enabled policy of the context that matches the query: the first of
        /// <see cref="FindPolicies"/>.
        /// </summary>
        public bool TryGetPolicy(DBSession dbSession, string context, PolicyQuery policyQuery, out RulesPolicy policy)
        {
            policy = FindPolicies(dbSession, context, policyQuery).FirstOrDefault();
            return policy != null;
        }

        /// <summary>
        /// The enabled policies of the context that match the query, by ascending MatchingOrdinal;
        /// among equal ordinals the policy with more criteria set comes first, then the older one.
        /// </summary>
        public RulesPolicyCollection FindPolicies(DBSession dbSession, string context, PolicyQuery policyQuery)
        {
            return new RulesPolicyCollection(PolicyCache.GetPolicies(dbSession, context).Where(p => p.IsEnabled && policyQuery.Matches(p)));
        }

        /// <summary>
        /// Executes the policy with that id through the context's authority. Returns null when the
        /// policy no longer exists.
        /// </summary>
        public ExecutionResult ExecutePolicy(string context, int policyId, RuleArgs ruleArgs)
        {
            RulesPolicy policy = PolicyCache.GetPolicy(ruleArgs.DBSession, context, policyId);
            if (policy == null)
            {
                Log.Warn("Policy ID {0} of context {1} was not found; nothing executed.", policyId, context);
                return null;
            }
            return GetAuthority(context).ExecutePolicy(policy, ruleArgs);
        }

        public ExecutionResult ExecutePolicy(RulesPolicy policy, RuleArgs ruleArgs)
        {
            return GetAuthority(policy.Context).ExecutePolicy(policy, ruleArgs);
        }

        /// <summary>
        /// Inserts or updates the policy with its criteria, rules, rule properties and actions,
        /// at once in the session's connection and transaction.
        /// </summary>
        public void PersistPolicy(DBSession dbSession, RulesPolicy policy)
        {
            PolicyCache.Invalidate(policy.Context);
            RulesPolicyDAO.Instance().Persist(dbSession, policy);
            PolicyCache.Invalidate(policy.Context);
        }

        /// <summary>
        /// Deletes the policy with its criteria, rules, rule properties and actions.
        /// </summary>
        public void DeletePolicy(DBSession dbSession, RulesPolicy policy)
        {
            PolicyCache.Invalidate(policy.Context);
            RulesPolicyDAO.Instance().Delete(dbSession, policy);
            PolicyCache.Invalidate(policy.Context);
        }

        /// <summary>
        /// Whether another policy of the same context has the same name (ignoring case).
        /// </summary>
        public bool IsDuplicatePolicyName(DBSession dbSession, RulesPolicy policy)
        {
            if (policy.Name == null)
            {
                return false;
            }
            return RulesPolicyDAO.Instance().FindPoliciesByContextAndName(dbSession, policy.Context, policy.Name.Trim())
                .Any(p => p.Id != policy.Id);
        }

        /// <summary>
        /// Whether another policy of the same context sets exactly the same criteria; that policy
        /// is returned.
        /// </summary>
        public bool IsDuplicatePolicyCriteria(DBSession dbSession, RulesPolicy policy, out RulesPolicy duplicatePolicy)
        {
            string criteriaKey = GetCriteriaKey(policy);
            duplicatePolicy = RulesPolicyDAO.Instance().FindByContext(dbSession, policy.Context)
                .FirstOrDefault(p => p.Id != policy.Id && GetCriteriaKey(p) == criteriaKey);
            return duplicatePolicy != null;
        }

        public bool HavePoliciesBeenCreated(DBSession dbSession, string context)
        {
            return RulesPolicyDAO.Instance().Exists(dbSession, context);
        }

        /// <summary>
        /// The context's cached policies are re-read from the database on their next use.
        /// </summary>
        public void ForcePolicyCacheStaleCheck(string context)
        {
            PolicyCache.Invalidate(context);
        }

        public void Dispose()
        {
            _authorities.Clear();
        }

        private ContextAuthority GetAuthority(string context)
        {
            ContextAuthority authority;
            if (!_authorities.TryGetValue(context, out authority))
            {
                authority = (ContextAuthority)Activator.CreateInstance(_authorityTypes.GetOrAdd(context, FindAuthorityType), _credentials);
                _authorities[context] = authority;
            }
            return authority;
        }

        private static Type FindAuthorityType(string context)
        {
            string typeName = context + "ContextAuthority";
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(ContextAuthority.GetLoadableTypes)
                .FirstOrDefault(t => t.Name == typeName && t.IsClass && !t.IsAbstract
                    && typeof(ContextAuthority).IsAssignableFrom(t)
                    && t.GetConstructor(new[] { typeof(SecurityCredentials) }) != null);
        }

        private static string GetCriteriaKey(RulesPolicy policy)
        {
            return String.Join("\n", policy.MatchCriteria
                .Where(c => c != null && c.HasValue)
                .Select(c => c.GetType().Name + "|" + (c.Field ?? String.Empty).ToUpperInvariant() + "|" + c.NormalizedValue)
                .OrderBy(k => k, StringComparer.Ordinal));
        }
    }

    /// <summary>
    /// Process-wide cache of each context's policies (read-only instances shared by all callers).
    /// An entry is dropped when a policy of its context is stored or deleted, on
    /// ForcePolicyCacheStaleCheck, and after MaximumAge, so changes made by other processes are seen.
    /// </summary>
    internal static class PolicyCache
    {
        private static readonly TimeSpan MaximumAge = TimeSpan.FromSeconds(60);
        private static readonly object _sync = new object();
        private static readonly Dictionary<string, Entry> _entries = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, long> _generations = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);

        private sealed class Entry
        {
            public List<RulesPolicy> Policies;
            public DateTime LoadedUtc;
        }

        internal static List<RulesPolicy> GetPolicies(DBSession dbSession, string context)
        {
            string key = Key(context);
            long generation;
            lock (_sync)
            {
                Entry entry;
                if (_entries.TryGetValue(key, out entry) && DateTime.UtcNow - entry.LoadedUtc < MaximumAge)
                {
                    return entry.Policies;
                }
                _generations.TryGetValue(key, out generation);
            }

            List<RulesPolicy> policies = RulesPolicyDAO.Instance().FindByContext(dbSession, context)
                .OrderBy(p => p.MatchingOrdinal)
                .ThenByDescending(p => p.MatchCriteria.Count(c => c != null && c.HasValue))
                .ThenBy(p => p.Id)
                .ToList();

            lock (_sync)
            {
                long currentGeneration;
                _generations.TryGetValue(key, out currentGeneration);
                // a load that raced with an invalidation is used once but not kept
                if (currentGeneration == generation)
                {
                    _entries[key] = new Entry { Policies = policies, LoadedUtc = DateTime.UtcNow };
                }
            }
            return policies;
        }

        /// <summary>
        /// A policy missing from the cache is looked for once more in the database (it may have
        /// been created since the cache was filled).
        /// </summary>
        internal static RulesPolicy GetPolicy(DBSession dbSession, string context, int policyId)
        {
            RulesPolicy policy = GetPolicies(dbSession, context).FirstOrDefault(p => p.Id == policyId);
            if (policy == null)
            {
                Invalidate(context);
                policy = GetPolicies(dbSession, context).FirstOrDefault(p => p.Id == policyId);
            }
            return policy;
        }

        /// <summary>
        /// Entries are kept per database, so a policy read from one database is never served for another.
        /// </summary>
        private static string Key(string context)
        {
            return ConnectionManager.DatabasePath + "|" + (context ?? String.Empty);
        }

        internal static void Invalidate(string context)
        {
            string key = Key(context);
            lock (_sync)
            {
                _entries.Remove(key);
                long generation;
                _generations.TryGetValue(key, out generation);
                _generations[key] = generation + 1;
            }
        }
    }
}
