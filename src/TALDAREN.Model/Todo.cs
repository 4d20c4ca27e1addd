/*
 * To-do items with their statuses and priorities. An item made from another module keeps the module's name
 * (ModuleType) and the source item's ID.
 */
using System.Collections.Generic;
using System;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<TodoItem> TodoItems { get; set; }
        public virtual DbSet<TodoStatus> TodoStatuses { get; set; }
        public virtual DbSet<TodoPriority> TodoPriorities { get; set; }
    }

    public partial class TodoItem
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// A new item is stamped with the local time when it is constructed; an item loaded from
        /// the database gets its stored value instead.
        /// </summary>
        public DateTime DateCreated { get; set; } = DateTime.Now;
        /// <summary>
        /// Only the date part counts for DueInDays and OverDue. For example, a due date of
        /// yesterday at 23:00 gives -1, so the item is overdue; today at 08:00 gives 0, so it is
        /// not yet overdue.
        /// </summary>
        public DateTime? DueDate { get; set; }
        public bool Reminder { get; set; }
        public int? CreatorID { get; set; }
        public virtual Employee Creator { get; set; }
        public int? ResponsibleID { get; set; }
        public virtual Employee Responsible { get; set; }
        public int? ProjectID { get; set; }
        public string ProjectName { get; set; }
        /// <summary>
        /// ModuleTypeHelper.GetModuleType parses this name back to a ModuleType.
        /// </summary>
        public string Module { get; set; }
        public int? ItemSourceID { get; set; }
        /// <summary>
        /// With no StatusID or PriorityID, the item simply has no status or priority.
        /// </summary>
        public int? StatusID { get; set; }
        public virtual TodoStatus Status { get; set; }
        public int? PriorityID { get; set; }
        public virtual TodoPriority Priority { get; set; }
    }

    public partial class TodoStatus
    {
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<TodoItem> TodoItems { get; set; } = new HashSet<TodoItem>();

        /// <summary>
        /// The text shown for a status is its NameDE, which is null when NameDE is unset.
        /// </summary>
        public override string ToString() => NameDE;
    }

    public partial class TodoPriority
    {
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<TodoItem> TodoItems { get; set; } = new HashSet<TodoItem>();

        public override string ToString() => NameDE;
    }

    public partial class TodoItem
    {
        public bool IsNew { get; set; }
        /// <summary>
        /// Only this flag stops OverDue. An item at 100 PercentComplete that is not finished still
        /// counts as overdue after its due date.
        /// </summary>
        public bool IsFinished { get; set; }
        public int PercentComplete { get; set; }

        /// <summary>Days from today to the due date (negative when past), null without a due date.</summary>
        public int? DueInDays => DueDate.HasValue ? (int?)(DueDate.Value.Date - DateTime.Today).Days : null;

        /// <summary>Not finished and past its due date.</summary>
        public bool OverDue => !IsFinished && DueInDays < 0;
    }
}
