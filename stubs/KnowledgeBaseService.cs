// Stand-in for the knowledge-base subscription service (an outside web service that answers
// searches of licensed subscribers). It keeps its articles in memory; a search needs a subscriber
// name (the licence serial number) and returns the matching articles as a DataTable with the
// columns Title, Url and Summary. It is reached only behind the knowledge-base licence check.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BrariVan.Stubs.KnowledgeBase
{
    public static class KnowledgeBaseService
    {
        private static readonly object Sync = new object();
        private static readonly List<string[]> Articles = new List<string[]>();

        /// <summary>
        /// Publishes an article to the service.
        /// </summary>
        public static void AddArticle(string title, string url, string summary)
        {
            lock (Sync)
            {
                Articles.Add(new[] { title, url, summary });
            }
        }

        /// <summary>
        /// The articles whose title or summary contains every term (case-insensitive).
        /// </summary>
        public static DataTable Search(string subscriberName, string searchName, string searchTerms)
        {
            if (String.IsNullOrEmpty(subscriberName))
                throw new InvalidOperationException("The knowledge base refuses a search without a subscriber name.");

            DataTable table = new DataTable(searchName ?? "KnowledgeBase");
            table.Columns.Add("Title", typeof(string));
            table.Columns.Add("Url", typeof(string));
            table.Columns.Add("Summary", typeof(string));

            string[] terms = (searchTerms ?? String.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (terms.Length == 0)
                return table;
            lock (Sync)
            {
                foreach (string[] article in Articles)
                {
                    string text = article[0] + "\n" + article[2];
                    if (terms.All(t => text.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0))
                        table.Rows.Add(article[0], article[1], article[2]);
                }
            }
            return table;
        }
    }
}
