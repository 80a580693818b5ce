using System;
using BrariVan.Stubs.KnowledgeBase;

namespace BrariVan.Business.HelpDesk
{
    /// <summary>
    /// A search of the knowledge-base subscription service for one subscriber. The service is
    /// asked on each read of KnowledgeBaseSearchResults, which gives a new DataTable each time.
    /// </summary>
    public class KnowledgeBaseSearchHandler
    {
        public string KnowledgeBaseUserName { get; set; }

        public string SearchName { get; set; }

        public string SearchTerms { get; set; }

        public object KnowledgeBaseSearchResults
        {
            get { return KnowledgeBaseService.Search(KnowledgeBaseUserName, SearchName, SearchTerms); }
        }
    }
}
