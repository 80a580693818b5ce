using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Credential;
using BrariVan.Utility.Common.Logging;
using RuleAction = BrariVan.Core.BOM.Rules.Action;

namespace BrariVan.Core.Rules
{
    /// <summary>
    /// Decides whether a rule fires. Found by name: "&lt;Rule.Name&gt;RuleExecutor".
    /// </summary>
    public abstract class RuleExecutor
    {
        public abstract bool ShouldExecute(Rule rule, RuleArgs ruleArgs);
    }

    /// <summary>
    /// Carries out an action of a fired rule. Found by name: "&lt;Action.Name&gt;ActionExecutor".
    /// </summary>
    public abstract class ActionExecutor
    {
        public abstract ExecutionResult Execute(RuleAction action, RuleArgs ruleArgs);
    }

    /// <summary>
    /// Executes the policies of one context. Subclasses are found by name
    /// ("&lt;Context&gt;ContextAuthority") and created with the caller's credentials.
    /// </summary>
    public abstract class ContextAuthority
    {
        private static readonly ConcurrentDictionary<string, Type> _executorTypes = new ConcurrentDictionary<string, Type>();

        protected ContextAuthority(string context, SecurityCredentials credentials)
        {
        }

        /// <summary>
        /// The generic engine: for each rule of the policy, in order, its executor decides whether
        /// it fires; each action of a fired rule is then executed, all with the same arguments. A
        /// rule without executor is skipped. Executor exceptions propagate. Never returns null.
        /// </summary>
        public virtual ExecutionResult ExecutePolicy(RulesPolicy policy, RuleArgs ruleArgs)
        {
            ExecutionResult policyResult = new ExecutionResult(policy.Name, policy.Id, ExecutionResultType.Policy, true, true);
            foreach (Rule rule in policy.Rules.ToList())
            {
                RuleExecutor ruleExecutor = CreateExecutor<RuleExecutor>(rule.Name, "RuleExecutor");
                if (ruleExecutor == null)
                {
                    Log.Debug("No rule executor for rule {0} of policy {1}; rule skipped.", rule.Name, policy.Name);
                    continue;
                }
                if (!ruleExecutor.ShouldExecute(rule, ruleArgs))
                {
                    continue;
                }

                ExecutionResult ruleResult = new ExecutionResult(rule.Name, rule.Id, ExecutionResultType.Rule, true, true);
                foreach (RuleAction action in rule.Actions.ToList())
                {
                    ActionExecutor actionExecutor = CreateExecutor<ActionExecutor>(action.Name, "ActionExecutor");
                    if (actionExecutor == null)
                    {
                        Log.Warn("No action executor for action {0} of rule {1} in policy {2}; action skipped.", action.Name, rule.Name, policy.Name);
                        continue;
                    }
                    ExecutionResult actionResult = actionExecutor.Execute(action, ruleArgs);
                    if (actionResult != null)
                    {
                        ruleResult.ChildResults.Add(actionResult);
                        ruleResult.WasSuccess &= actionResult.WasSuccess;
                    }
                }
                policyResult.ChildResults.Add(ruleResult);
                policyResult.WasSuccess &= ruleResult.WasSuccess;
            }
            return policyResult;
        }

        private T CreateExecutor<T>(string name, string suffix) where T : class
        {
            if (String.IsNullOrWhiteSpace(name))
            {
                return null;
            }
            Type authorityType = GetType();
            string key = authorityType.FullName + "|" + name + suffix;
            Type executorType = _executorTypes.GetOrAdd(key, k => FindExecutorType(authorityType, name.Trim() + suffix, typeof(T)));
            return executorType == null ? null : (T)Activator.CreateInstance(executorType);
        }

        /// <summary>
        /// Looks in the authority's namespace first, then anywhere in the authority's assembly,
        /// then in the other loaded assemblies.
        /// </summary>
        private static Type FindExecutorType(Type authorityType, string typeName, Type baseType)
        {
            Func<Type, bool> isExecutor = t => t.IsClass && !t.IsAbstract && baseType.IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;

            Type type = authorityType.Assembly.GetType(authorityType.Namespace + "." + typeName, false);
            if (type != null && isExecutor(type))
            {
                return type;
            }
            IEnumerable<Assembly> assemblies = new[] { authorityType.Assembly }
                .Concat(AppDomain.CurrentDomain.GetAssemblies().Where(a => a != authorityType.Assembly));
            foreach (Assembly assembly in assemblies)
            {
                type = GetLoadableTypes(assembly).FirstOrDefault(t => t.Name == typeName && isExecutor(t));
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        internal static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }
    }
}
