using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BrariVan.Core.BOM.Rules
{
    /// <summary>
    /// A policy of one rules context: the criteria it matches and the rules it runs. Each context
    /// ("WorkOrderLifecycle", "SkillRouting", "EmailRequestManagement") has its own subclass.
    /// </summary>
    public class RulesPolicy
    {
        public RulesPolicy(string context)
        {
            Context = context;
            IsEnabled = true;
            MatchCriteria = new List<MatchCriteriaElement>();
            Rules = new RuleCollection(this);
        }

        public int Id { get; set; }

        public string Context { get; private set; }

        public string Name { get; set; }

        /// <summary>
        /// Lower ordinals are matched first.
        /// </summary>
        public int MatchingOrdinal { get; set; }

        /// <summary>
        /// Disabled policies are never matched.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// The criteria a policy query must meet; an element without a value matches anything.
        /// </summary>
        public List<MatchCriteriaElement> MatchCriteria { get; private set; }

        public RuleCollection Rules { get; private set; }
    }

    public class RulesPolicyCollection : List<RulesPolicy>
    {
        public RulesPolicyCollection()
        {
        }

        public RulesPolicyCollection(IEnumerable<RulesPolicy> policies) : base(policies)
        {
        }
    }

    public class Rule
    {
        public Rule() : this(null)
        {
        }

        public Rule(string name)
        {
            Name = name;
            Properties = new RulePropertyCollection();
            Actions = new ActionCollection(this);
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public RulesPolicy Parent { get; internal set; }

        public RulePropertyCollection Properties { get; private set; }

        public ActionCollection Actions { get; private set; }
    }

    /// <summary>
    /// The rules of a policy in persisted order; names compare without regard to case.
    /// </summary>
    public class RuleCollection : Collection<Rule>
    {
        private readonly RulesPolicy _owner;

        internal RuleCollection(RulesPolicy owner)
        {
            _owner = owner;
        }

        public bool Contains(string name)
        {
            Rule rule;
            return TryGet(name, out rule);
        }

        public Rule Get(string name)
        {
            Rule rule;
            if (!TryGet(name, out rule))
            {
                throw new KeyNotFoundException(String.Format("The policy has no rule named '{0}'.", name));
            }
            return rule;
        }

        public bool TryGet(string name, out Rule rule)
        {
            foreach (Rule item in this)
            {
                if (String.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    rule = item;
                    return true;
                }
            }
            rule = null;
            return false;
        }

        protected override void InsertItem(int index, Rule item)
        {
            item.Parent = _owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, Rule item)
        {
            item.Parent = _owner;
            base.SetItem(index, item);
        }
    }

    public class RuleProperty
    {
        public RuleProperty(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// Named string values of a rule (e.g. "AlarmOffset"); names compare without regard to case.
    /// </summary>
    public class RulePropertyCollection : KeyedCollection<string, RuleProperty>
    {
        public RulePropertyCollection() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Returns null when the rule has no such property.
        /// </summary>
        public string GetPropertyValue(string name)
        {
            RuleProperty property;
            return TryGetValue(name, out property) ? property.Value : null;
        }

        public void SetPropertyValue(string name, string value)
        {
            RuleProperty property;
            if (TryGetValue(name, out property))
            {
                property.Value = value;
            }
            else
            {
                Add(new RuleProperty(name, value));
            }
        }

        protected override string GetKeyForItem(RuleProperty item)
        {
            return item.Name;
        }
    }

    /// <summary>
    /// An action of a rule; the engine runs the executor named "&lt;Name&gt;ActionExecutor".
    /// </summary>
    public class Action
    {
        public Action() : this(null)
        {
        }

        public Action(string name)
        {
            Name = name;
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public Rule Parent { get; internal set; }
    }

    public class ActionCollection : Collection<Action>
    {
        private readonly Rule _owner;

        internal ActionCollection(Rule owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, Action item)
        {
            item.Parent = _owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, Action item)
        {
            item.Parent = _owner;
            base.SetItem(index, item);
        }
    }
}
