using System;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.BOM.Common
{
    /// <summary>
    /// A file attached to an entity (table Attachment). The file itself lives in file storage under
    /// the owner id and the attachment name; URI is "ownerId/name".
    /// </summary>
    [Table("Attachment")]
    public class BaseAttachment
    {
        [Column("AttachmentId", Key = true)]
        public int Id { get; set; }

        /// <summary>
        /// The kind of owner (3 = work order).
        /// </summary>
        [Column("AttachmentOwnerTypeId")]
        public int AttachmentOwnerTypeId { get; set; }

        [Column("AttachmentOwnerId")]
        public int AttachmentOwnerId { get; set; }

        [Column("NAME")]
        public string Name { get; set; }

        [Column("SIZE")]
        public long Size { get; set; }

        [Column("URI")]
        public string URI { get; set; }

        [Column("CREATEDBY")]
        public string CreatedBy { get; set; }

        [Column("CREATIONDATE")]
        public DateTime CreationDate { get; set; }

        [Column("LASTMODIFIEDBY")]
        public string LastModifiedBy { get; set; }

        [Column("LASTMODIFIEDDATE")]
        public DateTime LastModifiedDate { get; set; }

        /// <summary>
        /// Set on attachments taken over from a template whose file is still to be copied from
        /// CopyFromURI (not stored).
        /// </summary>
        public bool IsCopied { get; set; }

        public string CopyFromURI { get; set; }

        /// <summary>
        /// The attachment's place in file storage for an owner: "ownerId/name".
        /// </summary>
        public static string BuildURI(int ownerId, string name)
        {
            return ownerId + "/" + name;
        }
    }
}
