/*
 * The address book: companies and employees, their departments, certificates and attachments, and the lookup lists
 * (company categories, languages, certificate types) they use.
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
        /// <summary>
        /// These sets give the shared context its address book tables.
        /// </summary>
        public virtual DbSet<Company> Companies { get; set; }
        public virtual DbSet<CompanyAttachment> CompanyAttachments { get; set; }
        public virtual DbSet<CertificateAttachment> CertificateAttachments { get; set; }
        public virtual DbSet<Employee> Employees { get; set; }
        public virtual DbSet<EmployeeCertificateAttachment> EmployeeCertificateAttachments { get; set; }
        public virtual DbSet<Certificate> Certificates { get; set; }
        public virtual DbSet<CertificateType> CertificateTypes { get; set; }
        public virtual DbSet<CompanyCategory> CompanyCategories { get; set; }
        public virtual DbSet<Department> Departments { get; set; }
        public virtual DbSet<EmployeeCertificate> EmployeeCertificates { get; set; }
        public virtual DbSet<Language> Languages { get; set; }
    }

    public partial class Company
    {
        public int ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Deletion is recorded on the row itself as the flag plus the time, reason and user name
        /// next to it.
        /// </summary>
        public bool Deleted { get; set; }
        public DateTime? DateDeleted { get; set; }
        public string ReasonDeleted { get; set; }
        public string UserDeleted { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Street { get; set; }
        public string Zip { get; set; }
        public string Town { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Homepage { get; set; }
        public string Comment { get; set; }
        public string DUNS { get; set; }
        public string Fields { get; set; }
        public string TradeAssociation { get; set; }
        public string TradeAssociationNumber { get; set; }
        /// <summary>
        /// Category, Country and MainCompany have no foreign key property, so each is an
        /// independent association held in a column EF names itself.
        /// </summary>
        public virtual CompanyCategory Category { get; set; }
        public virtual Country Country { get; set; }
        public virtual Company MainCompany { get; set; }
        /// <summary>
        /// SubCompanies is the inverse of MainCompany, as CompanyConfiguration below declares.
        /// </summary>
        public virtual ICollection<Company> SubCompanies { get; set; } = new HashSet<Company>();
        public virtual ICollection<CompanyAttachment> Attachments { get; set; } = new HashSet<CompanyAttachment>();
        public virtual ICollection<Certificate> Certificates { get; set; } = new HashSet<Certificate>();
        public virtual ICollection<Department> Departments { get; set; } = new HashSet<Department>();
        public virtual ICollection<Employee> Employees { get; set; } = new HashSet<Employee>();
        public virtual ICollection<ProjectCompany> ProjectCompanies { get; set; } = new HashSet<ProjectCompany>();
        /// <summary>
        /// These collections are the inverse sides of the Company navigation on the opportunity and
        /// project point-of-contact types.
        /// </summary>
        public virtual ICollection<OpportunityContractingPointOfContact> ContractingPointOfContactOpportunity { get; set; } = new HashSet<OpportunityContractingPointOfContact>();
        public virtual ICollection<OpportunityTechnicalPointOfContact> TechnicalPointOfContactOpportunity { get; set; } = new HashSet<OpportunityTechnicalPointOfContact>();
        public virtual ICollection<ProjectContractingPointOfContact> ContractingPointOfContactProject { get; set; } = new HashSet<ProjectContractingPointOfContact>();
        public virtual ICollection<ProjectTechnicalPointOfContact> TechnicalPointOfContactProject { get; set; } = new HashSet<ProjectTechnicalPointOfContact>();
        /// <summary>
        /// These collections are the inverse sides of the company navigation on the daily report,
        /// deficiency, drawing and photo entities.
        /// </summary>
        public virtual ICollection<MachineOperation> DailyReportMachines { get; set; } = new HashSet<MachineOperation>();
        public virtual ICollection<MaterialDelivery> DailyReportMaterialDeliveries { get; set; } = new HashSet<MaterialDelivery>();
        public virtual ICollection<Worker> DailyReportWorkers { get; set; } = new HashSet<Worker>();
        public virtual ICollection<WorkItem> DailyReportWorkItems { get; set; } = new HashSet<WorkItem>();
        public virtual ICollection<DeficiencyCauser> Deficiencies { get; set; } = new HashSet<DeficiencyCauser>();
        public virtual ICollection<Designer> DrawingDesigners { get; set; } = new HashSet<Designer>();
        public virtual ICollection<PhotoResponsible> Photos { get; set; } = new HashSet<PhotoResponsible>();

        /// <summary>
        /// ToString returns Name, and the CompareTo in the second partial declaration of Company
        /// also sorts by it.
        /// </summary>
        public override string ToString() => Name;
    }

    /// <summary>
    /// This fluent configuration for Company is needed because the class has two navigations of its
    /// own type. It declares MainCompany and SubCompanies as the two ends of one self-relationship,
    /// so a sub-company's MainCompany is the company whose SubCompanies contains it.
    /// </summary>
    internal class CompanyConfiguration : EntityTypeConfiguration<Company>
    {
        public CompanyConfiguration()
        {
            // HasOptional lets MainCompany be null, which is the case for a company that is not a
            // sub-company.
            HasOptional(x => x.MainCompany).WithMany(x => x.SubCompanies);
        }
    }

    /// <summary>
    /// An employee; GUID is the file id of the employee's photo.
    /// </summary>
    public partial class Employee : IAttachment
    {
        public int ID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool Deleted { get; set; }
        /// <summary>
        /// CompanyID is the key behind Company and is nullable, so an employee may belong to no
        /// company.
        /// </summary>
        public int? CompanyID { get; set; }
        public virtual Company Company { get; set; }
        public Guid? GUID { get; set; }
        /// <summary>
        /// Inactive is a flag of its own, set apart from Deleted and its deletion details.
        /// </summary>
        public bool Inactive { get; set; }
        public DateTime? DateDeleted { get; set; }
        public string ReasonDeleted { get; set; }
        public string UserDeleted { get; set; }
        public string Salutation { get; set; }
        public string Title { get; set; }
        public string Position { get; set; }
        public DateTime? Birthday { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string PrivatePhone { get; set; }
        public string HomeStreet { get; set; }
        public string HomeZip { get; set; }
        public string HomeTown { get; set; }
        public string PersonnelNumber { get; set; }
        public string HealthInsurance { get; set; }
        public string HealthInsuranceNumber { get; set; }
        public string PassportNumber { get; set; }
        public DateTime? PassportValidUntil { get; set; }
        /// <summary>
        /// Each permit has an Unlimited flag next to its ValidUntil date.
        /// </summary>
        public bool NotEU { get; set; }
        public bool ResidencePermitUnlimited { get; set; }
        public DateTime? ResidencePermitValidUntil { get; set; }
        public bool WorkPermitUnlimited { get; set; }
        public DateTime? WorkPermitValidUntil { get; set; }
        /// <summary>
        /// Country, Language and Department have no foreign key properties, so they are independent
        /// associations.
        /// </summary>
        public virtual Country Country { get; set; }
        public virtual Language Language { get; set; }
        public virtual Department Department { get; set; }
        public virtual ICollection<EmployeeCertificate> Certificates { get; set; } = new HashSet<EmployeeCertificate>();
        public virtual ICollection<ProjectEmployee> ProjectEmployees { get; set; } = new HashSet<ProjectEmployee>();

        /// <summary>The display name: first name and last name.</summary>
        [NotMapped]
        public string Name => $"{FirstName} {LastName}".Trim();

        /// <summary>
        /// ToString returns the computed Name. For example, FirstName "Anna" with LastName null
        /// gives "Anna " trimmed to "Anna", and both null give an empty string.
        /// </summary>
        public override string ToString() => Name;
    }

    public partial class CompanyAttachment : IFileAttachment
    {
        /// <summary>
        /// Like the other attachment types here, it implements IFileAttachment, so
        /// Extensions.AddAttachmentData fills its file details, with FileSize in kilobytes.
        /// </summary>
        public int ID { get; set; }
        public virtual Company Company { get; set; }
        public Guid? GUID { get; set; }
        public string FileName { get; set; }
        public DateTime? FileDate { get; set; }
        public int? FileSize { get; set; }
        public double? CRC { get; set; }
    }

    public partial class CertificateAttachment : IFileAttachment
    {
        /// <summary>
        /// This attachment of a company certificate has the same columns as CompanyAttachment but a
        /// table of its own.
        /// </summary>
        public int ID { get; set; }
        public virtual Certificate Certificate { get; set; }
        public Guid? GUID { get; set; }
        public string FileName { get; set; }
        public DateTime? FileDate { get; set; }
        public int? FileSize { get; set; }
        public double? CRC { get; set; }
    }

    public partial class EmployeeCertificateAttachment : IFileAttachment
    {
        public int ID { get; set; }
        /// <summary>
        /// The navigation is named Certificate but points at an EmployeeCertificate; it is the
        /// inverse of EmployeeCertificate.Attachments.
        /// </summary>
        public virtual EmployeeCertificate Certificate { get; set; }
        public Guid? GUID { get; set; }
        public string FileName { get; set; }
        public DateTime? FileDate { get; set; }
        public int? FileSize { get; set; }
        public double? CRC { get; set; }
    }

    public partial class Department
    {
        /// <summary>
        /// A department belongs to a company, and Employees is the inverse of Employee.Department.
        /// </summary>
        public int ID { get; set; }
        public string Name { get; set; }
        public virtual Company Company { get; set; }
        public virtual ICollection<Employee> Employees { get; set; } = new HashSet<Employee>();

        public override string ToString() => Name;
    }

    public partial class Certificate
    {
        /// <summary>
        /// A company's certificate of a given type; its dates, description and IsValid are in the
        /// second partial declaration below.
        /// </summary>
        public int ID { get; set; }
        public virtual Company Company { get; set; }
        public virtual CertificateType CertificateType { get; set; }
        public virtual ICollection<CertificateAttachment> Attachments { get; set; } = new HashSet<CertificateAttachment>();
    }

    public partial class EmployeeCertificate
    {
        /// <summary>
        /// An employee's certificate; its Description, Issued and Unlimited columns are in the
        /// second partial declaration below.
        /// </summary>
        public int ID { get; set; }
        public string EducationKind { get; set; }
        public DateTime? ValidUntil { get; set; }
        public virtual Employee Employee { get; set; }
        public virtual ICollection<EmployeeCertificateAttachment> Attachments { get; set; } = new HashSet<EmployeeCertificateAttachment>();
    }

    public partial class CompanyCategory
    {
        /// <summary>
        /// Lookup with only a German name column; Companies is the inverse of Company.Category.
        /// </summary>
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<Company> Companies { get; set; } = new HashSet<Company>();
        public virtual ICollection<ProjectCompany> ProjectCompanies { get; set; } = new HashSet<ProjectCompany>();

        public override string ToString() => NameDE;
    }

    public partial class Language
    {
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<Employee> Employees { get; set; } = new HashSet<Employee>();

        public override string ToString() => NameDE;
    }

    public partial class CertificateType
    {
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<Certificate> Certificates { get; set; } = new HashSet<Certificate>();

        public override string ToString() => NameDE;
    }

    public partial class Company : IComparable<Company>
    {
        /// <summary>
        /// This second partial declaration adds IComparable, so sorting a list of companies orders
        /// them by name, ignoring case.
        /// </summary>
        public double? Evaluation { get; set; }
        public bool IsDebarred { get; set; }
        public bool IsFavored { get; set; }

        /// <summary>Companies sort by name.</summary>
        public int CompareTo(Company other) => string.Compare(Name, other?.Name, StringComparison.CurrentCultureIgnoreCase);
    }

    public partial class Certificate
    {
        /// <summary>
        /// IsValid reads Unlimited and ValidUntil. Unlimited is valid whatever the date; otherwise
        /// a null ValidUntil makes the lifted comparison false. A ValidUntil of today counts as
        /// valid, because it is compared with DateTime.Today at midnight.
        /// </summary>
        public string Description { get; set; }
        public bool IsSubmitted { get; set; }
        public DateTime? Issued { get; set; }
        public bool Unlimited { get; set; }
        public DateTime? ValidUntil { get; set; }

        /// <summary>Unlimited, or valid until today or later.</summary>
        public bool IsValid => Unlimited || ValidUntil >= DateTime.Today;
    }

    public partial class Employee : IComparable<Employee>
    {
        public string SpeedDial { get; set; }

        /// <summary>Employees sort by last and first name.</summary>
        public int CompareTo(Employee other)
        {
            // The comparison is culture-aware and ignores case. A null other gives a null last
            // name, which sorts before any string, so an employee whose LastName is set compares
            // greater.
            int result = string.Compare(LastName, other?.LastName, StringComparison.CurrentCultureIgnoreCase);
            // Equal last names fall through to the first name: "meyer, Anna" and "Meyer, Bernd"
            // tie on the last name when case is ignored, so Anna sorts first.
            return result != 0 ? result : string.Compare(FirstName, other?.FirstName, StringComparison.CurrentCultureIgnoreCase);
        }
    }

    public partial class EmployeeCertificate
    {
        /// <summary>
        /// The second partial declaration of EmployeeCertificate. ValidUntil is in the first
        /// declaration, and unlike Certificate this type has no IsValid.
        /// </summary>
        public string Description { get; set; }
        public DateTime? Issued { get; set; }
        public bool Unlimited { get; set; }
    }
}
