/*
 * Declares the error codes for entity lock and unlock failures, the exception a single-object
 * lookup throws when no row is found, and two single-member enums for activity logging.
 */
using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Core.DataAccess
{
    public class DataAccessErrorCode : ErrorCode
    {
        public static readonly DataAccessErrorCode EntityLockError = new DataAccessErrorCode("EntityLockError", 2001);
        public static readonly DataAccessErrorCode EntityLockPermissionError = new DataAccessErrorCode("EntityLockPermissionError", 2002);
        public static readonly DataAccessErrorCode EntityUnlockError = new DataAccessErrorCode("EntityUnlockError", 2003);
        public static readonly DataAccessErrorCode MultipleEntityUnlockError = new DataAccessErrorCode("MultipleEntityUnlockError", 2004);

        /// <summary>
        /// Hands the name and numeric id to the ErrorCode base. The static fields above use ids
        /// 2001 to 2004, one for each lock or unlock failure.
        /// </summary>
        public DataAccessErrorCode(string name, int id)
            : base(name, id)
        {
        }
    }

    /// <summary>Thrown by DAO single-object lookups when no row is found.</summary>
    public class ObjectNotFoundException : BaseException
    {
        public ObjectNotFoundException(string message)
            : base(message)
        {
        }
    }

    public enum AutoLogOptions
    {
        Activities = 1
    }

    public enum LoggedActivityType
    {
        SystemOperation = 1
    }
}
