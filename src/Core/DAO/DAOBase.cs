using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Core.BOM;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.DAO
{
    /// <summary>
    /// Base of the DAOs of mapped business objects: reads, writes and locks through the session.
    /// </summary>
    public abstract class DAOBase<T> where T : class
    {
        /// <summary>Throws ObjectNotFoundException when there is no such row. A lockable object's LockedBy is
        /// read from the database even when the session already holds the object.</summary>
        public virtual T Retrieve(DBSession s, object id)
        {
            T o = s.Get<T>(id);
            if (o == null)
            {
                throw new ObjectNotFoundException(String.Format("{0} ID {1} was not found.", typeof(T).Name, id));
            }
            LockableBusinessObject lockable = o as LockableBusinessObject;
            if (lockable != null)
            {
                lockable.LockedBy = s.ReadLockHolder(o);
            }
            return o;
        }

        /// <summary>With obtainLock, the object is returned whether or not the lock was obtained (see Lock).</summary>
        public virtual T Retrieve(DBSession s, object id, bool obtainLock)
        {
            T o = Retrieve(s, id);
            if (obtainLock)
            {
                Lock(s, o);
            }
            return o;
        }

        public virtual void Persist(DBSession s, T o)
        {
            s.Save(o);
        }

        public virtual void Delete(DBSession s, T o)
        {
            s.Remove(o);
        }

        /// <summary>Locks for the session's owner. Sets WasLocked, WasAlreadyLockedBySelf (the owner already held
        /// it) and LockedBy (the holder afterwards).</summary>
        public virtual bool Lock(DBSession s, T o)
        {
            LockableBusinessObject lockable = Lockable(o);
            string owner = s.LockOwner;
            string before = s.ReadLockHolder(o);
            string holder;
            bool locked = s.TryLock(o, owner, out holder);
            lockable.WasLocked = locked;
            lockable.WasAlreadyLockedBySelf = locked && before == owner;
            return locked;
        }

        /// <summary>True only when a lock held by the session's owner was released.</summary>
        public virtual bool Unlock(DBSession s, T o)
        {
            LockableBusinessObject lockable = Lockable(o);
            bool unlocked = s.Unlock(o, s.LockOwner);
            if (unlocked)
            {
                lockable.WasLocked = false;
                lockable.WasAlreadyLockedBySelf = false;
            }
            return unlocked;
        }

        protected List<T> Query(DBSession s, string where, params object[] args)
        {
            return s.Query<T>(where, args);
        }

        /// <summary>The objects in a new collection of the given type.</summary>
        protected static TCollection ToCollection<TCollection>(IEnumerable<T> items) where TCollection : List<T>, new()
        {
            TCollection collection = new TCollection();
            collection.AddRange(items);
            return collection;
        }

        /// <summary>The infos of the objects in a new collection of the given type.</summary>
        protected static TInfos ToInfos<TInfos, TInfo>(IEnumerable<T> items, Func<T, TInfo> toInfo) where TInfos : List<TInfo>, new()
        {
            TInfos infos = new TInfos();
            infos.AddRange(items.Select(toInfo));
            return infos;
        }

        private static LockableBusinessObject Lockable(T o)
        {
            LockableBusinessObject lockable = o as LockableBusinessObject;
            if (lockable == null)
            {
                throw new InvalidOperationException(typeof(T).Name + " is not lockable.");
            }
            return lockable;
        }
    }
}
