using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BrariVan.Core.BOM
{
    /// <summary>
    /// A list of entity ids. ToString() gives the ids comma separated ("1,2,3"), the form the
    /// component pastes into SQL IN lists.
    /// </summary>
    public class IdCollection : List<int>
    {
        public IdCollection()
        {
        }

        public IdCollection(int[] ids) : base(ids ?? new int[0])
        {
        }

        public IdCollection(IdCollection ids) : base((IEnumerable<int>)ids ?? new int[0])
        {
        }

        public IdCollection(IEnumerable<int> ids) : base(ids ?? new int[0])
        {
        }

        /// <summary>
        /// The ids without repeats, in first-seen order.
        /// </summary>
        public IdCollection GetUniqueValues()
        {
            return new IdCollection(this.Distinct());
        }

        public override string ToString()
        {
            return String.Join(",", this.Select(id => id.ToString(CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>
    /// Identifiers (as text) returned by a search for one indexed table.
    /// </summary>
    public class IdentifierCollection : List<string>
    {
    }

    /// <summary>
    /// One automatic change-log entry (the work-order kind is WorkOrderAutoLogEntry).
    /// </summary>
    public abstract class AutoLogEntry
    {
    }

    public class AutoLogEntryCollection : List<AutoLogEntry>
    {
    }
}
