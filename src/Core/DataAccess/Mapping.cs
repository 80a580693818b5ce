/*
 * Builds table and column maps from class attributes, caches them, and converts values both ways
 * between .NET properties and SQLite storage. For and Find build a map once per type from the
 * public instance properties that carry [Column]. When a derived class hides a property with new,
 * the most derived declaration wins, and the map marks the key and lock columns. ColumnMap reads
 * and writes one property through ToDb and FromDb. GetKey, SetKey and Snapshot all work from the
 * same map.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// The table a business object class is stored in (inherited by subclasses unless they declare their own).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public sealed class TableAttribute : Attribute
    {
        public TableAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// The column a property is stored in. Key: the INTEGER PRIMARY KEY (0 = not yet inserted).
    /// Lock: the lock-owner column, written on INSERT and never by UPDATE.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class ColumnAttribute : Attribute
    {
        public ColumnAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public bool Key { get; set; }

        public bool Lock { get; set; }
    }

    internal sealed class ColumnMap
    {
        public string Name;
        public PropertyInfo Property;
        public bool IsKey;
        public bool IsLock;

        /// <summary>
        /// Reads the property and converts it for binding, so a DateTime comes back as a julian
        /// REAL and a bool as 1 or 0.
        /// </summary>
        public object GetDbValue(object entity)
        {
            return EntityMap.ToDb(Property.GetValue(entity));
        }

        /// <summary>
        /// A property with no setter is left unchanged, so its column is read but never loaded into
        /// the object, and no error is raised.
        /// </summary>
        public void SetDbValue(object entity, object dbValue)
        {
            if (Property.CanWrite)
            {
                Property.SetValue(entity, EntityMap.FromDb(dbValue, Property.PropertyType));
            }
        }
    }

    /// <summary>
    /// Table and column mapping of a class, read from its [Table] and [Column] attributes, and the
    /// conversions between property values and SQLite values.
    /// </summary>
    internal sealed class EntityMap
    {
        /// <summary>
        /// Holds one map per type, including types without [Table] (their Table is null), so For
        /// and Find build it only once. If two threads ask at the same time, Build may run twice,
        /// but only one result is kept.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, EntityMap> Maps = new ConcurrentDictionary<Type, EntityMap>();

        public Type Type;
        public string Table;
        public ColumnMap Key;
        public ColumnMap Lock;
        public readonly List<ColumnMap> Columns = new List<ColumnMap>();
        public readonly Dictionary<string, ColumnMap> ByColumn = new Dictionary<string, ColumnMap>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, ColumnMap> ByProperty = new Dictionary<string, ColumnMap>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Throws for a type without [Table]. Find returns null instead.
        /// </summary>
        public static EntityMap For(Type type)
        {
            EntityMap map = Maps.GetOrAdd(type, Build);
            if (map.Table == null)
            {
                throw new InvalidOperationException("Type " + type.FullName + " has no [Table] attribute.");
            }
            return map;
        }

        public static EntityMap Find(Type type)
        {
            EntityMap map = Maps.GetOrAdd(type, Build);
            return map.Table == null ? null : map;
        }

        /// <summary>
        /// Attributes are looked up with inheritance, so a subclass gets its base class's table and
        /// columns. Indexers are skipped.
        /// </summary>
        private static EntityMap Build(Type type)
        {
            EntityMap map = new EntityMap { Type = type };
            TableAttribute table = type.GetCustomAttribute<TableAttribute>(true);
            map.Table = table == null ? null : table.Name;
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                ColumnAttribute column = property.GetCustomAttribute<ColumnAttribute>(true);
                if (column == null || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                ColumnMap existing;
                if (map.ByColumn.TryGetValue(column.Name, out existing))
                {
                    // A property hidden with "new": the most derived declaration wins.
                    if (existing.Property.DeclaringType.IsSubclassOf(property.DeclaringType))
                    {
                        continue;
                    }
                    // Reached when the new property is the more derived one. The base declaration
                    // is removed from Columns and ByProperty, and ByColumn is overwritten just
                    // below. For example, if Base.Code and Derived.Code both map to "code",
                    // Derived.Code is kept whichever one is met first.
                    map.Columns.Remove(existing);
                    map.ByProperty.Remove(existing.Property.Name);
                }
                ColumnMap c = new ColumnMap { Name = column.Name, Property = property, IsKey = column.Key, IsLock = column.Lock };
                map.Columns.Add(c);
                map.ByColumn[c.Name] = c;
                map.ByProperty[property.Name] = c;
            }
            // The key and lock columns are chosen only after hidden properties are resolved, so
            // they point at the surviving declaration. If several properties set Key, the last one
            // wins.
            foreach (ColumnMap c in map.Columns)
            {
                if (c.IsKey) map.Key = c;
                if (c.IsLock) map.Lock = c;
            }
            return map;
        }

        /// <summary>
        /// A null key reads as 0, the value for an object not yet inserted. Any other value is
        /// converted, so an int key of 7 gives 7L.
        /// </summary>
        public long GetKey(object entity)
        {
            if (Key == null)
            {
                throw new InvalidOperationException("Type " + Type.FullName + " has no key column.");
            }
            object value = Key.Property.GetValue(entity);
            return value == null ? 0 : Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Goes through FromDb, so the long is converted to the key property's own type; for
        /// example, 42L becomes 42 in an int property.
        /// </summary>
        public void SetKey(object entity, long key)
        {
            Key.SetDbValue(entity, key);
        }

        /// <summary>
        /// An IConvertible id, such as a number or the string "42", goes straight to
        /// Convert.ToInt64. Any other object is converted from its ToString text.
        /// </summary>
        public static long ToKey(object id)
        {
            if (id is IConvertible)
            {
                return Convert.ToInt64(id, CultureInfo.InvariantCulture);
            }
            return Convert.ToInt64(id.ToString(), CultureInfo.InvariantCulture);
        }

        public Dictionary<string, object> Snapshot(object entity)
        {
            Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (ColumnMap c in Columns)
            {
                values[c.Name] = c.GetDbValue(entity);
            }
            return values;
        }

        /// <summary>Property value to the value bound to a SQLite parameter.</summary>
        public static object ToDb(object value)
        {
            if (value == null || value is DBNull)
            {
                return DBNull.Value;
            }
            // Dates are stored as julian REAL numbers of local time. A DateTimeOffset is shifted
            // to local time first.
            if (value is DateTime)
            {
                return DatabaseDialectHelper.ToJulian((DateTime)value);
            }
            if (value is DateTimeOffset)
            {
                return DatabaseDialectHelper.ToJulian(((DateTimeOffset)value).LocalDateTime);
            }
            if (value is bool)
            {
                return (bool)value ? 1L : 0L;
            }
            // Enums and the smaller integer types widen to long. Long and ulong values reach the
            // final return unchanged.
            if (value is Enum || value is int || value is short || value is byte || value is sbyte || value is ushort || value is uint)
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            if (value is decimal || value is float)
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            if (value is char || value is Guid)
            {
                return value.ToString();
            }
            return value;
        }

        /// <summary>SQLite value (long, double, string, byte[] or DBNull) to a property value of the given type.</summary>
        public static object FromDb(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull)
            {
                // A missing value gives the default of a non-nullable value type (an int property
                // gets 0) and null for every other type.
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            // A value already of the target type, such as a long for a long property, is returned
            // as it is.
            if (target == typeof(object) || target.IsInstanceOfType(value))
            {
                return value;
            }
            if (target.IsEnum)
            {
                return value is string ? Enum.Parse(target, (string)value, true) : Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (target == typeof(DateTime))
            {
                if (value is string)
                {
                    // Text dates are parsed with the invariant culture and marked as local time.
                    // Numbers are julian days, read back by FromJulian.
                    return DateTime.SpecifyKind(DateTime.Parse((string)value, CultureInfo.InvariantCulture), DateTimeKind.Local);
                }
                return DatabaseDialectHelper.FromJulian(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            if (target == typeof(bool))
            {
                // Text is true only when it is "1" or "true" in any case, so "yes" gives false. A
                // number is true when it is not 0.
                return value is string ? ((string)value == "1" || String.Equals((string)value, "true", StringComparison.OrdinalIgnoreCase)) : Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            }
            if (target == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (target == typeof(Guid))
            {
                return Guid.Parse(value.ToString());
            }
            // All other types go through Convert.ChangeType, so a long 5 becomes an int 5, and a
            // value outside the target's range throws OverflowException.
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
