using System;
using System.Collections.Generic;

namespace BrariVan.Core.BOM.FileStorage
{
    /// <summary>
    /// The file storage repositories: one folder each below the FileStoragePath of system.config.
    /// </summary>
    public static class RepositoryNames
    {
        private static readonly HashSet<string> Names = new HashSet<string>(StringComparer.Ordinal)
        {
            "IncidentRepository", "SolutionsRepository", "ServiceLevelAgreementsRepository"
        };

        public static bool IsRepository(string name)
        {
            return Names.Contains(name);
        }
    }
}
