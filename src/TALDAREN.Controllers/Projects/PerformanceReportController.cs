/*
 * Feeds performance data into a FastReport report. The controller is built with a month and its
 * performance records, and it declares the two report data types it serves. When asked to register
 * data for a report of either type, it wraps the month and performances through
 * DummyHelper.GetDummy and hands the result to the base RegisterItem. A project logo is requested
 * only for the PerformanceData type.
 */
using TALDAREN.Controllers.Reports;
using TALDAREN.Controllers.Reports.DTO;
using TALDAREN.Model;
using FastReport;
using System.Collections.Generic;
using Performance = TALDAREN.Model.Performance;

namespace TALDAREN.Controllers.Projects
{
    public class PerformanceReportController : ReportControllerBase
    {
        private readonly TALDAREN.Model.PerformanceMonth currentMonth;
        private readonly List<Performance> performances;
        private readonly ProjectsController manager;

        public override bool ProjectLogoRequired(ReportDataType dataType)
        {
            return dataType == ReportDataType.PerformanceData;
        }

        /// <summary>
        /// The filters go to the base class. The month and performances are stored as given and
        /// read later when data is registered.
        /// </summary>
        public PerformanceReportController(ProjectsController manager, TALDAREN.Model.PerformanceMonth currentMonth, List<Performance> performances, params IUserControlFilter[] filters) : base(filters)
        {
            this.manager = manager;
            this.currentMonth = currentMonth;
            this.performances = performances;
        }

        /// <summary>
        /// All three fields stay null with this constructor, so the month and performance list that
        /// RegisterData passes on would be null.
        /// </summary>
        public PerformanceReportController() : base(null) { }

        public override ReportDataType[] ReportTypes
        {
            get
            {
                return new ReportDataType[]
                {
                    ReportDataType.PerReport,
                    ReportDataType.PerformanceData
                };
            }
        }

        public override void RegisterData(TALDAREN.Model.Report report, FastReport.Report fastReport)
        {
            // Reports of any other data type get nothing registered, and the call returns
            // silently.
            if (ReportsHelper.GetReportDataType(report) == ReportDataType.PerformanceData || ReportsHelper.GetReportDataType(report) == ReportDataType.PerReport)
            {
                registerMonth(report, fastReport);
            }
        }

        private void registerMonth(TALDAREN.Model.Report report, FastReport.Report fastReport)
        {
            // The month and the whole performance list are registered as one item, so the report
            // template reads both from a single data source.
            RegisterItem(report, fastReport, DummyHelper.GetDummy(currentMonth, performances));
        }
    }
}
