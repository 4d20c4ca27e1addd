/*
 * Seeds one project with data for every module's report, then renders a PDF for each case through
 * ReportsController and looks in its text for the lines the case expects. A case holds a factory
 * for the module's report controller, the module, the report data type and the expected line
 * prefixes, most of them in the form "Name (n rows)" for a registered data source. Each factory is
 * called only inside the loop, so every report controller is built just before its report. Two
 * DummyHelper conversions are checked after the reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALDAREN.Controllers;
using TALDAREN.Controllers.Acquisition;
using TALDAREN.Controllers.Addresses;
using TALDAREN.Controllers.ConcreteReports;
using TALDAREN.Controllers.DailyReports;
using TALDAREN.Controllers.Deficiencies;
using TALDAREN.Controllers.Drawings;
using TALDAREN.Controllers.Links;
using TALDAREN.Controllers.Meetings;
using TALDAREN.Controllers.Projects;
using TALDAREN.Controllers.QC;
using TALDAREN.Controllers.Reports;
using TALDAREN.Controllers.Time;
using TALDAREN.Controllers.Todo;
using TALDAREN.Controllers.Users;
using TALDAREN.Model;
using Xunit;
using DummyHelper = TALDAREN.Controllers.Reports.DTO.DummyHelper;

namespace TALDAREN.Tests.TALDARENControllers
{
    [Collection("Core")]
    public class ModuleReportsTests
    {
        private readonly CoreDatabase db;

        public ModuleReportsTests(CoreDatabase db) => this.db = db;

        /// <summary>For one report only (module and data type): lets through the items not described as "Hidden".</summary>
        private class NameFilter : IUserControlFilter
        {
            /// <summary>
            /// Reads Description by reflection from whatever type T the report passes, and lets
            /// through all items whose Description is not "Hidden".
            /// </summary>
            public bool PassesFilter<T>(T item) => (string)typeof(T).GetProperty("Description").GetValue(item, null) != "Hidden";

            /// <summary>
            /// The filter applies only to the Links report of data type All.
            /// </summary>
            public IEnumerable<Tuple<ModuleType, ReportDataType>> ModuleDataTypes => new[] { Tuple.Create(ModuleType.Links, ReportDataType.All) };
        }

        /// <summary>
        /// A report of each module's report controller as PDF through ReportsController.GetReportAsPDF: the controller
        /// registers its data under the DTO names (rows after its filters), with the project's letterhead where the report
        /// needs one (ReportTemplate, the program's version) and else the application settings with the logo.
        /// </summary>
        [Fact]
        public void EachModuleReportAsPdf_WithItsData()
        {
            int projectID;
            var logo = new Logo { Data = new byte[] { 1, 2, 3 } };
            using (var context = db.NewContext())
            {
                // The shared database may already hold settings from other tests, so one is added
                // only when there are none.
                if (!context.ApplicationSettings.Any())
                    context.ApplicationSettings.Add(new ApplicationSetting { CompanyName = "Builder Ltd." });
                var project = context.Projects.Add(new Project { Name = "Reported" });
                var acme = context.Companies.Add(new Company { Name = "Acme (reports)" });
                project.ProjectCompanies.Add(new ProjectCompany { Company = acme, Responsibility = "Shell" });
                // a position on the project not yet filled by an employee
                project.ProjectEmployees.Add(new ProjectEmployee { Responsibility = "Surveyor" });
                // The letterhead drawn on by the reports that need a ReportTemplate.
                project.ReportTemplates.Add(new ReportTemplate { ReportLogo = new byte[] { 4 } });
                project.Letters.Add(new ProjectLetter { Name = "Reminder" });
                // Of these two links NameFilter drops Hidden, so the Links report expects a single
                // Link row.
                context.Links.Add(new Link { Description = "Prices", URL = "http://reports.example/prices", Date = DateTime.Today });
                context.Links.Add(new Link { Description = "Hidden", URL = "http://reports.example/hidden", Date = DateTime.Today });
                // Saved here so project.ID is known to the rows below that take a ProjectID.
                context.SaveChanges();
                projectID = project.ID;
                // drawn by a designer without a company, and sent
                var drawing = context.Drawings.Add(new Drawing { ProjectID = projectID, Number = "A-100", Description = "Ground floor", Designer = new Designer { ProjectID = projectID, Symbol = "D" } });
                var drawingVersion = new DrawingVersion { Index = "a", Name = "A-100a" };
                drawing.Versions.Add(drawingVersion);
                // The outgoing sending item sends one copy of the drawing's version A-100a.
                context.SendingItems.Add(new OutgoingSendingItem { ProjectID = projectID, SendingNumber = "T-1" }).SendingDrawings.Add(new SendingDrawing { Drawing = drawingVersion, Amount = 1 });
                var type = context.MeetingTypes.Add(new MeetingType { Project = project, Name = "Site meeting" });
                var meeting = new Meeting { Headline = "Kick-off", Date = new DateTime(2024, 4, 2) };
                type.Meetings.Add(meeting);
                meeting.Topics.Add(new Topic { Name = "Works", Sort = 1 });
                var day = context.DailyReports.Add(new DailyReport { ProjectID = projectID, Day = new DateTime(2024, 4, 3), Weather = "Sunny" });
                // One foreman and four workers give the TotalWorkers of 5 expected of the daily
                // report.
                day.Workers.Add(new Worker { Company = acme, Foremen = 1, Workers = 4 });
                var deficiency = context.Deficiencies.Add(new Deficiency { ProjectID = projectID, Number = 1, Description = "Crack" });
                deficiency.Causers.Add(new DeficiencyCauser { Company = acme });
                // The to-do item's creator is the admin user's employee.
                context.TodoItems.Add(new TodoItem { Description = "Order steel (reports)", CreatorID = context.Users.Single(x => x.UserName == "admin").EmployeeID });
                context.Opportunities.Add(new Opportunity { Name = "Bridge (reports)" });
                // ChlorideClass is the value the DummyHelper check at the end expects.
                var concrete = context.Concretes.Add(new Concrete { Company = acme, Number = "C-1", StrengthClass = "C30/37", CementKind = "CEM I", ChlorideClass = "Cl 0,40" });
                context.ConcretePlacements.Add(new ConcretePlacement { ProjectID = projectID, PlacementDate = DateTime.Today, Concrete = concrete, Quantity = 12 });
                context.QCLists.Add(new QCList { ProjectID = projectID, Name = "Walls" });
                context.SaveChanges();
            }

            var version = Globals.ApplicationVersion.ToString(3);
            // Item1 makes the report controller, Item2 and Item3 are the module and data type the
            // report is registered under, and Item4 holds the text each PDF must start a line
            // with.
            var cases = new List<Tuple<Func<ReportControllerBase>, ModuleType, ReportDataType, string[]>>();
            void Case(Func<ReportControllerBase> controller, ModuleType module, ReportDataType type, params string[] sources) =>
                cases.Add(Tuple.Create(controller, module, type, sources));
            // Only the links with this test's URLs are passed, taken from a second
            // LinksController, so links from other tests do not change the row count.
            Case(() => new LinksReportController(new LinksController(db.Manager, "admin"), null,
                    new LinksController(db.Manager, "admin").GetLinks().Where(x => x.URL.StartsWith("http://reports.example/")).ToList(), new NameFilter()),
                ModuleType.Links, ReportDataType.All, "ApplicationSettings (1 rows)", "Link (1 rows)");
            Case(() =>
            {
                var c = new AddressesController(db.Manager, "admin");
                return new AddressesReportController(c, null, c.GetCompanies().Where(x => x.Name == "Acme (reports)").ToList());
            }, ModuleType.AddressBook, ReportDataType.All, "Company (1 rows)");
            // Only the prefix is expected, since the number of users depends on the shared
            // database.
            Case(() => new UsersReportController(new UsersController(db.Manager, "admin").GetUsers()), ModuleType.UserPermissions,
                ReportDataType.EXCEL_TABLE, "User (");
            Case(() =>
            {
                var c = new DrawingsController(db.Manager, projectID, "admin");
                var drawings = c.GetDrawings();
                // The first drawing is the current item and the list is the collection; with data
                // type Item, the project's letterhead and the version line are expected.
                return new DrawingsReportController(c.GetProject(projectID), c, drawings[0], drawings);
            }, ModuleType.Drawings, ReportDataType.Item, "ReportTemplate (1 rows)", "Version: " + version, "Drawing (1 rows)", "DrawingsData (1 rows)");
            Case(() =>
            {
                var c = new DrawingsController(db.Manager, projectID, "admin");
                return new SendingItemsReportController(c, null, c.GetSendingItems());
            }, ModuleType.Drawings, ReportDataType.Collection, "SendingItem (1 rows)");
            Case(() =>
            {
                var c = new MeetingsController(db.Manager, projectID, "admin");
                // This project has only the Site meeting type, so its first meeting is Kick-off.
                return new MeetingsReportController(c, c.GetMeetings(c.GetMeetingTypes()[0]).First(), null);
            }, ModuleType.Meetings, ReportDataType.Letters, "Meeting (1 rows)", "ProjectLetter (1 rows)", "CompanyAddress (1 rows)");
            Case(() =>
            {
                var c = new ProjectsController(db.Manager, "admin");
                return new ProjectsReportController(c, c.GetProject(projectID), null);
            }, ModuleType.Projects, ReportDataType.PROJECT, "ReportTemplate (1 rows)", "Project (1 rows)");
            // The performance data is passed in memory, not read from the database.
            Case(() => new PerformanceReportController(new ProjectsController(db.Manager, "admin"), new PerformanceMonth { Month = new DateTime(2024, 4, 1) },
                    new List<Performance> { new Performance { ProjectName = "Reported", ProjectAmount = 10 } }),
                ModuleType.ProjectPerformance, ReportDataType.PerformanceData, "PerformanceMonth (1 rows)");
            Case(() =>
            {
                var c = new AcquisitionController(db.Manager, "admin");
                return new AcquisitionReportController(c, null, c.GetOpportunities().Where(x => x.Name == "Bridge (reports)").ToList());
            }, ModuleType.Acquisition, ReportDataType.Overview, "Opportunity (1 rows)");
            // From 7:00 to 16:00 with a one-hour break gives the expected total of 08:00:00.
            Case(() => new TimeReportController(new TimeController(db.Manager, "admin"),
                    new List<TimeDay> { new TimeDay { Day = DateTime.Today, Start = TimeSpan.FromHours(7), End = TimeSpan.FromHours(16), Break = TimeSpan.FromHours(1) } }),
                ModuleType.Time, ReportDataType.Standard, "TimeDay (1 rows)", "Total: 08:00:00");
            Case(() =>
            {
                var c = new TodoController(db.Manager, "admin");
                return new TodoReportController(c, null, c.GetTodoItems().Where(x => x.Description == "Order steel (reports)").ToList());
            }, ModuleType.ToDo, ReportDataType.EXCEL_TABLE, "TodoItem (1 rows)");
            Case(() =>
            {
                var c = new DailyReportsController(db.Manager, projectID, "admin");
                var days = c.GetDailyReports();
                return new DailyReportsReportController(c, days[0], days);
            }, ModuleType.DailyReports, ReportDataType.Single, "DailyReport (1 rows)", "TotalWorkers: 5");
            Case(() =>
            {
                var c = new DeficienciesController(db.Manager, projectID, "admin");
                // The single causer, Acme, gives the one DeficiencyCompany row expected.
                return new DeficienciesReportController(c, null, null, c.GetDeficiencies());
            }, ModuleType.Deficiencies, ReportDataType.AllCausers, "DeficiencyCompany (1 rows)", "ProjectLetter (1 rows)");
            Case(() =>
            {
                var c = new DeficienciesController(db.Manager, projectID, "admin");
                var deficiencies = c.GetDeficiencies();
                // The letter report takes the first causer's company, Acme, and the project's
                // first letter, Reminder.
                return new DeficienciesLetterReportController(c, deficiencies, deficiencies[0].Causers.First().Company, c.GetLetters()[0]);
            }, ModuleType.Deficiencies, ReportDataType.Deficiencies, "DeficiencyCompany (1 rows)", "ProjectLetter (1 rows)");
            Case(() =>
            {
                var c = new ConcreteReportsController(db.Manager, projectID, "admin");
                var placements = c.GetConcretePlacements();
                return new ConcreteReportsReportController(c, placements[0], placements);
            }, ModuleType.ConcreteReports, ReportDataType.ConcreteVerificationReport, "ConcretePlacement (1 rows)");
            Case(() =>
            {
                var c = new QCController(db.Manager, projectID, "admin");
                // With an empty list of QC items, only the QCList row is expected.
                return new QCReportController(c, c.GetQCLists()[0], new List<QCItem>());
            }, ModuleType.QC, ReportDataType.qclist, "QCList (1 rows)");

            foreach (var c in cases)
            {
                // The report definition is built in memory and named after its module and data
                // type, so failure messages name the case; its template comes from
                // ReportDefinitionsTests.
                var report = new Report { Name = c.Item2 + " " + c.Item3, Module = new Module { Name = c.Item2.ToString() }, ReportDataType = c.Item3.ToString(), Data = ReportDefinitionsTests.Template };
                // The factory is called here, so the report controller is made only now.
                using (var reports = new ReportsController(c.Item1(), "admin"))
                {
                    Exception error = null;
                    // Keeps only the first error reported while the PDF is made.
                    reports.DataError += (s, e) => error = error ?? e.ErrorException;
                    var pdf = reports.GetReportAsPDF(report, logo, projectID);
                    Assert.True(error == null, report.Name + ": " + error);
                    // Each expected string must begin some text line of the PDF; on failure, the
                    // message shows the first 12 lines.
                    var lines = PdfText.Lines(pdf);
                    foreach (var source in c.Item4)
                        Assert.True(lines.Any(x => x.StartsWith(source)), report.Name + " without " + source + ": " + string.Join(" | ", lines.Take(12)));
                }
            }

            // DummyHelper turns a placement into a DTO that still carries the concrete's
            // ChlorideClass.
            using (var c = new ConcreteReportsController(db.Manager, projectID, "admin"))
                Assert.Equal("Cl 0,40", DummyHelper.GetDummy(c.GetConcretePlacements()[0]).Concrete.ChlorideClass);
            // a meeting not yet given a type, with an attendee and a recipient
            using (var c = new MeetingsController(db.Manager, projectID, "admin"))
            {
                // The employee's only position is on another project that is never saved.
                var employee = new Employee { FirstName = "Al", LastName = "Bird" };
                employee.ProjectEmployees.Add(new ProjectEmployee { Project = new Project { Name = "Elsewhere" }, Responsibility = "Surveyor" });
                var meeting = new Meeting { Headline = "Walk" };
                meeting.Attendees.Add(new MeetingAttendee { Employee = employee });
                meeting.DistributionList.Add(new MeetingDistributionItem { Employee = employee });
                // Both the attendee and the recipient come through with the employee's name,
                // giving "Al Bird" twice.
                var dto = DummyHelper.GetDummy(meeting, new List<MeetingItemBase>(), c);
                Assert.Equal(new[] { "Al Bird", "Al Bird" }, dto.Attendees.Select(x => x.Employee).Concat(dto.DistributionList.Select(x => x.Employee)));
            }
        }
    }
}
