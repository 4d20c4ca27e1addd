/*
 * Checks the project export end to end. The test builds a project in the shared database with
 * companies, employees, a vacant position, a daily report, a deficiency, a drawing with a stored
 * file and a meeting. It then runs ExportProjectHelper.StartExport into a new folder with one
 * report per module role. The HTML pages, the generated PDF reports and the copied drawing file
 * are read back from disk. Finally a TALDARENItem is assembled from the controllers' DTOs and
 * round-tripped through XmlSerializer, which checks the raw-data format the export writes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using TALDAREN.Controllers.DailyReports;
using TALDAREN.Controllers.Deficiencies;
using TALDAREN.Controllers.Drawings;
using TALDAREN.Controllers.Meetings;
using TALDAREN.Controllers.Projects;
using DummyHelper = TALDAREN.Controllers.Reports.DTO.DummyHelper;
using TALDAREN.Model;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers
{
    [Collection("Core")]
    public class ExportProjectTests
    {
        private readonly CoreDatabase db;

        public ExportProjectTests(CoreDatabase db) => this.db = db;

        /// <summary>
        /// Every report shares the same template data and differs only in name, module and data
        /// type. This lets the export decide by data type whether a report goes on a list page or
        /// an item page.
        /// </summary>
        private static Report Report(string name, ModuleType module, ReportDataType type) =>
            new Report { Name = name, Module = new Module { Name = module.ToString() }, ReportDataType = type.ToString(), Data = ReportDefinitionsTests.Template };

        /// <summary>
        /// The project exported to HTML: a page per module list and per item, the list reports and the item reports as
        /// PDF beside them, drawing files; and the raw data it writes as XML.
        /// </summary>
        [Fact]
        public void StartExport_WritesPagesReportsAndFiles_RawDataAsXml()
        {
            // The daily report page and its sheet PDF are named after this day's digits in
            // year-month-day order.
            var day = new DateTime(2024, 5, 6);
            var drawingFile = new byte[] { 7, 7, 7 };
            var drawingGuid = Guid.NewGuid();
            // The drawing file is stored under the connection's directory by its GUID; the export
            // must copy it byte for byte under the version's folder with its original file name.
            File.WriteAllBytes(Path.Combine(db.Connection.DirectoryPath, drawingGuid.ToString()), drawingFile);
            int projectID, deficiencyID, drawingID, versionID, meetingID;
            using (var context = db.NewContext())
            {
                // The description holds characters that HTML must escape, which the encoding check
                // below relies on.
                var project = context.Projects.Add(new Project { Name = "Harbour", Description = "Depth < 5 m & tide", Contract = new Contract { Name = "Quay wall", Number = "Q-7" } });
                var acme = context.Companies.Add(new Company { Name = "Acme" });
                var beta = context.Companies.Add(new Company { Name = "Beta" });
                // Companies are linked in reverse alphabetical order, so the sorted order on the
                // companies page cannot come from insertion order.
                project.ProjectCompanies.Add(new ProjectCompany { Company = beta });
                project.ProjectCompanies.Add(new ProjectCompany { Company = acme });
                project.ProjectEmployees.Add(new ProjectEmployee { Employee = new Employee { FirstName = "Zoe", LastName = "Ward", Company = acme }, Responsibility = "Site manager" });
                project.ProjectEmployees.Add(new ProjectEmployee { Employee = new Employee { FirstName = "Al", LastName = "Bird", Company = acme } });
                // a position not yet filled by an employee
                project.ProjectEmployees.Add(new ProjectEmployee { Responsibility = "Surveyor" });
                project.ReportTemplates.Add(new ReportTemplate());
                context.SaveChanges();
                projectID = project.ID;
                // Three workers from one company and one foreman from the other give the total of
                // four checked in the XML.
                var daily = context.DailyReports.Add(new DailyReport { ProjectID = projectID, Day = day, Weather = "Rain" });
                daily.Workers.Add(new Worker { Company = beta, Workers = 3 });
                daily.Workers.Add(new Worker { Company = acme, Foremen = 1 });
                var deficiency = context.Deficiencies.Add(new Deficiency { ProjectID = projectID, Number = 1, Description = "Spalling" });
                var drawing = context.Drawings.Add(new Drawing { ProjectID = projectID, Number = "Q-100", Description = "Quay plan" });
                var version = new DrawingVersion { Index = "a", Name = "Q-100a" };
                version.Files.Add(new DrawingFile { GUID = drawingGuid, FileName = "plan.pdf" });
                drawing.Versions.Add(version);
                var type = context.MeetingTypes.Add(new MeetingType { Project = project, Name = "Jour fixe" });
                var meeting = new Meeting { Headline = "First", Date = day };
                type.Meetings.Add(meeting);
                context.SaveChanges();
                deficiencyID = deficiency.ID;
                drawingID = drawing.ID;
                versionID = version.ID;
                meetingID = meeting.ID;
            }

            // A new folder per run keeps files from earlier exports out of the exact file-list
            // check on Reports.
            var path = Path.Combine(db.Folder, "export-" + Guid.NewGuid().ToString("N"));
            var style = Path.Combine(db.Folder, "site.css");
            File.WriteAllText(style, "body { }");
            var export = new ExportProjectHelper(projectID, "admin");
            var messages = new List<string>();
            // Progress and errors arrive only as StatusChanged messages, so a failure shows up as
            // a message starting with "Error".
            export.StatusChanged += (s, e) => messages.Add(e.Message);
            export.StartExport(path, true, false, false, true, true, true, true, false,
                new List<Report> { Report("Project sheet", ModuleType.Projects, ReportDataType.PROJECT) },
                new List<Report> { Report("Daily list", ModuleType.DailyReports, ReportDataType.List), Report("Daily sheet", ModuleType.DailyReports, ReportDataType.Single) },
                new List<Report> { Report("Open", ModuleType.Deficiencies, ReportDataType.FailedDeficiencies), Report("Deficiency", ModuleType.Deficiencies, ReportDataType.Deficiency) },
                new List<Report> { Report("Plans", ModuleType.Drawings, ReportDataType.Collection), Report("Plan", ModuleType.Drawings, ReportDataType.Item) },
                new List<Report> { Report("Minutes", ModuleType.Meetings, ReportDataType.Meeting) },
                null, new Logo { Data = new byte[] { 1 } }, style);
            Assert.DoesNotContain(messages, x => x.StartsWith("Error"));

            // Reads a file from the export folder given its relative path segments.
            string Page(params string[] parts) => File.ReadAllText(Path.Combine(new[] { path }.Concat(parts).ToArray()));
            Assert.Contains("<a href=\"Reports\\Project sheet.pdf\">Project sheet</a>", Page("index.html"));
            Assert.Contains("Q-7", Page("index.html"));
            // text is encoded in the HTML
            Assert.Contains("<p>Depth &lt; 5 m &amp; tide</p>", Page("index.html"));
            // Pages in module subfolders reach the stylesheet through a relative path one level
            // up.
            Assert.Contains("..\\Style\\site.css", Page("Companies", "companies.html"));
            // companies and their employees sorted by name
            var companies = Page("Companies", "companies.html");
            // Index comparisons show the company added second comes first, and the employees
            // follow last-name order.
            Assert.True(companies.IndexOf("Acme") < companies.IndexOf("Beta") && companies.IndexOf("Bird") < companies.IndexOf("Ward"));
            Assert.Contains("dailyreport_20240506.html", Page("DailyReports", "dailyreports.html"));
            Assert.Contains("Rain", Page("DailyReports", "dailyreport_20240506.html"));
            Assert.Contains("Spalling", Page("Deficiencies", "deficiency_" + deficiencyID + ".html"));
            Assert.Contains("drawingversion_" + versionID + ".html", Page("Drawings", "drawing_" + drawingID + ".html"));
            Assert.Contains("plan.pdf", Page("Drawings", "drawingversion_" + versionID + ".html"));
            Assert.Contains("First", Page("Meetings", "meeting_" + meetingID + ".html"));
            Assert.Equal(drawingFile, File.ReadAllBytes(Path.Combine(path, "Files", "drawingversion_" + versionID, "plan.pdf")));

            // list reports on the list pages, item reports on the item pages, each with its data
            var reports = new Dictionary<string, string>
            {
                { "Project sheet.pdf", "Project (1 rows)" }, { "Daily list.pdf", "DailyReport (1 rows)" },
                { "Daily sheet_20240506.pdf", "DailyReport (1 rows)" }, { "Open.pdf", "Deficiency (1 rows)" },
                { "Deficiency_" + deficiencyID + ".pdf", "Deficiency (1 rows)" }, { "Plans.pdf", "Drawing (1 rows)" },
                { "Plan_" + drawingID + ".pdf", "Drawing (1 rows)" }, { "Minutes_" + meetingID + ".pdf", "Meeting (1 rows)" },
            };
            // The Reports folder must hold exactly these files. Item reports get the item ID, or
            // the daily report's day, appended to the report name.
            Assert.Equal(reports.Keys.OrderBy(x => x), Directory.GetFiles(Path.Combine(path, "Reports")).Select(Path.GetFileName).OrderBy(x => x));
            // Each PDF must contain a line naming its data type with one row, since each module
            // has exactly one item.
            foreach (var report in reports)
                Assert.Contains(report.Value, PdfText.Lines(File.ReadAllBytes(Path.Combine(path, "Reports", report.Key))));

            // The raw data (XML): GetDummyProject builds its photos through PhotoModel (WPF, not under Mono), so the item it
            // writes is built here from the same DTOs and written and read back as the export does.
            var item = new ExportProjectHelper.TALDARENItem { Photos = new List<Controllers.Reports.DTO.Photo>() };
            using (var projects = new ProjectsController(db.Manager, "admin"))
            using (var dailyReports = new DailyReportsController(db.Manager, projectID, "admin"))
            using (var deficiencies = new DeficienciesController(db.Manager, projectID, "admin"))
            using (var drawings = new DrawingsController(db.Manager, projectID, "admin"))
            using (var meetings = new MeetingsController(db.Manager, projectID, "admin"))
            {
                item.Project = DummyHelper.GetDummy(projects.GetProject(projectID), CultureInfo.CurrentCulture, null, projects);
                item.DailyReports = dailyReports.GetDailyReports().ConvertAll(x => DummyHelper.GetDummy(x, CultureInfo.CurrentCulture, dailyReports));
                item.Deficiencies = deficiencies.GetDeficiencies().ConvertAll(x => DummyHelper.GetDummy(x, CultureInfo.CurrentCulture, deficiencies));
                item.Drawings = drawings.GetDrawings().ConvertAll(DummyHelper.GetDummy);
                // Only one meeting type exists, so the first type's meetings are all the meetings.
                item.Meetings = meetings.GetMeetings(meetings.GetMeetingTypes()[0]).Select(x => DummyHelper.GetDummy(x, new List<MeetingItemBase>(), meetings)).ToList();
            }

            // The item is written and read back with the same serializer, so the checks see only
            // what survives XML.
            var serializer = new XmlSerializer(typeof(ExportProjectHelper.TALDARENItem));
            var xml = new StringWriter();
            serializer.Serialize(xml, item);
            var data = (ExportProjectHelper.TALDARENItem)serializer.Deserialize(new StringReader(xml.ToString()));
            Assert.Equal("Harbour", data.Project.Name);
            Assert.Equal(new[] { 4 }, data.DailyReports.Select(x => x.TotalWorkers));
            Assert.Equal("Spalling", Assert.Single(data.Deficiencies).Description);
            Assert.Equal("Q-100", Assert.Single(data.Drawings).Number);
            Assert.Equal("First", Assert.Single(data.Meetings).Headline);
            Assert.Empty(data.Photos);
        }
    }
}
