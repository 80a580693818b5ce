/*
 * Tests the rules engine: matching stored e-mail request policies by query, keeping the policy
 * cache in step with the database, deciding which work order lifecycle rules fire for a given
 * state, and running rule actions through executors. RecordActionExecutor logs the args each
 * action receives in a static list, and FailActionExecutor always throws; together they show which
 * actions run and how a failure surfaces. Lifecycle tests build a WorkOrderLifecycleState through
 * State, which evaluates it against a fixed instant, and read the names of the fired rules from
 * the result. Two tests change process-wide settings and restore them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BrariVan.Business.HelpDesk.HelpDeskImpl.WorkOrderLifecycle;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Configuration;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Rules;
using Xunit;
using RuleAction = BrariVan.Core.BOM.Rules.Action;

namespace HelpDesk.Tests
{
    /// <summary>
    /// Found by name ("Record") by the rules engine: records the args each run gets.
    /// </summary>
    public class RecordActionExecutor : ActionExecutor
    {
        /// <summary>
        /// Static, so it is shared by every test in the process. A test must clear it before
        /// running actions and read it only afterwards.
        /// </summary>
        public static readonly List<RuleArgs> Seen = new List<RuleArgs>();

        public override ExecutionResult Execute(RuleAction action, RuleArgs ruleArgs)
        {
            Seen.Add(ruleArgs);
            // Returns a result carrying the action's name and id, which the stored-policy test
            // counts as successful through WasSuccess.
            return new ExecutionResult(action.Name, action.Id, ExecutionResultType.Action, true, true);
        }
    }

    public class FailActionExecutor : ActionExecutor
    {
        public override ExecutionResult Execute(RuleAction action, RuleArgs ruleArgs)
        {
            // Assert.Throws expects exactly this exception type from ExecutePolicy, so the
            // executor's exception must reach the caller without being wrapped.
            throw new InvalidOperationException("action failed");
        }
    }

    public class RulesEngineTests : TestDatabase
    {
        /// <summary>
        /// Captured once, when the type initializes, so every state in this class is evaluated
        /// against the same instant. LastVisit is one hour earlier.
        /// </summary>
        private static readonly DateTime Now = DateTime.Now;
        private static readonly DateTime LastVisit = Now.AddHours(-1);

        /// <summary>
        /// The matching test expects policies with a lower MatchingOrdinal to come earlier in the
        /// results.
        /// </summary>
        private static EmailRequestPolicy EmailPolicy(string name, int ordinal, params MatchCriteriaElement[] criteria)
        {
            EmailRequestPolicy policy = new EmailRequestPolicy { Name = name, MatchingOrdinal = ordinal };
            policy.MatchCriteria.AddRange(criteria);
            return policy;
        }

        /// <summary>
        /// Builds one element for each criterion the stored policies use. A null requestor gives a
        /// Requestor element built without a value.
        /// </summary>
        private static PolicyQuery EmailQuery(string to, string subject, string requestor)
        {
            return new PolicyQuery(new List<MatchCriteriaElement>
            {
                new EmailAddressMatchCriteriaElement("ToAddress", true, to),
                new RegExMatchCriteriaElement("Subject", true, subject),
                requestor == null ? new ExactMatchCriteriaElement("Requestor") : new ExactMatchCriteriaElement("Requestor", true, requestor)
            });
        }

        /// <summary>Visited an hour ago, evaluated now: created long ago, open, nothing changed since the visit.</summary>
        private static WorkOrderLifecycleState State(Action<WorkOrderLifecycleState> change)
        {
            // Baseline state: each monitored id equals its current id, and creation was two days
            // before now.
            WorkOrderLifecycleState state = new WorkOrderLifecycleState { LastMonitoredDate = LastVisit };
            state.Id = 1;
            state.PolicyId = state.MonitoredPolicyId = 1;
            state.CreatedDate = Now.AddDays(-2);
            state.StatusId = state.MonitoredStatusId = 1;
            state.TechnicianId = state.MonitoredTechnicianId = 1;
            // change runs before Evaluate, so evaluation compares the altered fields with the last
            // visit.
            change(state);
            state.Evaluate(Now);
            return state;
        }

        /// <summary>
        /// Each name becomes a rule with no actions. The lifecycle tests expect firing to be
        /// decided by the rule's name alone.
        /// </summary>
        private static WorkOrderLifecyclePolicy LifecyclePolicy(params string[] ruleNames)
        {
            WorkOrderLifecyclePolicy policy = new WorkOrderLifecyclePolicy { Name = "Lifecycle" };
            foreach (string name in ruleNames)
                policy.Rules.Add(new Rule(name));
            return policy;
        }

        /// <summary>
        /// Runs the policy for monitoring and returns the names of the top-level child results,
        /// which in these tests are the rules that fired.
        /// </summary>
        private static string[] Fired(Rules rules, DBSession session, WorkOrderLifecyclePolicy policy, WorkOrderLifecycleState state)
        {
            return rules.ExecutePolicy(policy, new WorkOrderRuleArgs(session, ExecutionReason.Monitoring, state)).ChildResults.Select(r => r.Name).ToArray();
        }

        /// <summary>
        /// Besides writing the setting, it nulls the private static configuration field on
        /// WorkOrderLifecycleMonitor through reflection. GetField returns null if that field name
        /// no longer exists, and SetValue then throws NullReferenceException.
        /// </summary>
        private static void SetRetroEnabledRules(string rules)
        {
            SystemSettings.Set("HelpDesk.WorkOrderLifecycle/RetroEnabledRules", rules);
            typeof(WorkOrderLifecycleMonitor).GetField("_workOrderLifecycleConfiguration", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void StoredPoliciesAreMatchedByQueryInOrdinalOrder()
        {
            using (DBSession session = Session())
            using (Rules rules = RulesFactory.GetInstance(session.Credentials))
            {
                // No SkillRouting policies exist yet in this database.
                Assert.False(rules.HavePoliciesBeenCreated(session, "SkillRouting"));
                rules.PersistPolicy(session, EmailPolicy("To help", 2, new EmailAddressMatchCriteriaElement("ToAddress", true, "help@example.com, IT@example.com")));
                rules.PersistPolicy(session, EmailPolicy("Printers", 1, new RegExMatchCriteriaElement("Subject", true, "^print(er)?\\b")));
                rules.PersistPolicy(session, EmailPolicy("Ann's printers", 3, new ExactMatchCriteriaElement("Requestor", true, "Ann Smith"),
                    new RegExMatchCriteriaElement("Subject", true, "printer"), new ExactMatchCriteriaElement("ToAddress")));
                // Ordinal 0 would sort first, so its absence from every result shows that disabled
                // policies are skipped.
                EmailRequestPolicy disabled = EmailPolicy("Disabled", 0);
                disabled.IsEnabled = false;
                rules.PersistPolicy(session, disabled);

                Func<PolicyQuery, string[]> find = query => rules.FindPolicies(session, "EmailRequestManagement", query).Select(p => p.Name).ToArray();
                // Address matching picks addresses out of a list with display names and ignores
                // case, so the lower-case query address hits the policy that lists it in capitals.
                // The subject regex also ignores case, as 'Printer jammed' matches
                // '^print(er)?\b'. The expected order follows MatchingOrdinal, with Default last.
                Assert.Equal(new[] { "Printers", "To help", "Default" }, find(EmailQuery("Boss <it@example.com>; x@y.org", "Printer jammed", null)));
                // The requestor match ignores case. The policy's ToAddress element has no value,
                // and it does not stop the match.
                Assert.Equal(new[] { "Printers", "Ann's printers", "Default" }, find(EmailQuery("x@y.org", "printer", "ann smith")));
                // 'The printers' fails the anchored regex and 'Bob' fails the requestor, which
                // leaves only Default.
                Assert.Equal(new[] { "Default" }, find(EmailQuery("x@y.org", "The printers", "Bob")));

                RulesPolicy best;
                // TryGetPolicy yields the first match by ordinal. It returns false for a context
                // that has no policies stored.
                Assert.True(rules.TryGetPolicy(session, "EmailRequestManagement", EmailQuery("it@example.com", "printer", null), out best));
                Assert.Equal("Printers", best.Name);
                Assert.False(rules.TryGetPolicy(session, "SkillRouting", EmailQuery("it@example.com", "printer", null), out best));
            }
        }

        /// <summary>
        /// Checks that a direct database rename is seen after ForcePolicyCacheStaleCheck for that
        /// context. It then points DatabasePath at another file and expects the same Rules instance
        /// to find nothing there. The finally block restores the path so later code uses the
        /// original database.
        /// </summary>
        [Fact]
        public void PolicyCacheFollowsChangesAndTheDatabasePath()
        {
            // A query with every criterion null, which the assertions expect to match the one
            // stored SkillRouting policy.
            PolicyQuery any = WorkOrder.CreatePolicyQuery(null, null, null, null, null, null, null);
            string path = SystemSettings.Get("DatabasePath");
            // Built from SignIn rather than from a session's credentials, so this one Rules
            // instance serves sessions on both databases.
            using (Rules rules = RulesFactory.GetInstance(SignIn()))
            {
                using (DBSession session = Session())
                {
                    rules.PersistPolicy(session, new SkillRoutingPolicy { Name = "Everyone" });
                    Assert.Single(rules.FindPolicies(session, "SkillRouting", any));
                    session.Execute("UPDATE RulesPolicy SET NAME = 'Renamed' WHERE CONTEXT = 'SkillRouting'");
                    rules.ForcePolicyCacheStaleCheck("SkillRouting");
                    Assert.Equal("Renamed", rules.FindPolicies(session, "SkillRouting", any).Single().Name);
                }
                try
                {
                    SystemSettings.Set("DatabasePath", Path.Combine(Folder, "other.db"));
                    using (DBSession other = Session())
                    {
                        Assert.Empty(rules.FindPolicies(other, "SkillRouting", any));
                    }
                }
                finally
                {
                    SystemSettings.Set("DatabasePath", path);
                }
            }
        }

        [Fact]
        public void LifecycleRulesFireThroughTheEngineOnlyForTheirStates()
        {
            using (DBSession session = Session())
            using (Rules rules = RulesFactory.GetInstance(session.Credentials))
            {
                WorkOrderLifecyclePolicy policy = LifecyclePolicy("Created", "Completed", "StatusModified", "ExpectedCompletionPendingDue", "ExpectedCompletionOverdue");
                Func<Action<WorkOrderLifecycleState>, string[]> fired = change => Fired(rules, session, policy, State(change));
                DateTime recently = Now.AddMinutes(-10);

                // Baseline: nothing has changed since the visit an hour ago.
                Assert.Empty(fired(s => { }));
                // A creation after the last visit counts as Created, and so does a technician that
                // differs from the monitored one.
                Assert.Equal(new[] { "Created" }, fired(s => s.CreatedDate = recently));
                Assert.Equal(new[] { "Created" }, fired(s => s.TechnicianId = 2));
                // Completion suppresses Created. Without a CompletedStatusDate after the visit,
                // Completed does not fire either.
                Assert.Empty(fired(s => { s.CreatedDate = recently; s.IsCompleted = true; }));
                Assert.Equal(new[] { "Completed" }, fired(s => { s.IsCompleted = true; s.CompletedStatusDate = recently; }));
                // A status change on its own gives StatusModified, but a status change that
                // completes the work order reports only Completed.
                Assert.Equal(new[] { "StatusModified" }, fired(s => s.StatusId = 2));
                Assert.Equal(new[] { "Completed" }, fired(s => { s.StatusId = 2; s.IsCompleted = true; s.CompletedStatusDate = recently; }));
                // An alarm date after the visit fires its rule. When both alarms are past, only
                // Overdue fires, and completion silences both alarms.
                Assert.Equal(new[] { "ExpectedCompletionPendingDue" }, fired(s => s.ExpectedCompletionPendingDueAlarmDate = recently));
                Assert.Equal(new[] { "ExpectedCompletionOverdue" }, fired(s => { s.ExpectedCompletionPendingDueAlarmDate = recently; s.ExpectedCompletionOverdueAlarmDate = recently; }));
                Assert.Empty(fired(s => { s.ExpectedCompletionPendingDueAlarmDate = recently; s.ExpectedCompletionOverdueAlarmDate = recently; s.IsCompleted = true; }));

                // With no Overdue rule in the policy, the pending-due rule fires even when both
                // alarm dates are past, so the suppression depends on which rules the policy
                // holds.
                WorkOrderLifecyclePolicy pendingOnly = LifecyclePolicy("ExpectedCompletionPendingDue");
                Assert.Equal(new[] { "ExpectedCompletionPendingDue" }, Fired(rules, session, pendingOnly,
                    State(s => { s.ExpectedCompletionPendingDueAlarmDate = recently; s.ExpectedCompletionOverdueAlarmDate = recently; })));
            }
        }

        [Fact]
        public void RetroEnabledRulesFireForANewlyAppliedPolicy()
        {
            using (DBSession session = Session())
            using (Rules rules = RulesFactory.GetInstance(session.Credentials))
            {
                WorkOrderLifecyclePolicy policy = LifecyclePolicy("Created", "ExpectedCompletionPendingDue", "ExpectedCompletionOverdue");
                // A MonitoredPolicyId that differs from PolicyId marks the policy as newly
                // applied. Nothing fires until RetroEnabledRules names some rules.
                WorkOrderLifecycleState applied = State(s => s.MonitoredPolicyId = 2);
                Assert.Empty(Fired(rules, session, policy, applied));
                try
                {
                    SetRetroEnabledRules("Created,ExpectedCompletionPendingDue");
                    // The rules named in the setting fire even though the state has no alarm
                    // dates.
                    Assert.Equal(new[] { "Created", "ExpectedCompletionPendingDue" }, Fired(rules, session, policy, applied));
                    SetRetroEnabledRules("Created,ExpectedCompletionOverdue,ExpectedCompletionPendingDue");
                    // Once Overdue is also enabled, it displaces the pending-due rule, just as it
                    // does for alarms.
                    Assert.Equal(new[] { "Created", "ExpectedCompletionOverdue" }, Fired(rules, session, policy, applied));
                    // The baseline state keeps its policy, so the setting has no effect on it.
                    Assert.Empty(Fired(rules, session, policy, State(s => { })));
                }
                finally
                {
                    // Clears the setting so other tests see the default again.
                    SetRetroEnabledRules(null);
                }
            }
        }

        [Fact]
        public void StoredPolicyRunsTheActionsOfFiredRulesAndExecutorExceptionsPropagate()
        {
            using (DBSession session = Session())
            using (Rules rules = RulesFactory.GetInstance(session.Credentials))
            {
                // NoSuchRule never fires, so its Record action must not run. StatusModified fires
                // for the changed status and runs both of its actions.
                WorkOrderLifecyclePolicy policy = LifecyclePolicy("NoSuchRule", "StatusModified");
                policy.Rules.Get("NoSuchRule").Actions.Add(new RuleAction("Record"));
                policy.Rules.Get("StatusModified").Actions.Add(new RuleAction("Record"));
                policy.Rules.Get("StatusModified").Actions.Add(new RuleAction("Record"));
                rules.PersistPolicy(session, policy);
                // Cleared after persisting and before executing, so Seen holds only this run's
                // args.
                RecordActionExecutor.Seen.Clear();

                WorkOrderRuleArgs args = new WorkOrderRuleArgs(session, ExecutionReason.Monitoring, State(s => s.StatusId = 2));
                // Runs the stored policy, looked up by context and id.
                ExecutionResult result = rules.ExecutePolicy("WorkOrderLifecycle", policy.Id, args);
                Assert.Equal("StatusModified", result.ChildResults.Single().Name);
                Assert.Equal(2, result.ChildResults.Single().ChildResults.Count(r => r.WasSuccess));
                // Each of the two Record actions is expected to receive the args object passed in,
                // so both entries equal it.
                Assert.Equal(new RuleArgs[] { args, args }, RecordActionExecutor.Seen);

                // Only the in-memory policy gains the Fail action, and running that object is
                // expected to let the executor's exception escape ExecutePolicy.
                policy.Rules.Get("StatusModified").Actions.Add(new RuleAction("Fail"));
                Assert.Throws<InvalidOperationException>(() => rules.ExecutePolicy(policy, args));
            }
        }
    }
}
