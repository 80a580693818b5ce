using BrariVan.Core.DataAccess;

namespace BrariVan.Core.BOM
{
    /// <summary>
    /// A business object with a lock-owner column ("PrincipalName@MachineName", null when unlocked).
    /// </summary>
    public abstract class LockableBusinessObject
    {
        [Column("LOCKEDBY", Lock = true)]
        public string LockedBy { get; set; }

        public bool WasLocked { get; set; }

        public bool WasAlreadyLockedBySelf { get; set; }
    }
}
