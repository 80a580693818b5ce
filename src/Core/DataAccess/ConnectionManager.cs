/*
 * Hands out open, pooled, read-write SQLite connections to the database file named by the
 * DatabasePath setting, and builds that file first when it is absent. CreateConnection resolves
 * the path and then checks for the file under a static lock shared by all threads. If the file is
 * missing, CreateDatabase reads the embedded schema script, runs it into a side file, moves that
 * file into place and switches it to WAL journaling. The caller owns each returned connection and
 * must dispose it.
 */
using System;
using System.IO;
using BrariVan.Core.Configuration;
using Microsoft.Data.Sqlite;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Opens connections to the SQLite file named by the "DatabasePath" setting, creating the file from the
    /// embedded schema (resource BrariVan.Data.schema.sql) when it does not exist.
    /// </summary>
    public static class ConnectionManager
    {
        private const string SchemaResource = "BrariVan.Data.schema.sql";
        /// <summary>
        /// Serialises the exists-check and creation among threads of this process; a race with
        /// another process is settled by the move in CreateDatabase.
        /// </summary>
        private static readonly object CreationLock = new object();

        public static string DatabasePath
        {
            get
            {
                string path = SystemSettings.GetPath("DatabasePath");
                if (String.IsNullOrEmpty(path))
                {
                    throw new InvalidOperationException("The setting DatabasePath is missing from system.config.");
                }
                // Path.GetFullPath resolves a relative setting against the current working
                // directory, so the same setting names a different file if that directory changes.
                return Path.GetFullPath(path);
            }
        }

        internal static SqliteConnection CreateConnection()
        {
            // Read before taking the lock, so a missing setting throws without blocking other
            // threads.
            string path = DatabasePath;
            lock (CreationLock)
            {
                if (!File.Exists(path))
                {
                    CreateDatabase(path);
                }
            }
            // ReadWrite rather than ReadWriteCreate: if the file vanished after the check, Open
            // fails instead of making an empty database with no schema.
            SqliteConnection connection = new SqliteConnection(ConnectionString(path, SqliteOpenMode.ReadWrite, true));
            connection.Open();
            return connection;
        }

        private static string ConnectionString(string path, SqliteOpenMode mode, bool pooling)
        {
            return new SqliteConnectionStringBuilder { DataSource = path, Mode = mode, Pooling = pooling }.ToString();
        }

        private static void CreateDatabase(string path)
        {
            string schema;
            // The name must match the manifest resource name exactly, or the stream is null and
            // creation throws.
            using (Stream stream = typeof(ConnectionManager).Assembly.GetManifestResourceStream(SchemaResource))
            {
                if (stream == null)
                {
                    throw new InvalidOperationException("The embedded resource " + SchemaResource + " is missing.");
                }
                using (StreamReader reader = new StreamReader(stream))
                {
                    schema = reader.ReadToEnd();
                }
            }
            string folder = Path.GetDirectoryName(path);
            if (!String.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            // Built under a temporary name so that a failed creation leaves no half-made database behind.
            string temporary = path + ".creating";
            // Clears a side file left by an earlier failed attempt; File.Delete does not throw
            // when the file is absent.
            File.Delete(temporary);
            // Pooling is off because a pooled connection stays open after disposal and would keep
            // the side file in use during the move.
            using (SqliteConnection connection = new SqliteConnection(ConnectionString(temporary, SqliteOpenMode.ReadWriteCreate, false)))
            {
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = schema;
                    // The whole script runs as one command text, so every statement in the schema
                    // is executed in order.
                    command.ExecuteNonQuery();
                }
            }
            try
            {
                // File.Move without overwrite throws IOException when the target already exists,
                // which is how a lost race is detected.
                File.Move(temporary, path);
            }
            catch (IOException)
            {
                // Another process created it meanwhile.
                File.Delete(temporary);
                // The target is still missing, so the IOException had another cause and is
                // rethrown.
                if (!File.Exists(path))
                {
                    throw;
                }
                return;
            }
            // WAL mode is stored in the database file itself, so later pooled connections inherit
            // it. Only the process whose move succeeded sets it.
            using (SqliteConnection connection = new SqliteConnection(ConnectionString(path, SqliteOpenMode.ReadWrite, false)))
            {
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    // Readers go on while another session holds a write transaction.
                    command.CommandText = "PRAGMA journal_mode = WAL";
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
