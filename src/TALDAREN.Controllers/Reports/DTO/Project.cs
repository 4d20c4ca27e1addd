/*
 * Holds a project for reports: its identity and address, its client, contract dates and money
 * figures, and lists of modifications, partner companies, staff, currencies, monthly performance
 * and warranties. Every type is a plain property bag with no logic. Any relation between figures,
 * such as between the base, modification and total amounts, exists only in the code that fills
 * them. Collections are created with each object and have no setters, so they are never null and
 * are filled with Add. PerformanceMonth groups Performance rows under one month, while
 * Project.Performances holds its own ProjectPerformance rows.
 */
using System;
using System.Collections.Generic;

namespace TALDAREN.Controllers.Reports.DTO
{
    public class Project : IProjectFilterable
    {
		public DateTime? ActualEndDate { get; set; }
		public DateTime? ActualStartDate { get; set; }
		
		public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }

        /// <summary>
        /// The money figures on Project are non-nullable decimals, so an unset amount reads as 0.
        /// Only RemainingAmount is nullable, so only it can tell "not given" apart from zero.
        /// </summary>
        public decimal Amount { get; set; }
		public DateTime? AwardDate { get; set; }

        public decimal CalculatedAmount { get; set; }
        public decimal CalculatedModificationsAmount { get; set; }

        public decimal CalculatedNegativeModificationsAmount { get; set; }

        public decimal CalculatedPositiveModificationsAmount { get; set; }

        public decimal CalculatedTotalAmount { get; set; }

        /// <summary>
        /// Client is a separate object that holds the client's own address and contact data. It is
        /// null unless assigned, so a report that reads its fields needs a null check.
        /// </summary>
        public Client Client { get; set; }

        public string Comments { get; set; }
		public string Contract { get; set; }
		public string ContractNumber { get; set; }
		
		public List<PointOfContact> ContractingPointsOfContact { get; } = new List<PointOfContact>();
		
		public DateTime? ContractualEndDate { get; set; }
		
		public DateTime? ContractualStartDate { get; set; }
		
		public string CostAccount { get; set; }
		
		public string Country { get; set; }
		
		public int? CurrentPerformanceTime { get; set; }
        
		public string Description { get; set; }
        public string ExecutingCompanies { get; set; }
        public string Fax { get; set; }

        public bool IsJointVenture { get; set; }
		public decimal ModificationsAmount { get; set; }

        public List<Modification> Modifications { get; } = new List<Modification>();

        public string Name { get; set; }

        public decimal NegativeModificationsAmount { get; set; }

        /// <summary>
        /// PercentComplete is a double while the amounts are decimals, so arithmetic that mixes
        /// them needs an explicit cast in C#.
        /// </summary>
        public double PercentComplete { get; set; }
        public string Phone { get; set; }
        public decimal PositiveModificationsAmount { get; set; }
		public List<ProjectCompany> ProjectCompanies { get; } = new List<ProjectCompany>();
		public List<ProjectEmployee> ProjectEmployees { get; } = new List<ProjectEmployee>();
		public string ProjectManager { get; set; }
        public string ProjectNumber { get; set; }
        /// <summary>
        /// Each ProjectCurrency carries a Factor and an IsStandard flag. Nothing in these types
        /// keeps exactly one currency marked as standard.
        /// </summary>
        public List<ProjectCurrency> Currencies { get; } = new List<ProjectCurrency>();
        public List<ProjectPerformance> Performances { get; } = new List<ProjectPerformance>();
		public string Region { get; set; }
        public decimal? RemainingAmount { get; set; }
        public string SolicitationNumber { get; set; }
        public string Status { get; set; }
        public int StatusOrder { get; set; }
        public string Street { get; set; }
		public List<PointOfContact> TechnicalPointsOfContact { get; } = new List<PointOfContact>();

		public int TimeExtension { get; set; }

        public decimal TotalAmount { get; set; }
		
		public DateTime? TotalEndDate { get; set; }
		public string Town { get; set; }

		/// <summary>
		/// Warranty is a list of warranty periods. WarrantyStart and WarrantyEnd below are separate
		/// single dates and are not computed from this list.
		/// </summary>
		public List<Warranty> Warranty { get; } = new List<Warranty>();

		public DateTime? WarrantyEnd { get; set; }

		public DateTime? WarrantyStart { get; set; }

		public string Zip { get; set; }
    }

    public class Client
    {
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Country { get; set; }
		
		public string Email { get; set; }
        public string Fax { get; set; }
        public string Homepage { get; set; }
		
		public string Name { get; set; }
		
		public string Phone { get; set; }
		
		public string Street { get; set; }
		
		public string Town { get; set; }
		
		public string Zip { get; set; }
    }

    public class Modification
    {
		/// <summary>
		/// Amount and TimeExtension are nullable, so a modification without a price or an extension
		/// reads as null rather than zero. Probability is a plain double and reads 0 when unset.
		/// </summary>
		public decimal? Amount { get; set; }
		public DateTime? Announced { get; set; }
		
		public string Description { get; set; }
		
		public DateTime? End { get; set; }
		
		public DateTime? Identified { get; set; }
		
		public bool IsDisputable { get; set; }
		
		public DateTime? ModificationDate { get; set; }
		
		public bool IsCommissioned { get; set; }
        public string Name { get; set; }

		public string Number { get; set; }

		public DateTime? Start { get; set; }

		public int? TimeExtension { get; set; }

		public DateTime? Submitted { get; set; }

		public double Probability { get; set; }
    }

    /// <summary>
    /// A partner company on the project, with its full address, its evaluation and its
    /// subcontracts. Inactive and IsExecutingCompany are independent flags, and
    /// Project.ExecutingCompanies is a separate string that is not built from them here.
    /// </summary>
    public class ProjectCompany
    {
        public string Company { get; set; }
		public int? Evaluation { get; set; }

		public string EvaluationComment { get; set; }
        
        public bool Inactive { get; set; }
		public bool IsExecutingCompany { get; set; }

        public string Responsibility { get; set; }
		
		public string Address1 { get; set; }
		
		public string Address2 { get; set; }
		
		public string Address3 { get; set; }
        public string Category { get; set; }
        public string Country { get; set; }
        public string DUNS { get; set; }
		
		public string Email { get; set; }
		
		public string Fax { get; set; }
		
		public string Homepage { get; set; }
		
		public string Phone { get; set; }
		
		public string Street { get; set; }
		
		public string Town { get; set; }
		
		public string TradeAssociation { get; set; }
		
		public string TradeAssociationNumber { get; set; }
		
		public string Zip { get; set; }
		public string Comments { get; set; }
		public decimal Amount { get; set; }

        public List<Subcontract> Subcontracts { get; } = new List<Subcontract>();
    }

    public class Subcontract
    {
        public string Description { get; set; }
        public string ContractStatus { get; set; }
        public DateTime? ContractDate { get; set; }
        public decimal? Amount { get; set; }
        public string Comments { get; set; }
    }

    public class ProjectEmployee
    {
        /// <summary>
        /// Sets IsMainPOC to false, which matches the bool default, so every new contact starts as
        /// not being the main point of contact until the filling code sets the flag.
        /// </summary>
        public ProjectEmployee()
        {
            IsMainPOC = false;
        }

        public string Company { get; set; }
        public string Employee { get; set; }
        /// <summary>
        /// EmployeeInactive and Inactive are two separate flags, and each one has to be checked on
        /// its own.
        /// </summary>
        public bool EmployeeInactive { get; set; }
		public string Email { get; set; }
		public string FirstName { get; set; }

        public bool Inactive { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public string Responsibility { get; set; }
        public string Salutation { get; set; }
        public string Mobile { get; set; }
        public bool IsMainPOC { get; set; }
    }

    public class Warranty
    {
        public string Description { get; set; }
		public DateTime? EndDate { get; set; }
		
		public DateTime? StartDate { get; set; }

        /// <summary>
        /// Years is a nullable double, so fractional warranty lengths fit. It is not derived from
        /// StartDate and EndDate.
        /// </summary>
        public double? Years { get; set; }
    }

    public class ProjectCurrency
    {
        /// <summary>
        /// Factor is a double, so converting a decimal amount with it needs a cast.
        /// </summary>
        public double Factor { get; set; }
        public string Name { get; set; }
        public bool IsStandard { get; set; }
    }

    public class ProjectPerformance
    {
		public DateTime? AwardDate { get; set; }
		public string Comments { get; set; }
		public decimal CurrentPerformance { get; set; }
		public DateTime? EndDate { get; set; }
		public double LastPercentComplete { get; set; }
		public decimal? LastPerformance { get; set; }
		/// <summary>
		/// Month is a non-nullable DateTime and reads DateTime.MinValue if it is never set.
		/// </summary>
		public DateTime Month { get; set; }
		public decimal? ModificationsAmount { get; set; }
		public double PercentComplete { get; set; }
		public decimal PerformanceAmount { get; set; }
		public decimal? ProjectAmount { get; set; }
		public decimal RemainingAmount { get; set; }
		public DateTime? StartDate { get; set; }
		public string Status { get; set; }
		public decimal? TotalAmount { get; set; }
    }

    /// <summary>
    /// Groups Performance rows under one Month. The list is fixed to the instance and is filled
    /// with Add.
    /// </summary>
    public class PerformanceMonth
    {
		public List<Performance> Performance { get; } = new List<Performance>();
		
		public DateTime Month { get; set; }
    }

    /// <summary>
    /// Repeats the figures of ProjectPerformance and adds project identity fields such as number,
    /// name, region and manager, so each row can be printed without its Project. Verified is a flag
    /// that only this row type has.
    /// </summary>
    public class Performance
    {
		public DateTime? AwardDate { get; set; }
		public string Comments { get; set; }
		public string Contract { get; set; }
		public string CostAccount { get; set; }
		public decimal CurrentPerformance { get; set; }
		public DateTime? EndDate { get; set; }
		public double LastPercentComplete { get; set; }
		public decimal? LastPerformance { get; set; }
		public decimal? ModificationsAmount { get; set; }
		public double PercentComplete { get; set; }
		public decimal PerformanceAmount { get; set; }
		public decimal? ProjectAmount { get; set; }
		public string ProjectManager { get; set; }
		public string ProjectName { get; set; }
		public string ProjectNumber { get; set; }
		public string Region { get; set; }
		public decimal RemainingAmount { get; set; }
		public string SolicitationNumber { get; set; }
		public DateTime? StartDate { get; set; }
		public string Status { get; set; }
		public decimal? TotalAmount { get; set; }
		public bool Verified { get; set; }
    }

    /// <summary>
    /// Date is non-nullable, so a link always has a date value, which is DateTime.MinValue when
    /// unset.
    /// </summary>
    public class Link
    {
		public string Area { get; set; }
		public string Category { get; set; }
		public DateTime Date { get; set; }
		public string Description { get; set; }
		public string URL { get; set; }
		public string Usage { get; set; }
    }
}
