using System.Collections.Generic;

namespace TALDAREN.Controllers.Reports.DTO
{
    /// <summary>
    /// Time day
    /// </summary>
    public class TimeDay
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TimeDay() { }

        /// <summary>
        /// Performance
        /// </summary>
        public List<TimePerformanceItem> Performance { get; } = new List<TimePerformanceItem>();

        /// <summary>
        /// Day
        /// </summary>
        public System.DateTime Day { get; set; }
        /// <summary>
        /// Break
        /// </summary>
        public System.TimeSpan? Break { get; set; }
        /// <summary>
        /// Category
        /// </summary>
        public string Category { get; set; }
        /// <summary>
        /// Comment
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// Employee
        /// </summary>
        public string Employee { get; set; }
        /// <summary>
        /// End
        /// </summary>
        public System.TimeSpan? End { get; set; }
        /// <summary>
        /// Overtime
        /// </summary>
        public System.TimeSpan Overtime { get; set; }
        /// <summary>
        /// RequiredWork
        /// </summary>
        public System.TimeSpan? RequiredWork { get; set; }
        /// <summary>
        /// Start
        /// </summary>
        public System.TimeSpan? Start { get; set; }
        /// <summary>
        /// Total
        /// </summary>
        public System.TimeSpan Total { get; set; }
    }

    /// <summary>
    /// Time performance item
    /// </summary>
    public class TimePerformanceItem
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TimePerformanceItem() { }

        /// <summary>
        /// Comment
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// CostAccount
        /// </summary>
        public string CostAccount { get; set; }
        /// <summary>
        /// Duration
        /// </summary>
        public System.TimeSpan Duration { get; set; }
        /// <summary>
        /// End
        /// </summary>
        public System.TimeSpan End { get; set; }
        /// <summary>
        /// Project
        /// </summary>
        public string Project { get; set; }
        /// <summary>
        /// Start
        /// </summary>
        public System.TimeSpan Start { get; set; }
    }

    /// <summary>
    /// Time performance
    /// </summary>
    public class TimePerformance
    {
        /// <summary>
        /// Day
        /// </summary>
        public System.DateTime Day { get; set; }
        /// <summary>
        /// Comment
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// CostAccount
        /// </summary>
        public string CostAccount { get; set; }
        /// <summary>
        /// Duration
        /// </summary>
        public System.TimeSpan Duration { get; set; }
        /// <summary>
        /// End
        /// </summary>
        public System.TimeSpan End { get; set; }
        /// <summary>
        /// Project
        /// </summary>
        public string Project { get; set; }
        /// <summary>
        /// Start
        /// </summary>
        public System.TimeSpan Start { get; set; }
        /// <summary>
        /// Employee
        /// </summary>
        public string Employee { get; set; }
    }
}
