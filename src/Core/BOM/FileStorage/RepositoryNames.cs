using System;
using System.Collections.Generic;

namespace BrariVan.Core.BOM.FileStorage
{
    /// <summary>
    /// The file storage repositories: one folder each below the FileStoragePath of system.config.
    /// </summary>
    public static class RepositoryNames
    {
        /// <summary>Attachments of work orders and work order templates, one folder per owner id.</summary>
        public const string IncidentRepository = "IncidentRepository";

        /// <summary>Attachments of solutions, one folder per solution id.</summary>
        public const string SolutionsRepository = "SolutionsRepository";

        public const string ServiceLevelAgreementsRepository = "ServiceLevelAgreementsRepository";

        private static readonly HashSet<string> Names = new HashSet<string>(StringComparer.Ordinal)
        {
            IncidentRepository, SolutionsRepository, ServiceLevelAgreementsRepository
        };

        public static bool IsRepository(string name)
        {
            return name != null && Names.Contains(name);
        }
    }
}
