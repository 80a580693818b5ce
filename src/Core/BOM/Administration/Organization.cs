using System;
using System.Collections.Generic;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.BOM.Administration
{
    [Table("DEPARTMENT")]
    public class Department
    {
        [Column("DEPARTMENTID", Key = true)]
        public int Id { get; set; }

        [Column("NAME")]
        public string Name { get; set; }

        /// <summary>The department number; null when the department has none.</summary>
        [Column("NUMBER")]
        public string Number { get; set; }
    }

    public class DepartmentCollection : List<Department>
    {
        public DepartmentCollection()
        {
        }

        public DepartmentCollection(IEnumerable<Department> departments)
            : base(departments)
        {
        }
    }

    /// <summary>
    /// A value known by one text (a name or a number): equal to another T when the texts are,
    /// ignoring case (a null text counts as empty); ToString gives the text.
    /// </summary>
    public abstract class TextKeyedInfo<T> where T : TextKeyedInfo<T>
    {
        protected abstract string Key { get; }

        public bool Equals(T other)
        {
            return other != null && String.Equals(Key ?? String.Empty, other.Key ?? String.Empty, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as T);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Key ?? String.Empty);
        }

        public override string ToString()
        {
            return Key;
        }
    }

    /// <summary>
    /// A department named by its name (equality ignores case and the number).
    /// </summary>
    public class DepartmentInfo : TextKeyedInfo<DepartmentInfo>
    {
        public DepartmentInfo(string name)
            : this(name, null)
        {
        }

        public DepartmentInfo(string name, string number)
        {
            Name = name;
            Number = number;
        }

        public string Name { get; private set; }

        public string Number { get; private set; }

        protected override string Key
        {
            get { return Name; }
        }
    }

    /// <summary>
    /// The departments offered for a work order; the list a selector is bound to.
    /// </summary>
    public class DepartmentInfoCollection : List<DepartmentInfo>
    {
        /// <summary>
        /// The placeholder that stands for "no department", shown with the given text.
        /// </summary>
        public object GetNullRepresentation(string text)
        {
            return new DepartmentInfo(text ?? String.Empty);
        }

        /// <summary>The department with that name (ignoring case), or null.</summary>
        public DepartmentInfo FindDepartmentInfoByName(string name)
        {
            return Find(d => String.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The first department with that number, or null.</summary>
        public DepartmentInfo FindDepartmentInfoByNumber(string number)
        {
            if (String.IsNullOrEmpty(number))
            {
                return null;
            }
            return Find(d => String.Equals(d.Number, number, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class DepartmentNumberInfo : TextKeyedInfo<DepartmentNumberInfo>
    {
        public DepartmentNumberInfo(string number)
        {
            Number = number;
        }

        public string Number { get; private set; }

        protected override string Key
        {
            get { return Number; }
        }
    }

    public class DepartmentNumberInfoCollection : List<DepartmentNumberInfo>
    {
        /// <summary>
        /// The placeholder that stands for "no department number", shown with the given text.
        /// </summary>
        public object GetNullRepresentation(string text)
        {
            return new DepartmentNumberInfo(text ?? String.Empty);
        }

        /// <summary>The entry with that number (ignoring case), or null.</summary>
        public DepartmentNumberInfo FindDepartmentNumberInfoByNumber(string number)
        {
            return Find(n => String.Equals(n.Number, number, StringComparison.OrdinalIgnoreCase));
        }
    }

    [Table("LOCATION")]
    public class Location
    {
        [Column("LOCATIONID", Key = true)]
        public int Id { get; set; }

        [Column("NAME")]
        public string Name { get; set; }
    }

    public class LocationCollection : List<Location>
    {
        public LocationCollection(IEnumerable<Location> locations)
            : base(locations)
        {
        }
    }

    /// <summary>A location named by its name (equality ignores case).</summary>
    public class LocationInfo : TextKeyedInfo<LocationInfo>
    {
        public LocationInfo(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        protected override string Key
        {
            get { return Name; }
        }
    }

    [Table("PRIORITY")]
    public class Priority
    {
        [Column("PRIORITYID", Key = true)]
        public int Id { get; set; }

        [Column("NAME")]
        public string Name { get; set; }
    }

    public class PriorityCollection : List<Priority>
    {
        public PriorityCollection(IEnumerable<Priority> priorities)
            : base(priorities)
        {
        }
    }

    /// <summary>A priority named by its name (equality ignores case).</summary>
    public class PriorityInfo : TextKeyedInfo<PriorityInfo>
    {
        public PriorityInfo(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        protected override string Key
        {
            get { return Name; }
        }
    }

    /// <summary>
    /// A value of one of the eight user-defined pick lists (table USERLOOKUP, LOOKUPNUMBER 1-8).
    /// </summary>
    [Table("USERLOOKUP")]
    public class UserLookup
    {
        [Column("USERLOOKUPID", Key = true)]
        public int Id { get; set; }

        [Column("LOOKUPNUMBER")]
        public int LookupNumber { get; set; }

        [Column("VALUE")]
        public string Value { get; set; }
    }

    public class UserLookup1Collection : List<UserLookup>
    {
        public UserLookup1Collection(IEnumerable<UserLookup> values) : base(values) { }
    }

    public class UserLookup2Collection : List<UserLookup>
    {
        public UserLookup2Collection(IEnumerable<UserLookup> values) : base(values) { }
    }

    public class UserLookup3Collection : List<UserLookup>
    {
        public UserLookup3Collection(IEnumerable<UserLookup> values) : base(values) { }
    }

    public class UserLookup4Collection : List<UserLookup>
    {
        public UserLookup4Collection(IEnumerable<UserLookup> values) : base(values) { }
    }

    public class UserLookup5Collection : List<UserLookup>
    {
        public UserLookup5Collection(IEnumerable<UserLookup> values) : base(values) { }
    }

    public class UserLookup6Collection : List<UserLookup>
    {
        public UserLookup6Collection(IEnumerable<UserLookup> values) : base(values) { }
    }

    public class UserLookup7Collection : List<UserLookup>
    {
        public UserLookup7Collection(IEnumerable<UserLookup> values) : base(values) { }
    }

    public class UserLookup8Collection : List<UserLookup>
    {
        public UserLookup8Collection(IEnumerable<UserLookup> values) : base(values) { }
    }

    /// <summary>Operating weekdays as flags, one bit per <see cref="DayOfWeek"/> (1 &lt;&lt; day).</summary>
    [Flags]
    public enum OperatingWeekDays
    {
        None = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64
    }

    /// <summary>
    /// An operating schedule (table OperatingSchedule): the weekdays and the hours the help desk
    /// works, plus its holidays (table Holiday). One schedule is the master.
    /// </summary>
    [Table("OperatingSchedule")]
    public class OperatingSchedule
    {
        private List<Holiday> _holidays = new List<Holiday>();

        [Column("OperatingScheduleId", Key = true)]
        public int Id { get; set; }

        [Column("NAME")]
        public string Name { get; set; }

        [Column("ISMASTER")]
        public bool IsMaster { get; set; }

        [Column("OPERATINGDAYS")]
        public OperatingWeekDays OperatingDays { get; set; }

        /// <summary>Start of the operating hours, "HH:mm".</summary>
        [Column("OPENINGTIME")]
        public string OpeningTime { get; set; }

        /// <summary>End of the operating hours, "HH:mm" ("24:00" = midnight at the end of the day).</summary>
        [Column("CLOSINGTIME")]
        public string ClosingTime { get; set; }

        public List<Holiday> Holidays
        {
            get { return _holidays; }
        }
    }

    [Table("Holiday")]
    public class Holiday
    {
        [Column("HolidayId", Key = true)]
        public int Id { get; set; }

        [Column("OperatingScheduleId")]
        public int OperatingScheduleId { get; set; }

        [Column("NAME")]
        public string Name { get; set; }

        [Column("HOLIDAYDATE")]
        public DateTime Date { get; set; }
    }
}
