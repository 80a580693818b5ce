using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using BrariVan.Utility.Filter;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Raw SQL and generic queries run on a session's connection and transaction (it only borrows them).
    /// </summary>
    public class DataAccess : IDisposable
    {
        /// <summary>Runs one UPDATE/DELETE; returns the rows it changed. Tracked objects of entityType (or of its
        /// table) whose rows it changed or deleted are evicted, so that no later flush writes their stale state over
        /// the change.</summary>
        public int BatchUpdate(DBSession session, string sql, Type entityType)
        {
            return entityType == null ? session.Execute(sql) : session.ExecuteAndEvict(sql, entityType);
        }

        /// <summary>One table named tableName whose rows are BrariVanDataRow; whole numbers are Int32.</summary>
        public DataSet ExecuteSQLQueryAsDataSet(DBSession session, string sql, string tableName, bool flag)
        {
            DataTable table = session.Select(sql);
            table.TableName = tableName;
            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(table);
            return dataSet;
        }

        /// <summary>Objects of a mapped type filtered by property equality, sorted by properties, one 1-based page
        /// (pageSize 0 or less: all rows).</summary>
        public IList RetrieveObjects(DBSession session, Type type, IList parameters, IList sortFields, int pageSize, int pageNumber)
        {
            EntityMap map = EntityMap.For(type);
            List<string> conditions = new List<string>();
            List<object> args = new List<object>();
            if (parameters != null)
            {
                foreach (EqualParameter equal in parameters)
                {
                    string column = Column(map, equal.PropertyName);
                    if (equal.Value == null)
                    {
                        conditions.Add(column + " IS NULL");
                    }
                    else
                    {
                        conditions.Add(column + " = @p" + args.Count.ToString(CultureInfo.InvariantCulture));
                        args.Add(equal.Value);
                    }
                }
            }
            string where = String.Join(" AND ", conditions);
            if (sortFields != null && sortFields.Count > 0)
            {
                where += " ORDER BY " + String.Join(", ", sortFields.Cast<Order>().Select(o => Column(map, o.PropertyName) + (o.IsDescending ? " DESC" : " ASC")));
            }
            if (pageSize > 0)
            {
                where += " LIMIT " + DatabaseDialectHelper.Parameters(args.Count, 1) + " OFFSET " + DatabaseDialectHelper.Parameters(args.Count + 1, 1);
                args.Add(pageSize);
                args.Add((long)(Math.Max(pageNumber, 1) - 1) * pageSize);
            }
            return new ArrayList(session.Load(type, map, where, args.ToArray()));
        }

        /// <summary>The value as it reads back from a date column: whole milliseconds, local time.</summary>
        public DateTime ToStoredDateTime(DateTime value)
        {
            return DatabaseDialectHelper.FromJulian(DatabaseDialectHelper.ToJulian(value));
        }

        public void Dispose()
        {
        }

        private static string Column(EntityMap map, string propertyName)
        {
            return map.ByProperty[propertyName].Name;
        }
    }

    public static class DataAccessFactory
    {
        public static DataAccess GetInstance()
        {
            return new DataAccess();
        }
    }

    /// <summary>
    /// SQL text for the SQLite dialect: dates are REAL julian day numbers of the local time.
    /// </summary>
    public static class DatabaseDialectHelper
    {
        private const double JulianDayOfTicksZero = 1721425.5;   // 0001-01-01 00:00
        private const double MillisecondsPerDay = 86400000.0;

        /// <summary>string.Format (invariant culture) with every argument written as a SQL literal.</summary>
        public static string BuildSqlString(string format, params object[] args)
        {
            object[] literals = args.Select(ToLiteral).ToArray();
            return String.Format(CultureInfo.InvariantCulture, format, literals);
        }

        /// <summary>"@pN, @pN+1, ..." for count parameters starting at first.</summary>
        internal static string Parameters(int first, int count)
        {
            return String.Join(", ", Enumerable.Range(first, count).Select(i => "@p" + i.ToString(CultureInfo.InvariantCulture)));
        }

        public static string GetSqlDateString(DateTime value)
        {
            return ToJulian(value).ToString("R", CultureInfo.InvariantCulture);
        }

        internal static double ToJulian(DateTime value)
        {
            if (value.Kind == DateTimeKind.Utc)
            {
                value = value.ToLocalTime();
            }
            long milliseconds = value.Ticks / TimeSpan.TicksPerMillisecond;
            return JulianDayOfTicksZero + milliseconds / MillisecondsPerDay;
        }

        internal static DateTime FromJulian(double julianDay)
        {
            long milliseconds = (long)Math.Round((julianDay - JulianDayOfTicksZero) * MillisecondsPerDay);
            long ticks = Math.Min(Math.Max(milliseconds, 0L) * TimeSpan.TicksPerMillisecond, DateTime.MaxValue.Ticks);
            return new DateTime(ticks, DateTimeKind.Local);
        }

        private static object ToLiteral(object value)
        {
            object db = EntityMap.ToDb(value);
            if (db is DBNull)
            {
                return "NULL";
            }
            if (db is double)
            {
                return ((double)db).ToString("R", CultureInfo.InvariantCulture);
            }
            if (db is long || db is ulong)
            {
                return Convert.ToString(db, CultureInfo.InvariantCulture);
            }
            if (db is byte[])
            {
                return "X'" + Convert.ToHexString((byte[])db) + "'";
            }
            return "'" + Convert.ToString(db, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
        }
    }

    /// <summary>The row type of the tables the data access layer returns.</summary>
    public class BrariVanDataRow : DataRow
    {
        protected internal BrariVanDataRow(DataRowBuilder builder)
            : base(builder)
        {
        }
    }

    internal class BrariVanDataTable : DataTable
    {
        protected override Type GetRowType()
        {
            return typeof(BrariVanDataRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new BrariVanDataRow(builder);
        }

        protected override DataTable CreateInstance()
        {
            return new BrariVanDataTable();
        }
    }
}
