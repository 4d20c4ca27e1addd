using System;

namespace TALDAREN.Controllers.Reports
{
    /// <summary>
    /// Entity that supports a Name filter
    /// </summary>
    public interface ICompanyFilterable
    {
        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        string Name { get; set; }
    }

    /// <summary>
    /// Entity that supports a day filter
    /// </summary>
    public interface IDailyReportFilterable
    {
        /// <summary>
        /// Gets or sets the day to filter for.
        /// </summary>
        DateTime Day { get; set; }
    }

    /// <summary>
    /// Entity that supports a Name filter
    /// </summary>
    public interface ILetterFilterable
    {
        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        string Name { get; set; }
    }


    /// <summary>
    /// Entity that supports a date range filter for opportunities
    /// </summary>
    public interface IOpportunityFilterable
    {
        /// <summary>
        /// Gets or sets the submission date.
        /// </summary>
        DateTime? SubmissionDate { get; set; }

        /// <summary>
        /// Gets or sets the award date.
        /// </summary>
        DateTime? AwardDate { get; set; }
    }


    /// <summary>
    /// Entity that has a date "taken" filter
    /// </summary>
    public interface IPhotoFilterable
    {
        /// <summary>
        /// Gets or sets the photo taken.
        /// </summary>
        DateTime? PhotoTaken { get; set; }
    }

    /// <summary>
    /// Entity that supports a date filter for projects.
    /// </summary>
    public interface IProjectFilterable
    {
        /// <summary>
        /// Gets or sets the contractual start date.
        /// </summary>
        DateTime? ContractualStartDate { get; set; }

        /// <summary>
        /// Gets or sets the award date.
        /// </summary>
        DateTime? AwardDate { get; set; }
    }
}
