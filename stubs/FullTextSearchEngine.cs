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
        private static readonly Regex WordPattern = new Regex("[\\p{L}\\p{N}_@.\\-']+");

        /// <summary>
        /// Runs a query on an index: matching keys per table (tables without matches are left out).
        /// The words of the query (after its xfilter(...) prefixes; "and" may be written) must all be found.
        /// </summary>
        public static IList<SearchEngineHit> Execute(SecurityCredentials credentials, string indexName, string query)
        {
            List<Filter> filters = new List<Filter>();
            string text = FilterPattern.Replace(query, match =>
            {
                filters.Add(Filter.Parse(match.Groups["body"].Value));
                return " ";
            });
            List<string> terms = Words(text).Where(w => !w.Equals("and", StringComparison.OrdinalIgnoreCase)).ToList();
            List<SearchEngineHit> hits = new List<SearchEngineHit>();
            if (terms.Count == 0)
                return hits;

            DBSession session = DBSession.OpenNew(credentials);
            try
            {
                using (DBSession connected = session.Connect())
                {
                    foreach (string table in Indexes[indexName])
                    {
                        SearchEngineHit hit = SearchTable(connected, indexName, table, filters, terms);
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

        private static IEnumerable<string> Words(string text)
        {
            return WordPattern.Matches(text).Select(m => m.Value.Trim('.', '-', '\'')).Where(w => w.Length > 0);
        }

        private static SearchEngineHit SearchTable(DBSession session, string indexName, string table, List<Filter> filters, List<string> terms)
        {
            string documentPrefix = "db://" + indexName + "-" + table + "/";
            DataTable columns = session.Select("PRAGMA table_info(" + table + ")");
            string keyColumn = null;
            List<string> textColumns = new List<string>();
            foreach (DataRow column in columns.Rows)
            {
                string name = (string)column["name"];
                string type = column["type"] == DBNull.Value ? String.Empty : ((string)column["type"]).ToUpperInvariant();
                if (Convert.ToInt32(column["pk"], CultureInfo.InvariantCulture) == 1)
                    keyColumn = name;
                else if ((type.Contains("TEXT") || type.Contains("CHAR") || type.Contains("CLOB"))
                         && !NotIndexedColumns.Contains(name, StringComparer.OrdinalIgnoreCase))
                    textColumns.Add(name);
            }

            List<int> keys = new List<int>();
            DataTable rows = session.Select("SELECT * FROM " + table);
            foreach (DataRow row in rows.Rows)
            {
                int key = Convert.ToInt32(row[keyColumn], CultureInfo.InvariantCulture);
                string documentName = documentPrefix + key.ToString(CultureInfo.InvariantCulture);
                if (!filters.All(f => f.Matches(documentName, row)))
                    continue;
                string text = String.Join("\n", textColumns.Select(c => row[c] == DBNull.Value ? String.Empty : Convert.ToString(row[c], CultureInfo.InvariantCulture)));
                HashSet<string> words = new HashSet<string>(Words(text), StringComparer.OrdinalIgnoreCase);
                if (terms.All(words.Contains))
                    keys.Add(key);
            }
            return keys.Count == 0 ? null : new SearchEngineHit(table, keyColumn, keys);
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

            public bool Matches(string documentName, DataRow row)
            {
                if (_name != null && !_name.IsMatch(documentName))
                    return false;
                foreach (KeyValuePair<string, string> word in _words)
                {
                    DataColumn column = row.Table.Columns[word.Key];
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
