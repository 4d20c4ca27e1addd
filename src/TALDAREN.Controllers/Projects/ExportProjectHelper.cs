/*
 * Exports one project into a folder on disk. The output is a set of linked HTML pages with PDF
 * reports, downloaded drawing files and resized photo images, plus, when requested, an XML file of
 * the project's data. StartExport is the entry point: it stores the chosen report layouts, logo
 * and stylesheet in fields, creates the subfolders and calls one writer per section. Each section
 * writer writes a list page and then one detail page per item, and detail pages may in turn write
 * photo pages or drawing version pages. Every page is built as a string by the tag helpers at the
 * bottom, which share two pieces of state that each page resets: openTags, the indent depth, and
 * markup, the fragments that may be nested without encoding again. PrepareReport turns FastReport
 * layouts into PDFs for list and per-item reports, and progress and errors leave through the
 * Progress and StatusChanged events.
 */
using TALDAREN.Controllers.DailyReports;
using TALDAREN.Controllers.Deficiencies;
using TALDAREN.Controllers.Drawings;
using TALDAREN.Controllers.Files;
using TALDAREN.Controllers.General;
using TALDAREN.Controllers.Meetings;
using TALDAREN.Controllers.Photos;
using TALDAREN.Controllers.Reports;
using TALDAREN.Model;
using BELVOVEX.Tools.Drawing;
using BELVOVEX.Tools.General;
using BELVOVEX.Tools.SystemTools;
using FastReport.Export.Pdf;
using ImageResizeOptions = BELVOVEX.Tools.Drawing.Images.ImageResizeOptions;
using ImageQualityOptions = BELVOVEX.Tools.Drawing.Images.ImageQualityOptions;
using DummyHelper = TALDAREN.Controllers.Reports.DTO.DummyHelper;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Image = System.Drawing.Image;

namespace TALDAREN.Controllers.Projects
{
    /// <summary>
    /// One instance holds the state of one export run; the fields below are written by StartExport
    /// and read by all writers, so two exports running on one instance at the same time would mix
    /// their paths, report lists and page state.
    /// </summary>
    public class ExportProjectHelper
    {
        /// <summary>
        /// Project whose data is exported; it is used to look up the project and to create the
        /// section controllers.
        /// </summary>
        private readonly int projectID;
        /// <summary>
        /// Current indent depth of the HTML being built. StartTagNewLine raises it, EndTagNewLine
        /// lowers it and WhiteSpace turns it into two spaces per level. Every page writer sets it
        /// to 0 before HtmlStart, because the value left by the previous page would otherwise shift
        /// the new page's indentation.
        /// </summary>
        private int openTags;
        /// <summary>
        /// Passed to the controllers this class creates, apart from the application settings
        /// controller, which takes no arguments.
        /// </summary>
        private readonly string userName;
        /// <summary>
        /// Target folder with a trailing backslash, set by StartExport; all output names are formed
        /// by plain concatenation onto it, for example path + "Reports\\" + a PDF name.
        /// </summary>
        private string path;
        /// <summary>
        /// Supplies stored file content for drawing files and photos by GUID; its Error event is
        /// forwarded to StatusChanged by the constructor.
        /// </summary>
        private readonly IFileManager fileManager;
        /// <summary>
        /// GUIDs of photos whose page and images were already written in this run. WritePhoto
        /// checks it, so a photo reached from a daily report, a deficiency and the photo list is
        /// written once. StartExport creates it before any section writer runs, and WritePhoto
        /// needs it to be set.
        /// </summary>
        private List<Guid> writtenPhotos;

        /// <summary>
        /// Logo bytes handed to report layouts that do not ask for the project's report template;
        /// when null, the ApplicationSettings data source is not registered.
        /// </summary>
        private Logo logo;
        /// <summary>
        /// Path of a CSS file on disk; AddHeader copies it into the Style folder and links it from
        /// each page when the file exists.
        /// </summary>
        private string styleSheet;
        /// <summary>
        /// Report layouts per section. A null list leaves that section's Reports list empty. Which
        /// layouts go to a list page and which to the detail pages is decided per layout by
        /// IsSingleItemDataType.
        /// </summary>
        private List<Report> projectReports;
        private List<Report> dailyReportsReports;
        private List<Report> deficienciesReports;
        private List<Report> drawingsReports;
        private List<Report> meetingsReports;
        private List<Report> photosReports;

        /// <summary>
        /// Raised with readable progress texts and with error messages from failed reports, failed
        /// data registration and the file manager.
        /// </summary>
        public event EventHandler<MessageEventArgs> StatusChanged;
        /// <summary>
        /// Raised with a percentage. Each section writer restarts at 0 and reports i * 100 / count
        /// before item i, so with 4 items the values are 0, 25, 50 and 75 and none reaches 100.
        /// </summary>
        public event EventHandler<ProgressEventArgs> Progress;

        // The tags built for the page (InlineTag): put into another tag as they are; any other content is text, and encoded.
        private readonly HashSet<string> markup = new HashSet<string>();

        /// <summary>
        /// Void HTML elements. InlineTag writes only the opening tag for these and drops any
        /// content passed with them, so InlineTag("img", attributes) yields "&lt;img src=...&gt;"
        /// with no closing tag. The check lowercases the tag first, so "IMG" is treated the same.
        /// </summary>
        private readonly string[] emptyTags = new string[] {
            "area", "base", "basefont", "br", "col", "frame", "hr", "img", "input", "isindex", "link", "meta", "param",
        };

        /// <summary>
        /// Only stores the project and user and hooks the file manager's errors; nothing is read or
        /// written until StartExport runs.
        /// </summary>
        public ExportProjectHelper(int projectID, string userName)
        {
            this.projectID = projectID;
            this.userName = userName;
            fileManager = FileManagerFactory.Instance.FileManager;
            // Download errors become status messages, so they reach the same listener as the
            // export's own messages.
            fileManager.Error += (sender, e) => OnStatusChanged(e.Message);
        }

        /// <summary>
        /// Runs the whole export synchronously on the caller's thread. The HTML part and the raw
        /// data part are independent: either, both or neither run, depending on the flags. The
        /// section flags select sections for both parts, while the report lists, logo and
        /// stylesheet are used only by the HTML part.
        /// </summary>
        public void StartExport(string path, bool exportHTML, bool exportXML, bool exportJSON, bool exportDailyReports, bool exportDeficiencies, bool exportDrawings, bool exportMeetings, bool exportPhotos, List<Report> projectReports, List<Report> dailyReportsReports, List<Report> deficienciesReports, List<Report> drawingsReports, List<Report> meetingsReports, List<Report> photosReports, Logo logo, string styleSheet)
        {
            // Ensuring a trailing backslash lets every later name be built by concatenation: "out"
            // becomes "out\\", and the index page then goes to "out\\index.html".
            this.path = path;
            if (!this.path.EndsWith("\\", StringComparison.Ordinal))
                this.path += "\\";
            // Directory.CreateDirectory creates the whole chain of missing folders, so the target
            // need not exist beforehand.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            if (exportHTML)
            {
                // These fields are read deep inside the section writers, AddHeader and
                // PrepareReport, so they must be set before any Write call below.
                this.logo = logo;
                this.styleSheet = styleSheet;
                this.projectReports = projectReports;
                this.dailyReportsReports = dailyReportsReports;
                this.deficienciesReports = deficienciesReports;
                this.drawingsReports = drawingsReports;
                this.meetingsReports = meetingsReports;
                this.photosReports = photosReports;

                // All subfolders are created up front because one section writes into folders of
                // others: daily report pages write into Photos and Images through WritePhoto, and
                // every section writes PDFs into Reports.
                CreateDirectoryStructure();

                // A fresh list for each run, so photos written in an earlier run on this instance
                // are written again into the new folder.
                writtenPhotos = new List<Guid>();

                OnStatusChanged(ResX.TALDAREN.LoadingData + "...");

                OnStatusChanged(ResX.TALDAREN.ExportingGeneralData + "...");
                // The index and companies pages are written whenever the HTML part runs; only the
                // five sections below depend on their flags.
                WriteIndex();
                OnStatusChanged(ResX.TALDAREN.ExportingCompanies + "...");
                WriteCompanies();

                if (exportDailyReports)
                {
                    OnStatusChanged(ResX.TALDAREN.ExportingDailyReports + "...");
                    // Each section writer writes its list page first, then one page per item,
                    // raising Progress from 0 for its own items.
                    WriteDailyReports();
                }
                if (exportDeficiencies)
                {
                    OnStatusChanged(ResX.TALDAREN.ExportingDeficiencies + "...");
                    WriteDeficiencies();
                }
                if (exportDrawings)
                {
                    OnStatusChanged(ResX.TALDAREN.ExportingDrawings + "...");
                    WriteDrawings();
                }
                if (exportMeetings)
                {
                    OnStatusChanged(ResX.TALDAREN.ExportingMeetings + "...");
                    WriteMeetings();
                }
                if (exportPhotos)
                {
                    OnStatusChanged(ResX.TALDAREN.ExportingPhotos + "...");
                    // Photos come last; photos already written while handling daily reports or
                    // deficiencies are skipped by WritePhoto, so this pass adds the photo list and
                    // the remaining photo pages.
                    WritePhotos();
                }
            }

            // The raw data model is built once, with the same section flags, and does not depend
            // on the HTML pages above.
            if (exportXML || exportJSON)
            {
                OnStatusChanged(ResX.TALDAREN.ExportingRawData + "...");

                //do export raw data
                TALDARENItem dummyProject = GetDummyProject(projectID, exportDailyReports, exportDeficiencies, exportDrawings, exportMeetings, exportPhotos);
                // Only the XML form is written from the model built above.
                if (exportXML)
                {
                    // XmlSerializer maps TALDARENItem and its DTO lists to elements named after
                    // their public properties, so renaming a property changes the element names in
                    // data.xml.
                    XmlSerializer xmlserializer = new XmlSerializer(typeof(TALDARENItem));
                    // An existing data.xml is deleted first so the new document replaces it
                    // completely.
                    string fileName = path + "\\data.xml";
                    if (File.Exists(fileName))
                        File.Delete(fileName);
                    // XmlWriter.Create without settings writes UTF-8, and the using block flushes
                    // and closes the file even when serialization throws.
                    using (XmlWriter writer = XmlWriter.Create(fileName))
                    {
                        xmlserializer.Serialize(writer, dummyProject);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the ten fixed subfolders below path and leaves existing ones alone. Their names
        /// must match the literal folder names used in file names and links throughout the writers
        /// and in Menu.
        /// </summary>
        private void CreateDirectoryStructure()
        {
            if (!Directory.Exists(path + "Companies"))
                Directory.CreateDirectory(path + "Companies");
            if (!Directory.Exists(path + "DailyReports"))
                Directory.CreateDirectory(path + "DailyReports");
            if (!Directory.Exists(path + "Deficiencies"))
                Directory.CreateDirectory(path + "Deficiencies");
            if (!Directory.Exists(path + "Drawings"))
                Directory.CreateDirectory(path + "Drawings");
            if (!Directory.Exists(path + "Meetings"))
                Directory.CreateDirectory(path + "Meetings");
            if (!Directory.Exists(path + "Photos"))
                Directory.CreateDirectory(path + "Photos");
            if (!Directory.Exists(path + "Reports"))
                Directory.CreateDirectory(path + "Reports");
            if (!Directory.Exists(path + "Images"))
                Directory.CreateDirectory(path + "Images");
            if (!Directory.Exists(path + "Files"))
                Directory.CreateDirectory(path + "Files");
            if (!Directory.Exists(path + "Style"))
                Directory.CreateDirectory(path + "Style");
        }

        /// <summary>
        /// Raises StatusChanged only when it has subscribers; handlers run synchronously on the
        /// exporting thread.
        /// </summary>
        protected void OnStatusChanged(string status)
        {
            StatusChanged?.Invoke(this, new MessageEventArgs(status));
        }

        /// <summary>
        /// Raises Progress only when it has subscribers; the section writers pass values from 0 up
        /// to just below 100.
        /// </summary>
        protected void OnProgress(double progress)
        {
            Progress?.Invoke(this, new ProgressEventArgs(progress));
        }

        /// <summary>
        /// Drops all subscribers of both events by resetting their delegates; the file manager
        /// Error hook from the constructor is not touched.
        /// </summary>
        protected void UnregisterEvents()
        {
            StatusChanged = null;
            Progress = null;
        }

        /// <summary>
        /// Writes index.html at the export root with sublevels 0, so its menu and links need no
        /// "..\\" prefix. The page shows the description, comments, basic data, contract, dates,
        /// finances, both contact lists and the project's single-item reports.
        /// </summary>
        private void WriteIndex()
        {
            ProjectsController manager = new ProjectsController(userName);
            Project project = manager.GetProject(projectID);
            // Details are loaded for the project before the page reads its contract, status,
            // contacts and similar members.
            manager.LoadProjectDetails(new List<Project> { project });

            //Erstellen des Index Files
            openTags = 0;
            // openTags is reset so the page starts at column 0; HtmlStart then returns with the
            // html and body elements still open.
            string content = HtmlStart(project.Name, ResX.TALDAREN.Project, 0);

            content += Menu(0);

            if (!string.IsNullOrWhiteSpace(project.Description))
                content += InlineTagNewLine("p", project.Description);

            if (!string.IsNullOrWhiteSpace(project.Comments))
                content += InlineTagNewLine("p", InlineTag("i", project.Comments));

            content += InlineTagNewLine("h3", ResX.TALDAREN.BasicData);
            // Each row is a label and a value. Null values, such as a missing status or country,
            // render as empty cells, and the Address2 and Address3 rows carry an empty label so
            // they read as continuation lines.
            List<string[]> tableLines = new List<string[]>
            {
                new[] { ResX.TALDAREN.SolicitationNumber + ":", project.SolicitationNumber},
                new[] { ResX.TALDAREN.ProjectNumber + ":", project.ProjectNumber},
                new[] { ResX.TALDAREN.CostAccount + ":", project.CostAccount},
                new[] { ResX.TALDAREN.Status + ":", project.Status?.Name},
                new[] { ResX.TALDAREN.Address + ":", project.Address1},
                new[] { "", project.Address2},
                new[] { "", project.Address3},
                new[] { ResX.TALDAREN.Street + ":", project.Street},
                new[] { ResX.TALDAREN.ZIP + "/" + ResX.TALDAREN.Town + ":", project.Zip + " " + project.Town },
                new[] { ResX.TALDAREN.Country + ":", project.Country?.Name},
                new[] { ResX.TALDAREN.PhoneNumber + ":", project.Phone},
                new[] { ResX.TALDAREN.FaxNumber + ":", project.Fax},
                new[] { ResX.TALDAREN.ProjectManager + ":", project.ProjectManager?.Name}
            };
            // The region row is added only when a region is set, so it always comes last in this
            // table.
            if (project.Region != null)
                tableLines.Add(new[] { ResX.TALDAREN.Region + ":", project.Region.Name });
            // Table with firstRowBold false and firstColumnBold true bolds the label column only;
            // the same pattern is used for every label and value table below.
            content += Table(tableLines, false, true);
            if (project.Contract != null)
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.Contract);
                // The contract block appears only when a contract is set; its date cell stays
                // empty when no date is stored.
                content += Table(
                    new List<string[]>
                    {
                        new[] {ResX.TALDAREN.Name + ":", project.Contract.Name},
                        new[] {ResX.TALDAREN.Number + ":", project.Contract.Number},
                        new[] {ResX.TALDAREN.Date + ":", project.Contract.Date?.ToShortDateString()},
                        new[] {ResX.TALDAREN.Description + ":", project.Contract.Description},
                        new[] {ResX.TALDAREN.ContractType + ":", project.Contract.IsFrameContract ? ResX.TALDAREN.FrameContract : ResX.TALDAREN.SingleContract}
                    }
                , false, true);
            }

            // Optional dates show the current culture's short date format and leave the cell empty
            // when missing.
            content += InlineTagNewLine("h3", ResX.TALDAREN.Dates);
            content += Table(
                new List<string[]>
                {
                    new[] {ResX.TALDAREN.AwardDate + ":", project.AwardDate?.ToShortDateString()},
                    new[] {ResX.TALDAREN.ContractualStartDate, project.ContractualStartDate?.ToShortDateString()},
                    new[] {ResX.TALDAREN.ContractualEndDate + ":", project.ContractualEndDate?.ToShortDateString()},
                    new[] {ResX.TALDAREN.PerformancePeriod + ":", project.CurrentPerformanceTime.HasValue ? project.CurrentPerformanceTime.Value + " " + ResX.TALDAREN.CalendarDays : null},
                    new[] {ResX.TALDAREN.TimeExtension + ":", project.TimeExtension + " " + ResX.TALDAREN.CalendarDays},
                    new[] {ResX.TALDAREN.ActualStartDate + ":", project.ActualStartDate?.ToShortDateString()},
                    new[] {ResX.TALDAREN.ActualEndDate + ":", project.ActualEndDate?.ToShortDateString()},
                    new[] {ResX.TALDAREN.Warranty + ":", project.WarrantyStart?.ToShortDateString()},
                    new[] {ResX.TALDAREN.EndOfWarranty + ":", project.WarrantyEnd?.ToShortDateString()}
                }
            , false, true);

            // Amounts use the current culture's "n" format with a fixed euro sign appended; under
            // en-US, 1234.5 becomes "1,234.50 €".
            content += InlineTagNewLine("h3", ResX.TALDAREN.Finances);
            content += Table(
                new List<string[]>
                {
                    new[] {ResX.TALDAREN.Amount + ":", project.Amount.ToString("n") + " €"},
                    new[] {ResX.TALDAREN.ModificationAmount + ":", project.ModificationsAmount.ToString("n") + " €"},
                    new[] {ResX.TALDAREN.TotalAmount + ":", project.TotalAmount.ToString("n") + " €"}
                }
            , false, true);

            // Contact tables have no header row and no bold cells; each row is company, employee
            // and description, any of which may be empty.
            if (project.ContractingPointsOfContact.Any())
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.ContractingPointsOfContact);
                List<string[]> poc = new List<string[]>();
                foreach (ProjectContractingPointOfContact p in project.ContractingPointsOfContact)
                    poc.Add(new[] { p.Company?.Name, p.Employee?.Name, p.Description });
                content += Table(poc, false, false);
            }

            if (project.TechnicalPointsOfContact.Any())
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.TechnicalPointsOfContact);
                List<string[]> poc = new List<string[]>();
                foreach (ProjectTechnicalPointOfContact p in project.TechnicalPointsOfContact)
                    poc.Add(new[] { p.Company?.Name, p.Employee?.Name, p.Description });
                content += Table(poc, false, false);
            }

            // The reports block is written even when no layouts apply, giving an empty list.
            content += StartTagNewLine("div", new Dictionary<string, string> { { "id", "reports" } });
            content += InlineTagNewLine("h3", ResX.TALDAREN.Reports);
            content += StartTagNewLine("ul");
            if (projectReports != null)
            {
                // This controller gets the project itself as its single item, so only single-item
                // layouts are offered here.
                ProjectsReportController reportManager = new ProjectsReportController(manager, project, null);
                foreach (Report r in projectReports)
                {
                    // Unlike the section list pages, the index takes layouts for which
                    // IsSingleItemDataType is true, since the project is one item.
                    if (reportManager.IsSingleItemDataType(r.GetReportDataType()))
                    {
                        // The PDF name is the layout name without its extension, passed through
                        // GetValidFileName, plus ".pdf": a layout named "Overview.frx" gives
                        // "Overview.pdf" when that name needs no change.
                        string rName = Path.GetFileNameWithoutExtension(r.Name).GetValidFileName() + ".pdf";
                        // The list entry is added whether or not the PDF could be written, because
                        // PrepareReport reports failures only through StatusChanged.
                        PrepareReport(r, path + "Reports\\" + rName, reportManager);
                        // The link is relative to the export root, where index.html sits.
                        content += InlineTagNewLine("li", InlineTag("a", new Dictionary<string, string> { { "href", "Reports\\" + rName } }, r.Name));
                    }
                }
            }
            content += EndTagNewLine("ul");
            content += EndTagNewLine("div");

            content += HtmlEnd();

            // The UTF-8 encoding matches the charset meta element written by AddHeader.
            File.WriteAllText(path + "index.html", content, Encoding.UTF8);
        }

        /// <summary>
        /// Writes Companies\\companies.html: one block per company in the project with its address
        /// table and, when any project employee belongs to that company, an employee table.
        /// </summary>
        private void WriteCompanies()
        {
            // The controller is disposed once the page has been written.
            using (ProjectsController manager = new ProjectsController(userName))
            {
                Project project = manager.GetProject(projectID);
                openTags = 0;
                string content = HtmlStart(project.Name, ResX.TALDAREN.Companies, 1);

                content += Menu(1);

                // Ordering by the boolean puts companies whose IsExecutingCompany is false before
                // those where it is true, then orders by Company using that type's own comparison.
                IOrderedEnumerable<ProjectCompany> projectCompanies = project.ProjectCompanies.OrderBy(x => x.IsExecutingCompany).ThenBy(x => x.Company);

                content += InlineTagNewLine("div", new Dictionary<string, string> { { "id", "content" } });

                // Each company gets a heading, an optional bold responsibility line and an address
                // table.
                foreach (ProjectCompany pc in projectCompanies)
                {
                    content += InlineTagNewLine("h3", pc.Company.Name);
                    if (!string.IsNullOrWhiteSpace(pc.Responsibility))
                        content += InlineTagNewLine("p", InlineTag("b", pc.Responsibility));
                    content += Table(
                        new List<string[]>
                        {
                            new[] {ResX.TALDAREN.Addresses + ":", pc.Company.Address1},
                            new[] {"", pc.Company.Address2},
                            new[] {"", pc.Company.Address3},
                            new[] {ResX.TALDAREN.Street + ":", pc.Company.Street},
                            new[] {ResX.TALDAREN.ZIP + "/" + ResX.TALDAREN.Town + ":", pc.Company.Zip + " " + pc.Company.Town},
                            new[] {ResX.TALDAREN.Country + ":", pc.Company.Country?.Name},
                            new[] {ResX.TALDAREN.PhoneNumber + ":", pc.Company.Phone},
                            new[] {ResX.TALDAREN.FaxNumber + ":", pc.Company.Fax},
                        }, false, true);
                    // Employees are matched by their company object; employees without a company
                    // are null here and never match.
                    if (project.ProjectEmployees.Any(x => x.Employee?.Company == pc.Company))
                    {
                        List<string[]> t = new List<string[]>();
                        // Header row, bolded by Table because firstRowBold is true.
                        t.Add(new[] { ResX.TALDAREN.LastName, ResX.TALDAREN.FirstName, ResX.TALDAREN.Function, ResX.TALDAREN.PhoneNumber, ResX.TALDAREN.FaxNumber, ResX.TALDAREN.MobilePhoneNumber, ResX.TALDAREN.EmailAddress });
                        // Employees are ordered by Employee and then filtered with the same
                        // company test as above, so the table lists exactly the employees that
                        // made the test true.
                        foreach (ProjectEmployee pe in project.ProjectEmployees.OrderBy(x => x.Employee).Where(x => x.Employee?.Company == pc.Company))
                        {
                            t.Add(new[] { pe.Employee.LastName, pe.Employee.FirstName, pe.Responsibility, pe.Employee.Phone, pe.Employee.Fax, pe.Employee.Mobile, pe.Employee.Email });
                        }
                        content += Table(t, true, false);
                    }
                }

                content += EndTagNewLine("div");

                content += HtmlEnd();

                // The page lives one level below the root, matching sublevels 1 passed to
                // HtmlStart and Menu.
                File.WriteAllText(path + "Companies\\companies.html", content, Encoding.UTF8);
            }
        }

        /// <summary>
        /// Writes DailyReports\\dailyreports.html with a table of all daily reports and the
        /// list-type reports, then a page per day through WriteDailyReport. The file names used
        /// here must match those written by WriteDailyReport and linked from photo pages.
        /// </summary>
        private void WriteDailyReports()
        {
            OnProgress(0);
            DailyReportsController manager = new DailyReportsController(projectID, userName);
            Project project = manager.GetProject(projectID);
            //Index
            openTags = 0;
            string content = HtmlStart(project.Name, ResX.TALDAREN.DailyReports, 1);

            content += Menu(1);

            content += InlineTagNewLine("div", new Dictionary<string, string> { { "id", "content" } });

            // One list drives the table, the list report controller and the per-day pages, so all
            // three see the same reports in the same order.
            List<DailyReport> dailyReports = manager.GetDailyReports();
            List<string[]> tableLines = new List<string[]>
            {
                new[] {ResX.TALDAREN.Day, ResX.TALDAREN.Workers, ResX.TALDAREN.Temperature + " " + ResX.TALDAREN.Minimum, ResX.TALDAREN.Temperature + " " + ResX.TALDAREN.Maximum, ResX.TALDAREN.Precipitation, ResX.TALDAREN.WindSpeed}
            };
            // The day cell is a link to the day's page, named "dailyreport_" plus the day in
            // yyyyMMdd form plus ".html"; TotalWorkers is always shown, the weather values only
            // when set.
            foreach (DailyReport d in dailyReports)
                tableLines.Add(
                    new[]
                    {
                        InlineTag("a", new Dictionary<string, string> { { "href", "dailyreport_" + d.Day.ToString("yyyyMMdd") + ".html" } }, d.Day.ToLongDateString()),
                        d.TotalWorkers.ToString(),
                        d.TemperatureMin?.ToString(),
                        d.TemperatureMax?.ToString(),
                        d.Precipitation?.ToString(),
                        d.WindSpeed?.ToString()
                    });

            // The first row holds the column titles, so it is bolded.
            content += Table(tableLines, true, false);

            content += EndTagNewLine("div");

            content += StartTagNewLine("div", new Dictionary<string, string> { { "id", "reports" } });
            content += InlineTagNewLine("h3", ResX.TALDAREN.Reports);
            content += StartTagNewLine("ul");
            if (dailyReportsReports != null)
            {
                // List layouts get the whole list and no single report, which is null in the
                // second position.
                DailyReportsReportController reportManager = new DailyReportsReportController(manager, null, dailyReports);
                foreach (Report r in dailyReportsReports)
                {
                    // Only layouts that are not single-item go on this page; the single-item ones
                    // are rendered per day in WriteDailyReport.
                    if (!reportManager.IsSingleItemDataType(r.GetReportDataType()))
                    {
                        string rName = Path.GetFileNameWithoutExtension(r.Name).GetValidFileName() + ".pdf";
                        PrepareReport(r, path + "Reports\\" + rName, reportManager);
                        // The link climbs one level because this page is in DailyReports and the
                        // PDF is in Reports.
                        content += InlineTagNewLine("li", InlineTag("a", new Dictionary<string, string> { { "href", "..\\Reports\\" + rName } }, r.Name));
                    }
                }
            }
            content += EndTagNewLine("ul");
            content += EndTagNewLine("div");

            content += HtmlEnd();

            File.WriteAllText(path + "DailyReports\\dailyreports.html", content, Encoding.UTF8);

            // Progress is raised before each day's page is written, from 0 for the first.
            for (int i = 0; i < dailyReports.Count; i++)
            {
                OnProgress((Convert.ToDouble(i) * 100d) / Convert.ToDouble(dailyReports.Count));
                WriteDailyReport(manager, dailyReports[i]);
            }
        }

        /// <summary>
        /// Writes one day's page: links to the neighbouring days, comments, weather, working hours,
        /// workers, work items, machines, deliveries and photo thumbnails, then its single-item
        /// reports. Afterwards it writes the pages of the day's photos.
        /// </summary>
        private void WriteDailyReport(DailyReportsController manager, DailyReport d)
        {
            // Details are loaded before the page reads the project, Workers, WorkItems, Photos and
            // the other collections below.
            manager.LoadDailyReportDetails(new List<DailyReport> { d });
            openTags = 0;
            string content = HtmlStart(d.Project.Name, ResX.TALDAREN.DailyReport + " " + d.Day.ToLongDateString(), 1);
            content += Menu(1);

            string submenu = InlineTag("a", new Dictionary<string, string> { { "href", "dailyreports.html" } }, ResX.TALDAREN.DailyReports);
            // Neighbours come from the project's daily reports sorted by Day; the links point to
            // pages written in the same run under the same dailyreport_yyyyMMdd naming.
            List<DailyReport> projectDailyReports = d.Project.DailyReports.OrderBy(x => x.Day).ToList();
            // The first report gets only a next link and the last only a previous link; of three
            // reports, the middle one gets both.
            if (d != projectDailyReports.First())
            {
                submenu += " | ";
                // IndexOf locates this report in the sorted list, and its predecessor is one
                // position earlier.
                DailyReport nPred = projectDailyReports[projectDailyReports.IndexOf(d) - 1];
                submenu += InlineTag("a", new Dictionary<string, string> { { "href", "dailyreport_" + nPred.Day.ToString("yyyyMMdd") + ".html" } }, ResX.TALDAREN.PreviousItem);
            }
            if (d != projectDailyReports.Last())
            {
                submenu += " | ";
                DailyReport nSucc = projectDailyReports[projectDailyReports.IndexOf(d) + 1];
                submenu += InlineTag("a", new Dictionary<string, string> { { "href", "dailyreport_" + nSucc.Day.ToString("yyyyMMdd") + ".html" } }, ResX.TALDAREN.NextItem);
            }
            content += StartTagNewLine("div", new Dictionary<string, string> { { "id", "submenu" } });
            content += submenu;
            content += EndTagNewLine("div");

            content += InlineTagNewLine("div", new Dictionary<string, string> { { "id", "content" } });

            if (!string.IsNullOrWhiteSpace(d.Comments))
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.Comments);
                content += InlineTagNewLine("p", d.Comments);
            }
            if (!string.IsNullOrWhiteSpace(d.CommentsByClient))
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.CommentsByClient);
                content += InlineTagNewLine("p", d.CommentsByClient);
            }

            content += InlineTagNewLine("h3", ResX.TALDAREN.WeatherData);
            List<string[]> tableLines = new List<string[]>
            {
                new[] {ResX.TALDAREN.Weather + ":", d.Weather},
                new[] {ResX.TALDAREN.Temperature + " " + ResX.TALDAREN.Minimum + ":", d.TemperatureMin?.ToString()},
                new[] {ResX.TALDAREN.Temperature + " " + ResX.TALDAREN.Maximum + ":", d.TemperatureMax?.ToString()},
                new[] {ResX.TALDAREN.Precipitation + ":", d.Precipitation?.ToString()},
                new[] {ResX.TALDAREN.WindSpeed + ":", d.WindSpeed?.ToString()}
            };
            // The delay note goes in as the second row, directly under the Weather row, with an
            // empty label.
            if (d.WeatherCausedDelay)
                tableLines.Insert(1, new[] { "", ResX.TALDAREN.WeatherCausedDelay });
            content += Table(tableLines, false, true);

            content += InlineTagNewLine("h3", ResX.TALDAREN.WorkingHours);
            content += Table(
                new List<string[]>
                {
                    new[] {ResX.TALDAREN.Start + ":", d.WorkTimeStart?.ToString()},
                    new[] {ResX.TALDAREN.End + ":", d.WorkTimeEnd?.ToString()},
                }, false, true);

            // Each optional table below appears only when its collection has entries; each has a
            // bold header row.
            if (d.Workers.Any())
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.Workers);
                tableLines = new List<string[]>
                {
                    new[] {ResX.TALDAREN.Company, ResX.TALDAREN.SiteManagers, ResX.TALDAREN.SiteSupervisors, ResX.TALDAREN.Foremen, ResX.TALDAREN.Craftsmen, ResX.TALDAREN.Workers, ResX.TALDAREN.Machinists, ResX.TALDAREN.Others}
                };
                // Workers are ordered by Company; the counts are written as plain numbers.
                foreach (Worker w in d.Workers.OrderBy(x => x.Company))
                    tableLines.Add(new[] { w.Company?.Name, w.SiteManagers.ToString(), w.Supervisors.ToString(), w.Foremen.ToString(), w.Craftsmen.ToString(), w.Workers.ToString(), w.Machinists.ToString(), w.Others.ToString() });
                content += Table(tableLines, true, false);
            }

            if (d.WorkItems.Any())
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.WorkItems);
                // The project's own WBSName and LocationName become the column titles, so those
                // headings follow the project's naming.
                tableLines = new List<string[]>
                {
                    new[] {ResX.TALDAREN.Company, d.Project.WBSName, d.Project.LocationName, ResX.TALDAREN.Description}
                };
                foreach (WorkItem wi in d.WorkItems.OrderBy(x => x.Company))
                    tableLines.Add(new[] { wi.Company?.Name, wi.WBSItem?.Name, wi.Location, wi.Description });
                content += Table(tableLines, true, false);
            }

            if (d.MachineOperations.Any())
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.Machines);
                tableLines = new List<string[]>
                {
                    new[] {ResX.TALDAREN.Company, ResX.TALDAREN.Machine, ResX.TALDAREN.Amount, ResX.TALDAREN.Duration}
                };
                foreach (MachineOperation mo in d.MachineOperations.OrderBy(x => x.Company))
                    tableLines.Add(new[] { mo.Company?.Name, mo.Machine?.Name, mo.Number.ToString(), mo.Hours.ToString() });
                content += Table(tableLines, true, false);
            }

            if (d.MaterialDeliveries.Any())
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.MaterialDeliveries);
                tableLines = new List<string[]>
                {
                    new[] {ResX.TALDAREN.Company, ResX.TALDAREN.Material, ResX.TALDAREN.Amount, ResX.TALDAREN.Unit, ResX.TALDAREN.Comments}
                };
                foreach (MaterialDelivery md in d.MaterialDeliveries.OrderBy(x => x.Company))
                    tableLines.Add(new[] { md.Company?.Name, md.Material, md.Quantity?.ToString(), md.Unit, md.Comment });
                content += Table(tableLines, true, false);
            }

            // Photos are ordered by FileDate and shown as thumbnails linking to their photo pages.
            if (d.Photos.Any())
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.Photos + ":");
                foreach (Photo p in d.Photos.OrderBy(x => x.FileDate))
                {
                    // Only photos with a GUID are shown, since the thumbnail and the page are
                    // named after it: GUID g gives Images\\g_thumb.jpg and Photos\\photo_g.html.
                    if (p.GUID != null)
                    {
                        content += StartTagNewLine("div");
                        // The img element is a void tag, so its markup is just the opening tag;
                        // that string is now in markup and is placed raw inside the a element.
                        content += InlineTagNewLine("a", new Dictionary<string, string> { { "href", "..\\Photos\\photo_" + p.GUID.Value.ToString() + ".html" } },
                            InlineTag("img", new Dictionary<string, string> { { "src", "..\\Images\\" + p.GUID.Value.ToString() + "_thumb.jpg" }, { "alt", p.Headline } }));
                        content += InlineTagNewLine("a", new Dictionary<string, string> { { "href", "..\\Photos\\photo_" + p.GUID.Value.ToString() + ".html" } }, InlineTag("p", p.Headline));
                        content += EndTagNewLine("div");
                    }
                }
            }

            content += EndTagNewLine("div");

            content += StartTagNewLine("div", new Dictionary<string, string> { { "id", "reports" } });
            content += InlineTagNewLine("h3", ResX.TALDAREN.Reports);
            content += StartTagNewLine("ul");
            if (dailyReportsReports != null)
            {
                // The single-item controller gets this day and no list.
                DailyReportsReportController reportManager = new DailyReportsReportController(manager, d, null);
                foreach (Report r in dailyReportsReports)
                {
                    // Single-item layouts are rendered once per day.
                    if (reportManager.IsSingleItemDataType(r.GetReportDataType()))
                    {
                        // The day is appended so each day gets its own PDF of the same layout:
                        // "Daily.frx" becomes "Daily_" plus the yyyyMMdd day, passed through
                        // GetValidFileName, plus ".pdf".
                        string rName = Path.GetFileNameWithoutExtension(r.Name) + "_" + d.Day.ToString("yyyyMMdd");
                        rName = rName.GetValidFileName() + ".pdf";
                        this.PrepareReport(r, path + "Reports\\" + rName, reportManager);
                        content += InlineTagNewLine("li", InlineTag("a", new Dictionary<string, string> { { "href", "..\\Reports\\" + rName } }, r.Name));
                    }
                }
            }
            content += EndTagNewLine("ul");
            content += EndTagNewLine("div");
            content += HtmlEnd();
            File.WriteAllText(path + "DailyReports\\dailyreport_" + d.Day.ToString("yyyyMMdd") + ".html", content, Encoding.UTF8);

            // Photo pages and images are written after the day's page; WritePhoto skips photos
            // without a GUID and photos already written in this run.
            foreach (Photo p in d.Photos)
            {
                this.WritePhoto(p);
            }
        }

        /// <summary>
        /// Writes Deficiencies\\deficiencies.html with a table of all deficiencies and the
        /// list-type reports, then a page per deficiency through WriteDeficiency.
        /// </summary>
        private void WriteDeficiencies()
        {
            OnProgress(0);
            DeficienciesController manager = new DeficienciesController(projectID, userName);
            Project project = manager.GetProject(projectID);

            openTags = 0;
            string content = HtmlStart(project.Name, ResX.TALDAREN.Deficiencies, 1);

            content += Menu(1);

            // The same list feeds the table, the list report controller and the detail pages.
            List<Deficiency> deficiencies = manager.GetDeficiencies();
            content += InlineTagNewLine("div", new Dictionary<string, string> { { "id", "content" } });
            List<string[]> tableLines = new List<string[]>
            {
                new[] {ResX.TALDAREN.Number, ResX.TALDAREN.DeficiencyType, ResX.TALDAREN.Description, project.WBSName, project.LocationName, ResX.TALDAREN.Status, ResX.TALDAREN.DiscoveredOn, ResX.TALDAREN.DueDate}
            };
            // The number cell links only when a number is set and is empty otherwise; the
            // description cell always links, so every deficiency can be reached from the table.
            foreach (Deficiency d in deficiencies)
                tableLines.Add(new[] { d.Number != null ? InlineTag("a", new Dictionary<string, string> { { "href", "deficiency_" + d.ID.ToString() + ".html" } }, d.Number.Value.ToString()) : null,
                    d.DeficiencyType?.Name, InlineTag("a", new Dictionary<string, string> { { "href", "deficiency_" + d.ID.ToString() + ".html" } }, d.Description),
                    d.WBSItem?.Name, d.Location, d.Status?.Name, d.DateEntered?.ToShortDateString(), d.Deadline?.ToShortDateString()});
            content += Table(tableLines, true, false);
            content += EndTagNewLine("div");

            content += StartTagNewLine("div", new Dictionary<string, string> { { "id", "reports" } });
            content += InlineTagNewLine("h3", ResX.TALDAREN.Reports);
            content += StartTagNewLine("ul");
            if (deficienciesReports != null)
            {
                // The list controller gets the deficiency list in the fourth position and null for
                // the single-item arguments.
                DeficienciesReportController reportManager = new DeficienciesReportController(manager, null, null, deficiencies);
                foreach (Report r in deficienciesReports)
                {
                    // List-type layouts only; the single-item layouts are rendered in
                    // WriteDeficiency.
                    if (!reportManager.IsSingleItemDataType(r.GetReportDataType()))
                    {
                        string rName = Path.GetFileNameWithoutExtension(r.Name).GetValidFileName() + ".pdf";
                        PrepareReport(r, path + "Reports\\" + rName, reportManager);
                        content += InlineTagNewLine("li", InlineTag("a", new Dictionary<string, string> { { "href", "..\\Reports\\" + rName } }, r.Name));
                    }
                }
            }

            content += EndTagNewLine("ul");
            content += EndTagNewLine("div");
            content += HtmlEnd();

            File.WriteAllText(path + "Deficiencies\\deficiencies.html", content, Encoding.UTF8);

            // Progress is raised before each detail page, from 0 for the first.
            for (int i = 0; i < deficiencies.Count; i++)
            {
                OnProgress((Convert.ToDouble(i) * 100d) / Convert.ToDouble(deficiencies.Count));
                WriteDeficiency(manager, deficiencies[i]);
            }
        }

        /// <summary>
        /// Writes one deficiency's page named after its ID: links to its neighbours, description,
        /// safety flag, comments, details, current status, causers, history and photos, then its
        /// single-item reports, and afterwards its photo pages.
        /// </summary>
        private void WriteDeficiency(DeficienciesController manager, Deficiency d)
        {
            // Details are loaded before the page reads the project, causers, history and photos.
            manager.LoadDeficiencyDetails(new List<Deficiency> { d });

            openTags = 0;
            string content = HtmlStart(d.Project.Name, ResX.TALDAREN.Deficiency, 1);
            content += Menu(1);

            string submenu = InlineTag("a", new Dictionary<string, string> { { "href", "deficiencies.html" } }, ResX.TALDAREN.Deficiencies);

            // Neighbours come from the project's deficiencies sorted by Number; because Number is
            // nullable, deficiencies without a number sort before numbered ones.
            List<Deficiency> projectDeficiencies = d.Project.Deficiencies.OrderBy(x => x.Number).ToList();
            if (d != projectDeficiencies.First())
            {
                submenu += " | ";
                Deficiency nPred = projectDeficiencies[projectDeficiencies.IndexOf(d) - 1];
                submenu += InlineTag("a", new Dictionary<string, string> { { "href", "deficiency_" + nPred.ID.ToString() + ".html" } }, ResX.TALDAREN.PreviousItem);
            }
            if (d != projectDeficiencies.Last())
            {
                submenu += " | ";
                Deficiency nSucc = projectDeficiencies[projectDeficiencies.IndexOf(d) + 1];
                submenu += InlineTag("a", new Dictionary<string, string> { { "href", "deficiency_" + nSucc.ID.ToString() + ".html" } }, ResX.TALDAREN.NextItem);
            }
            content += StartTagNewLine("div", new Dictionary<string, string> { { "id", "submenu" } });
            content += submenu;
            content += EndTagNewLine("div");

            content += InlineTagNewLine("div", new Dictionary<string, string> { { "id", "content" } });

            content += InlineTagNewLine("h3", ResX.TALDAREN.Description);
            content += InlineTagNewLine("p", d.Description);
            // The safety flag is shown as a bold paragraph right under the description.
            if (d.IsSafetyIssue)
                content += InlineTagNewLine("p", InlineTag("b", ResX.TALDAREN.SafetyDeficiency));
            if (!string.IsNullOrWhiteSpace(d.Comments))
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.Comments);
                content += InlineTagNewLine("p", d.Comments);
            }

            content += InlineTagNewLine("h3", ResX.TALDAREN.Details);
            // The date rows here use the full ToString form of the stored value, while the status
            // date below uses the short date form.
            List<string[]> tableLines = new List<string[]>
            {
                new[] {ResX.TALDAREN.Number + ":", d.Number?.ToString()},
                new[] {ResX.TALDAREN.DeficiencyType + ":", d.DeficiencyType?.Name},
                new[] {d.Project.WBSName + ":", d.WBSItem?.Name},
                new[] {d.Project.LocationName + ":", d.Location},
                new[] {ResX.TALDAREN.EnteredOn + ":", d.DateEntered?.ToString()},
                new[] {ResX.TALDAREN.EnteredBy + ":", d.EnteredByClient ? d.EnteredBy + " (" + ResX.TALDAREN.Client + ")" : d.EnteredBy},
                new[] {ResX.TALDAREN.DueDate + ":", d.Deadline?.ToString()},
                new[] {ResX.TALDAREN.EstimatedCosts + ":", d.EstimatedCosts.HasValue ? d.EstimatedCosts.Value.ToString("n") + " €" : null},
                new[] {ResX.TALDAREN.Occasion + ":", d.Occasion == null ? null : (d.Occasion.Date != null ? d.Occasion.Name + " (" + d.Occasion.Date.Value.ToShortDateString() + ")" : d.Occasion.Name)},
            };
            content += Table(tableLines, false, true);

            content += InlineTagNewLine("h3", ResX.TALDAREN.CurrentStatus);
            // The current status is a separate label and value table; missing members leave empty
            // cells.
            tableLines = new List<string[]>
            {
                new[] {ResX.TALDAREN.Status + ":", d.Status?.Name},
                new[] {ResX.TALDAREN.Date + ":", d.StatusDate?.ToShortDateString()},
                new[] {ResX.TALDAREN.Comments + ":", d.StatusComment},
                new[] {ResX.TALDAREN.EnteredBy + ":", d.StatusEnteredBy}
            };
            content += Table(tableLines, false, true);

            // Causers keep the order of the collection; each row shows company, deadline, status,
            // status date, who entered it and the comment.
            if (d.Causers.Any())
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.Causers);
                tableLines = new List<string[]>
                {
                    new[] {ResX.TALDAREN.Company, ResX.TALDAREN.DueDate, ResX.TALDAREN.Status, ResX.TALDAREN.Date, ResX.TALDAREN.EnteredOn, ResX.TALDAREN.Comments}
                };
                foreach (DeficiencyCauser dc in d.Causers)
                {
                    tableLines.Add(new[] { dc.Company?.Name, dc.Deadline?.ToShortDateString(), dc.Status?.Name, dc.StatusDate?.ToShortDateString(), dc.StatusEnteredBy, dc.StatusComment });
                }
                content += Table(tableLines, true, false);
            }

            if (d.History.Any())
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.History);
                tableLines = new List<string[]>
                {
                    new[] {ResX.TALDAREN.Company, ResX.TALDAREN.Status, ResX.TALDAREN.Date, ResX.TALDAREN.DueDate, ResX.TALDAREN.EnteredOn, ResX.TALDAREN.Comments}
                };
                // History rows show the date in short form; Date is read without a null check,
                // while Deadline may be missing.
                foreach (DeficiencyHistoryItem dhi in d.History)
                {
                    tableLines.Add(new[] { dhi.Company, dhi.Status, dhi.Date.ToShortDateString(), dhi.Deadline?.ToShortDateString(), dhi.Employee, dhi.Comment });
                }
                content += Table(tableLines, true, false);
            }

            if (d.Photos.Any())
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.Photos);
                foreach (Photo p in d.Photos.OrderBy(x => x.FileDate))
                {
                    if (p.GUID != null)
                    {
                        content += StartTagNewLine("div");
                        content += InlineTagNewLine("a", new Dictionary<string, string> { { "href", "..\\Photos\\photo_" + p.GUID.Value.ToString() + ".html" } },
                            InlineTag("img", new Dictionary<string, string> { { "src", "..\\Images\\" + p.GUID.Value.ToString() + "_thumb.jpg" }, { "alt", p.Headline } }));
                        content += InlineTagNewLine("a", new Dictionary<string, string> { { "href", "..\\Photos\\photo_" + p.GUID.Value.ToString() + ".html" } }, InlineTag("p", p.Headline));
                        content += EndTagNewLine("div");
                    }
                }
            }

            content += EndTagNewLine("div");

            content += StartTagNewLine("div", new Dictionary<string, string> { { "id", "reports" } });
            content += InlineTagNewLine("h3", ResX.TALDAREN.Reports);
            content += StartTagNewLine("ul");
            if (deficienciesReports != null)
            {
                // The single-item controller gets this deficiency and null for the list arguments.
                DeficienciesReportController reportManager = new DeficienciesReportController(manager, d, null, null);
                foreach (Report r in deficienciesReports)
                {
                    if (reportManager.IsSingleItemDataType(r.GetReportDataType()))
                    {
                        // The ID keeps PDFs of one layout apart per deficiency: "Sheet.frx" for ID
                        // 17 gives "Sheet_17" passed through GetValidFileName plus ".pdf".
                        string rName = Path.GetFileNameWithoutExtension(r.Name) + "_" + d.ID;
                        rName = rName.GetValidFileName() + ".pdf";
                        PrepareReport(r, path + "Reports\\" + rName, reportManager);
                        content += InlineTagNewLine("li", InlineTag("a", new Dictionary<string, string> { { "href", "..\\Reports\\" + rName } }, r.Name));
                    }
                }
            }
            content += EndTagNewLine("ul");
            content += EndTagNewLine("div");
            content += HtmlEnd();
            File.WriteAllText(path + "Deficiencies\\deficiency_" + d.ID.ToString() + ".html", content, Encoding.UTF8);

            foreach (Photo p in d.Photos)
            {
                this.WritePhoto(p);
            }
        }

        /// <summary>
        /// Writes Drawings\\drawings.html with a table of all drawings and the list-type reports,
        /// then a page per drawing through WriteDrawing, which also writes each drawing's version
        /// pages.
        /// </summary>
        private void WriteDrawings()
        {
            OnProgress(0);
            DrawingsController manager = new DrawingsController(projectID, userName);
            Project project = manager.GetProject(projectID);

            openTags = 0;
            string content = HtmlStart(project.Name, ResX.TALDAREN.Drawings, 1);

            content += Menu(1);

            // The same list feeds the table, the list report controller and the detail pages.
            List<Drawing> drawings = manager.GetDrawings();

            content += InlineTagNewLine("div", new Dictionary<string, string> { { "id", "content" } });
            List<string[]> tableLines = new List<string[]>
            {
                new[] {ResX.TALDAREN.Number, ResX.TALDAREN.ClientDrawingNumber, ResX.TALDAREN.DrawingVersion, ResX.TALDAREN.Description, project.WBSName, ResX.TALDAREN.Designer}
            };
            // Number and description both link to "drawing_" plus the ID plus ".html"; the
            // designer column shows the company name only when the designer and the designer's
            // company are both set.
            foreach (Drawing d in drawings)
                tableLines.Add(new[] {
                    InlineTag("a", new Dictionary<string, string> { { "href", "drawing_" + d.ID.ToString() + ".html" } }, d.Number),
                    d.ClientNumber, d.CurrentVersion?.Name, InlineTag("a", new Dictionary<string, string> { { "href", "drawing_" + d.ID.ToString() + ".html" } }, d.Description),
                    d.WBSItem?.Name, d.Designer != null && d.Designer.Company != null ? d.Designer.Company.Name : null});
            content += Table(tableLines, true, false);

            content += EndTagNewLine("div");

            content += InlineTagNewLine("h3", ResX.TALDAREN.Reports);
            content += StartTagNewLine("ul");
            if (drawingsReports != null)
            {
                // This controller takes the project first, then the manager, no single drawing and
                // the list.
                DrawingsReportController reportManager = new DrawingsReportController(project, manager, null, drawings);
                foreach (Report r in drawingsReports)
                {
                    // List-type layouts only; single-item layouts are rendered in WriteDrawing.
                    if (!reportManager.IsSingleItemDataType(r.GetReportDataType()))
                    {
                        string rName = Path.GetFileNameWithoutExtension(r.Name).GetValidFileName() + ".pdf";
                        PrepareReport(r, path + "Reports\\" + rName, reportManager);
                        content += InlineTagNewLine("li", InlineTag("a", new Dictionary<string, string> { { "href", "..\\Reports\\" + rName } }, r.Name));
                    }
                }
            }
            content += EndTagNewLine("ul");

            content += HtmlEnd();

            File.WriteAllText(path + "Drawings\\drawings.html", content, Encoding.UTF8);

            // Progress is raised before each drawing page, from 0 for the first.
            for (int i = 0; i < drawings.Count; i++)
            {
                OnProgress((Convert.ToDouble(i) * 100d) / Convert.ToDouble(drawings.Count));
                WriteDrawing(project, manager, drawings[i]);
            }
        }

        /// <summary>
        /// Writes one drawing's page named after its ID: links to its neighbours, description,
        /// comment, details, versions and history, then its single-item reports, and finally a page
        /// for each version.
        /// </summary>
        private void WriteDrawing(Project project, DrawingsController manager, Drawing d)
        {
            manager.LoadDrawingDetails(new List<Drawing> { d });
            openTags = 0;
            string content = HtmlStart(d.Project.Name, ResX.TALDAREN.Drawing + " " + d.Number, 1);
            content += Menu(1);

            string submenu = InlineTag("a", new Dictionary<string, string> { { "href", "drawings.html" } }, ResX.TALDAREN.Drawings);
            // Neighbours come from the project's drawings sorted by Number; the first gets only a
            // next link and the last only a previous link.
            List<Drawing> drawings = d.Project.Drawings.OrderBy(x => x.Number).ToList();
            if (d != drawings.First())
            {
                submenu += " | ";
                Drawing nPred = drawings[drawings.IndexOf(d) - 1];
                submenu += InlineTag("a", new Dictionary<string, string> { { "href", "drawing_" + nPred.ID.ToString() + ".html" } }, ResX.TALDAREN.PreviousItem);
            }
            if (d != drawings.Last())
            {
                submenu += " | ";
                Drawing nSucc = drawings[drawings.IndexOf(d) + 1];
                submenu += InlineTag("a", new Dictionary<string, string> { { "href", "drawing_" + nSucc.ID.ToString() + ".html" } }, ResX.TALDAREN.NextItem);
            }
            content += StartTagNewLine("div", new Dictionary<string, string> { { "id", "submenu" } });
            content += submenu;
            content += EndTagNewLine("div");

            content += InlineTagNewLine("div", new Dictionary<string, string> { { "id", "content" } });

            content += InlineTagNewLine("h3", ResX.TALDAREN.Description);
            content += InlineTagNewLine("p", d.Description);
            if (!string.IsNullOrWhiteSpace(d.Comment))
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.Comments);
                content += InlineTagNewLine("p", d.Comment);
            }


            content += InlineTagNewLine("h3", ResX.TALDAREN.Details);
            // The version row shows the current version's Index, while the list page shows its
            // Name.
            List<string[]> tableLines = new List<string[]>
            {
                new[] {ResX.TALDAREN.Number + ":", d.Number},
                new[] {ResX.TALDAREN.ClientDrawingNumber + ":", d.ClientNumber},
                new[] {ResX.TALDAREN.DrawingVersion + ":", d.CurrentVersion?.Index},
                new[] {d.Project.WBSName + ":", d.WBSItem?.Name},
                new[] {ResX.TALDAREN.DesignedOn + ":", d.DateDesigned?.ToShortDateString()},
                new[] {ResX.TALDAREN.DesignedBy + ":", d.DesignedBy},
                new[] {ResX.TALDAREN.Designer + ":", d.Designer != null && d.Designer.Company != null ? d.Designer.Company.Name : null},
                new[] {ResX.TALDAREN.DesignPhase + ":", d.DesignPhase?.Name},
                new[] {ResX.TALDAREN.DesignState + ":", d.DesignState?.Name},
                new[] {ResX.TALDAREN.DrawingKind + ":", d.DrawingKind?.Name},
                new[] {ResX.TALDAREN.DrawingType + ":", d.DrawingType?.Name},
                new[] {ResX.TALDAREN.DrawingReceived + ":", d.Received?.ToShortDateString()},
                new[] {ResX.TALDAREN.Scale + ":", d.Scale},
                new[] {ResX.TALDAREN.DrawingSize + ":", d.Size}
            };
            content += Table(tableLines, false, true);

            // Each version row links to the version page written at the end of this method in the
            // same folder.
            if (d.Versions.Any())
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.Versions);
                tableLines = new List<string[]>
                {
                    new[] {ResX.TALDAREN.Index, ResX.TALDAREN.Description, ResX.TALDAREN.DesignPhase, ResX.TALDAREN.DesignState, ResX.TALDAREN.DrawnOn}
                };
                // Versions keep the order of the collection, without sorting.
                foreach (DrawingVersion dv in d.Versions)
                    tableLines.Add(new[] {
                        InlineTag("a", new Dictionary<string, string> { { "href", "drawingversion_" + dv.ID.ToString() + ".html" } }, dv.Index),
                        InlineTag("a", new Dictionary<string, string> { { "href", "drawingversion_" + dv.ID.ToString() + ".html" } }, dv.Description),
                        dv.DesignPhase?.Name, dv.DesignState?.Name, dv.DateDrawn?.ToShortDateString()});
                content += Table(tableLines, true, false);
            }
            if (d.History.Any())
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.History);
                tableLines = new List<string[]>
                {
                    new[] {ResX.TALDAREN.Date, ResX.TALDAREN.Description, ResX.TALDAREN.Employee}
                };
                foreach (DrawingHistoryItem dhi in d.History)
                    tableLines.Add(new[] { dhi.Date?.ToShortDateString(), dhi.Action, dhi.Employee });
                content += Table(tableLines, true, false);
            }

            content += EndTagNewLine("div");

            content += StartTagNewLine("div", new Dictionary<string, string> { { "id", "reports" } });
            content += InlineTagNewLine("h3", ResX.TALDAREN.Reports);
            content += StartTagNewLine("ul");
            if (drawingsReports != null)
            {
                DrawingsReportController reportManager = new DrawingsReportController(project, manager, d, null);
                foreach (Report r in drawingsReports)
                {
                    if (reportManager.IsSingleItemDataType(r.GetReportDataType()))
                    {
                        string rName = Path.GetFileNameWithoutExtension(r.Name) + "_" + d.ID;
                        rName = rName.GetValidFileName() + ".pdf";
                        PrepareReport(r, path + "Reports\\" + rName, reportManager);
                        content += InlineTagNewLine("li", InlineTag("a", new Dictionary<string, string> { { "href", "..\\Reports\\" + rName } }, r.Name));
                    }
                }
            }
            content += EndTagNewLine("ul");
            content += EndTagNewLine("div");

            content += HtmlEnd();
            File.WriteAllText(path + "Drawings\\drawing_" + d.ID.ToString() + ".html", content, Encoding.UTF8);

            // Version pages are written after the drawing page; each one may download files into
            // the Files folder.
            foreach (DrawingVersion v in d.Versions)
            {
                WriteDrawingVersion(v);
            }

        }

        /// <summary>
        /// Writes Drawings\\drawingversion_ID.html with the version's details and a file table,
        /// then downloads each file into Files\\drawingversion_ID so the page's file links resolve.
        /// </summary>
        private void WriteDrawingVersion(DrawingVersion d)
        {
            openTags = 0;
            // The title joins drawing number and index with no separator, so number "A-100" and
            // index "B" give "A-100B".
            string content = HtmlStart(d.Drawing.Project.Name, ResX.TALDAREN.DrawingVersion + " " + d.Drawing.Number + d.Index, 1);
            content += Menu(1);

            // A version page links back only to its drawing; it has no previous or next links.
            string submenu = InlineTag("a", new Dictionary<string, string> { { "href", "drawing_" + d.Drawing.ID.ToString() + ".html" } }, ResX.TALDAREN.Drawing);
            content += StartTagNewLine("div", new Dictionary<string, string> { { "id", "submenu" } });
            content += submenu;
            content += EndTagNewLine("div");

            content += InlineTagNewLine("div", new Dictionary<string, string> { { "id", "content" } });

            content += InlineTagNewLine("h3", ResX.TALDAREN.Description);
            content += InlineTagNewLine("p", d.Description);
            if (!string.IsNullOrWhiteSpace(d.Comment))
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.Comments);
                content += InlineTagNewLine("p", d.Comment);
            }


            content += InlineTagNewLine("h3", ResX.TALDAREN.Details);
            List<string[]> tableLines = new List<string[]>
            {
                new[] {ResX.TALDAREN.Index + ":", d.Index},
                new[] {ResX.TALDAREN.Name + ":", d.Name},
                new[] {ResX.TALDAREN.DesignPhase + ":", d.DesignPhase?.Name},
                new[] {ResX.TALDAREN.DesignState + ":", d.DesignState?.Name},
                new[] {ResX.TALDAREN.DrawnOn + ":", d.DateDrawn?.ToShortDateString()},
                new[] {ResX.TALDAREN.DrawnBy + ":", d.DrawnBy},
                new[] {ResX.TALDAREN.ApprovedOn + ":", d.DateApproved?.ToShortDateString()},
                new[] {ResX.TALDAREN.ApprovedBy + ":", d.ApprovedBy},
            };
            content += Table(tableLines, false, true);

            // The file table appears only when the version has files.
            if (d.Files.Any())
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.Files);
                tableLines = new List<string[]>
                {
                    new[] {ResX.TALDAREN.FileName, ResX.TALDAREN.Date, ResX.TALDAREN.FileSize}
                };
                // Each file links to Files\\drawingversion_ID\\ plus its name, the same folder the
                // downloads below write into. The stored size is multiplied by 1024 before
                // formatting, so 2048 is passed as 2097152, and a missing size shows "0 kB".
                foreach (DrawingFile f in d.Files)
                    tableLines.Add(new[] {
                        InlineTag("a", new Dictionary<string, string> { { "href", "..\\Files\\drawingversion_" + d.ID.ToString() + "\\" + f.FileName } }, f.FileName),
                        f.FileDate?.ToString(), f.FileSize != null ? BELVOVEX.Tools.SystemTools.IO.FileSize(f.FileSize.Value * 1024) : "0 kB"});
                content += Table(tableLines, true, false);
            }


            content += EndTagNewLine("div");

            content += HtmlEnd();
            File.WriteAllText(path + "Drawings\\drawingversion_" + d.ID.ToString() + ".html", content, Encoding.UTF8);

            //create directory and write files
            foreach (DrawingFile df in d.Files)
            {
                // Files without a GUID have no stored content and are skipped.
                if (df.GUID != null)
                {
                    // Both the folder and the target are resolved to full paths so that parts such
                    // as ".." in a file name are applied before the comparison.
                    string fileDirectory = Path.GetFullPath(path + "Files\\drawingversion_" + d.ID);
                    string targetFile = Path.GetFullPath(Path.Combine(fileDirectory, df.FileName));
                    // The trailing separator makes the prefix exact: for folder drawingversion_1
                    // the prefix ends in "drawingversion_1\\", so a path inside drawingversion_12
                    // does not match.
                    string directoryPrefix = fileDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    // A file whose resolved path lies outside the version's folder, such as a name
                    // starting with "..\\", is skipped; the comparison ignores case.
                    if (!targetFile.StartsWith(directoryPrefix, StringComparison.OrdinalIgnoreCase))
                        continue;
                    // The folder is created only when a file passes the check, so versions with no
                    // downloadable files leave no empty folder.
                    if (!Directory.Exists(path + "Files\\drawingversion_" + d.ID))
                        Directory.CreateDirectory(path + "Files\\drawingversion_" + d.ID);
                    this.fileManager.Download((Guid)df.GUID, targetFile);
                }
            }
        }

        /// <summary>
        /// Writes Meetings\\meetings.html with one table per meeting type, then a page per meeting
        /// through WriteMeeting. Unlike the other list pages, it has no reports block.
        /// </summary>
        private void WriteMeetings()
        {
            OnProgress(0);
            MeetingsController manager = new MeetingsController(projectID, userName);
            Project project = manager.GetProject(projectID);

            openTags = 0;
            string content = HtmlStart(project.Name, ResX.TALDAREN.Meetings, 1);

            content += Menu(1);

            // Meeting types define both the grouping on this page and the order in which meetings
            // are collected.
            List<MeetingType> meetingTypes = manager.GetMeetingTypes();

            // Collects every meeting shown, in type order and then in the order GetMeetings
            // returns, so detail pages are written in that same order.
            List<Meeting> meetings = new List<Meeting>();

            content += InlineTagNewLine("div", new Dictionary<string, string> { { "id", "content" } });

            // Each meeting type adds a heading and its own table with a bold header row.
            foreach (MeetingType mt in meetingTypes)
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.MeetingTypes);
                List<string[]> tableLines;
                tableLines = new List<string[]>
                {
                    new[] {ResX.TALDAREN.Header, ResX.TALDAREN.Date}
                };
                foreach (Meeting m in manager.GetMeetings(mt))
                {
                    // The headline links to "meeting_" plus the ID plus ".html"; the date cell
                    // wraps the short date in parentheses and stays empty when no date is set.
                    tableLines.Add(new[] { InlineTag("a", new Dictionary<string, string> { { "href", "meeting_" + m.ID.ToString() + ".html" } }, m.Headline), m.Date != null ? " (" + m.Date.Value.ToShortDateString() + ")" : null });
                    meetings.Add(m);
                }
                content += Table(tableLines, true, false);
            }

            content += EndTagNewLine("div");

            content += HtmlEnd();

            File.WriteAllText(path + "Meetings\\meetings.html", content, Encoding.UTF8);

            // Progress counts all meetings across all types.
            for (int i = 0; i < meetings.Count; i++)
            {
                OnProgress((Convert.ToDouble(i) * 100d) / Convert.ToDouble(meetings.Count));
                WriteMeeting(manager, meetings[i]);
            }
        }

        /// <summary>
        /// Writes Meetings\\meeting_ID.html: links to neighbouring meetings of the same type,
        /// comment, details, attendees, distribution list and the items of each topic with their
        /// history, then the meeting's single-item reports.
        /// </summary>
        private void WriteMeeting(MeetingsController manager, Meeting m)
        {
            // Details are loaded before the page reads the meeting type, topics, attendees and
            // distribution list.
            manager.LoadMeetingDetails(m);
            openTags = 0;
            string content = HtmlStart(m.MeetingType.Project.Name, m.MeetingType.Name + " " + m.Headline, 1);
            content += Menu(1);

            string submenu = InlineTag("a", new Dictionary<string, string> { { "href", "meetings.html" } }, ResX.TALDAREN.Meetings);
            // Neighbours are taken within the same meeting type, sorted by Date; meetings without
            // a date sort first.
            List<Meeting> meetings = m.MeetingType.Meetings.OrderBy(x => x.Date).ToList();
            if (m != meetings.First())
            {
                submenu += " | ";
                Meeting nPred = meetings[meetings.IndexOf(m) - 1];
                submenu += InlineTag("a", new Dictionary<string, string> { { "href", "meeting_" + nPred.ID.ToString() + ".html" } }, ResX.TALDAREN.PreviousItem);
            }
            if (m != meetings.Last())
            {
                submenu += " | ";
                Meeting nSucc = meetings[meetings.IndexOf(m) + 1];
                submenu += InlineTag("a", new Dictionary<string, string> { { "href", "meeting_" + nSucc.ID.ToString() + ".html" } }, ResX.TALDAREN.NextItem);
            }

            if (!string.IsNullOrWhiteSpace(m.Comment))
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.Comments);
                content += InlineTagNewLine("p", m.Comment);
            }

            content += StartTagNewLine("div", new Dictionary<string, string> { { "id", "submenu" } });
            content += submenu;
            content += EndTagNewLine("div");

            content += InlineTagNewLine("div", new Dictionary<string, string> { { "id", "content" } });

            content += InlineTagNewLine("h3", ResX.TALDAREN.Details);
            // Labels in this table have no colon but are still bolded, since the first column is
            // bold.
            List<string[]> tableLines = new List<string[]>
            {
                new[] {ResX.TALDAREN.Date, m.Date?.ToShortDateString()},
                new[] {ResX.TALDAREN.Time, m.Time},
                new[] {ResX.TALDAREN.Location, m.Location},
                new[] {ResX.TALDAREN.Header, m.Headline},
                new[] {ResX.TALDAREN.PreparedOn, m.DateSigned},
                new[] {ResX.TALDAREN.PreparedBy, m.PersonSigned}
            };
            content += Table(tableLines, false, true);

            // Employee members go through null-conditional access, so an attendee without an
            // employee gives empty cells.
            if (m.Attendees.Any())
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.Attendees);
                tableLines = new List<string[]>
                {
                    new[] {ResX.TALDAREN.Company, ResX.TALDAREN.Employee, ResX.TALDAREN.EmailAddress, ResX.TALDAREN.PhoneNumber, ResX.TALDAREN.MobilePhoneNumber}
                };
                // Each row carries the attendee's comment after the contact fields.
                foreach (MeetingAttendee ma in m.Attendees)
                    tableLines.Add(new[] { ma.Employee?.Company?.Name, ma.Employee?.Name, ma.Employee?.Email, ma.Employee?.Phone, ma.Employee?.Mobile, ma.Comment });
                content += Table(tableLines, true, false);
            }

            if (m.DistributionList.Any())
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.Distribution);
                tableLines = new List<string[]>
                {
                    new[] {ResX.TALDAREN.Company, ResX.TALDAREN.Employee, ResX.TALDAREN.EmailAddress, ResX.TALDAREN.PhoneNumber, ResX.TALDAREN.MobilePhoneNumber}
                };
                foreach (MeetingDistributionItem mdi in m.DistributionList)
                    tableLines.Add(new[] { mdi.Employee?.Company?.Name, mdi.Employee?.Name, mdi.Employee?.Email, mdi.Employee?.Phone, mdi.Employee?.Mobile, mdi.Comment });
                content += Table(tableLines, true, false);
            }

            // Topics are ordered by Sort, and only topics with items get a heading.
            foreach (Topic topic in m.Topics.OrderBy(x => x.Sort))
            {
                if (topic.Items.Any())
                {
                    content += InlineTagNewLine("h3", topic.FullName);
                    // Items are kept only if their Topic points back to this topic, then sorted by
                    // Structure, so an item in this list that names another topic is not shown
                    // here.
                    foreach (MeetingItemBase item in topic.Items.Where(x => x.Topic == topic).OrderBy(x => x.Structure))
                    {
                        // One label and value table per item.
                        content += Table(
                            new List<string[]>
                            {
                                new[] {ResX.TALDAREN.Structure + ":", item.Structure},
                                new[] {ResX.TALDAREN.Header + ":", item.Headline},
                                new[] {ResX.TALDAREN.Date + ":", item.Date?.ToShortDateString()},
                                new[] {ResX.TALDAREN.Description + ":", item.Description},
                                new[] {ResX.TALDAREN.CreatedBy + ":", item.InitiatedBy?.Name},
                                new[] {ResX.TALDAREN.DoneOn + ":", item.DoneOn?.ToShortDateString()},
                                new[] {ResX.TALDAREN.Meeting + ":", item is MeetingItem ? (item as MeetingItem).OriginalMeeting : null},
                                new[] {ResX.TALDAREN.Responsible + ":", item.Responsibles != null && item.Responsibles.Any() ? String.Join(", ", item.Responsibles.ToList().ConvertAll(x => x.Name)) : null},
                            }, false, true);
                        // An item's history follows its table under an h4 heading, ordered by
                        // date.
                        if (item.History.Any())
                        {
                            content += InlineTagNewLine("h4", ResX.TALDAREN.History);
                            tableLines = new List<string[]>
                            {
                                new[] {ResX.TALDAREN.Date, ResX.TALDAREN.Text, ResX.TALDAREN.DueDate, ResX.TALDAREN.Responsible}
                            };
                            foreach (MeetingHistoryItem mhi in item.History.OrderBy(x => x.Date))
                            {
                                tableLines.Add(new[] { mhi.Date.ToShortDateString(), mhi.Text, mhi.TodoUntil?.ToShortDateString(), mhi.Responsibles });
                            }
                            content += Table(tableLines, true, false);
                        }
                    }
                }
            }


            content += EndTagNewLine("div");

            content += StartTagNewLine("div", new Dictionary<string, string> { { "id", "reports" } });
            content += InlineTagNewLine("h3", ResX.TALDAREN.Reports);
            content += StartTagNewLine("ul");
            if (meetingsReports != null)
            {
                // The report controller gets this meeting and all its items from GetMeetingItems,
                // which does not apply the topic filter used on the page.
                MeetingsReportController reportManager = new MeetingsReportController(manager, m, GetMeetingItems(m));
                foreach (Report r in meetingsReports)
                {
                    if (reportManager.IsSingleItemDataType(r.GetReportDataType()))
                    {
                        // The meeting ID keeps PDFs of one layout apart per meeting.
                        string rName = Path.GetFileNameWithoutExtension(r.Name) + "_" + m.ID;
                        rName = rName.GetValidFileName() + ".pdf";
                        PrepareReport(r, path + "Reports\\" + rName, reportManager);
                        content += InlineTagNewLine("li", InlineTag("a", new Dictionary<string, string> { { "href", "..\\Reports\\" + rName } }, r.Name));
                    }
                }
            }
            content += EndTagNewLine("ul");
            content += EndTagNewLine("div");

            content += HtmlEnd();
            File.WriteAllText(path + "Meetings\\meeting_" + m.ID.ToString() + ".html", content, Encoding.UTF8);
        }

        /// <summary>
        /// Flattens the items of all topics into one list in topic order as stored, with no sorting
        /// or filtering; an item listed under two topics is added twice. Used for the meeting
        /// reports and the raw data export.
        /// </summary>
        private static List<MeetingItemBase> GetMeetingItems(Meeting m)
        {
            List<MeetingItemBase> items = new List<MeetingItemBase>();
            foreach (Topic topic in m.Topics)
            {
                foreach (MeetingItemBase item in topic.Items)
                {
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// Writes Photos\\photos.html with a table of all photos and the list-type reports, then a
        /// page per photo through WritePhoto, which skips photos already written by the daily
        /// report and deficiency pages.
        /// </summary>
        private void WritePhotos()
        {
            OnProgress(0);
            PhotosController manager = new PhotosController(projectID, userName);
            Project project = manager.GetProject(projectID);
            // Index
            openTags = 0;
            string content = HtmlStart(project.Name, ResX.TALDAREN.Photos, 1);
            content += Menu(1);

            // The same list feeds the table, the list report controller and the detail pages.
            List<Photo> photos = manager.GetPhotos();

            content += InlineTagNewLine("div", new Dictionary<string, string> { { "id", "content" } });
            List<string[]> tableLines = new List<string[]>
            {
                new[] { ResX.TALDAREN.Header, project.WBSName, project.LocationName, ResX.TALDAREN.PhotoTakenBy, ResX.TALDAREN.PhotoTakenOn, ResX.TALDAREN.FileName
                },
            };
            // Only photos with a GUID get a link, since the page name is built from it; others
            // show their headline as plain text and get no page.
            foreach (Photo p in photos)
                tableLines.Add(new[] { p.GUID != null ? InlineTag("a",new Dictionary<string, string> { {"href","photo_"+p.GUID.Value.ToString()+".html"}},p.Headline) : p.Headline, p.WBSItem?.Name, p.Location, p.PhotoTakenBy?.Name, p.PhotoTaken?.ToShortDateString(), p.FileName});

            content += Table(tableLines, true, false);
            content += EndTagNewLine("div");

            content += StartTagNewLine("div", new Dictionary<string, string> { { "id", "reports" } });
            content += InlineTagNewLine("h3", ResX.TALDAREN.Reports);
            content += StartTagNewLine("ul");
            if (photosReports != null)
            {
                // Each photo is wrapped in a PhotoModel for the list controller, in the same way
                // WritePhoto wraps single photos.
                PhotosReportController reportManager = new PhotosReportController(manager, null, photos.ConvertAll(x => new PhotoModel(x, true)));
                foreach (Report r in photosReports)
                {
                    if (!reportManager.IsSingleItemDataType(r.GetReportDataType()))
                    {
                        string rName = Path.GetFileNameWithoutExtension(r.Name).GetValidFileName() + ".pdf";
                        PrepareReport(r, path + "Reports\\" + rName, reportManager);
                        content += InlineTagNewLine("li", InlineTag("a", new Dictionary<string, string> { { "href", "..\\Reports\\" + rName } }, r.Name));
                    }
                }
            }
            content += EndTagNewLine("ul");
            content += EndTagNewLine("div");

            content += HtmlEnd();
            File.WriteAllText(path + "Photos\\photos.html", content, Encoding.UTF8);

            // Progress is raised before each photo, including those WritePhoto then skips.
            for (int i = 0; i < photos.Count; i++)
            {
                OnProgress((Convert.ToDouble(i) * 100d) / Convert.ToDouble(photos.Count));
                WritePhoto(photos[i]);
            }
        }

        /// <summary>
        /// Writes Photos\\photo_GUID.html and the photo's two images in Images. It is called from
        /// the daily report, deficiency and photo writers and does its work only once per GUID in a
        /// run. writtenPhotos must have been created by StartExport before the first call.
        /// </summary>
        private void WritePhoto(Photo p)
        {
            PhotosController manager = new PhotosController(projectID, userName);

            // A photo without a GUID has no page name and no stored content, and one already in
            // writtenPhotos was written earlier in this run.
            if (p.GUID == null || writtenPhotos.Contains((Guid)p.GUID))
                return;

            openTags = 0;
            string content = HtmlStart(p.Project.Name, ResX.TALDAREN.Photo + " " + p.Headline, 1);
            content += Menu(1);

            // The back link points to photos.html in the same folder.
            string submenu = InlineTag("a", new Dictionary<string, string> { { "href", "photos.html" } }, "Bilder");
            content += StartTagNewLine("div", new Dictionary<string, string> { { "id", "submenu" } });
            content += submenu;
            content += EndTagNewLine("div");

            content += InlineTagNewLine("div", new Dictionary<string, string> { { "id", "content" } });

            content += InlineTagNewLine("h3", ResX.TALDAREN.Description);
            content += InlineTagNewLine("p", p.Description);
            if (p.Internal)
                content += InlineTagNewLine("p", InlineTag("b", ResX.TALDAREN.Internal + "!"));

            content += InlineTagNewLine("h3", "Details");
            // Image size shows height first, then width, with 0 for a missing value: height 600
            // and width 800 give "600 : 800". Resolution is shown the same way, horizontal first.
            // The file size is multiplied by 1024 before formatting, as on drawing version pages.
            List<string[]> tableLines = new List<string[]>
            {
                new[] {ResX.TALDAREN.FileName + ":", p.FileName},
                new[] {ResX.TALDAREN.FileSize + ":", p.FileSize != null ? BELVOVEX.Tools.SystemTools.IO.FileSize(p.FileSize.Value * 1024) : "0 kB"},
                new[] {ResX.TALDAREN.ImageSize + ":", (p.Height.HasValue ? p.Height.Value.ToString() : "0") + " : " + (p.Width.HasValue ? p.Width.Value.ToString() : "0")},
                new[] {ResX.TALDAREN.Resolution + ":", (p.HorizontalResolution.HasValue ? p.HorizontalResolution.Value.ToString() : "0") + " : " + (p.VerticalResolution.HasValue ? p.VerticalResolution.Value.ToString() : "0")},
                new[] {ResX.TALDAREN.BitDepth + ":", p.BitDepth?.ToString()},
                new[] {ResX.TALDAREN.Keywords + ":", p.Keywords},
                new[] {p.Project.WBSName + ":", p.WBSItem?.Name},
                new[] {p.Project.LocationName + ":", p.Location},
                new[] {ResX.TALDAREN.Occasion + ":", p.Occasion},
                new[] {ResX.TALDAREN.PhotoTakenOn + ":", p.PhotoTaken?.ToShortDateString()},
                new[] {ResX.TALDAREN.PhotoTakenBy + ":", p.PhotoTakenBy?.Name},
                new[] {ResX.TALDAREN.Responsible + ":", p.Responsibles.Any() ? String.Join(", ", p.Responsibles.ToList().ConvertAll(x => x.Company.Name)) : null},
            };
            content += Table(tableLines, false, true);

            content += StartTagNewLine("p");
            // The full image is shown from Images\\GUID.jpg, the file written by the resize step
            // below.
            content += InlineTagNewLine("img", new Dictionary<string, string> { { "src", "..\\Images\\" + p.GUID.Value.ToString() + ".jpg" }, { "alt", p.Headline } });
            content += EndTagNewLine("p");
            // Links back to the daily reports and deficiencies that use this photo; their pages
            // exist only if those sections were exported in this run.
            if (p.DailyReports.Any())
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.DailyReports);
                content += StartTagNewLine("ul");
                foreach (DailyReport d in p.DailyReports.OrderBy(x => x.Day))
                    content += InlineTagNewLine("li", InlineTag("a", new Dictionary<string, string> { { "href", "..\\DailyReports\\dailyreport_" + d.Day.ToString("yyyyMMdd") + ".html" } }, d.Day.ToLongDateString()));
                content += EndTagNewLine("ul");
            }
            // Deficiencies are listed by Number, those without a number first.
            if (p.Deficiencies.Any())
            {
                content += InlineTagNewLine("h3", ResX.TALDAREN.Deficiencies);
                content += StartTagNewLine("ul");
                foreach (Deficiency d in p.Deficiencies.OrderBy(x => x.Number))
                {
                    // A numbered deficiency reads, for example, "17 " followed by its description;
                    // without a number only the description is shown.
                    string text = (d.Number != null ? d.Number.Value.ToString() + " " : "") + d.Description;
                    content += InlineTagNewLine("li", InlineTag("a", new Dictionary<string, string> { { "href", "..\\Deficiencies\\deficiency_" + d.ID.ToString() + ".html" } }, text));
                }
                content += EndTagNewLine("ul");
            }
            content += EndTagNewLine("div");

            content += StartTagNewLine("div", new Dictionary<string, string> { { "id", "reports" } });
            content += InlineTagNewLine("h3", ResX.TALDAREN.Reports);
            content += StartTagNewLine("ul");
            if (photosReports != null)
            {
                // The single-item controller gets this photo wrapped in a PhotoModel and no list.
                PhotosReportController reportManager = new PhotosReportController(manager, new PhotoModel(p, true), null);
                foreach (Report r in photosReports)
                {
                    if (reportManager.IsSingleItemDataType(r.GetReportDataType()))
                    {
                        // The GUID, in its default hyphenated form, keeps PDFs of one layout apart
                        // per photo.
                        string rName = Path.GetFileNameWithoutExtension(r.Name) + "_" + p.GUID;
                        rName = rName.GetValidFileName() + ".pdf";
                        PrepareReport(r, path + "Reports\\" + rName, reportManager);
                        content += InlineTagNewLine("li", InlineTag("a", new Dictionary<string, string> { { "href", "..\\Reports\\" + rName } }, r.Name));
                    }
                }
            }
            content += EndTagNewLine("ul");
            content += EndTagNewLine("div");

            content += HtmlEnd();
            File.WriteAllText(path + "Photos\\photo_" + p.GUID.Value.ToString() + ".html", content, Encoding.UTF8);

            // When no data comes back, the page still exists but has no images, and the photo is
            // still marked as written.
            byte[] data = this.fileManager.Download((Guid)p.GUID);
            if (data != null)
            {
                Image img = data.ByteArrayToImage();
                string fileName = path + "Images\\" + p.GUID.Value.ToString() + ".jpg";
                // Two copies are made from the original with bounds 800 and 200 and the
                // ShortestLength option. Their file names match the src attributes on the photo
                // page and in the thumbnail lists.
                Image large = img.ChangeSize(800, 800, ImageResizeOptions.ShortestLength, ImageQualityOptions.High);
                string fileNameThumb = path + "Images\\" + p.GUID.Value.ToString() + "_thumb.jpg";
                Image thumb = img.ChangeSize(200, 200, ImageResizeOptions.ShortestLength, ImageQualityOptions.High);
                // The thumbnail is written before the large image.
                File.WriteAllBytes(fileNameThumb, thumb.ImageToByteArray());
                File.WriteAllBytes(fileName, large.ImageToByteArray());
                // System.Drawing images hold unmanaged GDI+ resources, so all three images are
                // disposed as soon as the files are written.
                thumb.Dispose();
                large.Dispose();
                img.Dispose();
            }

            // Marking after the downloads means a photo whose download fails is also not attempted
            // again in this run.
            writtenPhotos.Add(p.GUID.Value);
        }

        /// <summary>
        /// Renders one report layout to a PDF at fileName. The layout is loaded from report.Data,
        /// data sources are registered through the other overload, the report is prepared and then
        /// exported. Any exception ends only this report and goes out as a status message.
        /// </summary>
        private void PrepareReport(Report report, string fileName, ReportControllerBase reportManager)
        {
            try
            {
                using (FastReport.Report r = new FastReport.Report())
                {
                    // report.Data holds the whole layout as a string.
                    r.LoadFromString(report.Data);

                    // Data sources must be registered before Prepare, which binds the layout to
                    // them.
                    this.PrepareReport(report, r, reportManager);
                    // When preparation fails, no PDF is written and no message is raised.
                    if (!r.Prepare())
                        return;

                    using (PDFExport pdfExport = new PDFExport())
                    {
                        // The exported PDF is not opened after export.
                        pdfExport.AllowOpenAfter = false;
                        // An older PDF of the same name is deleted first.
                        if (File.Exists(fileName))
                            File.Delete(fileName);
                        pdfExport.Export(r, fileName);
                    }
                }
            }

            catch (Exception ex)
            {
                // Any failure in loading, preparing or writing ends this report only; the message
                // goes to StatusChanged and the caller continues with the next layout.
                OnStatusChanged(ex.Message);
            }
            // A full garbage collection runs after each report, whether it succeeded or not.
            GC.Collect();
        }

        /// <summary>
        /// Registers the header data a layout needs, either the project's report template or the
        /// application settings with the logo, and then the section's own data through the report
        /// controller. Returns true only when a controller was given and nothing threw.
        /// </summary>
        private bool PrepareReport(Report report, FastReport.Report fastReport, ReportControllerBase reportManager)
        {
            // With no report object there is nothing to register.
            if (fastReport == null)
                return false;
            try
            {
                // Without a report controller nothing is registered and the method returns false.
                if (reportManager != null)
                {
                    // Layouts that ask for the project logo get the project's report template as
                    // the data source "ReportTemplate"; the layout can bind to it only under that
                    // name. A missing template registers nothing.
                    if (reportManager.ProjectLogoRequired(report.GetReportDataType()))
                    {
                        using (ProjectOptionsController manager = new ProjectOptionsController(projectID, userName))
                        {
                            ReportTemplate template = manager.GetReportTemplate();
                            if (template != null)
                            {
                                List<Controllers.Reports.DTO.ReportTemplate> letterHeaderData = new List<Controllers.Reports.DTO.ReportTemplate>();
                                Controllers.Reports.DTO.ReportTemplate reportTemplate = new Controllers.Reports.DTO.ReportTemplate
                                {
                                    ProjectID = template.ProjectID,
                                    LetterHeader = template.LetterHeader,
                                    LetterFooter = template.LetterFooter,
                                    ReportLogo = template.ReportLogo,
                                    AddressImage = template.AddressImage
                                };
                                // Project fields stay unset when the template has no project, and
                                // contract fields when the project has no contract.
                                if (template.Project != null)
                                {
                                    reportTemplate.Project = template.Project.Name;
                                    reportTemplate.WBSName = template.Project.WBSName;
                                    reportTemplate.LocationName = template.Project.LocationName;
                                    if (template.Project.Contract != null)
                                    {
                                        reportTemplate.ContractNumber = template.Project.Contract.Number;
                                        reportTemplate.ContractName = template.Project.Contract.Name;
                                    }
                                    reportTemplate.ProjectNumber = template.Project.ProjectNumber;
                                }
                                letterHeaderData.Add(reportTemplate);

                                fastReport.RegisterData(letterHeaderData, "ReportTemplate");
                            }
                        }
                    }
                    else if (logo != null)
                    {
                        // Reached only when the layout does not need the template and a logo was
                        // passed; the logo comes from StartExport, while company name and version
                        // come from the application settings. The data source is named
                        // "ApplicationSettings".
                        using (ApplicationSettingsController manager = new ApplicationSettingsController())
                        {
                            ApplicationSetting settings = manager.GetApplicationSettings();
                            if (logo != null)
                            {
                                List<Controllers.Reports.DTO.Settings> letterHeaderData = new List<Controllers.Reports.DTO.Settings>
                                {
                                    new Controllers.Reports.DTO.Settings
                                    {
                                        CompanyName = settings.CompanyName,
                                        Logo = logo.Data,
                                        Version = settings.Version
                                    }
                                };

                                fastReport.RegisterData(letterHeaderData, "ApplicationSettings");
                            }
                        }
                    }
                    // The controller's own data is registered in either case, after the header
                    // data.
                    reportManager.RegisterData(report, fastReport);
                    return true;
                }
            }

            catch (Exception ex)
            {
                // Errors get an "Error: " prefix and make the method return false.
                OnStatusChanged("Error: " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Starts a page. The second argument becomes the title and the h1 heading and the first
        /// becomes the h2 heading; callers pass the project name first. From openTags 0 the trace
        /// is: html opens to 1, head to 2, head closes to 1, body opens to 2, the header div opens
        /// to 3 and closes to 2, so the method returns with two elements open.
        /// </summary>
        private string HtmlStart(string headline, string name, int sublevels)
        {
            // Clearing markup per page means fragments built for an earlier page are encoded as
            // text if they show up again.
            markup.Clear();
            string content = "";
            // The language attribute is fixed to "de".
            content += StartTagNewLine("html", new Dictionary<string, string> { { "lang", "de" } });

            //head
            content += AddHeader(name, sublevels);
            content += StartTagNewLine("body");

            content += StartTagNewLine("div", new Dictionary<string, string> { { "id", "header" } });
            content += InlineTagNewLine("h1", name);
            content += InlineTagNewLine("h2", headline);
            content += EndTagNewLine("div");
            return content;
        }

        /// <summary>
        /// Closes a page: the footer div opens to one level more and closes again, then body and
        /// html close, bringing openTags from 2 back to 0.
        /// </summary>
        private string HtmlEnd()
        {
            string content = "";
            content += StartTagNewLine("div", new Dictionary<string, string> { { "id", "footer" } });
            // The year comes from the local clock; "&copy; " is written as an entity directly and
            // is not passed through the encoder.
            content += "&copy; " + DateTime.Now.Year.ToString() + InlineTagNewLine("a", new Dictionary<string, string> { { "href", "http://sitebook.example" } }, "Sitebook Software");
            content += EndTagNewLine("div");
            content += EndTagNewLine("body") + EndTagNewLine("html");
            return content;
        }

        /// <summary>
        /// Builds the menu of seven links to the main pages; it opens and closes its own elements,
        /// so openTags is the same afterwards.
        /// </summary>
        private string Menu(int sublevels)
        {
            string content = "";
            content += StartTagNewLine("div", new Dictionary<string, string> { { "id", "menu" } });
            content += StartTagNewLine("ul");
            content += StartTagNewLine("li");
            // LinkLevels climbs from the current page to the export root, so the same menu works
            // at the root and in the subfolders.
            content += InlineTagNewLine("a", new Dictionary<string, string> { { "href", LinkLevels(sublevels) + "index.html" } }, ResX.TALDAREN.Project);
            content += EndTagNewLine("li");
            content += StartTagNewLine("li");
            content += InlineTagNewLine("a", new Dictionary<string, string> { { "href", LinkLevels(sublevels) + "Companies\\companies.html" } }, ResX.TALDAREN.Companies);
            content += EndTagNewLine("li");
            content += StartTagNewLine("li");
            content += InlineTagNewLine("a", new Dictionary<string, string> { { "href", LinkLevels(sublevels) + "DailyReports\\dailyreports.html" } }, ResX.TALDAREN.DailyReports);
            content += EndTagNewLine("li");
            content += StartTagNewLine("li");
            content += InlineTagNewLine("a", new Dictionary<string, string> { { "href", LinkLevels(sublevels) + "Deficiencies\\deficiencies.html" } }, ResX.TALDAREN.Deficiencies);
            content += EndTagNewLine("li");
            content += StartTagNewLine("li");
            content += InlineTagNewLine("a", new Dictionary<string, string> { { "href", LinkLevels(sublevels) + "Meetings\\meetings.html" } }, ResX.TALDAREN.Meetings);
            content += EndTagNewLine("li");
            content += StartTagNewLine("li");
            content += InlineTagNewLine("a", new Dictionary<string, string> { { "href", LinkLevels(sublevels) + "Drawings\\drawings.html" } }, ResX.TALDAREN.Drawings);
            content += EndTagNewLine("li");
            content += StartTagNewLine("li");
            content += InlineTagNewLine("a", new Dictionary<string, string> { { "href", LinkLevels(sublevels) + "Photos\\photos.html" } }, ResX.TALDAREN.Photos);
            content += EndTagNewLine("li");
            content += EndTagNewLine("ul");
            content += EndTagNewLine("div");
            return content;
        }

        /// <summary>
        /// Returns one "..\\" per level: 1 gives "..\\", 2 gives "..\\..\\", and 0 gives an empty
        /// string.
        /// </summary>
        private string LinkLevels(int sublevels)
        {
            string content = "";
            for (int i = 0; i < sublevels; i++)
            {
                content += "..\\";
            }
            return content;
        }

        /// <summary>
        /// Builds a table from rows of cell texts; rows may have different lengths, and a null cell
        /// gives an empty td.
        /// </summary>
        private string Table(List<string[]> lines, bool firstRowBold, bool firstColumnBold)
        {
            string content = StartTagNewLine("table");
            // Rows and cells are written in the order given.
            foreach (string[] line in lines)
            {
                content += StartTagNewLine("tr");
                foreach (string c in line)
                {
                    // A cell is bold when its row is the first row and firstRowBold is set, or
                    // when its text equals the row's first cell and firstColumnBold is set. The
                    // bold fragment is then found in markup and placed raw inside the td.
                    if ((firstColumnBold && c == line.First()) || (firstRowBold && line == lines.First()))
                        content += InlineTagNewLine("td", InlineTag("b", c));
                    else
                        content += InlineTagNewLine("td", c);
                }
                content += EndTagNewLine("tr");
            }
            content += EndTagNewLine("table");
            return content;
        }

        /// <summary>
        /// Builds the head element with the charset, the stylesheet link when a stylesheet is
        /// available, and the title.
        /// </summary>
        private string AddHeader(string title, int subLevels)
        {
            string content = StartTagNewLine("head");
            content += InlineTagNewLine("meta", new Dictionary<string, string> { { "charset", "utf-8" } });
            // With no stylesheet path, or a path to a file that does not exist, pages get no
            // stylesheet link.
            if (!string.IsNullOrWhiteSpace(styleSheet) && File.Exists(styleSheet))
            {
                // Only the file name is kept, so the copy lands directly in Style whatever folder
                // the source was in.
                string fileName = path + "Style\\" + Path.GetFileName(styleSheet);
                // The first page of a run copies the file and later pages only link it; a file of
                // that name already in Style, for example from a previous export, is kept and not
                // replaced.
                if (!File.Exists(fileName))
                    File.Copy(styleSheet, fileName);
                // The link climbs the same number of levels as the menu, so pages at the root and
                // in subfolders reach the one copy.
                content += InlineTagNewLine("link", new Dictionary<string, string> {
                    { "href", LinkLevels(subLevels) + "Style\\"+Path.GetFileName(fileName) },
                    { "rel", "stylesheet" }
                });
            }
            // The title is encoded as text like any other content.
            content += InlineTagNewLine("title", title);
            content += EndTagNewLine("head");
            return content;
        }

        /// <summary>
        /// Writes an element without attributes on its own indented line.
        /// </summary>
        private string InlineTagNewLine(string tag, string content)
        {
            return InlineTagNewLine(tag, null, content);
        }


        /// <summary>
        /// With attributes only, the content is null, so a non-void element comes out empty, for
        /// example "&lt;div id="content"&gt;&lt;/div&gt;".
        /// </summary>
        private string InlineTagNewLine(string tag, Dictionary<string, string> attributes)
        {
            return InlineTagNewLine(tag, attributes, null);
        }

        /// <summary>
        /// Indents by the current depth and ends the line; openTags is not changed, because the
        /// element is closed on the same line.
        /// </summary>
        private string InlineTagNewLine(string tag, Dictionary<string, string> attributes, string content)
        {
            return WhiteSpace() + InlineTag(tag, attributes, content) + Environment.NewLine;
        }

        /// <summary>
        /// Builds an element without attributes, indent or line break, for nesting inside other
        /// elements.
        /// </summary>
        private string InlineTag(string tag, string content)
        {
            return InlineTag(tag, null, content);
        }


        private string InlineTag(string tag, Dictionary<string, string> attributes)
        {
            return InlineTag(tag, attributes, null);
        }

        /// <summary>
        /// Builds one element as a single string and records it in markup, so it can later be
        /// nested raw inside another element on the same page.
        /// </summary>
        private string InlineTag(string tag, Dictionary<string, string> attributes, string content)
        {
            string s = "";
            s += "<" + tag;
            // Attribute values are HTML-encoded, so a value containing a double quote cannot end
            // the attribute early.
            if (attributes != null)
            {
                foreach (var p in attributes)
                    s += " " + p.Key + "=\"" + WebUtility.HtmlEncode(p.Value) + "\"";
            }
            // Void elements get only their opening tag; any content passed for them is ignored.
            if (emptyTags.Contains(tag.ToLower()))
                s += ">";
            else
            {
                s += ">";
                // Content that exactly matches a fragment built earlier on this page goes in raw;
                // anything else is encoded. For example, InlineTag("b", "x&y") gives
                // "<b>x&amp;y</b>", and passing that string as content to a td yields
                // "<td><b>x&amp;y</b></td>" with no second encoding. Null content is left as it is
                // and adds nothing.
                s += content != null && markup.Contains(content) ? content : WebUtility.HtmlEncode(content);
                s += "</" + tag + ">";
            }
            // Every result is recorded, including void elements and elements that are never
            // nested.
            markup.Add(s);
            return s;
        }

        /// <summary>
        /// Opens an element without attributes on its own line and raises the depth.
        /// </summary>
        private string StartTagNewLine(string tag)
        {
            return StartTagNewLine(tag, null);
        }

        /// <summary>
        /// Opens an element on its own line and leaves it open; a matching EndTagNewLine must
        /// follow, or the rest of the page is indented one level too deep.
        /// </summary>
        private string StartTagNewLine(string tag, Dictionary<string, string> attributes)
        {
            string s;
            if (attributes == null)
            {
                s = "<" + tag + ">";
            }

            else
            {
                s = "<" + tag;

                // Unlike InlineTag, this writes attribute values without encoding; each call in
                // this class passes a fixed id such as "menu" or "reports".
                foreach (var p in attributes)
                    s += " " + p.Key + "=\"" + p.Value + "\"";
                s += ">";
            }

            // Indentation is taken before the depth is raised, so the opening tag lines up with
            // its own closing tag.
            s = WhiteSpace() + s + Environment.NewLine;
            openTags++;
            return s;
        }

        /// <summary>
        /// Closes an element; the depth is lowered before indenting, so the closing tag lines up
        /// with its opening tag.
        /// </summary>
        private string EndTagNewLine(string tag)
        {
            openTags--;
            return WhiteSpace() + "</" + tag + ">" + Environment.NewLine;

        }

        /// <summary>
        /// Returns two spaces per open element: with openTags at 3 it returns six spaces, and at 0
        /// or below it returns an empty string.
        /// </summary>
        private string WhiteSpace()
        {
            string s = "";

            for (int i = 0; i < this.openTags; i++)
            {
                s += "  ";
            }
            return s;
        }

        /// <summary>
        /// Root object of data.xml. XmlSerializer needs it to stay public with a parameterless
        /// constructor and public read-write properties. Sections that were not exported appear as
        /// empty lists, not null.
        /// </summary>
        public class TALDARENItem
        {
            public Controllers.Reports.DTO.Project Project { get; set; }
            public List<Controllers.Reports.DTO.DailyReport> DailyReports { get; set; }
            public List<Controllers.Reports.DTO.Deficiency> Deficiencies { get; set; }
            public List<Controllers.Reports.DTO.Drawing> Drawings { get; set; }
            public List<Controllers.Reports.DTO.Meeting> Meetings { get; set; }
            public List<Controllers.Reports.DTO.Photo> Photos { get; set; }
        }

        /// <summary>
        /// Builds the raw data model: the project itself plus one DTO list per selected section,
        /// each built through DummyHelper with the current culture. Progress runs in five bands of
        /// 20 points, one band per section in the order daily reports, deficiencies, drawings,
        /// meetings and photos.
        /// </summary>
        private TALDARENItem GetDummyProject(int pID, bool exportDailyReports, bool exportDeficiencies, bool exportDrawings, bool exportMeetings, bool exportPhotos)
        {
            using (ProjectsController manager = new ProjectsController(userName))
            {
                Project project = manager.GetProject(pID);
                manager.LoadProjectDetails(new List<Project> { project });
                // The project is converted to its DTO form after its details have been loaded.
                Controllers.Reports.DTO.Project dummyProject = DummyHelper.GetDummy(project, CultureInfo.CurrentCulture, null, manager);

                List<Controllers.Reports.DTO.DailyReport> dummyDailyReports = new List<Controllers.Reports.DTO.DailyReport>();
                // Each section list starts empty and is filled only when its flag is set.
                if (exportDailyReports)
                {
                    using (DailyReportsController drManager = new DailyReportsController(pID, userName))
                    using (MeetingsController mManager = new MeetingsController(pID, userName))
                    {
                        List<DailyReport> dailyReports = drManager.GetDailyReports();
                        drManager.LoadDailyReportDetails(dailyReports);
                        // Details are loaded for all reports at once before the loop.
                        for (int i = 0; i < dailyReports.Count; i++)
                        {
                            // Daily reports fill the band from 0 to 20: report i of 10 reports
                            // gives i * 2.
                            OnProgress((Convert.ToDouble(i) * 20) / Convert.ToDouble(dailyReports.Count));
                            dummyDailyReports.Add(DummyHelper.GetDummy(dailyReports[i], CultureInfo.CurrentCulture, drManager));
                        }
                    }
                }


                List<Controllers.Reports.DTO.Deficiency> dummyDeficiencies = new List<Controllers.Reports.DTO.Deficiency>();
                if (exportDeficiencies)
                {
                    using (DeficienciesController dManager = new DeficienciesController(projectID, userName))
                    {
                        List<Deficiency> deficiencies = dManager.GetDeficiencies();
                        dManager.LoadDeficiencyDetails(deficiencies);
                        for (int i = 0; i < deficiencies.Count; i++)
                        {
                            // Deficiencies fill the band from 20 to 40: with 10 deficiencies, item
                            // 5 gives 5 * 20 / 10 + 20 = 30.
                            OnProgress((Convert.ToDouble(i) * 20) / Convert.ToDouble(deficiencies.Count) + 20);
                            dummyDeficiencies.Add(DummyHelper.GetDummy(deficiencies[i], CultureInfo.CurrentCulture, dManager));
                        }
                    }
                }

                List<Controllers.Reports.DTO.Drawing> dummyDrawings = new List<Controllers.Reports.DTO.Drawing>();
                if (exportDrawings)
                {
                    using (DrawingsController drManager = new DrawingsController(projectID, userName))
                    {
                        List<Drawing> drawings = drManager.GetDrawings();
                        drManager.LoadDrawingDetails(drawings);
                        for (int i = 0; i < drawings.Count; i++)
                        {
                            OnProgress((Convert.ToDouble(i) * 20) / Convert.ToDouble(drawings.Count) + 40);
                            dummyDrawings.Add(DummyHelper.GetDummy(drawings[i]));
                        }
                    }
                }

                List<Controllers.Reports.DTO.Meeting> dummyMeetings = new List<Controllers.Reports.DTO.Meeting>();
                if (exportMeetings)
                {
                    using (MeetingsController mManager = new MeetingsController(projectID, userName))
                    {
                        List<MeetingType> meetingTypes = mManager.GetMeetingTypes();
                        // Meetings are loaded per type, and progress steps per meeting type rather
                        // than per meeting, within the band from 60 to 80.
                        for (int i = 0; i < meetingTypes.Count; i++)
                        {
                            OnProgress((Convert.ToDouble(i) * 20) / Convert.ToDouble(meetingTypes.Count) + 60);
                            foreach (Meeting m in mManager.GetMeetings(meetingTypes[i]))
                            {
                                mManager.LoadMeetingDetails(m);
                                // Each meeting's details are loaded before conversion, and its
                                // items are passed flattened by GetMeetingItems.
                                dummyMeetings.Add(DummyHelper.GetDummy(m,GetMeetingItems(m), mManager));
                            }
                        }
                    }
                }

                List<Controllers.Reports.DTO.Photo> dummyPhotos = new List<Controllers.Reports.DTO.Photo>();
                if (exportPhotos)
                {
                    using (PhotosController pManager = new PhotosController(projectID, userName))
                    {
                        List<Photo> photos = pManager.GetPhotos();
                        pManager.LoadPhotoDetails(photos);
                        for (int i = 0; i < photos.Count; i++)
                        {
                            OnProgress((Convert.ToDouble(i) * 20) / Convert.ToDouble(photos.Count) + 80);
                            // Photos fill the last band, from 80 to 100, and are wrapped in
                            // PhotoModel as on the HTML pages.
                            dummyPhotos.Add(DummyHelper.GetDummy(new PhotoModel(photos[i], true)));
                        }
                    }
                }
                // A full garbage collection runs once after all lists are built.
                GC.Collect();
                // All six properties are set, so the serialized document always has the project
                // element and the five lists.
                return new TALDARENItem { Project = dummyProject, DailyReports = dummyDailyReports, Deficiencies = dummyDeficiencies, Drawings = dummyDrawings, Meetings = dummyMeetings, Photos = dummyPhotos };
            }


        }
    }
}
