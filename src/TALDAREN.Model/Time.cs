/*
 * Time recording: an employee's days with their performances on projects, the standard week each day starts from,
 * and the categories of a day (work, holiday, ...).
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<TimeDay> TimeDays { get; set; }
        public virtual DbSet<TimePerformance> TimePerformances { get; set; }
        public virtual DbSet<TimeStandard> TimeStandards { get; set; }
        public virtual DbSet<TimeCategory> TimeCategories { get; set; }
    }

    public partial class TimeDay
    {
        public int ID { get; set; }
        public DateTime Day { get; set; }
        public int EmployeeID { get; set; }
        public TimeSpan? Start { get; set; }
        public TimeSpan? End { get; set; }
        public TimeSpan? Break { get; set; }
        public TimeSpan? RequiredWork { get; set; }
        public int? CategoryID { get; set; }
        public virtual TimeCategory Category { get; set; }
        public virtual ICollection<TimePerformance> Performance { get; set; } = new HashSet<TimePerformance>();
    }

    /// <summary>
    /// Work on a project during a day; Project is the project's name.
    /// </summary>
    public partial class TimePerformance
    {
        public int ID { get; set; }
        public int DayID { get; set; }
        public virtual TimeDay Day { get; set; }
        public string Project { get; set; }
        public string CostAccount { get; set; }
    }

    /// <summary>
    /// An employee's standard for a day of the week (DayOfWeek as int).
    /// </summary>
    public partial class TimeStandard
    {
        public int ID { get; set; }
        public int EmployeeID { get; set; }
        public int DayOfWeek { get; set; }
        public TimeSpan? Start { get; set; }
        public TimeSpan? End { get; set; }
        public TimeSpan? Break { get; set; }
        public TimeSpan? RequiredWork { get; set; }
        public int CategoryID { get; set; }
        public virtual TimeCategory Category { get; set; }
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

    /// <summary>
    /// The seeded time categories: a value is the ID of its TimeCategory row. TimeController also uses the IDs
    /// 2 (holiday) and 5 (day off) as numbers.
    /// </summary>
    public enum TimeCategories
    {
        Work = 1,
    }

    public partial class TimeDay
    {
        public virtual Employee Employee { get; set; }
        public string Comment { get; set; }

        /// <summary>The time worked: from start to end less the break.</summary>
        public TimeSpan Total => End.HasValue && Start.HasValue ? End.Value - Start.Value - (Break ?? TimeSpan.Zero) : TimeSpan.Zero;

        /// <summary>The time worked beyond the required work.</summary>
        public TimeSpan Overtime => Total - (RequiredWork ?? TimeSpan.Zero);
    }

    public partial class TimeCategory
    {
        public string Name => NameDE;
    }

    public partial class TimePerformance
    {
        public TimeSpan Start { get; set; }
        public TimeSpan End { get; set; }
        public string Comment { get; set; }

        public TimeSpan Duration => End - Start;
    }
}
