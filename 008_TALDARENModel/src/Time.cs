/*
 * Time recording: days, standard times and their categories.
 */
using System.Collections.Generic;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<TimeCategory> TimeCategories { get; set; }
    }

    public partial class TimeCategory
    {
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<TimeDay> Days { get; set; } = new HashSet<TimeDay>();
        public virtual ICollection<TimeStandard> StandardTimes { get; set; } = new HashSet<TimeStandard>();

        public override string ToString() => NameDE;
    }

    public partial class TimeDay
    {
        public int ID { get; set; }
        public virtual TimeCategory Category { get; set; }
    }

    public partial class TimeStandard
    {
        public int ID { get; set; }
        public virtual TimeCategory Category { get; set; }
    }
}
