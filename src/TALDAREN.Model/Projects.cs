/*
 * Projects with their regions, countries, participants, WBS items and e-mail lists; contracts, modifications,
 * warranties, subcontracts, letters and report templates, and the monthly performance.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        /// <summary>
        /// The project sets on the shared context, from master data such as regions and statuses to
        /// per-project lists and the monthly performance rows.
        /// </summary>
        public virtual DbSet<Project> Projects { get; set; }
        public virtual DbSet<Region> Regions { get; set; }
        public virtual DbSet<Country> Countries { get; set; }
        public virtual DbSet<Currency> Currencies { get; set; }
        public virtual DbSet<Contract> Contracts { get; set; }
        public virtual DbSet<Modification> Modifications { get; set; }
        public virtual DbSet<ModificationAttachment> ModificationAttachments { get; set; }
        public virtual DbSet<Warranty> Warranties { get; set; }
        public virtual DbSet<ProjectAttachment> ProjectAttachments { get; set; }
        public virtual DbSet<ProjectCompany> ProjectCompanies { get; set; }
        public virtual DbSet<ProjectEmployee> ProjectEmployees { get; set; }
        public virtual DbSet<ProjectContractingPointOfContact> ProjectContractingPointsOfContact { get; set; }
        public virtual DbSet<ProjectTechnicalPointOfContact> ProjectTechnicalPointsOfContact { get; set; }
        public virtual DbSet<WBSItem> WBSItems { get; set; }
        public virtual DbSet<EmailList> EmailLists { get; set; }
        public virtual DbSet<EmailListItem> EmailListItems { get; set; }
        public virtual DbSet<ProjectStatus> ProjectStatuses { get; set; }
        public virtual DbSet<Machine> Machines { get; set; }
        public virtual DbSet<ContractStatus> ContractStatuses { get; set; }
        public virtual DbSet<Subcontract> Subcontracts { get; set; }
        public virtual DbSet<PerformanceMonth> PerformanceMonths { get; set; }
        public virtual DbSet<Performance> Performances { get; set; }
        public virtual DbSet<ProjectLetter> ProjectLetters { get; set; }
        public virtual DbSet<ReportTemplate> ReportTemplates { get; set; }
    }

    public partial class Project : IComparable<Project>
    {
        public int ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Deleted is a flag, and ReasonDeleted, DateDeleted and UserDeleted further down hold its
        /// details.
        /// </summary>
        public bool Deleted { get; set; }
        public bool InArchive { get; set; }
        public int? RegionID { get; set; }
        public virtual Region Region { get; set; }
        public int? CountryID { get; set; }
        public virtual Country Country { get; set; }
        public int? ContractID { get; set; }
        public virtual Contract Contract { get; set; }
        public virtual ICollection<Currency> Currencies { get; set; } = new HashSet<Currency>();
        public virtual ICollection<Modification> Modifications { get; set; } = new HashSet<Modification>();
        public virtual ICollection<Warranty> Warranty { get; set; } = new HashSet<Warranty>();
        public virtual ICollection<ProjectContractingPointOfContact> ContractingPointsOfContact { get; set; } = new HashSet<ProjectContractingPointOfContact>();
        public virtual ICollection<ProjectTechnicalPointOfContact> TechnicalPointsOfContact { get; set; } = new HashSet<ProjectTechnicalPointOfContact>();
        public virtual ICollection<ProjectCompany> ProjectCompanies { get; set; } = new HashSet<ProjectCompany>();
        public virtual ICollection<ProjectEmployee> ProjectEmployees { get; set; } = new HashSet<ProjectEmployee>();
        /// <summary>
        /// WBSItems is an ObservableCollection rather than a HashSet, so adding or removing an item
        /// raises CollectionChanged for anything bound to it.
        /// </summary>
        public virtual ObservableCollection<WBSItem> WBSItems { get; set; } = new ObservableCollection<WBSItem>();
        public string ProjectNumber { get; set; }
        public string SolicitationNumber { get; set; }
        public string CostAccount { get; set; }
        public string Description { get; set; }
        public string Comments { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Street { get; set; }
        public string Zip { get; set; }
        public string Town { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public bool IsNew { get; set; }
        public bool IsJointVenture { get; set; }
        public double PercentComplete { get; set; }
        /// <summary>
        /// Amount and ModificationsAmount are stored values: TotalAmount adds them, while the
        /// Calculated amounts further down rebuild the modification part from the Modifications
        /// themselves.
        /// </summary>
        public decimal Amount { get; set; }
        public decimal ModificationsAmount { get; set; }
        public DateTime? AwardDate { get; set; }
        public DateTime? ContractualStartDate { get; set; }
        public DateTime? ContractualEndDate { get; set; }
        public DateTime? ActualStartDate { get; set; }
        public DateTime? ActualEndDate { get; set; }
        public DateTime? TotalEndDate { get; set; }
        public string ReasonDeleted { get; set; }
        public DateTime? DateDeleted { get; set; }
        public string UserDeleted { get; set; }
        /// <summary>Captions of the project's lists (WBS, locations, drawing options).</summary>
        public string WBSName { get; set; }
        public string LocationName { get; set; }
        public string DrawingKindsName { get; set; }
        public string DrawingTypesName { get; set; }
        public string DesignPhasesName { get; set; }
        public string DesignStatesName { get; set; }
        public string DrawingCustomAttributesName { get; set; }
        public int? StatusID { get; set; }
        public virtual ProjectStatus Status { get; set; }
        public int? ProjectManagerID { get; set; }
        public virtual Employee ProjectManager { get; set; }
        public virtual ICollection<ProjectAttachment> Attachments { get; set; } = new HashSet<ProjectAttachment>();
        public virtual ICollection<ProjectLetter> Letters { get; set; } = new HashSet<ProjectLetter>();
        public virtual ICollection<ReportTemplate> ReportTemplates { get; set; } = new HashSet<ReportTemplate>();
        public virtual ICollection<EmailList> EmailLists { get; set; } = new HashSet<EmailList>();
        public virtual ICollection<Machine> Machines { get; set; } = new HashSet<Machine>();
        public virtual ICollection<DailyReport> DailyReports { get; set; } = new HashSet<DailyReport>();
        public virtual ICollection<Deficiency> Deficiencies { get; set; } = new HashSet<Deficiency>();
        public virtual ICollection<Photo> Photos { get; set; } = new HashSet<Photo>();
        public virtual ICollection<Drawing> Drawings { get; set; } = new HashSet<Drawing>();
        public virtual ICollection<Designer> DrawingDesigners { get; set; } = new HashSet<Designer>();
        public virtual ICollection<DrawingCustomAttribute> DrawingCustomAttributes { get; set; } = new HashSet<DrawingCustomAttribute>();
        public virtual ICollection<DesignPhase> DesignPhases { get; set; } = new HashSet<DesignPhase>();
        public virtual ICollection<DesignState> DesignStates { get; set; } = new HashSet<DesignState>();
        public virtual ICollection<DrawingKind> DrawingKinds { get; set; } = new HashSet<DrawingKind>();
        public virtual ICollection<DrawingType> DrawingTypes { get; set; } = new HashSet<DrawingType>();
        public virtual ICollection<MeetingType> MeetingTypes { get; set; } = new HashSet<MeetingType>();
        public virtual ICollection<VisibleProject> VisibleProjects { get; set; } = new HashSet<VisibleProject>();
        public virtual ICollection<DeficiencyOccasion> DeficiencyOccasions { get; set; } = new HashSet<DeficiencyOccasion>();
        public virtual ICollection<QCList> QCLists { get; set; } = new HashSet<QCList>();
        public virtual ICollection<SendingItem> SendingItems { get; set; } = new HashSet<SendingItem>();
        /// <summary>The drawing number scheme, e.g. "#drawingkind#-#number3#".</summary>
        public string DrawingNumberDefinition { get; set; }

        /// <summary>
        /// Projects sort by name (ordinal, ignoring case), then by ID.
        /// </summary>
        public int CompareTo(Project other)
        {
            // A null other counts as smaller, so any project sorts after null.
            if (other == null)
                return 1;
            // Ordinal comparison ignoring case ignores culture, so "depot" and "Depot" tie and
            // fall back to ID, and "Ägir" sorts after "Zone"; a null Name sorts before any text.
            int result = string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
            // The ID tie-break gives projects with the same name a fixed order: two "Depot"
            // projects with IDs 7 and 12 compare as negative.
            return result != 0 ? result : ID.CompareTo(other.ID);
        }

        public override string ToString() => Name;
    }

    public partial class Region : IComparable<Region>
    {
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<Project> Projects { get; set; } = new HashSet<Project>();
        public virtual ICollection<Opportunity> Opportunities { get; set; } = new HashSet<Opportunity>();
        public virtual ICollection<Role> Roles { get; set; } = new HashSet<Role>();

        /// <summary>
        /// Name is a read-only alias of NameDE and is kept out of the mapping, so it has no column.
        /// </summary>
        [NotMapped]
        public string Name => NameDE;

        /// <summary>
        /// Regions sort by Order, then by name.
        /// </summary>
        public int CompareTo(Region other)
        {
            if (other == null)
                return 1;
            // Order decides first: Order 1 "Süd" comes before Order 2 "Nord"; only equal Orders
            // compare by name, ignoring case.
            int result = Order.CompareTo(other.Order);
            return result != 0 ? result : string.Compare(NameDE, other.NameDE, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString() => NameDE;
    }

    public partial class Country
    {
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<Project> Projects { get; set; } = new HashSet<Project>();
        public virtual ICollection<Company> Companies { get; set; } = new HashSet<Company>();
        public virtual ICollection<Employee> Employees { get; set; } = new HashSet<Employee>();
        public virtual ICollection<Opportunity> Opportunities { get; set; } = new HashSet<Opportunity>();

        /// <summary>
        /// Same alias as on Region: Name returns NameDE and is not mapped.
        /// </summary>
        [NotMapped]
        public string Name => NameDE;

        public override string ToString() => NameDE;
    }

    public partial class Currency
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public double Factor { get; set; }
    }

    public partial class Contract
    {
        public int ID { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// One contract can cover several projects, each pointing back through Project.ContractID.
        /// </summary>
        public virtual ICollection<Project> Projects { get; set; } = new HashSet<Project>();
    }

    public partial class Modification
    {
        public int ID { get; set; }
        public virtual Project Project { get; set; }
        public virtual ICollection<ModificationAttachment> Attachments { get; set; } = new HashSet<ModificationAttachment>();
    }

    public partial class ModificationAttachment : IFileAttachment
    {
        /// <summary>
        /// Stores a file's metadata, and its Modification has no foreign-key property, so the link
        /// is set through the navigation.
        /// </summary>
        public int ID { get; set; }
        public Guid? GUID { get; set; }
        public string FileName { get; set; }
        public DateTime? FileDate { get; set; }
        public int? FileSize { get; set; }
        public double? CRC { get; set; }
        public virtual Modification Modification { get; set; }
    }

    public partial class Warranty
    {
        public int ID { get; set; }
        public virtual Project Project { get; set; }
    }

    public partial class ProjectAttachment : IFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
        public string FileName { get; set; }
        public DateTime? FileDate { get; set; }
        public int? FileSize { get; set; }
        public double? CRC { get; set; }
        public string Description { get; set; }
        public virtual Project Project { get; set; }
    }

    public partial class ProjectCompany
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public virtual Project Project { get; set; }
        /// <summary>
        /// CompanyID is nullable, so a participant row may exist without a company.
        /// </summary>
        public int? CompanyID { get; set; }
        public virtual Company Company { get; set; }
        public bool Inactive { get; set; }
        public bool IsExecutingCompany { get; set; }
        /// <summary>
        /// Category has no foreign-key property, so it is set through the navigation only.
        /// </summary>
        public virtual CompanyCategory Category { get; set; }
        public virtual ICollection<Subcontract> Subcontracts { get; set; } = new HashSet<Subcontract>();
    }

    public partial class ProjectEmployee
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public virtual Project Project { get; set; }
        public int? EmployeeID { get; set; }
        public virtual Employee Employee { get; set; }
        public bool Inactive { get; set; }
    }

    public partial class ProjectContractingPointOfContact
    {
        /// <summary>
        /// Both point-of-contact types keep Project, Company and Employee as navigations without
        /// key properties.
        /// </summary>
        public int ID { get; set; }
        public string Description { get; set; }
        public virtual Project Project { get; set; }
        public virtual Company Company { get; set; }
        public virtual Employee Employee { get; set; }
    }

    public partial class ProjectTechnicalPointOfContact
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public virtual Project Project { get; set; }
        public virtual Company Company { get; set; }
        public virtual Employee Employee { get; set; }
    }

    public partial class WBSItem
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
        public int ProjectID { get; set; }
        public virtual Project Project { get; set; }
        /// <summary>
        /// A null ParentID marks a top-level item of the project's WBS tree.
        /// </summary>
        public int? ParentID { get; set; }
        public virtual WBSItem Parent { get; set; }
        /// <summary>
        /// Children is observable like Project.WBSItems, so bound tree views see added and removed
        /// children.
        /// </summary>
        public virtual ObservableCollection<WBSItem> Children { get; set; } = new ObservableCollection<WBSItem>();
        public virtual ICollection<Deficiency> Deficiencies { get; set; } = new HashSet<Deficiency>();
        public virtual ICollection<Drawing> Drawings { get; set; } = new HashSet<Drawing>();
        public virtual ICollection<Photo> Photos { get; set; } = new HashSet<Photo>();
        public virtual ICollection<QCItem> QCItems { get; set; } = new HashSet<QCItem>();
        public virtual ICollection<WorkItem> WorkItems { get; set; } = new HashSet<WorkItem>();

        /// <summary>A new item with this item's name, in no project and without children.</summary>
        public WBSItem Clone() => new WBSItem { Name = Name };

        public override string ToString() => Name;
    }

    internal class WBSItemConfiguration : EntityTypeConfiguration<WBSItem>
    {
        public WBSItemConfiguration()
        {
            // Makes Parent and Children the two ends of one optional self-relation keyed by
            // ParentID, so setting an item's Parent and adding it to the parent's Children
            // describe the same link.
            HasOptional(x => x.Parent).WithMany(x => x.Children).HasForeignKey(x => x.ParentID);
        }
    }

    /// <summary>
    /// An e-mail distribution list of a project, or a global one when ProjectID is null.
    /// </summary>
    public partial class EmailList
    {
        public int ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// A null ProjectID makes the list global instead of belonging to a project.
        /// </summary>
        public int? ProjectID { get; set; }
        public virtual Project Project { get; set; }
        public virtual ICollection<EmailListItem> Items { get; set; } = new HashSet<EmailListItem>();

        /// <summary>A new list with this list's name, in no project.</summary>
        public EmailList Clone() => new EmailList { Name = Name };

        public override string ToString() => Name;
    }

    /// <summary>
    /// An entry of an e-mail list, deleted with its list.
    /// </summary>
    public partial class EmailListItem
    {
        public int ID { get; set; }
        /// <summary>
        /// List has no foreign-key property; EmailListConfiguration makes it required.
        /// </summary>
        public virtual EmailList List { get; set; }
    }

    internal class EmailListConfiguration : EntityTypeConfiguration<EmailList>
    {
        public EmailListConfiguration()
        {
            // With cascade delete, removing a list in the database also removes its items, so they
            // never outlive it.
            HasMany(x => x.Items).WithRequired(x => x.List).WillCascadeOnDelete(true);
        }
    }

    public partial class ProjectStatus
    {
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<Project> Projects { get; set; } = new HashSet<Project>();

        [NotMapped]
        public string Name => NameDE;

        public override string ToString() => NameDE;
    }

    public partial class ContractStatus
    {
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<Subcontract> Subcontracts { get; set; } = new HashSet<Subcontract>();

        public override string ToString() => NameDE;
    }

    public partial class Subcontract
    {
        public int ID { get; set; }
        public virtual ContractStatus ContractStatus { get; set; }
        public virtual ProjectCompany ProjectCompany { get; set; }
    }

    /// <summary>
    /// A month of the project performance overview, with one Performance row per project.
    /// </summary>
    public partial class PerformanceMonth
    {
        public int ID { get; set; }
        /// <summary>
        /// Month is a full DateTime; nothing here fixes which day of the month it holds.
        /// </summary>
        public DateTime Month { get; set; }
        public virtual ICollection<Performance> Performance { get; set; } = new HashSet<Performance>();
    }

    /// <summary>
    /// The performance of a project in a month: a copy of the project's figures, the percentage complete and the
    /// performance reached by the end of the previous month (LastPerformance).
    /// </summary>
    public partial class Performance
    {
        public int ID { get; set; }
        public int MonthID { get; set; }
        public virtual PerformanceMonth Month { get; set; }
        /// <summary>
        /// ProjectID is nullable, and the project's figures are copied into the fields below, so a
        /// row keeps its values when the project changes.
        /// </summary>
        public int? ProjectID { get; set; }
        public string ProjectName { get; set; }
        public string ProjectNumber { get; set; }
        public string SolicitationNumber { get; set; }
        public string CostAccount { get; set; }
        public string Contract { get; set; }
        public string Region { get; set; }
        public string Status { get; set; }
        public string ProjectManager { get; set; }
        public int? ProjectManagerID { get; set; }
        public DateTime? AwardDate { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public decimal? ProjectAmount { get; set; }
        public decimal? ModificationsAmount { get; set; }
        public double PercentComplete { get; set; }
        /// <summary>
        /// LastPerformance null counts as zero. With ProjectAmount 100000, ModificationsAmount
        /// 20000 and PercentComplete 25, PerformanceAmount is 120000 × 25 / 100 = 30000, and with
        /// LastPerformance 18000 CurrentPerformance is 12000.
        /// </summary>
        public decimal? LastPerformance { get; set; }
        public string Comments { get; set; }
        public bool Verified { get; set; }

        /// <summary>The performance reached so far: the percentage complete of project and modifications amount.</summary>
        [NotMapped]
        public decimal PerformanceAmount => ((ProjectAmount ?? 0) + (ModificationsAmount ?? 0)) * (decimal)PercentComplete / 100;

        /// <summary>The performance of this month: what was reached since the previous month.</summary>
        [NotMapped]
        public decimal CurrentPerformance => PerformanceAmount - (LastPerformance ?? 0);
    }

    /// <summary>
    /// A machine of a project, or a global one when ProjectID is null.
    /// </summary>
    public partial class Machine
    {
        public int ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Machine has only ProjectID and no navigation; null means a global machine.
        /// </summary>
        public int? ProjectID { get; set; }

        /// <summary>A new machine with this machine's name, in no project.</summary>
        public Machine Clone() => new Machine { Name = Name };

        public override string ToString() => Name;
    }

    public partial class ProjectLetter
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public string Name { get; set; }
        public string Subject { get; set; }
        public string LetterStart { get; set; }
        public string LetterEnd { get; set; }

        /// <summary>A new letter with this letter's texts, in no project.</summary>
        public ProjectLetter Clone() => new ProjectLetter { Name = Name, Subject = Subject, LetterStart = LetterStart, LetterEnd = LetterEnd };

        public override string ToString() => Name;
    }

    public partial class WBSItem
    {
        /// <summary>The names from the top item of the tree down to this one.</summary>
        public string FullName => Parent == null ? Name : Parent.FullName + " / " + Name;
    }

    /// <summary>
    /// A project's images for its letters and reports.
    /// </summary>
    public partial class ReportTemplate
    {
        public int ID { get; set; }
        public int? ProjectID { get; set; }
        public virtual Project Project { get; set; }
        /// <summary>
        /// Clone assigns these same arrays, so the copy and the original share the image bytes
        /// until one property is given a new array.
        /// </summary>
        public byte[] AddressImage { get; set; }
        public byte[] LetterHeader { get; set; }
        public byte[] LetterFooter { get; set; }
        public byte[] ReportLogo { get; set; }

        /// <summary>A new template with this template's images, in no project.</summary>
        public ReportTemplate Clone() => new ReportTemplate { AddressImage = AddressImage, LetterHeader = LetterHeader, LetterFooter = LetterFooter, ReportLogo = ReportLogo };
    }

    public partial class Project
    {
        /// <summary>
        /// These three amounts are stored; the Calculated properties below derive their own values
        /// from Modifications instead.
        /// </summary>
        public decimal PositiveModificationsAmount { get; set; }
        public decimal NegativeModificationsAmount { get; set; }
        public decimal? RemainingAmount { get; set; }
        /// <summary>
        /// ClientID is nullable and links to a Company as the client.
        /// </summary>
        public int? ClientID { get; set; }
        public virtual Company Client { get; set; }

        /// <summary>The amount with the modifications.</summary>
        public decimal TotalAmount => Amount + ModificationsAmount;

        /// <summary>The calendar days granted by commissioned modifications.</summary>
        public int TimeExtension => Modifications.Where(x => x.IsCommissioned).Sum(x => x.TimeExtension ?? 0);

        /// <summary>The contractual performance time in calendar days with the time extension.</summary>
        public int? CurrentPerformanceTime => ContractualStartDate.HasValue && ContractualEndDate.HasValue
            ? (ContractualEndDate.Value - ContractualStartDate.Value).Days + 1 + TimeExtension : (int?)null;

        /// <summary>
        /// The performance time above counts both ends: 1 March to 31 March gives 30 + 1 = 31 days,
        /// and commissioned modifications with 10 and 5 days make it 46. Uncommissioned ones and
        /// null extensions add nothing, and without both contractual dates the result is null.
        /// </summary>
        public DateTime? WarrantyStart => Warranty.Min(x => x.StartDate);
        /// <summary>
        /// WarrantyStart and WarrantyEnd take the earliest start and the latest end over all
        /// warranties, skipping null dates, and are null when there are no warranties or no dates.
        /// </summary>
        public DateTime? WarrantyEnd => Warranty.Max(x => x.EndDate);

        /// <summary>Amounts from the modifications: commissioned ones count.</summary>
        public decimal CalculatedAmount => Amount;
        /// <summary>
        /// A null Amount is neither above nor below zero, so it counts on neither side.
        /// Commissioned +5000, −2000 and null, plus an uncommissioned +9000, give 5000 positive and
        /// −2000 negative.
        /// </summary>
        public decimal CalculatedPositiveModificationsAmount => Modifications.Where(x => x.IsCommissioned && x.Amount > 0).Sum(x => x.Amount ?? 0);
        public decimal CalculatedNegativeModificationsAmount => Modifications.Where(x => x.IsCommissioned && x.Amount < 0).Sum(x => x.Amount ?? 0);
        public decimal CalculatedModificationsAmount => CalculatedPositiveModificationsAmount + CalculatedNegativeModificationsAmount;
        /// <summary>
        /// With those modifications CalculatedTotalAmount is Amount + 3000, which can differ from
        /// TotalAmount because that one adds the stored ModificationsAmount.
        /// </summary>
        public decimal CalculatedTotalAmount => CalculatedAmount + CalculatedModificationsAmount;
    }

    public partial class Modification
    {
        public string Number { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Amount is signed and nullable, and its sign decides whether it counts as a positive or a
        /// negative modification.
        /// </summary>
        public decimal? Amount { get; set; }
        /// <summary>Calendar days.</summary>
        public int? TimeExtension { get; set; }
        /// <summary>Percent.</summary>
        public double? Probability { get; set; }
        public bool IsCommissioned { get; set; }
        public bool IsDisputable { get; set; }
        public DateTime? Identified { get; set; }
        public DateTime? Announced { get; set; }
        public DateTime? Submitted { get; set; }
        public DateTime? ModificationDate { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
    }

    public partial class Warranty
    {
        public string Description { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Years is stored beside StartDate and EndDate; nothing here derives one from the other.
        /// </summary>
        public double? Years { get; set; }
    }

    public partial class Contract
    {
        public string Description { get; set; }
        public DateTime? Date { get; set; }
        public bool IsFrameContract { get; set; }
    }

    public partial class ContractStatus
    {
        public string Name => NameDE;
    }

    public partial class Currency
    {
        public string Name { get; set; }
        public bool IsStandard { get; set; }
    }

    public partial class ProjectCompany
    {
        public decimal Amount { get; set; }
        public string Comments { get; set; }
        public int? Evaluation { get; set; }
        public string EvaluationComment { get; set; }
    }

    public partial class ProjectEmployee
    {
        public string Responsibility { get; set; }
        /// <summary>The project's main point of contact in the employee's company.</summary>
        public bool IsMainPOC { get; set; }
    }

    public partial class Subcontract
    {
        public string Description { get; set; }
        public decimal? Amount { get; set; }
        public DateTime? ContractDate { get; set; }
        public string Comments { get; set; }
    }

    public partial class Performance
    {
        /// <summary>
        /// LastPercentComplete is stored next to LastPerformance but is not used by the computed
        /// amounts.
        /// </summary>
        public double LastPercentComplete { get; set; }
        /// <summary>
        /// RemainingAmount is stored, not derived. TotalAmount below uses lifted addition, so it is
        /// null if either amount is null, unlike PerformanceAmount, which treats null as zero:
        /// ProjectAmount 100000 with ModificationsAmount null gives a TotalAmount of null.
        /// </summary>
        public decimal RemainingAmount { get; set; }

        /// <summary>The project's amount with its modifications.</summary>
        public decimal? TotalAmount => ProjectAmount + ModificationsAmount;
    }
}
