/*
 * Tracks objects read or written through a session and writes back only their changed columns, on
 * top of one SQLite connection and transaction owned by the root session. Child sessions from
 * OpenChild forward connection, transaction and auto-log calls to _root but keep their own
 * identity maps; SaveChanges flushes a session's own entries and then recurses into its open
 * children. Each tracked object has an Entry holding a column snapshot: Flush diffs it against
 * current values, and rollback callbacks null it so that undone writes are redone at the next
 * flush. Connect and Dispose calls are counted so the root connection closes when the last handle
 * is released outside a transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using BrariVan.Core.Credential;
using Microsoft.Data.Sqlite;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Unit of work over one SQLite connection: objects read, saved or attached through the session are
    /// tracked (identity map + snapshot of their column values) and SaveChanges writes what changed.
    /// Child sessions have their own tracked objects but share the root's connection and transaction.
    /// </summary>
    public class DBSession : IDisposable
    {
        /// <summary>
        /// Shared by all sessions and keyed by exact type. FindSaver walks base types, and
        /// registering a type again replaces its saver.
        /// </summary>
        private static readonly Dictionary<Type, Action<DBSession, object>> Savers = new Dictionary<Type, Action<DBSession, object>>();

        private readonly SecurityCredentials _credentials;
        /// <summary>
        /// For a root this is the session itself; a child takes its parent's root, so every session
        /// in a tree points at the same root.
        /// </summary>
        private readonly DBSession _root;
        /// <summary>
        /// Holds AutoLogOptions or LoggedActivityType values; only the root's stack is ever used.
        /// </summary>
        private readonly Stack<object> _autoLogActivities = new Stack<object>();
        private readonly List<DBSession> _childSessions = new List<DBSession>();
        private readonly List<Entry> _entries = new List<Entry>();
        /// <summary>
        /// Reference equality, so objects that override Equals or GetHashCode stay findable after
        /// their fields change and never collide.
        /// </summary>
        private readonly Dictionary<object, Entry> _byEntity = new Dictionary<object, Entry>(ReferenceEqualityComparer.Instance);
        /// <summary>
        /// Keys look like "Orders#7", and table names match case-insensitively. A list is kept
        /// because instances of different classes can map to the same row.
        /// </summary>
        private readonly Dictionary<string, List<Entry>> _byKey = new Dictionary<string, List<Entry>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Outstanding Connect calls on this session; the root's _totalConnects sums them over the
        /// whole tree.
        /// </summary>
        private int _connects;
        private bool _closed;
        /// <summary>
        /// Set during SaveChanges so a saver that calls SaveChanges or CommitTransaction again does
        /// not re-enter the flush.
        /// </summary>
        private bool _flushing;

        // Root only.
        private SqliteConnection _connection;
        private SqliteTransaction _transaction;
        /// <summary>
        /// Number of nested BeginTransaction calls; the real commit happens only when it is 1.
        /// </summary>
        private int _transactionDepth;
        private int _totalConnects;
        /// <summary>
        /// Undo callbacks registered during the open transaction. They run after a rollback and are
        /// discarded on commit.
        /// </summary>
        private readonly List<Action> _rollbackActions = new List<Action>();

        // Transactions open on this thread, and what waits for the last of them to end.
        [ThreadStatic] private static int _threadTransactions;
        /// <summary>
        /// Counts only outermost transactions begun on this thread, across all root sessions;
        /// EndTransaction decrements it.
        /// </summary>
        [ThreadStatic] private static List<Action> _afterThreadTransactions;

        /// <summary>
        /// One tracked object. Key is the _byKey entry it is filed under, and it stays null while
        /// the object's key is 0.
        /// </summary>
        private sealed class Entry
        {
            public object Entity;
            public EntityMap Map;
            public string Key;
            public Dictionary<string, object> Snapshot;   // null: attached, every column counts as changed
        }

        private DBSession(SecurityCredentials credentials, DBSession parent)
        {
            _credentials = credentials;
            _root = parent == null ? this : parent._root;
        }

        /// <summary>A root session; the connection is opened on first use or by Connect.</summary>
        public static DBSession OpenNew(SecurityCredentials credentials)
        {
            return new DBSession(credentials, null);
        }

        /// <summary>SaveChanges/CommitTransaction hand every tracked object of this type (or a subtype) to the saver.</summary>
        public static void RegisterSaver(Type type, Action<DBSession, object> saver)
        {
            lock (Savers)
            {
                Savers[type] = saver;
            }
        }

        public SecurityCredentials Credentials
        {
            get { return _credentials; }
        }

        public string LockOwner
        {
            // For principal "user1" on machine "WS1" this gives "user1@WS1"; with no credentials
            // it is "@WS1", because a null string concatenates as empty.
            get { return (_credentials == null ? null : _credentials.PrincipalName) + "@" + Environment.MachineName; }
        }

        public IList<DBSession> ChildSessions
        {
            get { return _childSessions; }
        }

        /// <summary>
        /// The same object for every session in the tree, or null when no transaction is open.
        /// </summary>
        public IDbTransaction CurrentTransaction
        {
            get { return _root._transaction; }
        }

        #region Connection, transaction, life time

        /// <summary>Opens the connection; disposing the returned handle undoes only this Connect.</summary>
        public DBSession Connect()
        {
            // Reopens a closed session. The connection itself lives on the root and is opened
            // lazily only once.
            _closed = false;
            _connects++;
            _root._totalConnects++;
            _root.EnsureOpen();
            return this;
        }

        /// <summary>Undoes one Connect; with no Connect outstanding it closes the session.</summary>
        public void Dispose()
        {
            // This pairs `using (session.Connect())` with one release. A Dispose with no
            // outstanding Connect closes the session instead.
            if (_connects > 0)
            {
                _connects--;
                _root._totalConnects--;
                // Closes the connection only when no Connect is outstanding anywhere in the tree
                // and no transaction is open.
                _root.ReleaseIfIdle();
            }
            else
            {
                Close();
            }
        }

        public DBSession OpenChild()
        {
            DBSession child = new DBSession(_credentials, this);
            _childSessions.Add(child);
            return child;
        }

        public void BeginTransaction()
        {
            DBSession root = _root;
            // Nesting only raises the depth; no savepoint is made, so an inner commit commits
            // nothing and any rollback undoes everything.
            if (root._transaction != null)
            {
                root._transactionDepth++;
                return;
            }
            root.EnsureOpen();
            root._transaction = root._connection.BeginTransaction();
            root._transactionDepth = 1;
            // Counted once per real transaction, at the outermost begin.
            _threadTransactions++;
        }

        /// <summary>Runs the action now when no session of this thread holds a transaction, else right after the last
        /// one ends (committed or rolled back): SQLite lets one connection write at a time, so a write on another
        /// connection would wait for this thread's own transaction.</summary>
        internal static void AfterThreadTransactions(Action action)
        {
            // Queued actions run in EndTransaction once the thread's count drops to zero, whether
            // the transaction was committed or rolled back.
            if (_threadTransactions == 0)
            {
                action();
                return;
            }
            (_afterThreadTransactions ??= new List<Action>()).Add(action);
        }

        /// <summary>Writes pending changes of this session, then commits (an inner nested Begin only flushes).</summary>
        public void CommitTransaction()
        {
            // Flushes only this session and its children, not a parent or siblings. With no
            // transaction open, each written statement commits on its own.
            SaveChanges();
            DBSession root = _root;
            if (root._transaction == null)
            {
                return;
            }
            // An inner level: its changes are already flushed, but the commit waits for the
            // outermost level.
            if (root._transactionDepth > 1)
            {
                root._transactionDepth--;
                return;
            }
            root._transaction.Commit();
            root.EndTransaction();
        }

        /// <summary>Rolls back the whole transaction; no-op when none is open. What was written in it counts as
        /// unsaved again.</summary>
        public void RollbackTransaction()
        {
            DBSession root = _root;
            if (root._transaction == null)
            {
                return;
            }
            // Copied first because EndTransaction clears the list. The undo actions run after the
            // transaction has ended, so any OnRollback inside them registers nothing.
            List<Action> undo = root._rollbackActions.ToList();
            try
            {
                root._transaction.Rollback();
            }
            finally
            {
                // The finally resets the root even if Rollback throws; in that case the undo
                // actions are skipped. On success, actions queued by AfterThreadTransactions run
                // before the undo actions.
                root.EndTransaction();
            }
            undo.ForEach(action => action());
        }

        /// <summary>Runs undo when the open transaction is rolled back (nothing when none is open).</summary>
        internal void OnRollback(Action undo)
        {
            // Outside a transaction each statement commits immediately, so there is nothing to
            // undo.
            if (_root._transaction != null)
            {
                _root._rollbackActions.Add(undo);
            }
        }

        /// <summary>Ends the session: closes children, forgets tracked objects, rolls back an open transaction
        /// and (root only) closes the connection. Idempotent, legal before or after Dispose.</summary>
        public void Close()
        {
            // Closed children stay in ChildSessions. SaveChanges skips them, and a later Connect
            // reopens them.
            foreach (DBSession child in _childSessions.ToList())
            {
                child.Close();
            }
            ClearTracking();
            // Removes only this session's own Connect count from the root's total.
            _root._totalConnects -= _connects;
            _connects = 0;
            _closed = true;
            if (_root == this)
            {
                // Runs after tracking was cleared, so the rollback's undo callbacks find no
                // entries to change.
                RollbackTransaction();
                _totalConnects = 0;
                CloseConnection();
            }
        }

        /// <summary>
        /// The activity of the innermost auto-log scope (Begin/End pairs, shared with child sessions): the
        /// auto-log entries written inside it carry it. Null outside any scope.
        /// </summary>
        public object AutoLogActivity
        {
            // The most recently begun scope, from any session in the tree.
            get { return _root._autoLogActivities.Count == 0 ? null : _root._autoLogActivities.Peek(); }
        }

        public void BeginAutoLogActivity(AutoLogOptions options)
        {
            _root._autoLogActivities.Push(options);
        }

        public void BeginAutoLogActivity(LoggedActivityType activityType)
        {
            _root._autoLogActivities.Push(activityType);
        }

        public void EndAutoLogActivity()
        {
            // Each call must match one Begin; popping an empty stack throws
            // InvalidOperationException.
            _root._autoLogActivities.Pop();
        }

        /// <summary>
        /// Only ever called on the root, because every caller goes through _root.
        /// </summary>
        private void EnsureOpen()
        {
            if (_connection == null)
            {
                _connection = ConnectionManager.CreateConnection();
            }
        }

        private void ReleaseIfIdle()
        {
            if (_totalConnects <= 0 && _transaction == null)
            {
                // Resets the total to 0 so that surplus Dispose calls cannot leave it negative.
                _totalConnects = 0;
                CloseConnection();
            }
        }

        private void EndTransaction()
        {
            SqliteTransaction transaction = _transaction;
            // State is reset before disposing the transaction, so CurrentTransaction is already
            // null for the actions run below.
            _transaction = null;
            _transactionDepth = 0;
            _rollbackActions.Clear();
            transaction.Dispose();
            // The queue is detached before it runs, so an action that starts and ends its own
            // transaction queues anew or runs immediately instead of changing this list.
            if (_threadTransactions > 0 && --_threadTransactions == 0 && _afterThreadTransactions != null)
            {
                List<Action> actions = _afterThreadTransactions;
                _afterThreadTransactions = null;
                actions.ForEach(action => action());
            }
        }

        private void CloseConnection()
        {
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
        }

        #endregion

        #region Raw SQL

        public int Execute(string sql, params object[] args)
        {
            return Run(sql, args, command => command.ExecuteNonQuery());
        }

        public object Scalar(string sql, params object[] args)
        {
            return Run(sql, args, command => command.ExecuteScalar());
        }

        /// <summary>Rows as a DataTable: whole numbers Int32 (Int64 when too large), REAL Double, NULL DBNull.</summary>
        public DataTable Select(string sql, params object[] args)
        {
            BrariVanDataTable table = new BrariVanDataTable();
            string[] names;
            string[] declaredTypes;
            List<object[]> rows = Read(sql, args, out names, out declaredTypes);
            Type[] types = new Type[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                types[i] = ColumnType(rows, i, declaredTypes[i]);
                string name = names[i];
                // Duplicate names get a numeric suffix: three columns named "Id" become "Id",
                // "Id1" and "Id2".
                for (int n = 1; table.Columns.Contains(name); n++)
                {
                    name = names[i] + n.ToString(CultureInfo.InvariantCulture);
                }
                table.Columns.Add(name, types[i]);
            }
            table.BeginLoadData();
            foreach (object[] row in rows)
            {
                object[] values = new object[row.Length];
                for (int i = 0; i < row.Length; i++)
                {
                    // DBNull and untyped columns keep the raw value; otherwise values are
                    // converted, for example Int64 5 becomes Int32 5 in an int column.
                    values[i] = row[i] is DBNull || types[i] == typeof(object) ? row[i] : Convert.ChangeType(row[i], types[i], CultureInfo.InvariantCulture);
                }
                table.LoadDataRow(values, true);
            }
            table.EndLoadData();
            return table;
        }

        /// <summary>
        /// Picks a .NET type from the values actually returned, which SQLite gives as Int64,
        /// Double, String or byte[]. Examples: 3 and 5000000000 give long; 3 and 2.5 give double; 3
        /// and "x" give object.
        /// </summary>
        private static Type ColumnType(List<object[]> rows, int column, string declaredType)
        {
            bool longs = false, doubles = false, strings = false, blobs = false, large = false;
            foreach (object[] row in rows)
            {
                object v = row[column];
                if (v is long)
                {
                    longs = true;
                    large |= (long)v > int.MaxValue || (long)v < int.MinValue;
                }
                else if (v is double) doubles = true;
                else if (v is string) strings = true;
                else if (v is byte[]) blobs = true;
            }
            if (!longs && !doubles && !strings && !blobs)
            {
                // Only columns with no non-null values reach this point, and the declared type
                // decides. "INTEGER" gives int and "VARCHAR(20)" gives string through "CHAR"; INT
                // is tested first.
                string d = (declaredType ?? String.Empty).ToUpperInvariant();
                if (d.Contains("INT")) return typeof(int);
                if (d.Contains("REAL") || d.Contains("FLOA") || d.Contains("DOUB")) return typeof(double);
                if (d.Contains("CHAR") || d.Contains("TEXT") || d.Contains("CLOB")) return typeof(string);
                return typeof(object);
            }
            if (longs && !doubles && !strings && !blobs) return large ? typeof(long) : typeof(int);
            // Whole numbers mixed with reals still give double, since both convert to it.
            if (doubles && !strings && !blobs) return typeof(double);
            if (strings && !longs && !doubles && !blobs) return typeof(string);
            if (blobs && !longs && !doubles && !strings) return typeof(byte[]);
            return typeof(object);
        }

        private T Run<T>(string sql, object[] args, Func<SqliteCommand, T> body)
        {
            DBSession root = _root;
            root.EnsureOpen();
            using (SqliteCommand command = root._connection.CreateCommand())
            {
                command.CommandText = sql;
                // Every command joins the root's transaction, so writes from child sessions commit
                // or roll back with it.
                command.Transaction = root._transaction;
                if (args != null)
                {
                    for (int i = 0; i < args.Length; i++)
                    {
                        // Arguments bind by position as @p0, @p1, and so on, each converted by
                        // EntityMap.ToDb. The SQL must use exactly these names.
                        command.Parameters.AddWithValue("@p" + i.ToString(CultureInfo.InvariantCulture), EntityMap.ToDb(args[i]));
                    }
                }
                return body(command);
            }
        }

        private List<object[]> Read(string sql, object[] args, out string[] names, out string[] declaredTypes)
        {
            string[] n = null;
            string[] d = null;
            List<object[]> rows = Run(sql, args, command =>
            {
                List<object[]> result = new List<object[]>();
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    n = new string[reader.FieldCount];
                    d = new string[reader.FieldCount];
                    for (int i = 0; i < n.Length; i++)
                    {
                        n[i] = reader.GetName(i);
                        try
                        {
                            // Where the provider can report no declared type, the entry stays null
                            // and ColumnType falls back to the values alone.
                            d[i] = reader.GetDataTypeName(i);
                        }
                        catch (InvalidOperationException)
                        {
                            d[i] = null;
                        }
                    }
                    // All rows are materialised before the reader closes, so callers may issue
                    // further commands while using them.
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        result.Add(values);
                    }
                }
                return result;
            });
            names = n;
            declaredTypes = d;
            return rows;
        }

        #endregion

        #region Objects

        public T Get<T>(object id) where T : class
        {
            return (T)Get(typeof(T), id);
        }

        /// <summary>The tracked instance, else the row loaded and tracked; null when there is no such row.</summary>
        public object Get(Type type, object id)
        {
            // A null id returns null without any query.
            if (id == null)
            {
                return null;
            }
            EntityMap map = EntityMap.For(type);
            long key = EntityMap.ToKey(id);
            // A tracked instance is returned as is, with its unsaved changes, and without touching
            // the database.
            Entry entry = Find(map, key, type);
            if (entry != null)
            {
                return entry.Entity;
            }
            IList found = Load(type, map, map.Key.Name + " = @p0", new object[] { key });
            return found.Count > 0 ? found[0] : null;
        }

        /// <summary>SELECT * FROM T's table [WHERE where]; where may end with ORDER BY / LIMIT; args bind to @p0...</summary>
        public List<T> Query<T>(string where, params object[] args) where T : class
        {
            // The where text is pasted into the SQL unchanged; only args are bound as parameters.
            return Load(typeof(T), EntityMap.For(typeof(T)), where, args).Cast<T>().ToList();
        }

        internal IList Load(Type type, EntityMap map, string where, object[] args)
        {
            string sql = "SELECT * FROM " + map.Table;
            if (!String.IsNullOrWhiteSpace(where))
            {
                string trimmed = where.TrimStart();
                // "Name = @p0" becomes "SELECT * FROM T WHERE Name = @p0", while "ORDER BY Name"
                // is appended without WHERE.
                bool clauseOnly = trimmed.StartsWith("ORDER BY", StringComparison.OrdinalIgnoreCase) || trimmed.StartsWith("LIMIT", StringComparison.OrdinalIgnoreCase);
                sql += (clauseOnly ? " " : " WHERE ") + where;
            }
            string[] names;
            string[] declaredTypes;
            List<object[]> rows = Read(sql, args, out names, out declaredTypes);
            // Matched case-insensitively by name. When the map has no key or the result lacks the
            // key column, rows are neither matched against tracked objects nor tracked.
            int keyIndex = map.Key == null ? -1 : Array.FindIndex(names, name => String.Equals(name, map.Key.Name, StringComparison.OrdinalIgnoreCase));
            ArrayList result = new ArrayList(rows.Count);
            foreach (object[] row in rows)
            {
                // A row already tracked yields the tracked instance, whose in-memory values win
                // over the row just read.
                if (keyIndex >= 0 && !(row[keyIndex] is DBNull))
                {
                    Entry entry = Find(map, Convert.ToInt64(row[keyIndex], CultureInfo.InvariantCulture), type);
                    if (entry != null)
                    {
                        result.Add(entry.Entity);
                        continue;
                    }
                }
                // The true argument allows non-public parameterless constructors.
                object entity = Activator.CreateInstance(type, true);
                Populate(entity, map, names, row);
                if (keyIndex >= 0)
                {
                    Track(entity, map, map.Snapshot(entity));
                }
                result.Add(entity);
            }
            return result;
        }

        private static void Populate(object entity, EntityMap map, string[] names, object[] row)
        {
            for (int i = 0; i < names.Length; i++)
            {
                ColumnMap column;
                // Result columns that the map does not know are ignored.
                if (map.ByColumn.TryGetValue(names[i], out column))
                {
                    column.SetDbValue(entity, row[i]);
                }
            }
        }

        /// <summary>INSERT when the key is 0 (the key is then set), else UPDATE of all mapped columns but the lock
        /// column (INSERT with the given key when no row has it). The object is tracked afterwards; when the
        /// transaction is rolled back, an inserted one is no longer tracked (a later Save inserts it again).</summary>
        public void Save(object entity)
        {
            EntityMap map = EntityMap.For(entity.GetType());
            long key = map.GetKey(entity);
            // Key 0 inserts without the key column. Any other key tries an UPDATE first: key 42
            // with no row updates 0 rows, so the row is inserted with 42.
            bool inserted = key == 0 || Update(entity, map, map.Columns) == 0;
            if (inserted)
            {
                Insert(entity, map, key != 0);
            }
            Track(entity, map, map.Snapshot(entity));
            // On rollback, an inserted object is forgotten, and an updated one gets a null
            // snapshot so its whole row is written again at the next flush.
            OnRollback(inserted ? () => Untrack(entity) : () => Unsaved(entity));
        }

        public void Remove(object entity)
        {
            EntityMap map = EntityMap.For(entity.GetType());
            // No rollback callback is registered, so after a rollback the row is back but the
            // object stays untracked.
            Execute("DELETE FROM " + map.Table + " WHERE " + map.Key.Name + " = @p0", map.GetKey(entity));
            Untrack(entity);
        }

        private void Insert(object entity, EntityMap map, bool withKey)
        {
            // Without a given key, the key column is left out so that SQLite assigns the rowid.
            List<ColumnMap> columns = map.Columns.Where(c => withKey || !c.IsKey).ToList();
            if (columns.Count == 0)
            {
                Execute("INSERT INTO " + map.Table + " DEFAULT VALUES");
            }
            else
            {
                string names = String.Join(", ", columns.Select(c => c.Name));
                Execute("INSERT INTO " + map.Table + " (" + names + ") VALUES (" + DatabaseDialectHelper.Parameters(0, columns.Count) + ")", columns.Select(c => c.GetDbValue(entity)).ToArray());
            }
            if (!withKey)
            {
                // last_insert_rowid is read on the same connection right after the INSERT, so it
                // is this insert's rowid.
                map.SetKey(entity, Convert.ToInt64(Scalar("SELECT last_insert_rowid()"), CultureInfo.InvariantCulture));
            }
        }

        private int Update(object entity, EntityMap map, IEnumerable<ColumnMap> candidates)
        {
            // Key and lock columns are never written here; the lock column changes only through
            // TryLock and Unlock.
            List<ColumnMap> columns = candidates.Where(c => !c.IsKey && !c.IsLock).ToList();
            if (columns.Count == 0)
            {
                // Reports one row so that Save treats the row as existing and attempts no insert.
                return 1;
            }
            List<object> values = columns.Select(c => c.GetDbValue(entity)).ToList();
            values.Add(map.GetKey(entity));
            // For columns Name and Age this builds "Name = @p0, Age = @p1 WHERE Id = @p2", with
            // the key bound last.
            string assignments = String.Join(", ", columns.Select((c, i) => c.Name + " = @p" + i.ToString(CultureInfo.InvariantCulture)));
            return Execute("UPDATE " + map.Table + " SET " + assignments + " WHERE " + map.Key.Name + " = @p" + columns.Count.ToString(CultureInfo.InvariantCulture), values.ToArray());
        }

        /// <summary>Sets the lock column to owner when it is empty or already owner. holder: the column's value afterwards.</summary>
        public bool TryLock(object entity, string owner, out string holder)
        {
            EntityMap map = LockMap(entity);
            long key = map.GetKey(entity);
            string column = map.Lock.Name;
            // The take-or-keep happens in one conditional statement and is then read back. An
            // empty lock becomes owner and returns true; a lock held by someone else is unchanged
            // and returns false, with holder set to that other value.
            Execute("UPDATE " + map.Table + " SET " + column + " = @p0 WHERE " + map.Key.Name + " = @p1 AND (" + column + " IS NULL OR " + column + " = '' OR " + column + " = @p0)", owner, key);
            holder = ReadLockHolder(entity);
            // Keeps the object's lock field in line with the database; it is null when the row
            // does not exist.
            map.Lock.SetDbValue(entity, holder);
            return holder != null && holder == owner;
        }

        /// <summary>Clears the lock column when owner holds it; true when it was cleared.</summary>
        public bool Unlock(object entity, string owner)
        {
            EntityMap map = LockMap(entity);
            // Clears the lock only when owner holds it exactly; a lock held by anyone else is left
            // alone and false is returned.
            int changed = Execute("UPDATE " + map.Table + " SET " + map.Lock.Name + " = NULL WHERE " + map.Key.Name + " = @p0 AND " + map.Lock.Name + " = @p1", map.GetKey(entity), owner);
            if (changed > 0)
            {
                map.Lock.SetDbValue(entity, null);
            }
            return changed > 0;
        }

        /// <summary>The lock column's value in the database now.</summary>
        internal string ReadLockHolder(object entity)
        {
            EntityMap map = LockMap(entity);
            object value = Scalar("SELECT " + map.Lock.Name + " FROM " + map.Table + " WHERE " + map.Key.Name + " = @p0", map.GetKey(entity));
            return value == null || value is DBNull ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static EntityMap LockMap(object entity)
        {
            EntityMap map = EntityMap.For(entity.GetType());
            if (map.Lock == null)
            {
                throw new InvalidOperationException("Type " + map.Type.FullName + " has no lock column.");
            }
            return map;
        }

        #endregion

        #region Tracking

        /// <summary>Puts an object under this session's tracking; all its columns are written at the next flush.</summary>
        public void Attach(object entity)
        {
            // An object already tracked keeps its current snapshot.
            if (!_byEntity.ContainsKey(entity))
            {
                Track(entity, EntityMap.For(entity.GetType()), null);
            }
        }

        /// <summary>Stops tracking the object; a later read of its row loads a new instance.</summary>
        public void Detach(object entity)
        {
            Untrack(entity);
        }

        /// <summary>Reloads the object's columns from its row (nothing for a row not yet inserted).</summary>
        public void Refresh(object entity)
        {
            EntityMap map = EntityMap.For(entity.GetType());
            long key = map.GetKey(entity);
            if (key == 0)
            {
                return;
            }
            string[] names;
            object[] row = RowOf(map, entity, out names);
            if (row != null)
            {
                Populate(entity, map, names, row);
                // Retracking with a fresh snapshot discards pending changes. When the row is gone,
                // the object is left untouched.
                Track(entity, map, map.Snapshot(entity));
            }
        }

        /// <summary>Writes the changes of every tracked object (registered savers for their types), then of open child sessions.</summary>
        public void SaveChanges()
        {
            if (_flushing)
            {
                return;
            }
            _flushing = true;
            try
            {
                // Iterates over a copy because savers and Save can track or untrack entries;
                // entries untracked earlier in the loop are skipped by the check below.
                foreach (Entry entry in _entries.ToList())
                {
                    if (_byEntity.ContainsKey(entry.Entity))
                    {
                        Flush(entry);
                    }
                }
                // Children flush after this session's own entries.
                foreach (DBSession child in _childSessions.ToList())
                {
                    if (!child._closed)
                    {
                        child.SaveChanges();
                    }
                }
            }
            finally
            {
                _flushing = false;
            }
        }

        private void Flush(Entry entry)
        {
            object entity = entry.Entity;
            Action<DBSession, object> saver = FindSaver(entity.GetType());
            if (saver != null)
            {
                // A registered saver takes over completely; Flush does not update the snapshot in
                // this case.
                saver(this, entity);
                return;
            }
            // New objects, attached objects and objects reset by a rollback are written whole
            // through Save.
            if (entry.Map.GetKey(entity) == 0 || entry.Snapshot == null)
            {
                Save(entity);
                return;
            }
            Dictionary<string, object> current = entry.Map.Snapshot(entity);
            // Snapshots are keyed by column name. If only Name changed from "a" to "b", only Name
            // is updated.
            List<ColumnMap> changed = entry.Map.Columns.Where(c => !SameValue(entry.Snapshot[c.Name], current[c.Name])).ToList();
            if (changed.Count > 0)
            {
                Update(entity, entry.Map, changed);
                OnRollback(() => Unsaved(entity));
            }
            // The snapshot advances even when nothing changed.
            entry.Snapshot = current;
        }

        /// <summary>After a rollback: the object's row is written whole (inserted when missing) at the next flush.</summary>
        private void Unsaved(object entity)
        {
            Entry entry;
            if (_byEntity.TryGetValue(entity, out entry))
            {
                entry.Snapshot = null;
            }
        }

        private static bool SameValue(object a, object b)
        {
            byte[] x = a as byte[];
            byte[] y = b as byte[];
            if (x != null && y != null)
            {
                // Blobs are compared by content; other values use Equals.
                return x.SequenceEqual(y);
            }
            return Equals(a, b);
        }

        private static Action<DBSession, object> FindSaver(Type type)
        {
            lock (Savers)
            {
                // The nearest registered type wins: a saver for Base handles Derived unless
                // Derived has its own.
                for (Type t = type; t != null; t = t.BaseType)
                {
                    Action<DBSession, object> saver;
                    if (Savers.TryGetValue(t, out saver))
                    {
                        return saver;
                    }
                }
            }
            return null;
        }

        private static string KeyOf(EntityMap map, long key)
        {
            // Key 0 yields null, so unsaved objects never sit in _byKey.
            return key == 0 ? null : map.Table + "#" + key.ToString(CultureInfo.InvariantCulture);
        }

        private Entry Find(EntityMap map, long key, Type type)
        {
            List<Entry> entries;
            if (_byKey.TryGetValue(KeyOf(map, key), out entries))
            {
                // A tracked subtype instance satisfies a lookup for its base type.
                return entries.FirstOrDefault(e => type.IsInstanceOfType(e.Entity));
            }
            return null;
        }

        private void Track(object entity, EntityMap map, Dictionary<string, object> snapshot)
        {
            Entry entry;
            if (!_byEntity.TryGetValue(entity, out entry))
            {
                entry = new Entry { Entity = entity, Map = map };
                _byEntity.Add(entity, entry);
                _entries.Add(entry);
            }
            entry.Snapshot = snapshot;
            string key = KeyOf(map, map.GetKey(entity));
            // The key did not change, so the object is already filed correctly.
            if (key == entry.Key)
            {
                return;
            }
            RemoveKey(entry);
            entry.Key = key;
            if (key != null)
            {
                List<Entry> entries;
                if (_byKey.TryGetValue(key, out entries))
                {
                    // Another instance of the same class for the same row is replaced by this one.
                    foreach (Entry other in entries.Where(e => e.Entity.GetType() == entity.GetType()).ToList())
                    {
                        // Only instances of the exact same runtime class are replaced; instances
                        // of other classes sharing the row stay tracked.
                        Untrack(other.Entity);
                    }
                }
                // Looked up again because Untrack removes the list once it becomes empty.
                if (!_byKey.TryGetValue(key, out entries))
                {
                    entries = new List<Entry>();
                    _byKey.Add(key, entries);
                }
                entries.Add(entry);
            }
        }

        private void Untrack(object entity)
        {
            Entry entry;
            if (_byEntity.TryGetValue(entity, out entry))
            {
                _byEntity.Remove(entity);
                _entries.Remove(entry);
                RemoveKey(entry);
            }
        }

        private void RemoveKey(Entry entry)
        {
            List<Entry> entries;
            if (entry.Key != null && _byKey.TryGetValue(entry.Key, out entries))
            {
                entries.Remove(entry);
                if (entries.Count == 0)
                {
                    _byKey.Remove(entry.Key);
                }
            }
            entry.Key = null;
        }

        private void ClearTracking()
        {
            _entries.Clear();
            _byEntity.Clear();
            _byKey.Clear();
        }

        /// <summary>Runs raw SQL (UPDATE/DELETE); in the whole session tree, the tracked objects of entityType or
        /// stored in its table whose rows it changed or deleted are forgotten, so that no later flush writes their
        /// stale state over the change. The others stay tracked with their pending changes.</summary>
        internal int ExecuteAndEvict(string sql, Type entityType)
        {
            // EntityMap.Find may return null; then only the instance type is matched, not the
            // table.
            EntityMap map = EntityMap.Find(entityType);
            List<Tuple<DBSession, Entry, object[]>> tracked = new List<Tuple<DBSession, Entry, object[]>>();
            string[] names;
            // Takes each matching row as stored before the SQL runs, with one query per matching
            // object; objects with no stored row are not collected and stay tracked.
            Collect(_root, entityType, map == null ? null : map.Table, tracked);
            int changed = Execute(sql);
            foreach (Tuple<DBSession, Entry, object[]> item in tracked)
            {
                object[] row = RowOf(item.Item2.Map, item.Item2.Entity, out names);
                // An object is forgotten when its row is gone or any column now differs from the
                // earlier copy.
                if (row == null || !row.SequenceEqual(item.Item3, EqualityComparer<object>.Create((a, b) => SameValue(a, b))))
                {
                    item.Item1.Untrack(item.Item2.Entity);
                }
            }
            return changed;
        }

        private static void Collect(DBSession session, Type entityType, string table, List<Tuple<DBSession, Entry, object[]>> tracked)
        {
            foreach (Entry entry in session._entries)
            {
                // Matches objects of the type or of any type stored in the same table.
                if (entityType.IsInstanceOfType(entry.Entity) || (table != null && String.Equals(entry.Map.Table, table, StringComparison.OrdinalIgnoreCase)))
                {
                    string[] names;
                    object[] row = session.RowOf(entry.Map, entry.Entity, out names);
                    if (row != null)
                    {
                        tracked.Add(Tuple.Create(session, entry, row));
                    }
                }
            }
            foreach (DBSession child in session._childSessions)
            {
                Collect(child, entityType, table, tracked);
            }
        }

        /// <summary>The object's row as stored now, with its column names; null when there is none.</summary>
        private object[] RowOf(EntityMap map, object entity, out string[] names)
        {
            string[] declaredTypes;
            // Requires a key column; it looks the row up by the object's current key.
            List<object[]> rows = Read("SELECT * FROM " + map.Table + " WHERE " + map.Key.Name + " = @p0", new object[] { map.GetKey(entity) }, out names, out declaredTypes);
            return rows.Count == 0 ? null : rows[0];
        }

        #endregion
    }
}
