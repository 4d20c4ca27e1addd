/*
 * Tests the report controller and ReportDataManager on the core database. The first test takes one
 * report through add, copy, translation, template refresh, file export and import, and deletion.
 * The second exports chosen reports into a folder tree ordered by module and data type, then
 * imports that tree twice. Both tests use the Template constant: its two plain texts get
 * translations and its bracketed data field does not. The first test works only through the
 * controller, while the second seeds and checks rows through a raw context.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TALDAREN.Controllers.Links;
using TALDAREN.Controllers.Reports;
using TALDAREN.Model;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers
{
    [Collection("Core")]
    public class ReportDefinitionsTests
    {
        /// <summary>A .frx template: two texts to translate, one data field (not translated).</summary>
        internal const string Template = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Report ScriptLanguage=\"CSharp\"><Dictionary/>" +
            "<ReportPage Name=\"Page1\"><ReportTitleBand Name=\"ReportTitle1\"><TextObject Name=\"Title\" Text=\"Links\"/>" +
            "<TextObject Name=\"Url\" Text=\"[Link.URL]\"/></ReportTitleBand><DataBand Name=\"Data1\">" +
            "<TextObject Name=\"Caption\" Text=\"Address\"/></DataBand></ReportPage></Report>";

        private readonly CoreDatabase db;

        public ReportDefinitionsTests(CoreDatabase db) => this.db = db;

        [Fact]
        public void AddCopyTranslateExportImportAndDelete()
        {
            // A new GUID in the folder name keeps each run's exported file apart from files left
            // by other runs.
            var file = Path.Combine(db.Folder, "single-" + Guid.NewGuid().ToString("N"), "Link list.frx");
            var fr = CultureInfo.GetCultureInfo("fr");
            int reportID;
            using (var reports = new ReportsController(new LinksReportController(), "admin"))
            {
                Exception error = null;
                // Any data error is kept and asserted null at the very end, so a failing step
                // cannot go unnoticed.
                reports.DataError += (s, e) => error = e.ErrorException;
                Assert.True(reports.CanEdit() && reports.CanEditLockedReport());
                var report = reports.AddReport(ModuleType.Links);
                // a new template from the engine: a .frx without texts
                Assert.Empty(reports.AddReportLanguage(report, fr));
                report.Name = "Link list";
                report.ReportDataType = ReportDataType.All.ToString();
                report.Language = "en";
                report.Data = Template;
                // The copy is made before the first save. It gets the " (Copy)" suffix, the same
                // Data and a GUID of its own, all checked after SaveChanges.
                var copy = reports.CopyReport(report);
                Assert.True(reports.SaveChanges());
                Assert.Equal("Link list (Copy)", copy.Name);
                Assert.Equal(Template, copy.Data);
                Assert.NotNull(copy.GUID);

                // the texts that are no data fields get a translation each
                var translations = reports.AddReportLanguage(report, fr);
                // The keys are the TextObject names in document order, and the data-field object
                // is skipped.
                Assert.Equal(new[] { "Title", "Caption" }, translations.Select(x => x.Key));
                translations[0].Text = "Liens";
                Assert.True(reports.SaveChanges());
                // With true, the list holds both the translated language and the report's own, in
                // this order.
                Assert.Equal(new[] { "fr", "en" }, reports.GetReportLanguages(report, true));

                // the template changed: a text gone, one new; the kept translation stays, the new one is returned with it
                report.Data = Template.Replace("Name=\"Caption\" Text=\"Address\"", "Name=\"Footer\" Text=\"Page\"");
                // The refresh returns Title with its edited text and the new Footer with the
                // template's text. The Caption translation is gone, as the saved list read back
                // below shows.
                var kept = reports.RefreshReportTranslation(report, fr);
                Assert.Equal(new[] { "Title:Liens", "Footer:Page" }, kept.Select(x => x.Key + ":" + x.Text));
                Assert.True(reports.SaveChanges());
                // The translations are sorted before the comparison, so the order in which they
                // are stored does not matter.
                Assert.Equal(new[] { "Footer:Page", "Title:Liens" },
                    reports.GetReport(report.ID).Translations.Select(x => x.Name + ":" + x.Text).OrderBy(x => x));

                // The export writes the report's raw template data, which the file comparison
                // checks byte for byte as text.
                reports.ExportReport(file, report);
                Assert.Equal(report.Data, File.ReadAllText(file));
                // ModuleType.Drawings is passed here, yet the module asserted below is Links. The
                // import therefore keeps the exported module in this case.
                var imported = reports.ImportReport(file, ModuleType.Drawings);
                Assert.True(reports.SaveChanges());
                Assert.NotEqual(report.ID, imported.ID);
                // The import gets a new ID but keeps GUID, name, data type, module and data, and
                // the imported report is not locked.
                Assert.Equal(new object[] { report.GUID, "Link list", "All", "Links", report.Data, false },
                    new object[] { imported.GUID, imported.Name, imported.ReportDataType, imported.Module.Name, imported.Data, imported.Locked });
                Assert.Equal(new[] { "Footer:Page", "Title:Liens" }, imported.Translations.Select(x => x.Name + ":" + x.Text).OrderBy(x => x));

                // Once fr is removed, the imported report lists no languages when called with
                // false.
                reports.DeleteReportLanguage(imported, fr);
                reports.DeleteReport(copy);
                Assert.True(reports.SaveChanges());
                Assert.Empty(reports.GetReportLanguages(imported, false));
                var links = reports.GetReports(ModuleType.Links).Select(x => x.ID).ToList();
                Assert.Contains(report.ID, links);
                Assert.Contains(imported.ID, links);
                Assert.DoesNotContain(copy.ID, links);

                // a report with translations is deleted with them
                reportID = report.ID;
                // The report still has its Footer and Title translations here. The raw context
                // check after the using block shows they are deleted along with it.
                reports.DeleteReport(report);
                Assert.True(reports.SaveChanges());
                Assert.Null(reports.GetReport(reportID));
                Assert.Null(error);
            }

            // A new context reads the translation table directly, bypassing the controller's
            // cache.
            using (var context = db.NewContext())
                Assert.Empty(context.ReportTranslations.Where(x => x.ReportID == reportID));
        }

        [Fact]
        public void BulkExportAndImportOfAFolderTree()
        {
            // A unique folder per run keeps the tree from mixing with earlier exports.
            var folder = Path.Combine(db.Folder, "bulk-" + Guid.NewGuid().ToString("N"));
            using (var context = db.NewContext())
            {
                var links = context.Modules.First(x => x.Name == "Links");
                var drawings = context.Modules.First(x => x.Name == "Drawings");
                // The slash in the name must become a valid file name (Links_all). Order 2 is
                // checked again after the import.
                var list = context.Reports.Add(new Report { Module = links, Name = "Links/all", ReportDataType = "All", Data = Template, Order = 2 });
                list.Translations.Add(new ReportTranslation { Language = "fr", Name = "Title", Text = "Liens" });
                var sheet = context.Reports.Add(new Report { Module = drawings, Name = "Sheet", ReportDataType = "Item", Data = Template });
                // This report is saved but left out of the export list, so it must not appear in
                // the tree.
                var other = context.Reports.Add(new Report { Module = drawings, Name = "Not exported", ReportDataType = "Item", Data = Template });
                // This report has no module, so the export places it under its data type folder
                // alone.
                var loose = context.Reports.Add(new Report { Name = "No module", ReportDataType = "Item", Data = Template });
                context.SaveChanges();

                var manager = new ReportDataManager(context);
                Exception error = null;
                manager.Error += (s, e) => error = e.ErrorException;
                manager.ExportReports(folder, new[] { list.ID, loose.ID, sheet.ID });
                Assert.Null(error);
                // a report without a module goes to the folder of its data type
                Assert.True(File.Exists(Path.Combine(folder, "Item", "No module.frx")));
                // Module/DataType/valid file name, the report's GUID given on export
                Assert.Equal(Template, File.ReadAllText(Path.Combine(folder, "Links", "All", "Links_all.frx")));
                // An .xml definition is written next to each template, and the import later reads
                // translations from it.
                Assert.True(File.Exists(Path.Combine(folder, "Links", "All", "Links_all.xml")));
                Assert.True(File.Exists(Path.Combine(folder, "Drawings", "Item", "Sheet.frx")));
                Assert.False(Directory.Exists(Path.Combine(folder, "Drawings", "Item", "Not exported.frx")));
                // The export assigns a GUID to each report that lacks one, and the imported copies
                // are found by that GUID.
                Assert.NotNull(list.GUID);

                // a translation changed in the definition file: the import takes it over
                var definition = Path.Combine(folder, "Links", "All", "Links_all.xml");
                // Only the translation text in the definition changes, so the import must carry
                // the edit over into the database.
                File.WriteAllText(definition, File.ReadAllText(definition).Replace("Liens", "Les liens"));
                // a template without a definition: its module is the folder's
                File.WriteAllText(Path.Combine(folder, "Drawings", "Item", "Bare sheet.frx"), Template);
                // The import runs twice with a save after each pass, which shows that the second
                // pass updates the locked copy instead of adding another.
                for (int i = 0; i < 2; i++)
                {
                    manager.ImportReports(folder);
                    context.SaveChanges();
                }

                Assert.Null(error);
                // first import: a locked copy with the same GUID; the second import updates it
                var imported = context.Reports.Where(x => x.GUID == list.GUID && x.Locked).ToList();
                Assert.Equal("Links/all", Assert.Single(imported).Name);
                Assert.Equal(2, imported[0].Order);
                Assert.Equal("Les liens", Assert.Single(imported[0].Translations).Text);
                Assert.Single(context.Reports.Where(x => x.GUID == sheet.GUID && x.Locked));
                Assert.Equal("Links", imported[0].Module.Name);
                var bare = context.Reports.Where(x => x.Name == "Bare sheet").ToList();
                Assert.NotEmpty(bare);
                // Every report of that name is checked, so a template without a definition takes
                // the module of the folder it was found in.
                Assert.All(bare, x => Assert.Equal("Drawings", x.Module?.Name));
                // The original keeps its own fr translation, apart from the copy's edited one.
                Assert.Equal("fr", context.ReportTranslations.Single(x => x.ReportID == list.ID).Language);
            }
        }
    }
}
