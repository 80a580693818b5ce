// Stand-in for the full-text search engine (outside this program). It answers the queries of
// Core.Search.SearchHandler straight from the database: the handler's terms are matched against
// the text columns of the tables of the named index, and the xfilter(...) prefixes the code builds
// are honoured. Each row is a document named "db://<index>-<TABLE>/<id>" that carries a field word
// "<Column>::<value>" for each of its columns. The result is the numeric keys of the matching rows
// per table, as the given SQL pastes them into IN (...).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;

namespace BrariVan.Stubs.FullTextSearch
{
    /// <summary>
    /// The matches in one table: its key column and the keys of the matching rows.
    /// </summary>
    public class SearchEngineHit
    {
        public SearchEngineHit(string table, string keyColumn, IList<int> keys)
        {
            Table = table;
            KeyColumn = keyColumn;
            Keys = keys;
        }

        /// <summary>The result name the callers look for (e.g. "TaskNote", "TASKS").</summary>
        public string Table { get; private set; }

        public string KeyColumn { get; private set; }

        public IList<int> Keys { get; private set; }
    }

    public static class FullTextSearchEngine
    {
        /// <summary>
        /// The tables of each index, by index (search) name.
        /// </summary>
        private static readonly Dictionary<string, string[]> Indexes = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "HelpDesk", new[] { "TASKS", "TaskNote", "WORKSTAT", "TIUSER", "WorkOrderStatus" } },
            { "Solution", new[] { "SOLUTION", "KBTYPES" } }
        };

        private static readonly string[] NotIndexedColumns = { "LOCKEDBY" };

        private static readonly Regex FilterPattern = new Regex("xfilter\\s*\\((?<body>[^()]*)\\)", RegexOptions.IgnoreCase);
        private static readonly Regex FilterNamePattern = new Regex("name\\s+\"(?<value>[^\"]*)\"", RegexOptions.IgnoreCase);
        private static readonly Regex FilterWordPattern = new Regex("word\\s+\"(?<value>[^\"]*)\"", RegexOptions.IgnoreCase);
        private static readonly Regex TokenPattern = new Regex("\"(?<phrase>[^\"]*)\"|(?<word>[^\\s()\"]+)");
        private static readonly Regex WordPattern = new Regex("[\\p{L}\\p{N}_@.\\-']+");

        /// <summary>
        /// Runs a query on an index: matching keys per table (tables without matches are left out).
        /// </summary>
        public static IList<SearchEngineHit> Execute(SecurityCredentials credentials, string indexName, string query)
        {
            string[] tables;
            if (indexName == null || !Indexes.TryGetValue(indexName, out tables))
                throw new ArgumentException("There is no search index '" + indexName + "'.", "indexName");

            List<Filter> filters = new List<Filter>();
            string terms = FilterPattern.Replace(query ?? String.Empty, match =>
            {
                filters.Add(Filter.Parse(match.Groups["body"].Value));
                return " ";
            });
            List<List<Term>> alternatives = ParseTerms(terms);
            List<SearchEngineHit> hits = new List<SearchEngineHit>();
            if (alternatives.Count == 0)
                return hits;

            DBSession session = DBSession.OpenNew(credentials);
            try
            {
                using (DBSession connected = session.Connect())
                {
                    foreach (string table in tables)
                    {
                        SearchEngineHit hit = SearchTable(connected, indexName, table, filters, alternatives);
                        if (hit != null)
                            hits.Add(hit);
                    }
                }
            }
            finally
            {
                session.Close();
            }
            return hits;
        }

        private static SearchEngineHit SearchTable(DBSession session, string indexName, string table, List<Filter> filters, List<List<Term>> alternatives)
        {
            string documentPrefix = "db://" + indexName + "-" + table + "/";
            DataTable columns = session.Select("PRAGMA table_info(" + table + ")");
            if (columns.Rows.Count == 0)
                return null;
            string keyColumn = null;
            List<string> textColumns = new List<string>();
            List<string> allColumns = new List<string>();
            foreach (DataRow column in columns.Rows)
            {
                string name = (string)column["name"];
                string type = column["type"] == DBNull.Value ? String.Empty : ((string)column["type"]).ToUpperInvariant();
                allColumns.Add(name);
                if (Convert.ToInt32(column["pk"], CultureInfo.InvariantCulture) == 1)
                    keyColumn = name;
                else if ((type.Contains("TEXT") || type.Contains("CHAR") || type.Contains("CLOB"))
                         && !NotIndexedColumns.Contains(name, StringComparer.OrdinalIgnoreCase))
                    textColumns.Add(name);
            }
            if (keyColumn == null || textColumns.Count == 0)
                return null;

            List<int> keys = new List<int>();
            DataTable rows = session.Select("SELECT * FROM " + table);
            foreach (DataRow row in rows.Rows)
            {
                int key = Convert.ToInt32(row[keyColumn], CultureInfo.InvariantCulture);
                string documentName = documentPrefix + key.ToString(CultureInfo.InvariantCulture);
                if (!filters.All(f => f.Matches(documentName, row, allColumns)))
                    continue;
                string text = String.Join("\n", textColumns.Select(c => row[c] == DBNull.Value ? String.Empty : Convert.ToString(row[c], CultureInfo.InvariantCulture)));
                HashSet<string> words = new HashSet<string>(WordPattern.Matches(text).Select(m => m.Value.Trim('.', '-', '\'')), StringComparer.OrdinalIgnoreCase);
                if (alternatives.Any(all => Matches(all, text, words)))
                    keys.Add(key);
            }
            return keys.Count == 0 ? null : new SearchEngineHit(table, keyColumn, keys);
        }

        private static bool Matches(List<Term> terms, string text, HashSet<string> words)
        {
            bool hasPositive = false;
            foreach (Term term in terms)
            {
                bool found = term.IsFoundIn(text, words);
                if (term.IsNegated ? found : !found)
                    return false;
                hasPositive |= !term.IsNegated;
            }
            return hasPositive;
        }

        /// <summary>
        /// Terms are ANDed ("and" may be written); "or" separates alternatives; "not" or a leading
        /// '-' negates the next term; "..." is a phrase; '*' is a wildcard inside a word.
        /// </summary>
        private static List<List<Term>> ParseTerms(string text)
        {
            List<List<Term>> alternatives = new List<List<Term>>();
            List<Term> current = new List<Term>();
            bool negateNext = false;
            foreach (Match token in TokenPattern.Matches(text))
            {
                if (token.Groups["phrase"].Success)
                {
                    string phrase = token.Groups["phrase"].Value.Trim();
                    if (phrase.Length > 0)
                        current.Add(new Term(phrase, true, negateNext));
                    negateNext = false;
                    continue;
                }
                string word = token.Groups["word"].Value;
                if (word.Equals("and", StringComparison.OrdinalIgnoreCase))
                    continue;
                if (word.Equals("or", StringComparison.OrdinalIgnoreCase))
                {
                    if (current.Count > 0)
                        alternatives.Add(current);
                    current = new List<Term>();
                    continue;
                }
                if (word.Equals("not", StringComparison.OrdinalIgnoreCase))
                {
                    negateNext = true;
                    continue;
                }
                bool negated = negateNext;
                if (word.StartsWith("-", StringComparison.Ordinal) && word.Length > 1)
                {
                    negated = true;
                    word = word.Substring(1);
                }
                word = word.Trim('.', ',', ';', ':', '!', '?');
                if (word.Length > 0 && word != "*")
                    current.Add(new Term(word, false, negated));
                negateNext = false;
            }
            if (current.Count > 0)
                alternatives.Add(current);
            return alternatives;
        }

        private class Term
        {
            private readonly string _text;
            private readonly bool _isPhrase;
            private readonly Regex _wildcard;

            public Term(string text, bool isPhrase, bool isNegated)
            {
                _text = text;
                _isPhrase = isPhrase;
                IsNegated = isNegated;
                if (!isPhrase && text.Contains("*"))
                    _wildcard = new Regex("^" + Regex.Escape(text).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase);
            }

            public bool IsNegated { get; private set; }

            public bool IsFoundIn(string text, HashSet<string> words)
            {
                if (_isPhrase)
                    return text.IndexOf(_text, StringComparison.OrdinalIgnoreCase) >= 0;
                if (_wildcard != null)
                    return words.Any(w => _wildcard.IsMatch(w));
                return words.Contains(_text);
            }
        }

        /// <summary>
        /// xfilter(name "glob" word "Column::value" ...): the document name must match the glob and
        /// the document must carry every field word.
        /// </summary>
        private class Filter
        {
            private Regex _name;
            private readonly List<KeyValuePair<string, string>> _words = new List<KeyValuePair<string, string>>();

            public static Filter Parse(string body)
            {
                Filter filter = new Filter();
                Match name = FilterNamePattern.Match(body);
                if (name.Success)
                    filter._name = new Regex("^" + Regex.Escape(name.Groups["value"].Value).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);
                foreach (Match word in FilterWordPattern.Matches(body))
                {
                    string value = word.Groups["value"].Value;
                    int separator = value.IndexOf("::", StringComparison.Ordinal);
                    if (separator > 0)
                        filter._words.Add(new KeyValuePair<string, string>(value.Substring(0, separator), value.Substring(separator + 2)));
                }
                return filter;
            }

            public bool Matches(string documentName, DataRow row, List<string> columns)
            {
                if (_name != null && !_name.IsMatch(documentName))
                    return false;
                foreach (KeyValuePair<string, string> word in _words)
                {
                    string column = columns.FirstOrDefault(c => c.Equals(word.Key, StringComparison.OrdinalIgnoreCase));
                    if (column == null || row[column] == DBNull.Value)
                        return false;
                    if (!String.Equals(Convert.ToString(row[column], CultureInfo.InvariantCulture), word.Value, StringComparison.OrdinalIgnoreCase))
                        return false;
                }
                return true;
            }
        }
    }
}
