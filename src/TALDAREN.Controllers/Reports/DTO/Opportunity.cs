/*
 * Holds the data of one bid opportunity for a printed report: its address, dates, money figures,
 * contacts, dated items and the result of each submission. The classes contain only automatic
 * properties and no logic, so every value is whatever the filling code assigned. Reference and
 * nullable members stay null when never set, and plain int, bool and double members stay at zero
 * or false. The lists are created empty with each instance and have no setters, so callers fill
 * them with Add and cannot replace them.
 */
using System;
using System.Collections.Generic;

namespace TALDAREN.Controllers.Reports.DTO
{
    public class Opportunity : IOpportunityFilterable
    {
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
		
		public DateTime? AwardDate { get; set; }
		
		public decimal? AwardedAmount { get; set; }
		
		public string AwardedCompany { get; set; }
		
		public DateTime? BidValidity { get; set; }
        public string CalculationNumber { get; set; }
        public int Chance { get; set; }
        public string Client { get; set; }
		
		/// <summary>
		/// Contracting and technical contacts are kept in two separate lists of the same
		/// PointOfContact type, so a contact added to one list does not appear in the other.
		/// </summary>
		public List<PointOfContact> ContractingPointsOfContact { get; } = new List<PointOfContact>();

		public string Comments { get; set; }
		
		public string ContractType { get; set; }
		public string Country { get; set; }
		public DateTime? DateIdentified { get; set; }
        public string Description { get; set; }
        public decimal? Estimate { get; set; }
		
		public string IdentifiedBy { get; set; }
		
		public List<OpportunityItem> Items { get; } = new List<OpportunityItem>();
		
		public string Name { get; set; }
		
		public decimal? Offer { get; set; }
		
		public string PerformanceTime { get; set; }
		
		public DateTime? ProjectEnd { get; set; }
		
		public string ProjectManager { get; set; }
        public string ProjectNumber { get; set; }
		
		public DateTime? ProjectStart { get; set; }
		
		public string Region { get; set; }
		
		public DateTime? RequestForProposal { get; set; }
        public string SolicitationNumber { get; set; }
        public string Status { get; set; }
        public int StatusOrder { get; set; }
        /// <summary>
        /// Holds one entry per submitted offer. MyOffer marks the rows that belong to this company,
        /// and nothing here limits that flag to a single row.
        /// </summary>
        public List<SubmissionResult> SubmissionResults { get; } = new List<SubmissionResult>();
        public string Street { get; set; }

		public DateTime? SubmissionDate { get; set; }
		
		public string SubmissionTime { get; set; }
		
		public List<PointOfContact> TechnicalPointsOfContact { get; } = new List<PointOfContact>();

		public string TenderType { get; set; }

		public string Town { get; set; }

		public string Zip { get; set; }
    }

    public class PointOfContact
    {
        public string Company { get; set; }
		
		public string Description { get; set; }

		public string Employee { get; set; }
    }

    public class OpportunityItem
    {
        public string Company { get; set; }

		public DateTime? Date { get; set; }

		public string Description { get; set; }

		public string Employee { get; set; }
		
		public string Location { get; set; }
		
		public string Time { get; set; }
    }

    /// <summary>
    /// Has the same fields as OpportunityItem plus a reference back to its Opportunity, so a single
    /// row can reach its parent's fields without going through the parent's Items list. The
    /// reference is null until it is assigned.
    /// </summary>
    public class OpportunityDateItem
    {
        public string Company { get; set; }

		public DateTime? Date { get; set; }

		public string Description { get; set; }

		public string Employee { get; set; }
		
		public string Location { get; set; }
		
		public Opportunity Opportunity { get; set; }
		
		public string Time { get; set; }
    }

    public class SubmissionResult
    {
        /// <summary>
        /// Amount is nullable and stays null for a submission without a price. The discount,
        /// percentage and total fields are plain doubles that read as zero when unset.
        /// </summary>
        public double? Amount { get; set; }

		public string Company { get; set; }
		
		public string Comment { get; set; }
		
		public double Discount { get; set; }

		public bool MyOffer { get; set; }

		public double PercentOfFirst { get; set; }

		public double PercentOfMyOffer { get; set; }
		
		public string SpecialSuggestion { get; set; }
		
		public double Total { get; set; }
    }
}
