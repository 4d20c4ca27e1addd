namespace TALDAREN.Controllers.Reports.DTO
{
    /// <summary>
    /// TodoItem
    /// </summary>
    public class TodoItem
    {
        /// <summary>
        /// Comments
        /// </summary>
        public string Comments { get; set; }
        /// <summary>
        /// CreatedBy
        /// </summary>
        public string CreatedBy { get; set; }
        /// <summary>
        /// CreatedOn
        /// </summary>
        public System.DateTime CreatedOn { get; set; }
        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// DueDate
        /// </summary>
        public System.DateTime? DueDate { get; set; }
        /// <summary>
        /// DueInDays
        /// </summary>
        public int? DueInDays { get; set; }
        /// <summary>
        /// IsFinished
        /// </summary>
        public bool IsFinished { get; set; }
        /// <summary>
        /// IsNew
        /// </summary>
        public bool IsNew { get; set; }
        /// <summary>
        /// Module
        /// </summary>
        public string Module { get; set; }
        /// <summary>
        /// OverDue
        /// </summary>
        public bool OverDue { get; set; }
        /// <summary>
        /// PercentComplete
        /// </summary>
        public int PercentComplete { get; set; }
        /// <summary>
        /// Priority
        /// </summary>
        public string Priority { get; set; }
        /// <summary>
        /// Responsible
        /// </summary>
        public string Responsible { get; set; }
        /// <summary>
        /// Status
        /// </summary>
        public string Status { get; set; }
    }
}
