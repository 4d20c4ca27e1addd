/*
 * Supplies daily-report data to FastReport reports. RegisterData reads the report's data type and
 * sends it to one of three private methods. Each of these builds DTO objects through DummyHelper
 * and passes them, with the filters, to the base class's RegisterItem or RegisterItems. The list
 * path and the company path follow the same pattern: start progress, walk the source list while
 * pumping UI messages every 25 items and reporting a percentage, end progress, then register. All
 * three paths depend on the manager, current report and list given to the full constructor; the
 * parameterless constructor leaves them null.
 */
using System.Collections.Generic;
using System.Linq;

using TALDAREN.Controllers.Reports;
using TALDAREN.Controllers.Reports.DTO;
using TALDAREN.Model;

using ES.WPF;

using DailyReport = TALDAREN.Model.DailyReport;
using Dummy = TALDAREN.Controllers.Reports.DTO;

namespace TALDAREN.Controllers.DailyReports;

public class DailyReportsReportController : ReportControllerBase
{
    #region Constructors(2)

    /// <summary>
    /// Initializes a new instance of the <see cref="DailyReportsReportController"/> class.
    /// </summary>
    public DailyReportsReportController(DailyReportsController manager, DailyReport currentDailyReport, List<DailyReport> dailyReports, params IUserControlFilter[] filters)
        : base(filters)
    {
        // The manager loads report details, provides ProjectID and the company list, and is passed
        // to DummyHelper when each report DTO is built.
        this.manager = manager;
        this.currentDailyReport = currentDailyReport;
        this.dailyReports = dailyReports;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DailyReportsReportController"/> class.
    /// Designer
    /// </summary>
    public DailyReportsReportController()
        : base(null)
    {
    }

    #endregion Constructors

    #region Fields(3)

    /// <summary>
    /// Used only when the report's data type is Single.
    /// </summary>
    private readonly DailyReport currentDailyReport;

    /// <summary>
    /// Shared by the List and Companies paths; in the Companies path every company receives its own
    /// new list holding these same DailyReport objects.
    /// </summary>
    private readonly List<DailyReport> dailyReports;

    private readonly DailyReportsController manager;

    #endregion Fields

    #region Properties(1)

    /// <summary>
    /// Gets a value indicating what type of data is supported.
    /// </summary>
    /// <value>The type of the data.</value>
    public override ReportDataType[] ReportTypes
    {
        get
        {
            // These three types match the three branches in RegisterData.
            return new[] { ReportDataType.List, ReportDataType.Single, ReportDataType.Companies };
        }
    }

    #endregion Properties

    #region Methods(5)

    // Public Methods (2) 

    /// <summary>
    /// Projects the logo required.
    /// </summary>
    /// <param name="dataType">Type of the data.</param>
    public override bool ProjectLogoRequired(ReportDataType dataType)
    {
        // A project logo is requested for every data type.
        return true;
    }

    /// <summary>
    /// Registers the data.
    /// </summary>
    public override void RegisterData(Report report, FastReport.Report fastReport)
    {
        // The data type is read again for each check; a type other than these three registers
        // nothing.
        if (report.GetReportDataType() == ReportDataType.Single)
        {
            RegisterDailyReport(report, fastReport);
        }

        if (report.GetReportDataType() == ReportDataType.List)
        {
            RegisterDailyReports(report, fastReport);
        }

        if (report.GetReportDataType() == ReportDataType.Companies)
        {
            RegisterCompanies(report, fastReport);
        }

       
    }

    // Private Methods (3) 

    private void RegisterCompanies(Report report, FastReport.Report fastReport)
    {
        var companies = new List<DailyReportCompany>();
            
        OnProgressStart();
        // The companies come from the manager's current project, not from the daily reports given
        // to the constructor.
        var reportCompanies = manager.GetCompanies(manager.ProjectID);
        for (var i=0; i< reportCompanies.Count;i++)
        {
            // Messages are pumped at items 0, 25, 50 and so on, so long lists do not freeze the
            // UI.
            if (i % 25 == 0)
                ApplicationHelper.DoEvents();

            var c = reportCompanies[i];
            companies.Add(DummyHelper.GetDummy(c, new List<DailyReport>(dailyReports)));

            // Progress is taken before the item is counted: with 4 companies it reports 0, 25, 50
            // and 75, and OnProgressEnd closes the run.
            OnProgress(i * 100.0 / reportCompanies.Count);
        }

        OnProgressEnd();


        RegisterItems(report, fastReport, companies, Filters);
    }

    private void RegisterDailyReport(Report report, FastReport.Report fastReport)
    {
        
        // Details are loaded only for a non-null report; the DTO is built either way.
        if( currentDailyReport != null)
        {
            // load the complete result
            manager.LoadDailyReportDetails(new List<DailyReport> { currentDailyReport });
        }
        
        RegisterItem(report, fastReport, DummyHelper.GetDummy(currentDailyReport, report.CultureInfo, manager));
    }

    private void RegisterDailyReports(Report report, FastReport.Report fastReport)
    {
        var reports = new List<Dummy.DailyReport>();

        OnProgressStart();

        // Details for the whole list are loaded in one call before the loop, so every DTO below is
        // built from loaded data.
        manager.LoadDailyReportDetails(dailyReports); 

        for (var i = 0; i < dailyReports.Count; i++)
        {
            if (i % 25 == 0)
                ApplicationHelper.DoEvents();

            var d = dailyReports[i];
            reports.Add(DummyHelper.GetDummy(d, report.CultureInfo, manager));

            OnProgress(i * 100.0 / dailyReports.Count);
        }

        OnProgressEnd();
        // Filters comes from the base class and holds the filters passed to the constructor.
        RegisterItems(report, fastReport, reports, Filters);
    }

    #endregion Methods
}
