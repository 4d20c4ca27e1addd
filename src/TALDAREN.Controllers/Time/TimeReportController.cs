/*
 * Supplies data for time reports to FastReport by converting model rows to DTOs with DummyHelper
 * and passing them to RegisterItems from ReportControllerBase. Standard reports print the days
 * given to the constructor. ProjectData reports print performances: every employee's when the user
 * has the admin time right, otherwise only the current user's.
 */
using System.Collections.Generic;
using TALDAREN.Controllers.Reports;
using TALDAREN.Controllers.Reports.DTO;
using TALDAREN.Model;
using FastReport;

namespace TALDAREN.Controllers.Time
{
    public class TimeReportController : ReportControllerBase
    {
		private readonly List<Model.TimeDay> days;
		private readonly TimeController manager;

		public TimeReportController(TimeController manager, List<Model.TimeDay> days, params IUserControlFilter[] filters)
			: base(filters)
		{
			this.manager = manager;
			this.days = days;
		}

		/// <summary>
		/// Leaves days and manager unset, so RegisterData needs an instance made with the other
		/// constructor.
		/// </summary>
		public TimeReportController()
			: base(null)
		{ }

		public override ReportDataType[] ReportTypes
		{
			// The two data types this controller can fill; RegisterData registers nothing for any
			// other type.
			get { return new ReportDataType[] { ReportDataType.Standard, ReportDataType.ProjectData }; }
		}

        public override void RegisterData(Model.Report report, FastReport.Report fastReport)
        {
            if (report.GetReportDataType() == ReportDataType.Standard)
            {
                RegisterDays(report, fastReport);
            }

            if (report.GetReportDataType() == ReportDataType.ProjectData)
            {
                RegisterProjectData(report, fastReport);
            }
        }

        private void RegisterDays(Model.Report report, FastReport.Report fastReport)
        {
            List<Reports.DTO.TimeDay> list = new List<Reports.DTO.TimeDay>();
            // Days are used as passed in and not reloaded, so the report shows their current
            // in-memory values.
            foreach (var item in this.days)
			{
                list.Add(DummyHelper.GetDummy(item));
            }

			RegisterItems(report, fastReport, list);
		}

        private void RegisterProjectData(Model.Report report, FastReport.Report fastReport)
        {
            List<Reports.DTO.TimePerformance> list = new List<Reports.DTO.TimePerformance>();
            if (manager.CanEditAsAdmin())
            {
                foreach (var item in manager.GetAllPerformances())
                {
                    list.Add(DummyHelper.GetDummy(item));
                }
            }
            else
            {
                foreach (var item in manager.GetPerformances())
                {
                    list.Add(DummyHelper.GetDummy(item));
                }
            }

            RegisterItems(report, fastReport, list);
        }
    }
}
