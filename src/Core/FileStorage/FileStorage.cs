using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.FileStorage;
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;

namespace BrariVan.Core.FileStorage
{
    /// <summary>
    /// The bytes of one stored file.
    /// </summary>
    public class FileContent
    {
        public FileContent(byte[] rawBytes)
        {
            RawBytes = rawBytes;
        }

        public byte[] RawBytes { get; private set; }
    }

    public static class FileStorageFactory
    {
        /// <summary>
        /// The file storage; credentials may be null (the component's own maintenance work).
        /// </summary>
        public static FileStorage GetInstance(SecurityCredentials credentials)
        {
            return new FileStorage(credentials);
        }
    }

    /// <summary>
    /// Relative paths inside a repository: one folder per owner id ("42"), a file inside it
    /// ("42/log.txt").
    /// </summary>
    public static class FileStoragePath
    {
        private static readonly char[] Separators = { '/', '\\' };

        /// <summary>
        /// The relative path an attachment URI names. The URI is a relative path
        /// ("42/log.txt"), optionally with a scheme and the repository in front
        /// ("file://IncidentRepository/42/log.txt"); escaped characters are decoded.
        /// </summary>
        public static string GetFileStoragePath(string uri)
        {
            string path = uri;
            int schemeEnd = path.IndexOf("://", StringComparison.Ordinal);
            if (schemeEnd >= 0)
                path = path.Substring(schemeEnd + 3);
            path = Uri.UnescapeDataString(path);
            List<string> segments = path.Split(Separators, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (segments.Count > 1 && RepositoryNames.IsRepository(segments[0]))
                segments.RemoveAt(0);
            return Path.Combine(segments.ToArray());
        }

        /// <summary>
        /// "ownerId/fileName"; an empty file name gives the owner's folder.
        /// </summary>
        public static string GetFileStoragePath(int ownerId, string fileName)
        {
            return Path.Combine(ownerId.ToString(), fileName);
        }

        /// <summary>
        /// The folders of these owners.
        /// </summary>
        public static ICollection<string> GetFileStoragePaths(IdCollection ownerIds)
        {
            List<string> paths = new List<string>();
            foreach (int ownerId in ownerIds)
            {
                paths.Add(GetFileStoragePath(ownerId, String.Empty));
            }
            return paths;
        }
    }

    /// <summary>
    /// Files on local disk: each repository is a folder below SystemSettings.GetPath("FileStoragePath").
    /// </summary>
    public class FileStorage : IDisposable
    {
        /// <param name="credentials">Not checked: the repositories hold no per-user rights.</param>
        internal FileStorage(SecurityCredentials credentials)
        {
        }

        /// <summary>
        /// Stores the content at the path, creating folders and replacing an existing file.
        /// </summary>
        public void Create(FileContent fileContent, string repository, string relativePath)
        {
            string fullPath = GetFullPath(repository, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            File.WriteAllBytes(fullPath, fileContent.RawBytes);
        }

        /// <summary>
        /// The content of the file; FileNotFoundException when there is none.
        /// </summary>
        public FileContent Get(string repository, string relativePath)
        {
            return new FileContent(File.ReadAllBytes(GetFullPath(repository, relativePath)));
        }

        /// <summary>
        /// Copies the file into the folder, under its own name (an existing copy is replaced).
        /// </summary>
        public void Copy(string repository, string sourcePath, string destinationFolder)
        {
            Copy(repository, sourcePath, new[] { destinationFolder });
        }

        /// <summary>
        /// Copies the file into each of the folders, under its own name.
        /// </summary>
        public void Copy(string repository, string sourcePath, ICollection<string> destinationFolders)
        {
            string sourceFullPath = GetFullPath(repository, sourcePath);
            string fileName = Path.GetFileName(sourceFullPath);
            foreach (string destinationFolder in destinationFolders)
            {
                string folder = GetFullPath(repository, destinationFolder);
                Directory.CreateDirectory(folder);
                File.Copy(sourceFullPath, Path.Combine(folder, fileName), true);
            }
        }

        /// <summary>
        /// Deletes the files or whole folders at these paths; missing ones are skipped.
        /// </summary>
        public void Delete(string repository, ICollection<string> paths)
        {
            foreach (string path in paths)
            {
                string fullPath = GetFullPath(repository, path);
                if (Directory.Exists(fullPath))
                    Directory.Delete(fullPath, true);
                else if (File.Exists(fullPath))
                    File.Delete(fullPath);
            }
        }

        public void Dispose()
        {
        }

        private static string GetFullPath(string repository, string relativePath)
        {
            return Path.Combine(SystemSettings.GetPath("FileStoragePath"), repository, relativePath);
        }
    }
}
