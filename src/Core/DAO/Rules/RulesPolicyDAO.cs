/*
 * Loads and saves rules policies in four tables: a policy row, its rules, and each rule's
 * properties and actions. Load reads policy rows in matching order, picks the class from the
 * CONTEXT value, fills the shared and subtype columns, and then adds rules with their properties
 * and actions. Persist inserts or updates the policy row from a positional array aligned with
 * PolicyColumns, then deletes and re-inserts every rule child. Match criteria are stored as a JSON
 * list of records with kind, field and value, and time spans as invariant "c" text, with the
 * not-defined values stored as NULL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.DataAccess;
using Rule = BrariVan.Core.BOM.Rules.Rule;
using RuleAction = BrariVan.Core.BOM.Rules.Action;

namespace BrariVan.Core.DAO.Rules
{
    /// <summary>
    /// Stores the policies of every rules context: table RulesPolicy (one row per policy, its
    /// context in CONTEXT, its match criteria as JSON in CRITERIA) with RulesPolicyRule,
    /// RuleProperty and RuleAction. The policy class is chosen by the context.
    /// </summary>
    public class RulesPolicyDAO
    {
        private static readonly RulesPolicyDAO _instance = new RulesPolicyDAO();

        private static readonly string[] PolicyColumns =
        {
            "CONTEXT", "NAME", "MATCHINGORDINAL", "ISENABLED", "ISDEFAULTPOLICY", "CRITERIA",
            "ServiceLevelAgreementId", "RequiredTimeToResolution", "ExpectedTimeToResolution", "ShouldObeyOperatingSchedule",
            "TechnicianId", "TemplateId", "AssignedTechnicianId", "SendAutoResponse", "UseToAddressForNotifications"
        };

        private RulesPolicyDAO()
        {
        }

        public static RulesPolicyDAO Instance()
        {
            return _instance;
        }

        /// <summary>
        /// The policies of the context with that name (ignoring case).
        /// </summary>
        public RulesPolicyCollection FindPoliciesByContextAndName(DBSession dbSession, string context, string name)
        {
            // NOCASE applies only to the NAME comparison; CONTEXT must match exactly.
            return new RulesPolicyCollection(Load(dbSession, "CONTEXT = @p0 AND NAME = @p1 COLLATE NOCASE", context, name));
        }

        internal List<RulesPolicy> FindByContext(DBSession dbSession, string context)
        {
            return FindByContext<RulesPolicy>(dbSession, context, null);
        }

        internal List<T> FindByContext<T>(DBSession dbSession, string context, string where, params object[] args) where T : RulesPolicy
        {
            // The context is always @p0, so an extra where clause must number its own parameters
            // from @p1, such as "ISENABLED = @p1" with args { 1 }.
            object[] allArgs = new object[] { context }.Concat(args).ToArray();
            string condition = "CONTEXT = @p0" + (String.IsNullOrEmpty(where) ? String.Empty : " AND " + where);
            // OfType drops policies of the context that are not T, so the result can be shorter
            // than the row count.
            return Load(dbSession, condition, allArgs).OfType<T>().ToList();
        }

        /// <summary>
        /// Throws ObjectNotFoundException when no policy of type T has that id.
        /// </summary>
        internal T Retrieve<T>(DBSession dbSession, object id) where T : RulesPolicy
        {
            T policy = null;
            if (id != null)
            {
                int policyId = Convert.ToInt32(id, CultureInfo.InvariantCulture);
                // A policy of another class gives null from the cast and is reported as not found,
                // like a missing id or a null id.
                policy = Load(dbSession, "RulesPolicyId = @p0", policyId).FirstOrDefault() as T;
            }
            if (policy == null)
            {
                throw new ObjectNotFoundException(String.Format("{0} ID {1} was not found.", typeof(T).Name, id));
            }
            return policy;
        }

        internal bool Exists(DBSession dbSession, string context)
        {
            object count = dbSession.Scalar("SELECT COUNT(*) FROM RulesPolicy WHERE CONTEXT = @p0", context);
            return Convert.ToInt32(count, CultureInfo.InvariantCulture) > 0;
        }

        internal void Persist(DBSession dbSession, RulesPolicy policy)
        {
            object[] values = GetColumnValues(policy);
            if (policy.Id == 0)
            {
                dbSession.Execute("INSERT INTO RulesPolicy (" + String.Join(", ", PolicyColumns) + ") VALUES (" + DatabaseDialectHelper.Parameters(0, PolicyColumns.Length) + ")", values);
                // last_insert_rowid must be read right after the insert, before any other insert
                // in the session changes it.
                policy.Id = LastInsertId(dbSession);
            }
            else
            {
                string assignments = String.Join(", ", PolicyColumns.Select((c, i) => c + " = @p" + i));
                object[] args = values.Concat(new object[] { policy.Id }).ToArray();
                int updated = dbSession.Execute("UPDATE RulesPolicy SET " + assignments + " WHERE RulesPolicyId = @p" + PolicyColumns.Length, args);
                // Execute returns the affected row count, so zero means no row has this id.
                if (updated == 0)
                {
                    throw new ObjectNotFoundException(String.Format("Policy ID {0} was not found.", policy.Id));
                }
            }

            // Rules are always replaced as a whole set, so every rule and action gets a new id on
            // each Persist.
            DeleteRules(dbSession, policy.Id);
            foreach (Rule rule in policy.Rules)
            {
                dbSession.Execute("INSERT INTO RulesPolicyRule (RulesPolicyId, NAME) VALUES (@p0, @p1)", policy.Id, rule.Name);
                rule.Id = LastInsertId(dbSession);
                foreach (RuleProperty property in rule.Properties)
                {
                    dbSession.Execute("INSERT INTO RuleProperty (RuleId, NAME, VALUE) VALUES (@p0, @p1, @p2)", rule.Id, property.Name, property.Value);
                }
                foreach (RuleAction action in rule.Actions)
                {
                    dbSession.Execute("INSERT INTO RuleAction (RuleId, NAME) VALUES (@p0, @p1)", rule.Id, action.Name);
                    action.Id = LastInsertId(dbSession);
                }
            }
        }

        internal void Delete(DBSession dbSession, RulesPolicy policy)
        {
            // Child rows go before the policy row, as in Persist.
            DeleteRules(dbSession, policy.Id);
            dbSession.Execute("DELETE FROM RulesPolicy WHERE RulesPolicyId = @p0", policy.Id);
        }

        private static void DeleteRules(DBSession dbSession, int policyId)
        {
            const string ruleIds = "(SELECT RuleId FROM RulesPolicyRule WHERE RulesPolicyId = @p0)";
            // Properties and actions are deleted while the RulesPolicyRule rows still exist,
            // because their subquery finds rule ids through those rows; deleting the rules first
            // would leave the properties and actions behind.
            dbSession.Execute("DELETE FROM RuleProperty WHERE RuleId IN " + ruleIds, policyId);
            dbSession.Execute("DELETE FROM RuleAction WHERE RuleId IN " + ruleIds, policyId);
            dbSession.Execute("DELETE FROM RulesPolicyRule WHERE RulesPolicyId = @p0", policyId);
        }

        private static List<RulesPolicy> Load(DBSession dbSession, string where, params object[] args)
        {
            List<RulesPolicy> policies = new List<RulesPolicy>();
            // Policies come back in MATCHINGORDINAL order, with the id breaking ties.
            DataTable table = dbSession.Select("SELECT * FROM RulesPolicy WHERE " + where + " ORDER BY MATCHINGORDINAL, RulesPolicyId", args);
            foreach (DataRow row in table.Rows)
            {
                RulesPolicy policy = CreatePolicy(ToText(row["CONTEXT"]));
                ReadColumns(dbSession, policy, row);
                LoadRules(dbSession, policy);
                policies.Add(policy);
            }
            return policies;
        }

        private static RulesPolicy CreatePolicy(string context)
        {
            switch (context)
            {
                case "WorkOrderLifecycle":
                    return new WorkOrderLifecyclePolicy();
                case "SkillRouting":
                    return new SkillRoutingPolicy();
                case "EmailRequestManagement":
                    return new EmailRequestPolicy();
                default:
                    // An unknown context still loads, as a plain RulesPolicy carrying that
                    // context.
                    return new RulesPolicy(context);
            }
        }

        private static void ReadColumns(DBSession dbSession, RulesPolicy policy, DataRow row)
        {
            policy.Id = ToInt(row["RulesPolicyId"]).Value;
            policy.Name = ToText(row["NAME"]);
            // A NULL ordinal becomes 0; a NULL flag read through ToBool becomes false.
            policy.MatchingOrdinal = ToInt(row["MATCHINGORDINAL"]).GetValueOrDefault();
            policy.IsEnabled = ToBool(row["ISENABLED"]);
            policy.MatchCriteria.AddRange(DeserializeCriteria(ToText(row["CRITERIA"])));

            // Each subtype reads only its own columns; other columns in the row are ignored for
            // that policy.
            WorkOrderLifecyclePolicy lifecyclePolicy = policy as WorkOrderLifecyclePolicy;
            if (lifecyclePolicy != null)
            {
                int? serviceLevelAgreementId = ToInt(row["ServiceLevelAgreementId"]);
                lifecyclePolicy.ServiceLevelAgreement = serviceLevelAgreementId.HasValue ? dbSession.Get<ServiceLevelAgreement>(serviceLevelAgreementId.Value) : null;
                lifecyclePolicy.RequiredTimeToResolution = ToTimeSpan(row["RequiredTimeToResolution"], WorkOrderLifecyclePolicy.RequiredTimeToResolutionNotDefined);
                lifecyclePolicy.ExpectedTimeToResolution = ToTimeSpan(row["ExpectedTimeToResolution"], WorkOrderLifecyclePolicy.ExpectedTimeToResolutionNotDefined);
                lifecyclePolicy.ShouldObeyOperatingSchedule = ToBool(row["ShouldObeyOperatingSchedule"]);
            }
            SkillRoutingPolicy skillRoutingPolicy = policy as SkillRoutingPolicy;
            if (skillRoutingPolicy != null)
            {
                skillRoutingPolicy.TechnicianId = ToInt(row["TechnicianId"]);
            }
            EmailRequestPolicy emailRequestPolicy = policy as EmailRequestPolicy;
            if (emailRequestPolicy != null)
            {
                emailRequestPolicy.IsDefault = ToBool(row["ISDEFAULTPOLICY"]);
                emailRequestPolicy.TemplateId = ToInt(row["TemplateId"]);
                emailRequestPolicy.AssignedTechnicianId = ToInt(row["AssignedTechnicianId"]);
                emailRequestPolicy.SendAutoResponse = ToBool(row["SendAutoResponse"]);
                emailRequestPolicy.UseToAddressForNotifications = ToBool(row["UseToAddressForNotifications"]);
            }
        }

        private static object[] GetColumnValues(RulesPolicy policy)
        {
            WorkOrderLifecyclePolicy lifecyclePolicy = policy as WorkOrderLifecyclePolicy;
            SkillRoutingPolicy skillRoutingPolicy = policy as SkillRoutingPolicy;
            EmailRequestPolicy emailRequestPolicy = policy as EmailRequestPolicy;
            // Columns that do not belong to the policy's subtype are written as NULL, or 0 for
            // flags, so switching subtype clears them.
            return new object[]
            {
                policy.Context,
                policy.Name,
                policy.MatchingOrdinal,
                policy.IsEnabled ? 1 : 0,
                emailRequestPolicy != null && emailRequestPolicy.IsDefault ? 1 : 0,
                SerializeCriteria(policy.MatchCriteria),
                lifecyclePolicy != null && lifecyclePolicy.ServiceLevelAgreement != null ? (object)lifecyclePolicy.ServiceLevelAgreement.Id : null,
                lifecyclePolicy != null ? FromTimeSpan(lifecyclePolicy.RequiredTimeToResolution, WorkOrderLifecyclePolicy.RequiredTimeToResolutionNotDefined) : null,
                lifecyclePolicy != null ? FromTimeSpan(lifecyclePolicy.ExpectedTimeToResolution, WorkOrderLifecyclePolicy.ExpectedTimeToResolutionNotDefined) : null,
                lifecyclePolicy != null && lifecyclePolicy.ShouldObeyOperatingSchedule ? 1 : 0,
                skillRoutingPolicy != null ? skillRoutingPolicy.TechnicianId : null,
                emailRequestPolicy != null ? emailRequestPolicy.TemplateId : null,
                emailRequestPolicy != null ? emailRequestPolicy.AssignedTechnicianId : null,
                emailRequestPolicy != null && emailRequestPolicy.SendAutoResponse ? 1 : 0,
                emailRequestPolicy != null && emailRequestPolicy.UseToAddressForNotifications ? 1 : 0
            };
        }

        private static void LoadRules(DBSession dbSession, RulesPolicy policy)
        {
            Dictionary<int, Rule> rules = new Dictionary<int, Rule>();
            foreach (DataRow row in dbSession.Select("SELECT RuleId, NAME FROM RulesPolicyRule WHERE RulesPolicyId = @p0 ORDER BY RuleId", policy.Id).Rows)
            {
                Rule rule = new Rule(ToText(row["NAME"])) { Id = ToInt(row["RuleId"]).Value };
                rules.Add(rule.Id, rule);
                policy.Rules.Add(rule);
            }
            // A policy without rules skips the two child queries.
            if (rules.Count == 0)
            {
                return;
            }
            foreach (DataRow row in dbSession.Select("SELECT p.RuleId, p.NAME, p.VALUE FROM RuleProperty p JOIN RulesPolicyRule r ON r.RuleId = p.RuleId WHERE r.RulesPolicyId = @p0", policy.Id).Rows)
            {
                // Properties and actions are fetched for the whole policy in one query each and
                // sent to their rule through the id dictionary.
                rules[ToInt(row["RuleId"]).Value].Properties.SetPropertyValue(ToText(row["NAME"]), ToText(row["VALUE"]));
            }
            foreach (DataRow row in dbSession.Select("SELECT a.ActionId, a.RuleId, a.NAME FROM RuleAction a JOIN RulesPolicyRule r ON r.RuleId = a.RuleId WHERE r.RulesPolicyId = @p0 ORDER BY a.ActionId", policy.Id).Rows)
            {
                rules[ToInt(row["RuleId"]).Value].Actions.Add(new RuleAction(ToText(row["NAME"])) { Id = ToInt(row["ActionId"]).Value });
            }
        }

        /// <summary>
        /// The JSON shape of one criterion; Value is null when the criterion has no value.
        /// </summary>
        private sealed class CriterionRecord
        {
            public string Kind { get; set; }
            public string Field { get; set; }
            public string Value { get; set; }
        }

        private static object SerializeCriteria(IEnumerable<MatchCriteriaElement> criteria)
        {
            // Null entries are dropped, so they do not come back on load; for example, a regex
            // criterion is stored as {"Kind":"RegEx","Field":"Subject","Value":"^Re:"}.
            List<CriterionRecord> records = criteria
                .Where(c => c != null)
                .Select(c => new CriterionRecord { Kind = GetKind(c), Field = c.Field, Value = c.HasValue ? c.Value : null })
                .ToList();
            return JsonSerializer.Serialize(records);
        }

        private static IEnumerable<MatchCriteriaElement> DeserializeCriteria(string json)
        {
            // A NULL or blank CRITERIA column yields no criteria.
            if (String.IsNullOrWhiteSpace(json))
            {
                return Enumerable.Empty<MatchCriteriaElement>();
            }
            return JsonSerializer.Deserialize<List<CriterionRecord>>(json).Select(CreateCriterion).ToList();
        }

        private static string GetKind(MatchCriteriaElement criterion)
        {
            if (criterion is RegExMatchCriteriaElement)
            {
                return "RegEx";
            }
            if (criterion is EmailAddressMatchCriteriaElement)
            {
                return "EmailAddress";
            }
            // Every type other than the two checked above is stored as "Exact".
            return "Exact";
        }

        private static MatchCriteriaElement CreateCriterion(CriterionRecord record)
        {
            // A stored null value recreates a criterion without a value, matching how
            // SerializeCriteria wrote it.
            bool hasValue = record.Value != null;
            switch (record.Kind)
            {
                case "RegEx":
                    return new RegExMatchCriteriaElement(record.Field, hasValue, record.Value);
                case "EmailAddress":
                    return new EmailAddressMatchCriteriaElement(record.Field, hasValue, record.Value);
                // An unknown or missing kind is read back as an exact match.
                default:
                    return new ExactMatchCriteriaElement(record.Field, hasValue, record.Value);
            }
        }

        private static int LastInsertId(DBSession dbSession)
        {
            return Convert.ToInt32(dbSession.Scalar("SELECT last_insert_rowid()"), CultureInfo.InvariantCulture);
        }

        private static int? ToInt(object value)
        {
            return value == null || value is DBNull ? (int?)null : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        private static bool ToBool(object value)
        {
            // NULL becomes false, and any nonzero number becomes true.
            return ToInt(value).GetValueOrDefault() != 0;
        }

        private static string ToText(object value)
        {
            return value == null || value is DBNull ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static TimeSpan ToTimeSpan(object value, TimeSpan notDefined)
        {
            string text = ToText(value);
            // Empty or NULL text gives the caller's not-defined value; otherwise text like
            // "1.02:00:00" parses to one day and two hours.
            return String.IsNullOrEmpty(text) ? notDefined : TimeSpan.Parse(text, CultureInfo.InvariantCulture);
        }

        private static string FromTimeSpan(TimeSpan value, TimeSpan notDefined)
        {
            // The not-defined value is stored as NULL, so ToTimeSpan turns it back into the same
            // value.
            return value == notDefined ? null : value.ToString("c", CultureInfo.InvariantCulture);
        }
    }
}
