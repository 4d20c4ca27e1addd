/*
 * Projects with their regions, countries, participants, WBS items and e-mail lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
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
        public virtual DbSet<ProjectLetter> ProjectLetters { get; set; }
        public virtual DbSet<ReportTemplate> ReportTemplates { get; set; }
        public virtual DbSet<ContractStatus> ContractStatuses { get; set; }
    }

    public partial class Project : IComparable<Project>
    {
        public int ID { get; set; }
        public string Name { get; set; }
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
        public virtual ICollection<WBSItem> WBSItems { get; set; } = new HashSet<WBSItem>();
        /// <summary>The drawing number scheme, e.g. "#drawingkind#-#number3#".</summary>
        public string DrawingNumberDefinition { get; set; }

        /// <summary>
        /// Projects sort by name (ordinal, ignoring case), then by ID.
        /// </summary>
        public int CompareTo(Project other)
        {
            if (other == null)
                return 1;
            int result = string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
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
        /// Regions sort by Order, then by name.
        /// </summary>
        public int CompareTo(Region other)
        {
            if (other == null)
                return 1;
            int result = Order.CompareTo(other.Order);
            return result != 0 ? result : string.Compare(NameDE, other.NameDE, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString() => NameDE;
    }

    public partial class Country
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<Project> Projects { get; set; } = new HashSet<Project>();
        public virtual ICollection<Company> Companies { get; set; } = new HashSet<Company>();
        public virtual ICollection<Employee> Employees { get; set; } = new HashSet<Employee>();
        public virtual ICollection<Opportunity> Opportunities { get; set; } = new HashSet<Opportunity>();

        public override string ToString() => NameDE;
    }

    public partial class Currency
    {
        public int ID { get; set; }
    }

    public partial class Contract
    {
        public int ID { get; set; }
    }

    public partial class Modification
    {
        public int ID { get; set; }
    }

    public partial class ModificationAttachment : IFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
        public string FileName { get; set; }
        public DateTime? FileDate { get; set; }
        public int? FileSize { get; set; }
        public double? CRC { get; set; }
    }

    public partial class Warranty
    {
        public int ID { get; set; }
    }

    public partial class ProjectAttachment : IFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
        public string FileName { get; set; }
        public DateTime? FileDate { get; set; }
        public int? FileSize { get; set; }
        public double? CRC { get; set; }
    }

    public partial class ProjectCompany
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public virtual Project Project { get; set; }
        public int? CompanyID { get; set; }
        public virtual Company Company { get; set; }
        public bool Inactive { get; set; }
        public virtual CompanyCategory Category { get; set; }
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
        public int ID { get; set; }
        public virtual Company Company { get; set; }
    }

    public partial class ProjectTechnicalPointOfContact
    {
        public int ID { get; set; }
        public virtual Company Company { get; set; }
    }

    public partial class WBSItem
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
        public int ProjectID { get; set; }
        public int? ParentID { get; set; }
        public virtual WBSItem Parent { get; set; }
        public virtual ICollection<WBSItem> Children { get; set; } = new HashSet<WBSItem>();

        public override string ToString() => Name;
    }

    internal class WBSItemConfiguration : EntityTypeConfiguration<WBSItem>
    {
        public WBSItemConfiguration()
        {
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
        public int? ProjectID { get; set; }
        public virtual Project Project { get; set; }
        public virtual ICollection<EmailListItem> Items { get; set; } = new HashSet<EmailListItem>();

        public override string ToString() => Name;
    }

    public partial class EmailListItem
    {
        public int ID { get; set; }
        public virtual EmailList List { get; set; }
    }

    public partial class Project
    {
        public virtual ProjectStatus Status { get; set; }
        public virtual ICollection<ProjectAttachment> Attachments { get; set; } = new HashSet<ProjectAttachment>();
        public virtual ICollection<EmailList> EmailLists { get; set; } = new HashSet<EmailList>();
        public virtual ICollection<VisibleProject> VisibleProjects { get; set; } = new HashSet<VisibleProject>();
        public virtual ICollection<Machine> Machines { get; set; } = new HashSet<Machine>();
        public virtual ICollection<ProjectLetter> Letters { get; set; } = new HashSet<ProjectLetter>();
        public virtual ICollection<ReportTemplate> ReportTemplates { get; set; } = new HashSet<ReportTemplate>();
        public virtual ICollection<DailyReport> DailyReports { get; set; } = new HashSet<DailyReport>();
        public virtual ICollection<Deficiency> Deficiencies { get; set; } = new HashSet<Deficiency>();
        public virtual ICollection<DeficiencyOccasion> DeficiencyOccasions { get; set; } = new HashSet<DeficiencyOccasion>();
        public virtual ICollection<Photo> Photos { get; set; } = new HashSet<Photo>();
        public virtual ICollection<QCList> QCLists { get; set; } = new HashSet<QCList>();
        public virtual ICollection<Drawing> Drawings { get; set; } = new HashSet<Drawing>();
        public virtual ICollection<Designer> DrawingDesigners { get; set; } = new HashSet<Designer>();
        public virtual ICollection<DrawingCustomAttribute> DrawingCustomAttributes { get; set; } = new HashSet<DrawingCustomAttribute>();
        public virtual ICollection<DesignPhase> DesignPhases { get; set; } = new HashSet<DesignPhase>();
        public virtual ICollection<DesignState> DesignStates { get; set; } = new HashSet<DesignState>();
        public virtual ICollection<DrawingKind> DrawingKinds { get; set; } = new HashSet<DrawingKind>();
        public virtual ICollection<DrawingType> DrawingTypes { get; set; } = new HashSet<DrawingType>();
        public virtual ICollection<SendingItem> SendingItems { get; set; } = new HashSet<SendingItem>();
        public virtual ICollection<MeetingType> MeetingTypes { get; set; } = new HashSet<MeetingType>();
    }

    public partial class ProjectStatus
    {
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<Project> Projects { get; set; } = new HashSet<Project>();

        public override string ToString() => NameDE;
    }

    /// <summary>
    /// A machine of a project, or a global one when ProjectID is null.
    /// </summary>
    public partial class Machine
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int? ProjectID { get; set; }

        public override string ToString() => Name;
    }

    public partial class ReportTemplate
    {
        public int ID { get; set; }
        public int? ProjectID { get; set; }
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
    }

    /// <summary>
    /// A letter template of a project (subject, opening and closing text).
    /// </summary>
    public partial class ProjectLetter
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public string Name { get; set; }
        public string Subject { get; set; }
        public string LetterStart { get; set; }
        public string LetterEnd { get; set; }

        public override string ToString() => Name;
    }

    public partial class WBSItem
    {
        /// <summary>The names from the top item of the tree down to this one.</summary>
        public string FullName => Parent == null ? Name : Parent.FullName + " / " + Name;
    }
}
