/*
 * Data-access objects for administration data: technicians, users, departments, locations,
 * priorities, operating schedules and the eight user pick lists, each exposed through a shared
 * Instance(). Every lookup runs a filtered query through DAOBase.Query on the given session,
 * ordered by id so results are stable. Single-object lookups turn an empty result into
 * ObjectNotFoundException through AdministrationDAOHelper, while list lookups return an empty
 * collection. Name comparisons ignore case through COLLATE NOCASE.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.DAO.Administration
{
    public class TechnicianDAO : DAOBase<Technician>
    {
        /// <summary>
        /// The shared instance keeps no per-call state, because the session is passed into each
        /// method.
        /// </summary>
        private static readonly TechnicianDAO _instance = new TechnicianDAO();

        public static TechnicianDAO Instance()
        {
            return _instance;
        }

        /// <summary>The technicians with those ids; ids without a technician are left out.</summary>
        public TechnicianCollection Get(DBSession session, IdCollection ids)
        {
            // With no ids there is nothing to put in the IN list, so an empty collection is
            // returned without a query.
            if (ids == null || ids.Count == 0)
            {
                return new TechnicianCollection();
            }
            // Duplicates are dropped so each id is bound once. For ids {5, 3, 5}, idList is [5,
            // 3], two arguments are passed, and ORDER BY WS_NUM returns technician 3 before
            // technician 5.
            List<int> idList = ids.Distinct().ToList();
            return new TechnicianCollection(Query(session, "WS_NUM IN (" + DatabaseDialectHelper.Parameters(0, idList.Count) + ") ORDER BY WS_NUM", idList.Cast<object>().ToArray()));
        }

        /// <summary>The technician with that name (ignoring case); throws ObjectNotFoundException when there is none.</summary>
        public Technician GetByName(DBSession session, string name)
        {
            // When several technicians share the name in any casing, the lowest WS_NUM is taken.
            Technician technician = Query(session, "NAME = @p0 COLLATE NOCASE ORDER BY WS_NUM", name).FirstOrDefault();
            if (technician == null)
            {
                throw AdministrationDAOHelper.NotFound(typeof(Technician), name);
            }
            return technician;
        }

        /// <summary>The technician with that id as a TechnicianInfo; throws ObjectNotFoundException when there is none.</summary>
        public TechnicianInfo RetrieveInfo(DBSession session, object id)
        {
            // ToId first turns the loose id into an int. Retrieve then throws
            // ObjectNotFoundException when no row has that id, so the info conversion runs only on
            // a technician that was found.
            return Retrieve(session, AdministrationDAOHelper.ToId(typeof(Technician), id)).ToTechnicianInfo();
        }
    }

    public class UserDAO : DAOBase<User>
    {
        private static readonly UserDAO _instance = new UserDAO();

        public static UserDAO Instance()
        {
            return _instance;
        }

        /// <summary>
        /// Users whose e-mail address or display name (the full name when no display name is set)
        /// is the one given, ignoring case; e-mail matches come first.
        /// </summary>
        public UserCollection FindByDisplayNameOrEmailAddress(DBSession session, string displayName, string emailAddress)
        {
            // In argument order, @p0 is the display name and @p1 is the e-mail address. The <> ''
            // guards keep an empty criterion from matching rows whose column is empty, and null
            // arguments are passed as empty so those guards apply. The first ORDER BY key is true
            // for e-mail matches. With e-mail a@b and name Ann, user 7 who has that e-mail comes
            // before user 2 named Ann. COALESCE falls back to FULLNAME only when DISPLAYNAME is
            // null.
            return new UserCollection(Query(session,
                "(EMAIL = @p1 COLLATE NOCASE AND @p1 <> '') OR (COALESCE(DISPLAYNAME, FULLNAME) = @p0 COLLATE NOCASE AND @p0 <> '') " +
                "ORDER BY (EMAIL = @p1 COLLATE NOCASE) DESC, USERID",
                displayName ?? String.Empty, emailAddress ?? String.Empty));
        }

        public UserCollection FindByEmailAddress(DBSession session, string emailAddress)
        {
            // A null or empty address returns an empty collection without a query, rather than
            // matching users with an empty EMAIL.
            if (String.IsNullOrEmpty(emailAddress))
            {
                return new UserCollection();
            }
            return new UserCollection(Query(session, "EMAIL = @p0 COLLATE NOCASE ORDER BY USERID", emailAddress));
        }

        /// <summary>The first user with that full name (ignoring case); throws ObjectNotFoundException when there is none.</summary>
        public User GetByFullName(DBSession session, string fullName)
        {
            // The lowest USERID wins when several users share the full name.
            User user = Query(session, "FULLNAME = @p0 COLLATE NOCASE ORDER BY USERID", fullName).FirstOrDefault();
            if (user == null)
            {
                throw AdministrationDAOHelper.NotFound(typeof(User), fullName);
            }
            return user;
        }
    }

    public class DepartmentDAO : DAOBase<Department>
    {
        private static readonly DepartmentDAO _instance = new DepartmentDAO();

        public static DepartmentDAO Instance()
        {
            return _instance;
        }

        /// <summary>
        /// Returns every department with the name in any casing, ordered by DEPARTMENTID, or an
        /// empty collection when there is none.
        /// </summary>
        public DepartmentCollection GetDepartmentsByName(DBSession session, string name)
        {
            return new DepartmentCollection(Query(session, "NAME = @p0 COLLATE NOCASE ORDER BY DEPARTMENTID", name));
        }
    }

    public class LocationDAO : DAOBase<Location>
    {
        private static readonly LocationDAO _instance = new LocationDAO();

        public static LocationDAO Instance()
        {
            return _instance;
        }

        public LocationCollection FindByName(DBSession session, string name)
        {
            return new LocationCollection(Query(session, "NAME = @p0 COLLATE NOCASE ORDER BY LOCATIONID", name));
        }
    }

    public class PriorityDAO : DAOBase<Priority>
    {
        private static readonly PriorityDAO _instance = new PriorityDAO();

        public static PriorityDAO Instance()
        {
            return _instance;
        }

        public PriorityCollection FindByName(DBSession session, string name)
        {
            return new PriorityCollection(Query(session, "NAME = @p0 COLLATE NOCASE ORDER BY PRIORITYID", name));
        }
    }

    public class OperatingScheduleDAO : DAOBase<OperatingSchedule>
    {
        private static readonly OperatingScheduleDAO _instance = new OperatingScheduleDAO();

        public static OperatingScheduleDAO Instance()
        {
            return _instance;
        }

        /// <summary>
        /// The master schedule with its holidays; throws ObjectNotFoundException when no schedule
        /// is marked as master.
        /// </summary>
        public OperatingSchedule GetMasterSchedule(DBSession session)
        {
            // If several schedules are marked master, the one with the lowest OperatingScheduleId
            // is used.
            OperatingSchedule schedule = Query(session, "ISMASTER = 1 ORDER BY OperatingScheduleId").FirstOrDefault();
            if (schedule == null)
            {
                throw AdministrationDAOHelper.NotFound(typeof(OperatingSchedule), "master");
            }
            // Clearing first keeps holidays from doubling when the schedule object already holds
            // some. They are then reloaded from the database in HOLIDAYDATE order.
            schedule.Holidays.Clear();
            schedule.Holidays.AddRange(session.Query<Holiday>("OperatingScheduleId = @p0 ORDER BY HOLIDAYDATE", schedule.Id));
            return schedule;
        }
    }

    /// <summary>
    /// The values of the eight user-defined pick lists share table USERLOOKUP; each DAO reads the
    /// rows of its own list number into its own collection type.
    /// </summary>
    public abstract class UserLookupDAOBase<TCollection> : DAOBase<UserLookup> where TCollection : List<UserLookup>
    {
        /// <summary>
        /// This number selects the DAO's rows through LOOKUPNUMBER; the subclasses below use 1 to
        /// 8.
        /// </summary>
        private readonly int _lookupNumber;
        /// <summary>
        /// This wraps the query results in the subclass's collection type, since DAOBase.Query
        /// returns a plain List.
        /// </summary>
        private readonly Func<IEnumerable<UserLookup>, TCollection> _toCollection;

        protected UserLookupDAOBase(int lookupNumber, Func<IEnumerable<UserLookup>, TCollection> toCollection)
        {
            _lookupNumber = lookupNumber;
            _toCollection = toCollection;
        }

        public TCollection FindByName(DBSession session, string name)
        {
            // VALUE is matched ignoring case, and only within this list number, so equal values in
            // other pick lists are not returned.
            return _toCollection(Query(session, "LOOKUPNUMBER = @p0 AND VALUE = @p1 COLLATE NOCASE ORDER BY USERLOOKUPID", _lookupNumber, name));
        }
    }

    public class UserLookup1DAO : UserLookupDAOBase<UserLookup1Collection>
    {
        private static readonly UserLookup1DAO _instance = new UserLookup1DAO();
        /// <summary>
        /// The private constructor leaves Instance() as the way to get this DAO, which is bound to
        /// list 1.
        /// </summary>
        private UserLookup1DAO() : base(1, values => new UserLookup1Collection(values)) { }
        public static UserLookup1DAO Instance() { return _instance; }
    }

    public class UserLookup2DAO : UserLookupDAOBase<UserLookup2Collection>
    {
        private static readonly UserLookup2DAO _instance = new UserLookup2DAO();
        private UserLookup2DAO() : base(2, values => new UserLookup2Collection(values)) { }
        public static UserLookup2DAO Instance() { return _instance; }
    }

    public class UserLookup3DAO : UserLookupDAOBase<UserLookup3Collection>
    {
        private static readonly UserLookup3DAO _instance = new UserLookup3DAO();
        private UserLookup3DAO() : base(3, values => new UserLookup3Collection(values)) { }
        public static UserLookup3DAO Instance() { return _instance; }
    }

    public class UserLookup4DAO : UserLookupDAOBase<UserLookup4Collection>
    {
        private static readonly UserLookup4DAO _instance = new UserLookup4DAO();
        private UserLookup4DAO() : base(4, values => new UserLookup4Collection(values)) { }
        public static UserLookup4DAO Instance() { return _instance; }
    }

    public class UserLookup5DAO : UserLookupDAOBase<UserLookup5Collection>
    {
        private static readonly UserLookup5DAO _instance = new UserLookup5DAO();
        private UserLookup5DAO() : base(5, values => new UserLookup5Collection(values)) { }
        public static UserLookup5DAO Instance() { return _instance; }
    }

    public class UserLookup6DAO : UserLookupDAOBase<UserLookup6Collection>
    {
        private static readonly UserLookup6DAO _instance = new UserLookup6DAO();
        private UserLookup6DAO() : base(6, values => new UserLookup6Collection(values)) { }
        public static UserLookup6DAO Instance() { return _instance; }
    }

    public class UserLookup7DAO : UserLookupDAOBase<UserLookup7Collection>
    {
        private static readonly UserLookup7DAO _instance = new UserLookup7DAO();
        private UserLookup7DAO() : base(7, values => new UserLookup7Collection(values)) { }
        public static UserLookup7DAO Instance() { return _instance; }
    }

    public class UserLookup8DAO : UserLookupDAOBase<UserLookup8Collection>
    {
        private static readonly UserLookup8DAO _instance = new UserLookup8DAO();
        private UserLookup8DAO() : base(8, values => new UserLookup8Collection(values)) { }
        public static UserLookup8DAO Instance() { return _instance; }
    }

    internal static class AdministrationDAOHelper
    {
        internal static ObjectNotFoundException NotFound(Type type, object key)
        {
            // Invariant formatting gives the same message in every culture. A null key prints as
            // empty, giving "No Technician '' was found."
            return new ObjectNotFoundException(String.Format(CultureInfo.InvariantCulture, "No {0} '{1}' was found.", type.Name, key));
        }

        /// <summary>An id given as int, int?, long or numeric text, as an int; null is not found.</summary>
        internal static int ToId(Type type, object id)
        {
            if (id == null)
            {
                // A null id is reported as not found rather than as an argument error.
                throw NotFound(type, null);
            }
            // A boxed int is unboxed directly, and so is a boxed int? that has a value.
            if (id is int)
            {
                return (int)id;
            }
            int value;
            // Any other type goes through its invariant text. 42L becomes "42" and then 42, and "
            // 7 " parses to 7 because NumberStyles.Integer allows surrounding white space. "abc",
            // or 3000000000L (beyond the int range), fails and is reported as not found.
            if (!Int32.TryParse(Convert.ToString(id, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                throw NotFound(type, id);
            }
            return value;
        }
    }
}
