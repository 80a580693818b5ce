using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace BrariVan.Core.BOM.Rules
{
    /// <summary>
    /// One named criterion. In a policy it holds what must be met (unset = matches anything); in a
    /// query it holds the subject's value (unset = the subject has no value for that field).
    /// </summary>
    public abstract class MatchCriteriaElement
    {
        protected MatchCriteriaElement(string field) : this(field, false, null)
        {
        }

        protected MatchCriteriaElement(string field, bool hasValue, string value)
        {
            Field = field;
            Value = value;
            HasValue = hasValue && !String.IsNullOrEmpty(value);
        }

        public string Field { get; private set; }

        public string Value { get; private set; }

        public bool HasValue { get; private set; }

        /// <summary>
        /// Whether the subject value of a query meets this (policy) criterion.
        /// </summary>
        internal abstract bool IsMatch(string subjectValue);

        /// <summary>
        /// The value in a form that compares equal for criteria that match the same subjects.
        /// </summary>
        internal virtual string NormalizedValue
        {
            get { return Value.Trim().ToUpperInvariant(); }
        }
    }

    /// <summary>
    /// Equal values, ignoring case and surrounding blanks.
    /// </summary>
    public class ExactMatchCriteriaElement : MatchCriteriaElement
    {
        public ExactMatchCriteriaElement(string field) : base(field)
        {
        }

        public ExactMatchCriteriaElement(string field, bool hasValue, string value) : base(field, hasValue, value)
        {
        }

        internal override bool IsMatch(string subjectValue)
        {
            return String.Equals(Value.Trim(), subjectValue.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// The policy holds a regular expression, the query the text it is searched in (ignoring case).
    /// </summary>
    public class RegExMatchCriteriaElement : MatchCriteriaElement
    {
        public RegExMatchCriteriaElement(string field, bool hasValue, string value) : base(field, hasValue, value)
        {
        }

        internal override bool IsMatch(string subjectValue)
        {
            try
            {
                return Regex.IsMatch(subjectValue, Value, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            }
            catch (ArgumentException)
            {
                // an invalid pattern matches nothing
                return false;
            }
        }

        internal override string NormalizedValue
        {
            get { return Value; }
        }
    }

    /// <summary>
    /// Both sides hold e-mail addresses delimited by ';' or ','; any address in common is a match.
    /// </summary>
    public class EmailAddressMatchCriteriaElement : MatchCriteriaElement
    {
        public EmailAddressMatchCriteriaElement(string field) : base(field)
        {
        }

        public EmailAddressMatchCriteriaElement(string field, bool hasValue, string value) : base(field, hasValue, value)
        {
        }

        internal override bool IsMatch(string subjectValue)
        {
            HashSet<string> addresses = new HashSet<string>(SplitAddresses(Value), StringComparer.OrdinalIgnoreCase);
            return SplitAddresses(subjectValue).Any(addresses.Contains);
        }

        internal override string NormalizedValue
        {
            get { return String.Join(";", SplitAddresses(Value).Select(a => a.ToUpperInvariant()).Distinct().OrderBy(a => a, StringComparer.Ordinal)); }
        }

        private static IEnumerable<string> SplitAddresses(string delimitedAddresses)
        {
            foreach (string part in delimitedAddresses.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string address = part.Trim();
                // "Display Name <user@host>" -> "user@host"
                int open = address.LastIndexOf('<');
                int close = address.LastIndexOf('>');
                if (open >= 0 && close > open)
                {
                    address = address.Substring(open + 1, close - open - 1).Trim();
                }
                if (address.Length > 0)
                {
                    yield return address;
                }
            }
        }
    }

    /// <summary>
    /// The values of a subject (work order, e-mail) that policies are matched against.
    /// </summary>
    public class PolicyQuery
    {
        private readonly IList<MatchCriteriaElement> _elements;

        public PolicyQuery(IList<MatchCriteriaElement> matchCriteriaElements)
        {
            _elements = matchCriteriaElements;
        }

        /// <summary>
        /// Every criterion the policy sets must be met by the query element of the same field; a
        /// field the query leaves without a value fails a criterion the policy sets.
        /// </summary>
        internal bool Matches(RulesPolicy policy)
        {
            foreach (MatchCriteriaElement criterion in policy.MatchCriteria)
            {
                if (!criterion.HasValue)
                {
                    continue;
                }
                MatchCriteriaElement subject = _elements.FirstOrDefault(e => String.Equals(e.Field, criterion.Field, StringComparison.OrdinalIgnoreCase));
                if (subject == null || !subject.HasValue || !criterion.IsMatch(subject.Value))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
