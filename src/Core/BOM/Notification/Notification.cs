using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Mail;
using System.Text;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.BOM.Notification
{
    /// <summary>
    /// Who a notification template is written for. Stored as an integer (NotificationTemplate.RECIPIENTTYPE).
    /// </summary>
    public enum RecipientType
    {
        Requestor = 0,
        AssignedTechnician = 1,
        ChangeManagement = 2
    }

    /// <summary>
    /// The kind of object a sent message refers to.
    /// </summary>
    public enum NotificationReferenceType
    {
        WorkOrder = 0
    }

    /// <summary>
    /// An e-mail address with an optional display name.
    /// </summary>
    public abstract class MessageAddress
    {
        protected MessageAddress(string address, string displayName)
        {
            Address = address;
            DisplayName = displayName;
        }

        public string Address { get; set; }

        public string DisplayName { get; set; }

        public override string ToString()
        {
            if (String.IsNullOrEmpty(DisplayName))
                return Address ?? String.Empty;
            return DisplayName + " <" + Address + ">";
        }
    }

    public class FromAddress : MessageAddress
    {
        public FromAddress(string address, string displayName)
            : base(address, displayName)
        {
        }

        /// <summary>
        /// True when Address is one plain internet mail address (no display-name form, no list).
        /// </summary>
        public bool IsValidInternetAddress()
        {
            if (String.IsNullOrWhiteSpace(Address))
                return false;
            string address = Address.Trim();
            MailAddress parsed;
            if (!MailAddress.TryCreate(address, out parsed))
                return false;
            return String.Equals(parsed.Address, address, StringComparison.OrdinalIgnoreCase)
                && parsed.Host.Length > 0;
        }
    }

    public class ToAddress : MessageAddress
    {
        public ToAddress(string address, string displayName)
            : base(address, displayName)
        {
        }
    }

    public class CcAddress : MessageAddress
    {
        public CcAddress(string address, string displayName)
            : base(address, displayName)
        {
        }
    }

    public class BccAddress : MessageAddress
    {
        public BccAddress(string address, string displayName)
            : base(address, displayName)
        {
        }
    }

    /// <summary>
    /// Recipient list of one kind. Add(string) keeps the value as it stands (null or empty
    /// included); an entry may hold several addresses separated by ';' or ','.
    /// </summary>
    public abstract class MessageAddressCollection<T> : Collection<T> where T : MessageAddress
    {
        public void Add(string address)
        {
            Add(CreateAddress(address));
        }

        protected abstract T CreateAddress(string address);

        /// <summary>
        /// The non-empty entries joined with "; ".
        /// </summary>
        public override string ToString()
        {
            return String.Join("; ", this.Where(a => a != null && !String.IsNullOrEmpty(a.Address)).Select(a => a.ToString()));
        }
    }

    public class ToAddressCollection : MessageAddressCollection<ToAddress>
    {
        protected override ToAddress CreateAddress(string address)
        {
            return new ToAddress(address, null);
        }
    }

    public class CcAddressCollection : MessageAddressCollection<CcAddress>
    {
        protected override CcAddress CreateAddress(string address)
        {
            return new CcAddress(address, null);
        }
    }

    public class BccAddressCollection : MessageAddressCollection<BccAddress>
    {
        protected override BccAddress CreateAddress(string address)
        {
            return new BccAddress(address, null);
        }
    }

    /// <summary>
    /// A file carried by a message.
    /// </summary>
    public class Attachment
    {
        public string FileName { get; set; }

        public byte[] FileData { get; set; }
    }

    /// <summary>
    /// Ties a message to the object it is about, e.g. the work order of a message note.
    /// </summary>
    public class MessageReference
    {
        public MessageReference(NotificationReferenceType referenceType, int id)
        {
            ReferenceType = referenceType;
            Id = id;
        }

        public NotificationReferenceType ReferenceType { get; private set; }

        public int Id { get; private set; }

        public override string ToString()
        {
            return ReferenceType + ":" + Id;
        }
    }

    /// <summary>
    /// An e-mail or text message, outgoing (built by the message builders) or incoming (handed to
    /// the help desk by the mail monitor).
    /// </summary>
    public class Message
    {
        private readonly List<MessageReference> _references = new List<MessageReference>();

        public Message()
        {
            ToAddresses = new ToAddressCollection();
            CcAddresses = new CcAddressCollection();
            BccAddresses = new BccAddressCollection();
            Attachments = new List<Attachment>();
        }

        public FromAddress FromAddress { get; set; }

        public ToAddressCollection ToAddresses { get; private set; }

        public CcAddressCollection CcAddresses { get; private set; }

        public BccAddressCollection BccAddresses { get; private set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// Set by the HtmlDecorator once the body is HTML.
        /// </summary>
        public bool IsBodyHtml { get; set; }

        public List<Attachment> Attachments { get; private set; }

        public IList<MessageReference> References
        {
            get { return _references.AsReadOnly(); }
        }

        public bool HasToAddress
        {
            get { return FirstToAddress != null; }
        }

        /// <summary>
        /// The address of the first non-empty To entry, or null.
        /// </summary>
        public string ToAddressValue
        {
            get { return FirstToAddress == null ? null : FirstToAddress.Address; }
        }

        /// <summary>
        /// The display name of the first non-empty To entry, or null.
        /// </summary>
        public string ToAddressDisplayNameValue
        {
            get { return FirstToAddress == null ? null : FirstToAddress.DisplayName; }
        }

        private ToAddress FirstToAddress
        {
            get { return ToAddresses.FirstOrDefault(a => a != null && !String.IsNullOrWhiteSpace(a.Address)); }
        }

        public void AddReference(NotificationReferenceType referenceType, int id)
        {
            _references.Add(new MessageReference(referenceType, id));
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            text.Append("From: ").AppendLine(FromAddress == null ? String.Empty : FromAddress.ToString());
            text.Append("To: ").AppendLine(ToAddresses.ToString());
            if (CcAddresses.ToString().Length > 0)
                text.Append("Cc: ").AppendLine(CcAddresses.ToString());
            text.Append("Subject: ").AppendLine(Subject);
            if (Attachments.Count > 0)
                text.Append("Attachments: ").AppendLine(String.Join(", ", Attachments.Select(a => a.FileName)));
            text.AppendLine();
            text.Append(Body);
            return text.ToString();
        }
    }

    /// <summary>
    /// A notification template: subject and body with {Placeholder} fields, per template name and
    /// recipient type (table NotificationTemplate).
    /// </summary>
    [Table("NotificationTemplate")]
    public class Template
    {
        [Column("TemplateId", Key = true)]
        public int Id { get; set; }

        [Column("NAME")]
        public string Name { get; set; }

        [Column("RECIPIENTTYPE")]
        public RecipientType RecipientType { get; set; }

        [Column("LOCALIZEDNAME")]
        public string LocalizedName { get; set; }

        [Column("SUBJECT")]
        public string Subject { get; set; }

        [Column("BODY")]
        public string Body { get; set; }
    }
}
