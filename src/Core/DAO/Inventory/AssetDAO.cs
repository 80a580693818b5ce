/*
 * Looks up assets through the shared DAOBase: one asset together with the user who owns it, or the
 * primary asset of a user.
 */
using System;
using System.Linq;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Inventory;
using BrariVan.Core.DAO.Administration;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.DAO.Inventory
{
    public class AssetDAO : DAOBase<Asset>
    {
        private static readonly AssetDAO _instance = new AssetDAO();

        public static AssetDAO Instance()
        {
            return _instance;
        }

        /// <summary>The asset with its owner; throws ObjectNotFoundException when there is no such asset.</summary>
        public AssetInfo RetrieveInfo(DBSession session, object id)
        {
            Asset asset = Retrieve(session, id);
            // An asset without a UserId gives an info with no user.
            User user = asset.UserId.HasValue ? session.Get<User>(asset.UserId.Value) : null;
            return new AssetInfo(asset, user);
        }

        /// <summary>The user's primary asset, or null.</summary>
        public Asset FindPrimaryAsset(DBSession session, int userId)
        {
            // If several assets are marked primary, the one with the lowest ASSETID is returned.
            return Query(session, "USERID = @p0 AND ISPRIMARY = 1 ORDER BY ASSETID", userId).FirstOrDefault();
        }
    }
}
