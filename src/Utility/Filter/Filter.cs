/*
 * Describes query filters and sort order. Parameter names a property, and its Equal factory builds
 * an EqualParameter holding the value that property must equal. Order pairs a property name with a
 * direction that is reduced to a descending flag.
 */
using System;

namespace BrariVan.Utility.Filter
{
    /// <summary>A filter on a property of the queried type (DataAccess.RetrieveObjects).</summary>
    public abstract class Parameter
    {
        protected Parameter(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; private set; }

        public static EqualParameter Equal(string propertyName, object value)
        {
            return new EqualParameter(propertyName, value);
        }
    }

    public class EqualParameter : Parameter
    {
        public EqualParameter(string propertyName, object value)
            : base(propertyName)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    /// <summary>A sort field: a property name and "Ascending" or "Descending".</summary>
    public class Order
    {
        public Order(string propertyName, string direction)
        {
            PropertyName = propertyName;
            // Any text starting with "desc", in any case, such as "Descending" or "DESC", is
            // descending. Null, empty or anything else, including "Decending", is ascending.
            IsDescending = direction != null && direction.StartsWith("desc", StringComparison.OrdinalIgnoreCase);
        }

        public string PropertyName { get; private set; }

        public bool IsDescending { get; private set; }
    }
}
