/*
 * Runs a full-text search, turns its hits into lists of keys per table, and then loads the
 * matching rows from the database. SearchHandler holds the index name, the terms and the prefix,
 * and setting any of them clears the cached results. The first read of Results then queries the
 * engine once. Each hit becomes a SearchResult, stored under its table name with case ignored.
 * Search.GetSearchResultsAsDataSet parses those keys back to integers and selects the rows through
 * a parameterised IN list inside one connected session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using BrariVan.Core.BOM;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Stubs.FullTextSearch;

namespace BrariVan.Core.Search
{
    /// <summary>
    /// The matches of a search in one table: the keys of the matching rows as strings.
    /// </summary>
    public class SearchResult
    {
        internal SearchResult(string tableName, string keyColumn, IdentifierCollection identifiers)
        {
            TableName = tableName;
            KeyColumn = keyColumn;
            Identifiers = identifiers;
        }

        public string TableName { get; private set; }

        public string KeyColumn { get; private set; }

        public IdentifierCollection Identifiers { get; private set; }
    }

    /// <summary>
    /// Search results by table name ("TASKS", "TaskNote", "SOLUTION", ...); tables without
    /// matches are absent.
    /// </summary>
    public class SearchResults : Dictionary<string, SearchResult>
    {
        /// <summary>
        /// Keys compare ordinally with case ignored, so "tasks" and "TASKS" reach the same entry.
        /// </summary>
        public SearchResults()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    /// <summary>
    /// One full-text search: the index (SearchName), the user's terms and an optional prefix
    /// restricting the documents. The search engine is asked when Results is first read.
    /// </summary>
    public class SearchHandler
    {
        private readonly SecurityCredentials _credentials;
        private string _searchName;
        private string _searchTerms;
        private string _searchPrefix;
        private SearchResults _results;

        public SearchHandler(SecurityCredentials credentials)
        {
            _credentials = credentials;
        }

        public string SearchName
        {
            get { return _searchName; }
            // Clearing _results makes the next read of Results query the engine again with the new
            // value.
            set { _searchName = value; _results = null; }
        }

        public string SearchTerms
        {
            get { return _searchTerms; }
            set { _searchTerms = value; _results = null; }
        }

        /// <summary>
        /// Put in front of the terms, e.g. xfilter(name "db://HelpDesk-TASKS*" word "WorkOrderTypeId::0") and
        /// </summary>
        public string SearchPrefix
        {
            get { return _searchPrefix; }
            set { _searchPrefix = value; _results = null; }
        }

        public SearchResults Results
        {
            get
            {
                // Null means the search has not run since the last change, so the engine is asked
                // at most once per set of inputs.
                if (_results == null)
                {
                    _results = Execute();
                }
                return _results;
            }
        }

        private SearchResults Execute()
        {
            SearchResults results = new SearchResults();
            // Null or blank terms skip the engine entirely; the empty result is still cached
            // because it is not null.
            if (String.IsNullOrWhiteSpace(_searchTerms))
                return results;

            // The prefix is joined with no separator, so it must end with its own spacing and
            // operator, such as the trailing "and " in the SearchPrefix example.
            string query = (_searchPrefix ?? String.Empty) + _searchTerms;
            foreach (SearchEngineHit hit in FullTextSearchEngine.Execute(_credentials, _searchName, query))
            {
                IdentifierCollection identifiers = new IdentifierCollection();
                foreach (int key in hit.Keys)
                {
                    // The invariant culture keeps each key as plain digits, so 42 becomes "42";
                    // GetSearchResultsAsDataSet parses them back the same way.
                    identifiers.Add(key.ToString(CultureInfo.InvariantCulture));
                }
                // The indexer assigns, so a later hit for the same table replaces an earlier one
                // instead of throwing.
                results[hit.Table] = new SearchResult(hit.Table, hit.KeyColumn, identifiers);
            }
            return results;
        }
    }

    public static class SearchFactory
    {
        public static Search GetInstance(SecurityCredentials credentials)
        {
            // The credentials are not used here; the caller passes them again to
            // GetSearchResultsAsDataSet.
            return new Search();
        }
    }

    /// <summary>
    /// Reads the rows that search results name.
    /// </summary>
    public class Search : IDisposable
    {
        internal Search()
        {
        }

        /// <summary>
        /// One table per search result, named after it, holding the matching rows.
        /// </summary>
        public DataSet GetSearchResultsAsDataSet(SecurityCredentials credentials, SearchResults results)
        {
            DataSet dataSet = new DataSet();
            // With no results, the method returns an empty DataSet without opening a session.
            if (results.Count == 0)
                return dataSet;

            DBSession session = DBSession.OpenNew(credentials);
            try
            {
                using (DBSession connected = session.Connect())
                {
                    foreach (SearchResult result in results.Values)
                    {
                        List<object> keys = new List<object>();
                        foreach (string identifier in result.Identifiers)
                        {
                            int key;
                            // Identifiers that do not parse as Int32 are dropped quietly.
                            if (Int32.TryParse(identifier, NumberStyles.Integer, CultureInfo.InvariantCulture, out key))
                                keys.Add(key);
                        }
                        // Placeholders follow the key positions, so three keys give "@p0, @p1,
                        // @p2" and bind in the order of keys.ToArray().
                        string parameters = String.Join(", ", keys.Select((k, i) => "@p" + i.ToString(CultureInfo.InvariantCulture)));
                        // With no usable keys, the table is created empty and has no columns,
                        // which avoids the SQL "IN ()".
                        DataTable table = keys.Count == 0
                            ? new DataTable()
                            : connected.Select("SELECT * FROM " + result.TableName + " WHERE " + result.KeyColumn + " IN (" + parameters + ")", keys.ToArray());
                        // The table gets the result's name, so callers can look it up by table
                        // name in the DataSet.
                        table.TableName = result.TableName;
                        dataSet.Tables.Add(table);
                    }
                }
            }
            finally
            {
                // The using block disposes the connected session first; this finally then closes
                // the session even when a select throws.
                session.Close();
            }
            return dataSet;
        }

        public void Dispose()
        {
        }
    }
}
