using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.BOM.HelpDesk
{
    /// <summary>
    /// Delivery state of an e-mail/text message note.
    /// </summary>
    public enum MessageNoteState
    {
        Queued = 0,
        Sent = 1,
        SendFailure = 2
    }

    /// <summary>
    /// A note of a work order: one row of TASKNOTE. NOTETYPE tells the kind (issue description 0,
    /// technician 1, resolution 2, e-mail message 3), so the issue description sorts first.
    /// </summary>
    [Table("TASKNOTE")]
    public abstract class WorkOrderNote
    {
        protected WorkOrderNote()
        {
            CreatedDate = DateTime.Now;
            IsNew = true;
        }

        protected WorkOrderNote(string author) : this()
        {
            CreatedBy = author;
        }

        protected abstract int Kind { get; }

        [Column("TaskNoteId", Key = true)]
        public int Id { get; set; }

        [Column("WOID")]
        public int WorkOrderId { get; set; }

        [Column("NOTETYPE")]
        public int WorkOrderNoteType
        {
            get { return Kind; }
            set { }
        }

        [Column("CATEGORYID")]
        public int? CategoryId { get; set; }

        [Column("NOTETEXT")]
        public string Text { get; set; }

        [Column("CREATEDDATE")]
        public DateTime CreatedDate { get; set; }

        [Column("CREATEDBY")]
        public string CreatedBy { get; set; }

        /// <summary>
        /// The work order the note belongs to.
        /// </summary>
        public WorkOrder Parent { get; internal set; }

        /// <summary>
        /// Added in this session and not yet refreshed from the database.
        /// </summary>
        public bool IsNew { get; internal set; }

        /// <summary>
        /// Edited in this session and not yet refreshed from the database.
        /// </summary>
        public bool IsEditPending { get; set; }

        public void ResetUITemporaryProperties()
        {
            IsNew = false;
            IsEditPending = false;
        }

        /// <summary>
        /// A new, unsaved note with this note's content for the work order a template is applied
        /// to: stamped with the current time and/or attributed to technician when the flags are set.
        /// </summary>
        public WorkOrderNote CloneForTemplateApplication(bool resetCreatedDate, bool setAuthor, TechnicianInfo technician)
        {
            WorkOrderNote copy = CloneAsNew();
            if (resetCreatedDate)
            {
                copy.CreatedDate = DateTime.Now;
            }
            if (setAuthor && technician != null)
            {
                copy.CreatedBy = technician.Name;
            }
            return copy;
        }

        /// <summary>
        /// A new, unsaved note of the same kind and content.
        /// </summary>
        internal WorkOrderNote CloneAsNew()
        {
            WorkOrderNote copy = (WorkOrderNote)Activator.CreateInstance(GetType(), true);
            CopyContentTo(copy);
            return copy;
        }

        protected virtual void CopyContentTo(WorkOrderNote target)
        {
            target.CategoryId = CategoryId;
            target.Text = Text;
            target.CreatedDate = CreatedDate;
            target.CreatedBy = CreatedBy;
        }
    }

    public class IssueDescriptionWorkOrderNote : WorkOrderNote
    {
        public IssueDescriptionWorkOrderNote()
        {
        }

        public IssueDescriptionWorkOrderNote(string author) : base(author)
        {
        }

        protected override int Kind
        {
            get { return 0; }
        }
    }

    public class TechnicianWorkOrderNote : WorkOrderNote
    {
        public TechnicianWorkOrderNote()
        {
        }

        public TechnicianWorkOrderNote(string author) : base(author)
        {
        }

        protected override int Kind
        {
            get { return 1; }
        }
    }

    public class ResolutionWorkOrderNote : WorkOrderNote
    {
        public ResolutionWorkOrderNote()
        {
        }

        public ResolutionWorkOrderNote(string author) : base(author)
        {
        }

        protected override int Kind
        {
            get { return 2; }
        }
    }

    /// <summary>
    /// A note sent as an e-mail or text message; queued until the lifecycle monitor sends it.
    /// </summary>
    public class EmailMessageWorkOrderNote : WorkOrderNote
    {
        public EmailMessageWorkOrderNote()
        {
        }

        public EmailMessageWorkOrderNote(string author) : base(author)
        {
        }

        protected override int Kind
        {
            get { return 3; }
        }

        [Column("MESSAGENOTESTATE")]
        public MessageNoteState MessageNoteState { get; set; }

        [Column("MESSAGESENTDATE")]
        public DateTime? MessageSentDate { get; set; }

        [Column("RECIPIENTTYPE")]
        public RecipientType RecipientType { get; set; }

        [Column("ISTEXTMESSAGE")]
        public bool IsTextMessage { get; set; }

        [Column("TOADDRESS")]
        public string ToAddress { get; set; }

        [Column("CCADDRESS")]
        public string CcAddress { get; set; }

        [Column("BCCADDRESS")]
        public string BccAddress { get; set; }

        [Column("MESSAGESUBJECT")]
        public string MessageSubject { get; set; }

        [Column("MESSAGETEMPLATETEXT")]
        public string MessageTemplateText { get; set; }

        [Column("INCLUDEATTACHMENTS")]
        public bool? IncludeAttachments { get; set; }

        protected override void CopyContentTo(WorkOrderNote target)
        {
            base.CopyContentTo(target);
            EmailMessageWorkOrderNote note = (EmailMessageWorkOrderNote)target;
            note.MessageNoteState = MessageNoteState;
            note.MessageSentDate = MessageSentDate;
            note.RecipientType = RecipientType;
            note.IsTextMessage = IsTextMessage;
            note.ToAddress = ToAddress;
            note.CcAddress = CcAddress;
            note.BccAddress = BccAddress;
            note.MessageSubject = MessageSubject;
            note.MessageTemplateText = MessageTemplateText;
            note.IncludeAttachments = IncludeAttachments;
        }
    }

    /// <summary>
    /// The notes of one kind of a work order. Adding a note ties it to the work order; ApplySort
    /// orders the notes by a WorkOrderNote property.
    /// </summary>
    public class WorkOrderNoteList<T> : Collection<T> where T : WorkOrderNote
    {
        private readonly WorkOrder _owner;
        private PropertyInfo _sortProperty;
        private ListSortDirection _sortDirection;

        internal WorkOrderNoteList(WorkOrder owner) : base(new List<T>())
        {
            _owner = owner;
        }

        /// <summary>
        /// True after notes were added or reordered since the last UnDirty.
        /// </summary>
        public bool IsDirty { get; private set; }

        public void ApplySort(string propertyName, ListSortDirection direction)
        {
            PropertyInfo property = typeof(T).GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (property == null)
            {
                throw new ArgumentException("WorkOrderNote has no property " + propertyName, "propertyName");
            }
            _sortProperty = property;
            _sortDirection = direction;
            Sort(property, direction);
            IsDirty = true;
        }

        public void UnDirty()
        {
            IsDirty = false;
        }

        /// <summary>
        /// Replaces the content (used by the combined note view) and keeps the last applied order.
        /// </summary>
        internal void Reload(IEnumerable<T> notes)
        {
            Items.Clear();
            ((List<T>)Items).AddRange(notes);
            if (_sortProperty != null)
            {
                Sort(_sortProperty, _sortDirection);
            }
        }

        private void Sort(PropertyInfo property, ListSortDirection direction)
        {
            List<T> sorted = direction == ListSortDirection.Ascending
                ? Items.OrderBy(n => property.GetValue(n, null)).ToList()
                : Items.OrderByDescending(n => property.GetValue(n, null)).ToList();
            Items.Clear();
            ((List<T>)Items).AddRange(sorted);
        }

        protected override void InsertItem(int index, T item)
        {
            if (_owner != null)
            {
                item.Parent = _owner;
                item.WorkOrderId = _owner.Id;
            }
            base.InsertItem(index, item);
            IsDirty = true;
        }
    }

    /// <summary>
    /// Notes returned by id or by state (e.g. the queued message notes), each with its Parent.
    /// </summary>
    public class WorkOrderNoteCollection : List<WorkOrderNote>
    {
    }

    /// <summary>
    /// A read-only summary of a note (TASKNOTE), found by WorkOrderId and sorted by
    /// WorkOrderNoteType and CreatedDate.
    /// </summary>
    [Table("TASKNOTE")]
    public class WorkOrderNoteInfo
    {
        [Column("TaskNoteId", Key = true)]
        public int Id { get; set; }

        [Column("WOID")]
        public int WorkOrderId { get; set; }

        [Column("NOTETYPE")]
        public int WorkOrderNoteType { get; set; }

        [Column("NOTETEXT")]
        public string Text { get; set; }

        [Column("CREATEDDATE")]
        public DateTime CreatedDate { get; set; }

        [Column("CREATEDBY")]
        public string CreatedBy { get; set; }
    }

    /// <summary>
    /// A category notes can be filed under (table WorkOrderNoteCategory, NOTETYPE as for notes).
    /// </summary>
    [Table("WorkOrderNoteCategory")]
    public class WorkOrderNoteCategory
    {
        [Column("WorkOrderNoteCategoryId", Key = true)]
        public int Id { get; set; }

        [Column("NOTETYPE")]
        public int NoteType { get; set; }

        [Column("NAME")]
        public string Name { get; set; }
    }

    public class IssueDescriptionWorkOrderNoteCategory : WorkOrderNoteCategory
    {
        public IssueDescriptionWorkOrderNoteCategory()
        {
            base.NoteType = 0;
        }
    }

    public class TechnicianWorkOrderNoteCategory : WorkOrderNoteCategory
    {
        public TechnicianWorkOrderNoteCategory()
        {
            base.NoteType = 1;
        }
    }

    public class ResolutionWorkOrderNoteCategory : WorkOrderNoteCategory
    {
        public ResolutionWorkOrderNoteCategory()
        {
            base.NoteType = 2;
        }
    }

    public class WorkOrderNoteCategoryCollection : List<WorkOrderNoteCategory>
    {
    }

    public class IssueDescriptionWorkOrderNoteCategoryCollection : List<IssueDescriptionWorkOrderNoteCategory>
    {
    }

    public class TechnicianWorkOrderNoteCategoryCollection : List<TechnicianWorkOrderNoteCategory>
    {
    }

    public class ResolutionWorkOrderNoteCategoryCollection : List<ResolutionWorkOrderNoteCategory>
    {
    }

    /// <summary>
    /// Id and name of a note category.
    /// </summary>
    public class WorkOrderNoteCategoryInfo
    {
        public WorkOrderNoteCategoryInfo(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; private set; }

        public string Name { get; private set; }
    }

    public class IssueDescriptionWorkOrderNoteCategoryInfo : WorkOrderNoteCategoryInfo
    {
        public IssueDescriptionWorkOrderNoteCategoryInfo(int id, string name) : base(id, name)
        {
        }
    }

    public class TechnicianWorkOrderNoteCategoryInfo : WorkOrderNoteCategoryInfo
    {
        public TechnicianWorkOrderNoteCategoryInfo(int id, string name) : base(id, name)
        {
        }
    }

    public class ResolutionWorkOrderNoteCategoryInfo : WorkOrderNoteCategoryInfo
    {
        public ResolutionWorkOrderNoteCategoryInfo(int id, string name) : base(id, name)
        {
        }
    }
}
