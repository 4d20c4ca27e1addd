/*
 * To-do items with their statuses and priorities.
 */
using System.Collections.Generic;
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
        public virtual TodoStatus Status { get; set; }
        public virtual TodoPriority Priority { get; set; }
    }

    public partial class TodoStatus
    {
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<TodoItem> TodoItems { get; set; } = new HashSet<TodoItem>();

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
}
