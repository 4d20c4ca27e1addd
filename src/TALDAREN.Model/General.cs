/*
 * Application-wide settings, logos, the images of addresses and letters, and letter templates.
 */
using System;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<ApplicationSetting> ApplicationSettings { get; set; }
        public virtual DbSet<Logo> Logos { get; set; }
        public virtual DbSet<ApplicationTemplate> ApplicationTemplates { get; set; }
        public virtual DbSet<LetterTemplate> LetterTemplates { get; set; }
    }

    public partial class ApplicationSetting
    {
        public int ID { get; set; }
        public string Version { get; set; }
        public string CompanyName { get; set; }
        public string Code { get; set; }
        /// <summary>The licence as encrypted JSON.</summary>
        public string License { get; set; }
        /// <summary>
        /// Both dates are nullable, so a row can exist before any server connection or sync has
        /// been recorded.
        /// </summary>
        public DateTime? LastServerConnection { get; set; }
        public DateTime? LastSync { get; set; }
        /// <summary>The intranet's front page.</summary>
        public string FrontPageURL { get; set; }
    }

    public partial class Logo
    {
        public int ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// By default EF6 maps a byte array to varbinary(max) on SQL Server and loads it with the
        /// row, so querying Logos brings in every image's bytes unless the query projects other
        /// columns.
        /// </summary>
        public byte[] Data { get; set; }
        public bool IsStandard { get; set; }
    }

    /// <summary>
    /// The images printed on addresses and letters (PNG data).
    /// </summary>
    public partial class ApplicationTemplate
    {
        public int ID { get; set; }
        /// <summary>
        /// Each of the three images is loaded whenever a row is read, as with Logo.Data.
        /// </summary>
        public byte[] AddressImage { get; set; }
        public byte[] LetterHeader { get; set; }
        public byte[] LetterFooter { get; set; }
    }

    public partial class LetterTemplate
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Subject { get; set; }
        public string LetterStart { get; set; }
        public string LetterEnd { get; set; }

        /// <summary>
        /// Template lists display each template by Name, which returns null when no name is set.
        /// </summary>
        public override string ToString() => Name;
    }
}
