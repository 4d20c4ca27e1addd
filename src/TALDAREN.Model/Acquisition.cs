/*
 * Acquisition (opportunities): their activities, submission results, points of contact and attachments, and
 * their lookup lists (statuses, building, contract and tender types).
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        /// <summary>
        /// These sets give the shared context its acquisition tables, and the controllers query and
        /// save these entities through them.
        /// </summary>
        public virtual DbSet<OpportunityAttachment> OpportunityAttachments { get; set; }
        public virtual DbSet<Opportunity> Opportunities { get; set; }
        public virtual DbSet<OpportunityItem> OpportunityItems { get; set; }
        /// <summary>
        /// This property has the same name as the OpportunityStatuses enum below; inside the
        /// context class the simple name resolves to this set, elsewhere in the namespace it names
        /// the enum.
        /// </summary>
        public virtual DbSet<OpportunityStatus> OpportunityStatuses { get; set; }
        public virtual DbSet<OpportunityContractingPointOfContact> OpportunityContractingPointsOfContact { get; set; }
        public virtual DbSet<OpportunityTechnicalPointOfContact> OpportunityTechnicalPointsOfContact { get; set; }
        public virtual DbSet<SubmissionResult> SubmissionResults { get; set; }
        public virtual DbSet<BuildingType> BuildingTypes { get; set; }
        public virtual DbSet<ContractType> ContractTypes { get; set; }
        public virtual DbSet<TenderType> TenderTypes { get; set; }
    }

    public partial class OpportunityAttachment : IFileAttachment
    {
        /// <summary>
        /// OpportunityAttachment implements IFileAttachment, so AddAttachmentData in the
        /// controllers' Extensions fills GUID, FileName, FileDate, FileSize (in kilobytes) and CRC.
        /// </summary>
        public int ID { get; set; }
        public Guid? GUID { get; set; }
        public string FileName { get; set; }
        public DateTime? FileDate { get; set; }
        public int? FileSize { get; set; }
        public double? CRC { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The non-nullable key makes the opportunity required for every attachment; EF pairs it by
        /// name with the Opportunity navigation below.
        /// </summary>
        public int OpportunityID { get; set; }
        public virtual Opportunity Opportunity { get; set; }
    }

    /// <summary>
    /// A building project the company may bid for; MoveOpportunityToProject turns it into a project.
    /// </summary>
    public partial class Opportunity
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Comments { get; set; }
        public string Client { get; set; }
        public string ProjectNumber { get; set; }
        public string SolicitationNumber { get; set; }
        public string CalculationNumber { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Street { get; set; }
        public string Zip { get; set; }
        public string Town { get; set; }
        /// <summary>
        /// Chance is a plain integer, and nothing here enforces a range on it.
        /// </summary>
        public int Chance { get; set; }
        /// <summary>
        /// These amounts are nullable decimals, while SubmissionResult.Amount is a double, so
        /// moving a value between them needs an explicit conversion.
        /// </summary>
        public decimal? Estimate { get; set; }
        public decimal? Offer { get; set; }
        public decimal? AwardedAmount { get; set; }
        public string AwardedCompany { get; set; }
        /// <summary>
        /// PerformanceTime and SubmissionTime are free text, kept apart from the typed
        /// SubmissionDate, ProjectStart and ProjectEnd dates.
        /// </summary>
        public string PerformanceTime { get; set; }
        public string SubmissionTime { get; set; }
        public DateTime? DateIdentified { get; set; }
        public DateTime? RequestForProposal { get; set; }
        public DateTime? SubmissionDate { get; set; }
        public DateTime? BidValidity { get; set; }
        public DateTime? AwardDate { get; set; }
        public DateTime? ProjectStart { get; set; }
        public DateTime? ProjectEnd { get; set; }
        public bool InArchive { get; set; }
        public bool Converted { get; set; }
        /// <summary>
        /// By EF naming convention, each nullable ID is paired with the navigation that follows it
        /// (RegionID with Region), which makes these relationships optional.
        /// </summary>
        public int? RegionID { get; set; }
        public virtual Region Region { get; set; }
        public int? CountryID { get; set; }
        public virtual Country Country { get; set; }
        public int? StatusID { get; set; }
        public virtual OpportunityStatus Status { get; set; }
        public int? ContractTypeID { get; set; }
        public virtual ContractType ContractType { get; set; }
        public int? TenderTypeID { get; set; }
        public virtual TenderType TenderType { get; set; }
        /// <summary>
        /// There are two navigations to Employee here. The IdentifiedByID and ProjectManagerID
        /// names tie each one to its own foreign key column, so they stay separate relationships.
        /// </summary>
        public int? IdentifiedByID { get; set; }
        public virtual Employee IdentifiedBy { get; set; }
        public int? ProjectManagerID { get; set; }
        public virtual Employee ProjectManager { get; set; }
        /// <summary>
        /// BuildingType also holds a collection of opportunities, so by EF convention the two sides
        /// form a many-to-many link stored in a join table.
        /// </summary>
        public virtual ICollection<BuildingType> BuildingTypes { get; set; } = new HashSet<BuildingType>();
        /// <summary>
        /// The collections start as empty HashSets so that a new opportunity can take items before
        /// it is saved; because they are virtual, EF proxies can also load them lazily.
        /// </summary>
        public virtual ICollection<OpportunityItem> Items { get; set; } = new HashSet<OpportunityItem>();
        public virtual ICollection<SubmissionResult> SubmissionResults { get; set; } = new HashSet<SubmissionResult>();
        public virtual ICollection<OpportunityAttachment> Attachments { get; set; } = new HashSet<OpportunityAttachment>();
        public virtual ICollection<OpportunityContractingPointOfContact> ContractingPointsOfContact { get; set; } = new HashSet<OpportunityContractingPointOfContact>();
        public virtual ICollection<OpportunityTechnicalPointOfContact> TechnicalPointsOfContact { get; set; } = new HashSet<OpportunityTechnicalPointOfContact>();

        /// <summary>
        /// ToString returns Name, so an opportunity without a name shows as null.
        /// </summary>
        public override string ToString() => Name;
    }

    /// <summary>
    /// An activity on an opportunity (a visit, a meeting) by an employee; it can become a to-do item.
    /// </summary>
    public partial class OpportunityItem
    {
        public int ID { get; set; }
        public int OpportunityID { get; set; }
        public virtual Opportunity Opportunity { get; set; }
        public int? EmployeeID { get; set; }
        public virtual Employee Employee { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public DateTime? Date { get; set; }
        public string Time { get; set; }
        /// <summary>
        /// Time is stored as text next to the nullable Date.
        /// </summary>
        public bool TodoItemCreated { get; set; }
    }

    /// <summary>
    /// The bid of a company (free text) for an opportunity.
    /// </summary>
    public partial class SubmissionResult
    {
        public int ID { get; set; }
        /// <summary>
        /// There is no foreign key property, so the link to the opportunity is an independent
        /// association; RevertChanges undoes changes to such links through relationship entries.
        /// </summary>
        public virtual Opportunity Opportunity { get; set; }
        public string Company { get; set; }
        public double? Amount { get; set; }
        /// <summary>
        /// Discount is non-nullable, so a missing Amount gives a Total of 0 whatever the discount
        /// is.
        /// </summary>
        public double Discount { get; set; }
        public string SpecialSuggestion { get; set; }
        public string Comment { get; set; }
    }

    public partial class OpportunityContractingPointOfContact
    {
        public int ID { get; set; }
        /// <summary>
        /// Company and Employee have no foreign key properties. Company pairs with the
        /// ContractingPointOfContactOpportunity collection on Company.
        /// </summary>
        public virtual Opportunity Opportunity { get; set; }
        public virtual Company Company { get; set; }
        public virtual Employee Employee { get; set; }
        public string Description { get; set; }
    }

    public partial class OpportunityTechnicalPointOfContact
    {
        public int ID { get; set; }
        /// <summary>
        /// This type has the same columns as the contracting contact but is its own type and set;
        /// Company pairs with TechnicalPointOfContactOpportunity.
        /// </summary>
        public virtual Opportunity Opportunity { get; set; }
        public virtual Company Company { get; set; }
        public virtual Employee Employee { get; set; }
        public string Description { get; set; }
    }

    public partial class OpportunityStatus
    {
        /// <summary>
        /// Only a German name column is declared for this lookup here, so Localization.GetName
        /// falls back to NameDE for any language.
        /// </summary>
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<Opportunity> Opportunities { get; set; } = new HashSet<Opportunity>();

        /// <summary>
        /// ToString gives the German name, as in the other lookups of this file.
        /// </summary>
        public override string ToString() => NameDE;
    }

    /// <summary>
    /// The seeded opportunity statuses: a value is the ID of its OpportunityStatus row.
    /// </summary>
    public enum OpportunityStatuses
    {
        /// <summary>
        /// Identified has to equal the ID of the seeded status row; casting it to int gives the
        /// StatusID to store on an opportunity.
        /// </summary>
        Identified = 1,
    }

    public partial class BuildingType
    {
        /// <summary>
        /// BuildingType is the other side of the many-to-many link with Opportunity.BuildingTypes.
        /// </summary>
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<Opportunity> Opportunities { get; set; } = new HashSet<Opportunity>();

        public override string ToString() => NameDE;
    }

    public partial class ContractType
    {
        /// <summary>
        /// Opportunity.ContractTypeID references this table, and Opportunities is the inverse
        /// collection.
        /// </summary>
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<Opportunity> Opportunities { get; set; } = new HashSet<Opportunity>();

        public override string ToString() => NameDE;
    }

    public partial class TenderType
    {
        /// <summary>
        /// Opportunity.TenderTypeID references this table, and Opportunities is the inverse
        /// collection.
        /// </summary>
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<Opportunity> Opportunities { get; set; } = new HashSet<Opportunity>();

        public override string ToString() => NameDE;
    }

    public partial class SubmissionResult
    {
        /// <summary>This result is the own company's offer.</summary>
        public bool MyOffer { get; set; }

        /// <summary>The amount less the discount (percent).</summary>
        public double Total => (Amount ?? 0) * (100 - Discount) / 100;

        /// <summary>The total in percent of the lowest total of the opportunity's results.</summary>
        public double PercentOfFirst => PercentOf(Opportunity?.SubmissionResults.Where(x => x.Amount.HasValue).Min(x => (double?)x.Total));

        /// <summary>The total in percent of the own offer's total.</summary>
        public double PercentOfMyOffer => PercentOf(Opportunity?.SubmissionResults.FirstOrDefault(x => x.MyOffer)?.Total);

        /// <summary>
        /// A lifted comparison with null is false, so a missing reference total gives 0 instead of
        /// a division. For example, Amount 1000 with Discount 10 gives a Total of 900; against a
        /// lowest total of 800 that is 900 * 100 / 800 = 112.5, and against an own offer whose
        /// total is 0 the result is 0.
        /// </summary>
        private double PercentOf(double? total) => total > 0 ? Total * 100 / total.Value : 0;
    }
}
