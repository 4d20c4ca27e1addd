/*
 * The address book: companies and employees, and their attachments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<Company> Companies { get; set; }
        public virtual DbSet<CompanyAttachment> CompanyAttachments { get; set; }
        public virtual DbSet<CertificateAttachment> CertificateAttachments { get; set; }
        public virtual DbSet<Employee> Employees { get; set; }
        public virtual DbSet<EmployeeCertificateAttachment> EmployeeCertificateAttachments { get; set; }
        public virtual DbSet<CompanyCategory> CompanyCategories { get; set; }
    }

    public partial class Company
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool Deleted { get; set; }
        public virtual CompanyCategory Category { get; set; }
        public virtual ICollection<ProjectCompany> ProjectCompanies { get; set; } = new HashSet<ProjectCompany>();

        public override string ToString() => Name;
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
        public int? CompanyID { get; set; }
        public virtual Company Company { get; set; }
        public Guid? GUID { get; set; }
        public bool Inactive { get; set; }
        public string Email { get; set; }

        /// <summary>The display name: first name and last name.</summary>
        [NotMapped]
        public string Name => $"{FirstName} {LastName}".Trim();

        public override string ToString() => Name;
    }

    public partial class CompanyAttachment : IFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
        public string FileName { get; set; }
        public DateTime? FileDate { get; set; }
        public int? FileSize { get; set; }
        public double? CRC { get; set; }
    }

    public partial class CertificateAttachment : IFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
        public string FileName { get; set; }
        public DateTime? FileDate { get; set; }
        public int? FileSize { get; set; }
        public double? CRC { get; set; }
    }

    public partial class EmployeeCertificateAttachment : IFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
        public string FileName { get; set; }
        public DateTime? FileDate { get; set; }
        public int? FileSize { get; set; }
        public double? CRC { get; set; }
    }

    public partial class CompanyCategory
    {
        public int ID { get; set; }
        public int Order { get; set; }
    }
}
