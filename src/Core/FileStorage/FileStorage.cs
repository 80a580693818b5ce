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
            if (rawBytes == null)
                throw new ArgumentNullException("rawBytes");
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
            if (String.IsNullOrEmpty(uri))
                throw new ArgumentException("The attachment URI is empty.", "uri");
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
            return Path.Combine(ownerId.ToString(), fileName ?? String.Empty);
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
    /// Paths may not leave their repository.
    /// </summary>
    public class FileStorage : IDisposable
    {
        private bool _disposed;

        /// <param name="credentials">Not checked: the repositories hold no per-user rights.</param>
        internal FileStorage(SecurityCredentials credentials)
        {
        }

        /// <summary>
        /// Stores the content at the path, creating folders and replacing an existing file.
        /// </summary>
        public void Create(FileContent fileContent, string repository, string relativePath)
        {
            if (fileContent == null)
                throw new ArgumentNullException("fileContent");
            string fullPath = GetFullPath(repository, relativePath, false);
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            File.WriteAllBytes(fullPath, fileContent.RawBytes);
        }

        /// <summary>
        /// The content of the file; FileNotFoundException when there is none.
        /// </summary>
        public FileContent Get(string repository, string relativePath)
        {
            string fullPath = GetFullPath(repository, relativePath, false);
            if (!File.Exists(fullPath))
                throw new FileNotFoundException("The file '" + relativePath + "' is not in the repository " + repository + ".", relativePath);
            return new FileContent(File.ReadAllBytes(fullPath));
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
            if (destinationFolders == null)
                throw new ArgumentNullException("destinationFolders");
            string sourceFullPath = GetFullPath(repository, sourcePath, false);
            if (!File.Exists(sourceFullPath))
                throw new FileNotFoundException("The file '" + sourcePath + "' is not in the repository " + repository + ".", sourcePath);
            string fileName = Path.GetFileName(sourceFullPath);
            foreach (string destinationFolder in destinationFolders)
            {
                string folder = GetFullPath(repository, destinationFolder, true);
                string destination = Path.Combine(folder, fileName);
                if (String.Equals(destination, sourceFullPath, StringComparison.Ordinal))
                    continue;
                Directory.CreateDirectory(folder);
                File.Copy(sourceFullPath, destination, true);
            }
        }

        /// <summary>
        /// Deletes the files or whole folders at these paths; missing ones are skipped.
        /// </summary>
        public void Delete(string repository, ICollection<string> paths)
        {
            if (paths == null)
                throw new ArgumentNullException("paths");
            foreach (string path in paths)
            {
                string fullPath = GetFullPath(repository, path, false);
                if (Directory.Exists(fullPath))
                    Directory.Delete(fullPath, true);
                else if (File.Exists(fullPath))
                    File.Delete(fullPath);
            }
        }

        public void Dispose()
        {
            _disposed = true;
        }

        private string GetFullPath(string repository, string relativePath, bool allowRepositoryRoot)
        {
            if (_disposed)
                throw new ObjectDisposedException("FileStorage");
            if (!RepositoryNames.IsRepository(repository))
                throw new ArgumentException("Unknown file storage repository '" + repository + "'.", "repository");
            string root = SystemSettings.GetPath("FileStoragePath");
            if (String.IsNullOrEmpty(root))
                throw new InvalidOperationException("FileStoragePath is not set in system.config.");

            string repositoryRoot = Path.GetFullPath(Path.Combine(root, repository));
            string normalized = (relativePath ?? String.Empty).Replace('\\', '/').Trim('/');
            if (Path.IsPathRooted(normalized))
                throw new ArgumentException("The path '" + relativePath + "' must be relative.", "relativePath");
            string fullPath = Path.GetFullPath(Path.Combine(repositoryRoot, normalized));
            bool isRoot = String.Equals(fullPath.TrimEnd(Path.DirectorySeparatorChar), repositoryRoot.TrimEnd(Path.DirectorySeparatorChar), StringComparison.Ordinal);
            bool isInside = fullPath.StartsWith(repositoryRoot.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal);
            if (!isInside && !(isRoot && allowRepositoryRoot))
                throw new ArgumentException("The path '" + relativePath + "' is outside the repository " + repository + ".", "relativePath");
            return fullPath;
        }
    }
}
