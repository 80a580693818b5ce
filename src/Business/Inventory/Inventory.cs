using System;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Inventory;
using BrariVan.Core.Credential;
using BrariVan.Core.DAO.Inventory;
using BrariVan.Core.DataAccess;

namespace BrariVan.Business.Inventory
{
    public static class InventoryFactory
    {
        public static Inventory GetInstance(SecurityCredentials credentials)
        {
            return new Inventory();
        }
    }

    /// <summary>The inventory component: assets and their owners.</summary>
    public class Inventory : IDisposable
    {
        internal Inventory()
        {
        }

        /// <summary>The asset with its owner; null when no id is given or there is no such asset.</summary>
        public AssetInfo GetAssetInfo(DBSession session, int? assetId)
        {
            if (!assetId.HasValue)
            {
                return null;
            }
            Asset asset = session.Get<Asset>(assetId.Value);
            return asset == null ? null : AssetDAO.Instance().RetrieveInfo(session, asset.Id);
        }

        /// <summary>The user's primary asset; false (asset left as it was) when the user has none.</summary>
        public bool TryGetPrimaryAsset(DBSession session, User user, ref Asset asset)
        {
            if (user == null || user.Id <= 0)
            {
                return false;
            }
            Asset primary = AssetDAO.Instance().FindPrimaryAsset(session, user.Id);
            if (primary == null)
            {
                return false;
            }
            asset = primary;
            return true;
        }

        public void Dispose()
        {
        }
    }
}
