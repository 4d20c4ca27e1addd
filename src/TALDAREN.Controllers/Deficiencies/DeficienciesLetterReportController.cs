/*
 * Supplies FastReport with the data for a deficiency letter report: one causer company, its
 * deficiencies and one project letter, all given at construction. RegisterData acts only for the
 * Deficiencies data type. It turns the causer and the letter into one-element DTO lists through
 * DummyHelper and hands each list to the base class RegisterItems, causers first and letters
 * second.
 */
using System.Collections.Generic;
using TALDAREN.ResX;
using TALDAREN.Model;
using Report = TALDAREN.Model.Report;
using ProjectLetter = TALDAREN.Model.ProjectLetter;
using Deficiency = TALDAREN.Model.Deficiency;
using Company = TALDAREN.Model.Company;
using TALDAREN.Controllers.Reports;
using TALDAREN.Controllers.Reports.DTO;

namespace TALDAREN.Controllers.Deficiencies;

public class DeficienciesLetterReportController : ReportControllerBase
{
    private readonly List<Deficiency> deficiencies;
    private readonly Company causer;
    private readonly ProjectLetter letter;
    private readonly DeficienciesController manager;

    /// <summary>
    /// Null goes to the base as the filter set; the four fields are read only later, when
    /// RegisterData runs.
    /// </summary>
    public DeficienciesLetterReportController(DeficienciesController manager, List<Deficiency> deficiencies, Company causer, ProjectLetter letter)
        : base(null)
    {
        this.manager = manager;
        this.causer = causer;
        this.letter = letter;
        this.deficiencies = deficiencies;
    }

    /// <summary>
    /// Leaves every field null, so only the members that describe the report, such as ReportTypes
    /// and ProjectLogoRequired, work without them.
    /// </summary>
    public DeficienciesLetterReportController()
        : base(null) { }

    public override ReportDataType[] ReportTypes => new[] { ReportDataType.Deficiencies };

    public override bool ProjectLogoRequired(ReportDataType dataType) => true;

    public override void RegisterData(Report report, FastReport.Report fastReport)
    {
        // Any other data type registers nothing.
        if (report.GetReportDataType() == ReportDataType.Deficiencies)
        {
            RegisterCausers(report, fastReport);
            RegisterLetters(report, fastReport);
        }
    }

    private void RegisterCausers(Report report, FastReport.Report fastReport)
    {
        // The causer DTO is built from the causer, its deficiencies, the report culture and the
        // manager, so the report sees exactly one causer.
        List<DeficiencyCompany> dtoCausers = new()
        {
            DummyHelper.GetDummy(causer, deficiencies, report.CultureInfo, manager)
        };
        
        RegisterItems(report, fastReport, dtoCausers);
    }

    private void RegisterLetters(Report report, FastReport.Report fastReport)
    {
        List<Controllers.Reports.DTO.ProjectLetter> dtoProjectLetters = new()
        {
            DummyHelper.GetDummy(letter)
        };
        
        // Unlike the causer list, the letter list is registered with the base class Filters.
        RegisterItems(report, fastReport, dtoProjectLetters, Filters);
    }
}
