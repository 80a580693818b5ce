using System;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.BOM.Inventory
{
    /// <summary>An asset (table ASSET), owned by a user; one asset of a user can be his primary one.</summary>
    [Table("ASSET")]
    public class Asset
    {
        [Column("ASSETID", Key = true)]
        public int Id { get; set; }

        [Column("NAME")]
        public string Name { get; set; }

        [Column("USERID")]
        public int? UserId { get; set; }

        [Column("ISPRIMARY")]
        public bool IsPrimary { get; set; }
    }

    /// <summary>An asset with its owner loaded.</summary>
    public class AssetInfo
    {
        public AssetInfo(Asset asset, User user)
        {
            Id = asset.Id;
            User = user;
        }

        public int Id { get; private set; }

        /// <summary>The owner; null when the asset has none.</summary>
        public User User { get; private set; }
    }
}
