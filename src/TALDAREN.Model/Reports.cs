/*
 * Report definitions by module, with their translated texts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Globalization;
using System.Linq;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<Report> Reports { get; set; }
    }

    public partial class Report
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public virtual Module Module { get; set; }
        public virtual ICollection<ReportTranslation> Translations { get; set; } = new HashSet<ReportTranslation>();

        public override string ToString() => Name;
    }

    public partial class ReportTranslation
    {
        public int ID { get; set; }
    }

    public partial class TALDARENContext : IReportsContext
    {
        public virtual DbSet<ReportTranslation> ReportTranslations { get; set; }

        /// <summary>Hands a tracked entity on to UpdateEntityBeforeSaving under the name of the user signed in to the system.</summary>
        public void UpdateEntityBeforeSaving(object entity)
        {
            UpdateEntityBeforeSaving(Entry(entity), Environment.UserName);
        }
    }

    /// <summary>
    /// What the report import and export need from a context.
    /// </summary>
    public interface IReportsContext
    {
        DbSet<Report> Reports { get; }
        DbSet<Module> Modules { get; }
        DbSet<ReportTranslation> ReportTranslations { get; }

        void UpdateEntityBeforeSaving(object entity);

        int SaveChanges();
    }

    /// <summary>
    /// A FastReport template (.frx XML in Data) of a module, for one kind of data (ReportDataType, by name).
    /// </summary>
    public partial class Report
    {
        public string Description { get; set; }
        /// <summary>The .frx template as XML text.</summary>
        public string Data { get; set; }
        /// <summary>The name of a ReportDataType value.</summary>
        public string ReportDataType { get; set; }
        public int? ModuleID { get; set; }
        /// <summary>Shown only to users with the right CanSeeInternalReports.</summary>
        public bool Internal { get; set; }
        /// <summary>Imported with the program; changed only by an administrator.</summary>
        public bool Locked { get; set; }
        /// <summary>Identifies the report across databases (export and import).</summary>
        public Guid? GUID { get; set; }
        public int Order { get; set; }
        /// <summary>The two-letter ISO language of the template's own texts.</summary>
        public string Language { get; set; }
        public DateTime CreatedOn { get; set; } = DateTime.Now;
        public string CreatedBy { get; set; }

        /// <summary>The culture of Language, or the current culture when Language names none.</summary>
        [NotMapped]
        public CultureInfo CultureInfo
        {
            get
            {
                var culture = string.IsNullOrWhiteSpace(Language) ? null : CultureInfo.GetCultures(CultureTypes.NeutralCultures)
                    .FirstOrDefault(x => x.TwoLetterISOLanguageName == Language);
                return culture ?? CultureInfo.CurrentCulture;
            }
        }
    }

    /// <summary>
    /// The translated text of one text object (by its name) of a report.
    /// </summary>
    public partial class ReportTranslation
    {
        public int ReportID { get; set; }
        public virtual Report Report { get; set; }
        /// <summary>The two-letter ISO language.</summary>
        public string Language { get; set; }
        /// <summary>The name of the report's text object.</summary>
        public string Name { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// The kinds of data a module's report is made for (stored by name in Report.ReportDataType; also the folder names of
    /// an exported report tree).
    /// </summary>
    public enum ReportDataType
    {
        Standard,
        SingleItem,
        SingleItemCompanyFilter,
        SingleItemWithEmployeePhotos,
        StandardCompanies,
        StandardLetter,
        ProjectData,
        Employee,
        Matrix,
        DeliverySlips,
        ConcreteTests,
        ConcreteCuring,
        Single,
        SerialLetter,
        All,
        Company,
        DIN_L_1502_Company_with_HRM,
        Overview,
        OpportunityOverview,
        OpportunityDaysOverview,
        ConcreteVerificationReport,
        ConcreteVerificationReportsCollection,
        DeliverySlipVerificationReportsCollection,
        ConcreteTestVerificationReportsCollections,
        List,
        Companies,
        Deficiency,
        FailedDeficiencies,
        AllCausers,
        AllFailedCausers,
        Deficiencies,
        Collection,
        Item,
        Meeting,
        Todo,
        Letters,
        Element,
        PerReport,
        PerformanceData,
        PROJECT,
        ALL_PROJECTS_DETAILS,
        COMPANY_DATA,
        ALL_PROJECTS,
        single,
        qclist,
        matrix,
        IMAGE,
        EXCEL_TABLE,
    }

    /// <summary>
    /// The header of an exported report (the .xml beside its .frx).
    /// </summary>
    public class ReportDefinition
    {
        public string GUID { get; set; }
        public string Module { get; set; }
        public string DataType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string FileName { get; set; }
        public int Order { get; set; }
        public List<TranslationItem> Translations { get; set; } = new List<TranslationItem>();
    }

    /// <summary>
    /// One translated text of an exported report.
    /// </summary>
    public class TranslationItem
    {
        public string Key { get; set; }
        public string Language { get; set; }
        public string Value { get; set; }
    }
}

namespace TALDAREN.Model.Helpers
{
    public static class ModuleTypeHelper
    {
        /// <summary>The module type of a report's module (Module.Name is a ModuleType's name).</summary>
        public static ModuleType GetModuleType(Report report)
        {
            return GetModuleType(report.Module);
        }

        public static ModuleType GetModuleType(Module module)
        {
            return GetModuleType(module.Name);
        }

        public static ModuleType GetModuleType(string moduleName)
        {
            return (ModuleType)Enum.Parse(typeof(ModuleType), moduleName);
        }

        public static string GetName(ModuleType moduleType)
        {
            return moduleType.ToString();
        }
    }
}

namespace TALDAREN.Model.Helpers
{
    public static class RightsHelper
    {
        /// <summary>The right's name, its words apart ("EditReports" gives "Edit reports").</summary>
        public static string GetDescription(Rights right)
        {
            var name = System.Text.RegularExpressions.Regex.Replace(right.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
            return name.Substring(0, 1) + name.Substring(1).ToLowerInvariant();
        }
    }
}
