/*
 * Supplies FastReport data for project reports. RegisterData chooses registration steps from the
 * report's data type. PROJECT registers the current project, and ALL_PROJECTS_DETAILS also
 * registers its daily reports, deficiencies and meetings. COMPANY_DATA registers the project with
 * filtered company categories, and ALL_PROJECTS converts the whole project list with progress
 * reporting. Each step acts only on projects whose region the manager allows printing, loads
 * details through the manager, and converts entities to DTOs with DummyHelper.
 */
using TALDAREN.Controllers.Deficiencies;
using TALDAREN.Controllers.DailyReports;
using TALDAREN.Controllers.Meetings;
using TALDAREN.Controllers.Projects;
using TALDAREN.Controllers.Reports;
using TALDAREN.Controllers.Reports.DTO;
using TALDAREN.Model;
using TALDAREN.Model.Helpers;
using ES.WPF;
using FastReport;
using System.Collections.Generic;
using System.Linq;

namespace TALDAREN.Controllers.Projects
{
    using DTO = TALDAREN.Controllers.Reports.DTO;
    public class ProjectsReportController : ReportControllerBase
	{
        private readonly Model.Project currentProject;
		private readonly List<Model.Project> projects;
		private readonly ProjectsController manager;

		public ProjectsReportController(ProjectsController manager, Model.Project currentProject, List<Model.Project> projects, params TALDAREN.Controllers.Reports.IUserControlFilter[] filters) :
			base(filters)
		{
			this.manager = manager;
			this.currentProject = currentProject;
			this.projects = projects;
        }

        /// <summary>
        /// Leaves manager, currentProject and projects null; the single-project steps then register
        /// nothing because they check currentProject first.
        /// </summary>
        public ProjectsReportController()
            : base(null) { }

		/// <summary>
		/// A new array is built on every read.
		/// </summary>
		public override ReportDataType[] ReportTypes => new[] { ReportDataType.PROJECT, ReportDataType.ALL_PROJECTS_DETAILS, ReportDataType.COMPANY_DATA, ReportDataType.ALL_PROJECTS };

		public override bool ProjectLogoRequired(ReportDataType dataType)
		{
			return dataType == ReportDataType.PROJECT;
		}

		/// <summary>
		/// ALL_PROJECTS is the only data type that registers a list of projects.
		/// </summary>
		public override bool IsSingleItemDataType(ReportDataType dataType)
		{
			return dataType != ReportDataType.ALL_PROJECTS;
		}

		public override void RegisterData(TALDAREN.Model.Report report, FastReport.Report fastReport)
		{
			// These are separate ifs, so ALL_PROJECTS_DETAILS runs RegisterProject
			// (LoadProjectDetails) before RegisterProjectDetails (LoadAllProjectDetails).
			if (report.GetReportDataType() == ReportDataType.PROJECT || report.GetReportDataType() == ReportDataType.ALL_PROJECTS_DETAILS)
			{
                this.RegisterProject(report, fastReport);
			}

            if (report.GetReportDataType() == ReportDataType.ALL_PROJECTS_DETAILS)
            {
                this.RegisterProjectDetails(report, fastReport);
            }

			if (report.GetReportDataType() == ReportDataType.COMPANY_DATA)
			{
                this.RegisterProjectCompanies(report, fastReport);
			}

			if (report.GetReportDataType() == ReportDataType.ALL_PROJECTS)
			{
                this.RegisterProjects(report, fastReport);
			}
		}

        private void RegisterProject(TALDAREN.Model.Report report, FastReport.Report fastReport)
        {
            if (currentProject != null && manager.CanPrint(currentProject.Region))
            {
                this.manager.LoadProjectDetails(new List<Model.Project> { currentProject });
                RegisterItem<DTO.Project>(report, fastReport, DummyHelper.GetDummy(currentProject, report.CultureInfo, null, manager));
			}
        }

        private void RegisterProjectDetails(TALDAREN.Model.Report report, FastReport.Report fastReport)
        {
            if (currentProject != null && manager.CanPrint(currentProject.Region))
            {
                this.manager.LoadAllProjectDetails(new List<Model.Project> { currentProject });

                var dailyReports = new List<TALDAREN.Controllers.Reports.DTO.DailyReport>();
                // The controllers are scoped to this project and user and passed to DummyHelper
                // for conversion.
                var controller = new DailyReportsController(currentProject.ID, this.manager.UserName);
                var meetingController = new MeetingsController(currentProject.ID, this.manager.UserName);

                foreach (var dailyReport in currentProject.DailyReports)
                {
                    dailyReports.Add(DummyHelper.GetDummy(dailyReport, report.CultureInfo, controller));
                }

                RegisterItems<DTO.DailyReport>(report, fastReport, dailyReports);

                var deficiencies = new List<TALDAREN.Controllers.Reports.DTO.Deficiency>();
                var deficienciesController = new DeficienciesController(currentProject.ID, this.manager.UserName);

                foreach (var deficiency in currentProject.Deficiencies)
                {
                    deficiencies.Add(DummyHelper.GetDummy(deficiency, report.CultureInfo, deficienciesController));
                }

                RegisterItems<DTO.Deficiency>(report, fastReport, deficiencies);

                var meetings = new List<DTO.Meeting>();

                // One DTO per meeting across all meeting types, with the items of all its topics
                // merged into one list.
                foreach (var meetingType in currentProject.MeetingTypes)
                {
                    foreach (var meeting in meetingType.Meetings)
                    {
                        var meetingItems = new List<MeetingItemBase>();

                        foreach (var topic in meeting.Topics)
                        {
                            foreach (var item in topic.Items)
                            {
                                meetingItems.Add(item);
                            }
                        }

                        meetings.Add(DummyHelper.GetDummy(meeting, meetingItems, meetingController));
                    }
                }

                RegisterItems<DTO.Meeting>(report, fastReport, meetings);
            }
        }

        private void RegisterProjectCompanies(TALDAREN.Model.Report report, FastReport.Report fastReport)
        {
            if (currentProject != null && manager.CanPrint(currentProject.Region))
            {
                this.manager.LoadProjectDetails(new List<Model.Project> { currentProject });
                var categories = new List<CompanyCategory>();

                foreach (var item in manager.GetCompanyCategories())
                {
                    // With no filters every category is kept. Otherwise a category needs at least
                    // one filter registered for this module and data type that also passes it. An
                    // empty filter array therefore keeps none.
                    if (Filters == null || Filters.Any(x => (x.ModuleDataTypes.Any(y => y.Item1 == ModuleTypeHelper.GetModuleType(report) && y.Item2 == report.GetReportDataType())) && x.PassesFilter(item)))
                    {
                        categories.Add(item);
                    }
                }

                RegisterItem<DTO.Project>(report, fastReport, DummyHelper.GetDummy(currentProject, report.CultureInfo, categories, manager));
			}
        }

        private void RegisterProjects(TALDAREN.Model.Report report, FastReport.Report fastReport)
		{
			var projectReportClasses = new List<TALDAREN.Controllers.Reports.DTO.Project>();
			
            OnProgressStart();
			manager.LoadProjectDetails(projects);

			for (int i = 0; i < projects.Count; i++)
			{
				// Pumps UI messages at i = 0, 25, 50 and so on, keeping the window responsive
				// during long conversions.
				if (i % 25 == 0)
				{
					ApplicationHelper.DoEvents();
				}

				Model.Project project = projects[i];

				if (manager.CanPrint(project.Region))
				{
                    projectReportClasses.Add(DummyHelper.GetDummy(project, report.CultureInfo, null, manager));
                }

				// Reported before the next item: with 4 projects this gives 0, 25, 50, 75, and
				// OnProgressEnd closes the run. An empty list skips the loop, so there is no
				// division by zero.
				OnProgress(((double)i * 100) / (double)projects.Count);
			}

            OnProgressEnd();		
            // Only this list path passes Filters on to RegisterItems.
            RegisterItems<TALDAREN.Controllers.Reports.DTO.Project>(report, fastReport, projectReportClasses, Filters);
		}
	}
}
