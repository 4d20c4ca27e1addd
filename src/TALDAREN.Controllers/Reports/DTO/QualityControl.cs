using System.Collections.Generic;

namespace TALDAREN.Controllers.Reports.DTO
{
    /// <summary>
    /// Class for a QC list
    /// </summary>
    public class QCList
    {
        /// <summary>
        /// Class for a QC list
        /// </summary>
        public QCList() { }

        /// <summary>
        /// Quality control list items
        /// </summary>
        public List<QCItem> Items { get; } = new List<QCItem>();

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// CheckedBy
        /// </summary>
        public string CheckedBy { get; set; }
        /// <summary>
        /// DateChecked
        /// </summary>
        public System.DateTime? DateChecked { get; set; }
        /// <summary>
        /// IsCompleted
        /// </summary>
        public bool IsCompleted { get; set; }
        /// <summary>
        /// Phase
        /// </summary>
        public string Phase { get; set; }
        /// <summary>
        /// Trade
        /// </summary>
        public string Trade { get; set; }
    }

    /// <summary>
    /// Class for a QC list item
    /// </summary>
    public class QCItem
    {
        /// <summary>
        /// Sort order
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// Location
        /// </summary>
        public string Location { get; set; }
        /// <summary>
        /// WBS Item
        /// </summary>
        public string WBSItem { get; set; }
        /// <summary>
        /// CreatedDeficiency
        /// </summary>
        public bool DeficiencyCreated { get; set; }

        /// <summary>
        /// Category
        /// </summary>
        public string Category { get; set; }
        /// <summary>
        /// CheckResult
        /// </summary>
        public string CheckResult { get; set; }

        /// <summary>
        /// Photos
        /// </summary>
        public List<Photo> Photos { get; } = new List<Photo>();

        /// <summary>
        /// Check
        /// </summary>
        public string Check { get; set; }
        /// <summary>
        /// CheckCriteria
        /// </summary>
        public string CheckCriteria { get; set; }
        /// <summary>
        /// Comments
        /// </summary>
        public string Comments { get; set; }
    }

    /// <summary>
    /// Class for a QC matrix list
    /// </summary>
    public class QCMatrixList
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public QCMatrixList() { }

        /// <summary>
        /// Quality control matrix list items
        /// </summary>
        public List<QCMatrixItem> Items { get; } = new List<QCMatrixItem>();

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// CheckedBy
        /// </summary>
        public string CheckedBy { get; set; }
        /// <summary>
        /// DateChecked
        /// </summary>
        public System.DateTime? DateChecked { get; set; }
        /// <summary>
        /// Phase
        /// </summary>
        public string Phase { get; set; }
        /// <summary>
        /// Trade
        /// </summary>
        public string Trade { get; set; }
    }

    /// <summary>
    /// Class for a QC matrix list item
    /// </summary>
    public class QCMatrixItem
    {
        /// <summary>
        /// Location
        /// </summary>
        public string Location { get; set; }
        /// <summary>
        /// CheckResult
        /// </summary>
        public string CheckResult { get; set; }
        /// <summary>
        /// Check
        /// </summary>
        public string Check { get; set; }
        /// <summary>
        /// CheckCriteria
        /// </summary>
        public string CheckCriteria { get; set; }
        /// <summary>
        /// Comments
        /// </summary>
        public string Comments { get; set; }
    }
}
