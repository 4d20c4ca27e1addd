/*
 * Manages report definitions stored as FastReport XML in Report entities: creating, copying,
 * importing, exporting, deleting, designing, previewing, PDF export and per-language text
 * translations. The design, preview and PDF paths each load the stored XML into a
 * FastReport.Report and run PrepareReport. PrepareReport registers project-template or
 * application-settings data and then hands the report to the injected manager's RegisterData. For
 * translations, plain texts of TextObject elements become TranslationModel wrappers over
 * ReportTranslation entities, and GetTranslatedReport writes them back into a copy of the XML
 * before a preview. One static preview-settings object is shared by all instances, and the DTO
 * classes at the end describe company, employee and project data for reports.
 */
using TALDAREN.Controllers.DTO;
using TALDAREN.Controllers.Properties;
using TALDAREN.Controllers.Projects;
using TALDAREN.Model;
using BELVOVEX.Tools;
using SystemTools = BELVOVEX.Tools.SystemTools;
using BELVOVEX.Tools.General;
using ES.WPF.MVVM;
using FastReport;
using FastReport.Export.Pdf;
using FastReport.Utils;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using TALDAREN.ResX;
using TALDAREN.Controllers.General;
using TALDAREN.Controllers.Reports.DTO;
using BELVOVEX.Tools.Text;
using Report = TALDAREN.Model.Report;
using ProjectCompany = TALDAREN.Model.ProjectCompany;
using Language = FastReport.Language;

namespace TALDAREN.Controllers.Reports
{
    #region Reports Controller

    /// <summary>
    /// Works on the entity context and user rights inherited from GeneralController. Entities it
    /// adds or removes are only placed in the context; only EditReport calls SaveChanges itself.
    /// </summary>
    public class ReportsController : GeneralController
    {
        #region Private Fields

        /// <summary>
        /// Report-type specific collaborator: it decides whether a report data type needs the
        /// project template (ProjectLogoRequired) and registers the report's own data sources
        /// (RegisterData).
        /// </summary>
        private readonly ReportControllerBase manager;
        /// <summary>
        /// Static, so the preview settings are built on the first successful ShowReport and then
        /// kept for every later preview in the process, whichever controller instance runs it.
        /// </summary>
        private static EnvironmentSettings reportSettings;

        #endregion

        #region Cosntructors

        /// <summary>
        /// The user name goes to the base controller, which uses it for HasRight checks and user
        /// lookups such as CanEditLockedReport.
        /// </summary>
        public ReportsController(ReportControllerBase reportManager, string userName) : base(userName)
        {
            manager = reportManager;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Check if a report could edit by the user
        /// </summary>
        /// <returns>true / false</returns>
        public bool CanEdit()
        {
            return HasRight(Rights.EditReports);
        }

        /// <summary>
        /// Check if on editing mode of a locked report
        /// </summary>
        /// <returns>true / false</returns>
        public bool CanEditLockedReport()
        {
            // Loads the current user together with their general roles so that IsAdmin can be
            // tested without another query.
            var queryUser = context.Users.Include(x => x.GeneralRoles).Where(x => x.UserName == UserName);
            var user = Executor.GetFirstOrDefault(queryUser);
            // An unknown user name or a user with no admin role gives false. One admin role among
            // several is enough for true. The report's Locked flag is not read here.
            if (user == null || !user.GeneralRoles.Any(x => x.IsAdmin))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get the report list of required module
        /// </summary>
        /// <param name="module">enumerated module type</param>
        /// <returns>Report list</returns>
        public List<Report> GetReports(ModuleType module)
        {
            // The enum member name is matched against Module.Name, so module rows must be named
            // exactly like the ModuleType members.
            var name = module.ToString();
            var query = context.Reports.Include(x => x.Translations).Where(x => x.Module.Name == name);

            // Users without CanSeeInternalReports never see reports flagged Internal. Everyone
            // else gets internal and public reports alike.
            if (!HasRight(Rights.CanSeeInternalReports))
            {
                query = query.Where(x => x.Internal == false);
            }

            // Sorts by the numeric Order first. Reports with equal Order are sorted alphabetically
            // by Name.
            query = query.OrderBy(x => x.Order).ThenBy(x => x.Name);

            return Executor.GetList(query);
        }

        /// <summary>
        /// Get a report by its id
        /// </summary>
        /// <param name="id">requested id</param>
        /// <returns>a Report</returns>
        public Report GetReport(int id)
        {
            // Translations are included because the preview's translation path filters
            // report.Translations in memory (GetReportTranslation) rather than querying the
            // database.
            var query = context
                .Reports.Include(x => x.Translations).Where(x => x.ID == id);

            return Executor.GetFirstOrDefault(query);
        }

        /// <summary>
        /// Add a report
        /// </summary>
        /// <param name="moduleType">Report module type</param>
        /// <returns>New Report.</returns>
        public Report AddReport(ModuleType moduleType)
        {
            var moduleName = moduleType.ToString();
            var module = context.Modules.First(x => x.Name == moduleName);
            if (module == null)
            {
                return null;
            }

            // Builds an empty FastReport definition and stores its serialized XML in the new
            // entity. The entity is added to the context, and nothing here saves it.
            var item = new Report();
            using (var fastReport = new FastReport.Report())
            {
                // The author is set only when the current user has a linked employee. Otherwise
                // FastReport's default author stays.
                if (User != null && User.Employee != null)
                {
                    fastReport.ReportInfo.Author = User.Employee.Name;
                }

                // Keeps the stored definition as uncompressed XML. AddReportLanguage and
                // GetTextItems parse Data directly with XmlDocument.
                fastReport.Compressed = false;
                fastReport.DoublePass = true;
                fastReport.ScriptLanguage = Language.CSharp;
                fastReport.ReportInfo.SavePreviewPicture = true;
                item.Module = module;
                context.Reports.Add(item);
                // Data is serialized after all FastReport settings above are applied, so the
                // stored text already carries them.
                item.Data = fastReport.SaveToString();
                item.Locked = false;
            }

            return item;
        }

        /// <summary>
        /// Copy a report
        /// </summary>
        /// <param name="report">Report item to copy</param>
        /// <returns>The new Copied report</returns>
        public Report CopyReport(Report report)
        {
            // The new entity gets a fresh definition string, a new GUID, an unlocked state and the
            // listed metadata. Translations, Language and Order are not copied over.
            var item = new Report();
            using (var fastReport = new FastReport.Report())
            {
                // Reloading and saving again lets the author and preview-picture settings be
                // applied to the copied definition.
                fastReport.LoadFromString(report.Data);
                if (User.Employee != null)
                {
                    fastReport.ReportInfo.Author = User.Employee.Name;
                }

                fastReport.Compressed = false;
                fastReport.ReportInfo.SavePreviewPicture = true;
                item.Module = report.Module;
                item.Internal = report.Internal;
                item.Description = report.Description;
                item.GUID = Guid.NewGuid();
                item.ReportDataType = report.ReportDataType;
                // For example, a report named "Invoice" is copied as "Invoice (Copy)". Copying the
                // copy gives "Invoice (Copy) (Copy)".
                item.Name = report.Name + " (Copy)";
                context.Reports.Add(item);
                item.Data = fastReport.SaveToString();
                item.Locked = false;
            }

            return item;
        }

        /// <summary>
        /// Import a report from .frx file
        /// </summary>
        /// <param name="fileName">file full path</param>
        /// <param name="moduleType">report module type</param>
        /// <returns>Imported report</returns>
        public Report ImportReport(string fileName, ModuleType moduleType)
        {
            // File handling is delegated to ReportDataManager on the same context. Its Error
            // events are forwarded to this controller's OnDataError, so failures surface through
            // the usual channel.
            var impExpManager = new ReportDataManager(context);
            impExpManager.Error += (s, e) => OnDataError(e.ErrorException);
            return impExpManager.ImportReport(fileName, moduleType);
        }

        /// <summary>
        /// Export report as .frx file
        /// </summary>
        /// <param name="fileName">file full path</param>
        /// <param name="report">requested report object to export</param>
        public void ExportReport(string fileName, Report report)
        {
            // Same delegation as ImportReport: the helper writes the file, and any error it raises
            // is passed on to OnDataError.
            var impExpManager = new ReportDataManager(context);
            impExpManager.Error += (s, e) => OnDataError(e.ErrorException);
            impExpManager.ExportReport(fileName, report);
        }

        /// <summary>
        /// Delete a report object from DB
        /// </summary>
        /// <param name="report">Report to Delete</param>
        public void DeleteReport(Report report)
        {
            // The ToList snapshot lets DeleteReportLanguage remove entries while the loop runs.
            // Each two-letter code is mapped to the first culture that uses it, because only the
            // two-letter name is used for deletion. Languages that match no culture are skipped by
            // this loop, and a language with several entries is deleted on its first entry.
            foreach (var trans in report.Translations.ToList())
            {
                if (!string.IsNullOrWhiteSpace(trans.Language))
                {
                    var culture = CultureInfo.GetCultures(CultureTypes.AllCultures)
                        .FirstOrDefault(x => x.TwoLetterISOLanguageName == trans.Language);
                    if (culture != null)
                    {
                        DeleteReportLanguage(report, culture);
                    }
                }
            }

            // The report itself is removed only after its translations.
            DeleteItem(report, context.Reports);
        }

        /// <summary>
        /// Edit the report with FastReport manager
        /// </summary>
        /// <param name="item">Report for edit</param>
        /// <param name="selectedLogo">Report logo</param>
        /// <param name="projectID">Project operative project</param>
        public void EditReport(Report item, Logo selectedLogo, int? projectID)
        {
            // The designer works on a file, so the definition is written to a temporary .frx file.
            // Its name comes from the report name, passed through GetValidFileName.
            var name = Path.Combine(Globals.TempPath, SystemTools.IO.GetValidFileName(item.Name + ".frx"));
            File.WriteAllText(name, item.Data);
            var originalData = item.Data;
            // A BOM-stripped, trimmed copy of the original is kept so that the text saved by the
            // designer can be compared after editing.
            originalData = originalData.StripBOM().Trim();
            // Loading from the file sets report.FileName. That is where the designer saves, and
            // where the check after Design reads the result.
            var report = FastReport.Report.FromFile(name);
            // The designer's own UI follows the thread's UI culture. See SetFastReportUILanguage
            // for how a missing language file is handled.
            SetFastReportUILanguage(Thread.CurrentThread.CurrentUICulture);
            // If data registration fails, the designer is not opened and an error is raised.
            if (!PrepareReport(item, report, selectedLogo, projectID))
            {
                this.OnDataError(new Exception(ResX.TALDAREN.MessageReportPreparationError));
                return;
            }

            // Opens the designer modally. The code below runs only after it closes.
            report.Design(true);
            if (!File.Exists(report.FileName))
            {
                this.OnDataError(new FileNotFoundException(ResX.TALDAREN.MessageFileNotFoundError));
                return;
            }

            var designedData = File.ReadAllText(report.FileName);
            designedData = designedData?.Trim();
            // The definition is replaced only when the trimmed file text differs and the user
            // confirms. It then takes the in-memory report's SaveToString, not the file text, and
            // is saved at once.
            if (!originalData.Equals(designedData) && this.OnQuestion(ResX.TALDAREN.MessageReportChangedQuestion))
            {
                item.Data = report.SaveToString();
                SaveChanges();
            }

            // The temporary file is removed last. A failed delete is reported through OnDataError
            // rather than thrown.
            if (File.Exists(name))
            {
                try
                {
                    File.Delete(name);
                }
                catch (Exception ex)
                {
                    OnDataError(ex);
                }
            }
        }

        /// <summary>
        /// Show the report with FastReport manager
        /// </summary>
        /// <param name="item">Report</param>
        /// <param name="language">Show language</param>
        /// <param name="logo">Report logo</param>
        /// <param name="projectID">Project operative project</param>
        public void ShowReport(Report item, CultureInfo language, Logo logo, int? projectID)
        {
            using (var report = new FastReport.Report())
            {
                // The base definition is used when no language is given or it matches the report's
                // base language. Any other language goes through GetTranslatedReport.
                if (language == null || language.TwoLetterISOLanguageName == item.Language)
                {
                    report.LoadFromString(item.Data);
                }
                else
                {
                    report.LoadFromString(GetTranslatedReport(item, language));
                }

                SetFastReportUILanguage(Thread.CurrentThread.CurrentUICulture);
                // The thread culture is switched to the requested language so that formatting
                // during Prepare follows it. The saved culture is restored both on the early
                // return and after the try block.
                var currentLanguage = Thread.CurrentThread.CurrentCulture;
                if (language != null)
                {
                    Thread.CurrentThread.CurrentCulture = language;
                }

                if (!PrepareReport(item, report, logo, projectID))
                {
                    Thread.CurrentThread.CurrentCulture = currentLanguage;
                    return;
                }

                try
                {
                    // FastReport's report name falls back to the entity name when the definition
                    // has none.
                    if (string.IsNullOrWhiteSpace(report.Name))
                    {
                        report.SetName(item.Name);
                    }

                    // The preview opens only if Prepare reports success.
                    if (report.Prepare())
                    {
                        // The shared settings are built once, on the first successful preview. A
                        // later preview goes straight to ShowPrepared.
                        if (reportSettings == null)
                        {
                            reportSettings = new EnvironmentSettings();
                            reportSettings.PreviewSettings.Buttons = PreviewButtons.Print
                                      | PreviewButtons.Save
                                      | PreviewButtons.Find
                                      | PreviewButtons.Zoom
                                      | PreviewButtons.Outline
                                      | PreviewButtons.PageSetup
                                      | PreviewButtons.Navigator;
                            reportSettings.UIStyle = UIStyle.VistaGlass;
                            reportSettings.PreviewSettings.Icon = Resources.TALDAREN;
                            reportSettings.PreviewSettings.Text = "TALDAREN Reporting";
                            reportSettings.PreviewSettings.ShowInTaskbar = false;
                        }

                        // Shows the prepared pages in a modal preview window.
                        report.ShowPrepared(true);
                    }
                }
                catch (Exception ex)
                {
                    OnDataError(ex);
                }

                Thread.CurrentThread.CurrentCulture = currentLanguage;
            }
        }

        /// <summary>
        /// Get report as pdf
        /// </summary>
        /// <param name="item">Report</param>
        /// <param name="logo">Report logo</param>
        /// <param name="projectID">Project operative project</param>
        /// <returns>Byte array of the prepared and exported report</returns>
        public byte[] GetReportAsPDF(Report item, Logo logo, int? projectID)
        {
            using (var report = new FastReport.Report())
            {
                try
                {
                    report.LoadFromString(item.Data);
                    // Because of the short-circuit, Prepare runs only after PrepareReport has
                    // succeeded. Both failures give the same preparation error and a null result.
                    if (!PrepareReport(item, report, logo, projectID) || !report.Prepare())
                    {
                        OnDataError(new Exception(ResX.TALDAREN.MessageReportPreparationError));
                        return null;
                    }

                    // AllowOpenAfter is false so that the exporter only writes to the stream and
                    // opens no viewer.
                    PDFExport export = new PDFExport { AllowOpenAfter = false };
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        report.Export(export, memoryStream);
                        // ToArray copies the stream's contents before the using block disposes it.
                        return memoryStream.ToArray();
                    }
                }
                catch (Exception ex)
                {
                    OnDataError(ex);
                }
            }

            // Reached only after an exception was reported in the catch block, so the caller gets
            // null.
            return null;
        }

        /// <summary>
        /// Get report languages
        /// </summary>
        /// <param name="includeStandard">YES for include the standard language</param>
        /// <returns>requested language list</returns>
        public List<string> GetReportLanguages(Report report, bool includeStandard)
        {
            // Collects the distinct language codes of all stored translations of this report, read
            // from the database by report ID.
            var query = context.ReportTranslations
                .Where(x => x.ReportID == report.ID)
                .Select(x => x.Language)
                .Distinct();

            List<string> result = Executor.GetList(query);
            // A blank base language is set to "de" on the passed entity itself. The entity is
            // changed even though this method only reads otherwise.
            if (string.IsNullOrWhiteSpace(report.Language))
            {
                report.Language = "de";
            }

            // The base language is appended only when includeStandard is set and it is not already
            // present. For example, translations en and fr with base de give en, fr and de when
            // includeStandard is true, and only en and fr when it is false.
            if (!result.Contains(report.Language) & includeStandard)
            {
                result.Add(report.Language);
            }

            return result;
        }

        /// <summary>
        /// Add report translation entry
        /// </summary>
        /// <param name="report">requested report</param>
        /// <param name="ci">requested translation language</param>
        /// <returns>Current translations</returns>
        public List<TranslationModel> AddReportLanguage(Report report, CultureInfo ci)
        {
            // Returns null for an empty definition or one without a Report element. Invalid XML
            // throws from Load, because nothing here catches it.
            var data = report.Data;
            if (string.IsNullOrWhiteSpace(data))
            {
                return null;
            }

            data = data.StripBOM();
            XmlDocument reportXML = new XmlDocument();
            reportXML.Load(new StringReader(data));
            XmlNodeList node = reportXML.GetElementsByTagName("Report");
            if (node.Count == 0)
            {
                return null;
            }

            var oriTranslations = new List<TranslationModel>();
            // Collects every translatable text of the definition for language ci. Each one starts
            // with Text and OriginalText equal to the source text.
            foreach (XmlElement obj in node[0].ChildNodes)
            {
                oriTranslations.AddRange(GetNodeTranslation(obj, ci).ToArray());
            }

            foreach (var translation in oriTranslations)
            {
                // Each new entity is attached to the report's collection. Existing entries of that
                // language are left as they are, and persisting is up to the caller.
                report.Translations.Add(translation.Translation);
            }

            return oriTranslations;
        }

        /// <summary>
        /// Delete the report translation entries with the requested language
        /// </summary>
        /// <param name="report">requested report</param>
        /// <param name="ci">translation language</param>
        public void DeleteReportLanguage(Report report, CultureInfo ci)
        {
            // Queries the database by report ID and two-letter code, then removes each match
            // through DeleteItem. Translations attached in memory but not yet saved are not found
            // by this query.
            var language = ci.TwoLetterISOLanguageName;
            var query = context.ReportTranslations
                .Where(x => x.ReportID == report.ID && x.Language == language);
            foreach (var textItem in Executor.GetList(query))
            {
                DeleteItem(textItem, context.ReportTranslations);
            }
        }

        /// <summary>
        /// Get report current translations
        /// </summary>
        /// <param name="report">Report</param>
        /// <param name="ci">Translation language</param>
        /// <returns>Translation result</returns>
        private static List<TranslationModel> GetReportTranslation(Report report, CultureInfo ci)
        {
            // Filters the in-memory collection, so unsaved entries added by AddReportLanguage are
            // included. Each wrapper shares its entity, so edits to Text write straight through.
            var language = ci.TwoLetterISOLanguageName;
            var data = report.Translations.Where(x => x.Language == language);
            return data.ToList().ConvertAll(x => new TranslationModel(x));
        }

        /// <summary>
        /// Refresh report translations list
        /// </summary>
        /// <param name="report">requested report</param>
        /// <param name="ci">translation language</param>
        /// <returns>Translation result</returns>
        public List<TranslationModel> RefreshReportTranslation(Report report, CultureInfo ci)
        {
            // Null inputs, an empty definition or a definition without a Report element all give
            // null rather than a list.
            if (report == null || ci == null)
            {
                return null;
            }

            var language = ci.TwoLetterISOLanguageName;
            var data = report.Data;
            if (string.IsNullOrWhiteSpace(data))
            {
                return null;
            }

            data = data.StripBOM();
            // The current entries for the language are compared with the texts now found in the
            // definition.
            var oldTranslations = GetReportTranslation(report, ci);
            var textItems = GetTextItems(data, ci);
            if (textItems == null)
            {
                return null;
            }

            // Iterates a snapshot because the list shrinks inside the loop. Every text item
            // carries the requested language, so an entry is dropped exactly when no TextObject
            // with its key remains. It is then removed from the context and from the result.
            foreach (var translation in oldTranslations.ToList())
            {
                if (textItems.All(x => x.Key != translation.Key || x.Language != language))
                {
                    context.ReportTranslations.Remove(translation.Translation);
                    oldTranslations.Remove(translation);
                }
            }

            // A key that still exists keeps its translated Text and gets only a new OriginalText.
            // Since OriginalText lives on the wrapper, this changes what the caller sees, not the
            // stored entity. New keys become new translation entities. For example, TextObjects
            // Title and Footer with stored entries Title and Header: Header is removed, Title is
            // refreshed and Footer is added.
            foreach (var textItem in textItems.ToList())
            {
                var item = oldTranslations.FirstOrDefault(x => x.Key == textItem.Key);
                if (item != null)
                {
                    item.OriginalText = textItem.Text;
                }
                else
                {
                    report.Translations.Add(textItem.Translation);
                    oldTranslations.Add(textItem);
                }
            }

            return oldTranslations;
        }

        /// <summary>
        /// Get report text items
        /// </summary>
        /// <param name="data">XML data of the report</param>
        /// <param name="ci">translation language</param>
        /// <returns>Translation Models list</returns>
        private List<TranslationModel> GetTextItems(string data, CultureInfo ci)
        {
            // Parses the definition and gathers text items from every element under the first
            // Report element. Non-element children such as comments or whitespace are skipped.
            List<TranslationModel> result = new List<TranslationModel>();
            XmlDocument reportXML = new XmlDocument();
            reportXML.Load(new StringReader(data));
            XmlNodeList node = reportXML.GetElementsByTagName("Report");
            if (node.Count == 0)
            {
                return null;
            }

            foreach (var obj in node[0].ChildNodes)
            {
                if (obj is XmlElement)
                {
                    result.AddRange(GetNodeTranslation(obj as XmlElement, ci));
                }
            }

            return result;
        }

        /// <summary>
        /// Get report node translations
        /// </summary>
        /// <param name="reportSubNode">Current report subNode</param>
        /// <param name="ci">translation language</param>
        /// <returns>Translation model list</returns>
        private List<TranslationModel> GetNodeTranslation(XmlElement reportSubNode, CultureInfo ci)
        {
            var result = new List<TranslationModel>();
            var language = ci.TwoLetterISOLanguageName;


            // TextObject elements are leaves. Their Text is taken only when it is non-blank and
            // contains no square bracket, so "Total" is taken while "[Date]" and "Sum: [Total]"
            // are not. The Name attribute becomes the key. All other elements are searched
            // recursively.
            if (reportSubNode.Name == "TextObject")
            {
                string textExpression = reportSubNode.GetAttribute("Text");
                if (!string.IsNullOrWhiteSpace(textExpression) && !textExpression.Contains("[") && !textExpression.Contains("]"))
                {
                    string name = reportSubNode.GetAttribute("Name");
                    // The culture is used only for its two-letter code. The translation starts as
                    // a copy of the source text, so an untranslated entry still renders the
                    // original wording.
                    result.Add(new TranslationModel(new ReportTranslation() { Name = name, Text = textExpression, Language = language }) { OriginalText = textExpression });
                }
            }
            else
            {
                foreach (var obj in reportSubNode.ChildNodes)
                {
                    if (obj is XmlElement)
                    {
                        result.AddRange(GetNodeTranslation(obj as XmlElement, ci).ToArray());
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Get translated report XML data
        /// </summary>
        /// <param name="report">Report</param>
        /// <param name="ci">translation language</param>
        /// <returns>Report XML data</returns>
        private string GetTranslatedReport(Report report, CultureInfo ci)
        {
            // Returns null for a blank definition. It returns the unchanged definition when the
            // language has no translations or the definition has no Report element, and also after
            // reporting any error.
            var data = report.Data;
            data = data.StripBOM();
            try
            {
                if (string.IsNullOrWhiteSpace(data))
                {
                    return null;
                }

                var translations = GetReportTranslation(report, ci);
                if (translations == null || translations.Count == 0)
                {
                    return data;
                }

                // A DOM copy is edited, so the stored Data is never changed by a translated
                // preview.
                XmlDocument reportXML = new XmlDocument();
                reportXML.Load(new StringReader(data));
                XmlNodeList node = reportXML.GetElementsByTagName("Report");
                if (node.Count == 0)
                {
                    return data;
                }

                foreach (var obj in node[0].ChildNodes)
                {
                    if (obj is XmlElement)
                    {
                        SetNodeTranslation(obj as XmlElement, translations);
                    }
                }

                // A successful translation yields Base64-encoded UTF-8 XML, while every fallback
                // above returns plain XML text. ShowReport passes either form to LoadFromString.
                var bytes = Encoding.UTF8.GetBytes(reportXML.InnerXml);
                var base64EncodedString = Convert.ToBase64String(bytes);
                return base64EncodedString;
            }
            catch (Exception error)
            {
                OnDataError(error);
                return data;
            }
        }

        /// <summary>
        /// Set report node with relative language translation
        /// </summary>
        /// <param name="reportSubNode">Current report subNode</param>
        /// <param name="translations">Translations</param>
        private static void SetNodeTranslation(XmlElement reportSubNode, List<TranslationModel> translations)
        {
            // Texts that start with "[" and end with "]" are treated as expressions and left
            // alone. Any other TextObject whose Name matches a translation key gets that
            // translation's Text. Without a match the source text stays. Non-TextObject elements
            // are walked recursively.
            if (reportSubNode.Name == "TextObject")
            {
                string textExpression = reportSubNode.GetAttribute("Text");
                if (textExpression == null ||
                    (textExpression.StartsWith("[", StringComparison.Ordinal) && textExpression.EndsWith("]", StringComparison.Ordinal)))
                {
                    return;
                }

                string name = reportSubNode.GetAttribute("Name");
                // Takes the first translation with that key. Duplicate keys after the first are
                // ignored.
                var translation = translations.FirstOrDefault(x => x.Key == name);
                if (translation != null)
                {
                    reportSubNode.SetAttribute("Text", translation.Text);
                }
            }
            else
            {
                foreach (var obj in reportSubNode.ChildNodes)
                {
                    if (obj is XmlElement)
                    {
                        SetNodeTranslation(obj as XmlElement, translations);
                    }
                }
            }
        }

        /// <summary>
        /// Set FastReport UI language
        /// </summary>
        /// <param name="culture">UI culture</param>
        private static void SetFastReportUILanguage(CultureInfo culture)
        {
            // Looks for "<English culture name>.frl" in the Translation folder under the
            // application path, then tries the parent culture's name. For example, "German
            // (Germany).frl" falls back to "German.frl". When neither file exists, the previously
            // loaded FastReport locale stays in effect.
            var path = Path.Combine(Globals.CurrentPath, "Translation", culture.EnglishName + ".frl");
            if (!File.Exists(path) && culture.Parent != null)
            {
                path = Path.Combine(Globals.CurrentPath, "Translation", culture.Parent.EnglishName + ".frl");
            }

            if (File.Exists(path))
            {
                FastReport.Utils.Res.LoadLocale(path);
            }
        }

        /// <summary>
        /// Prepare the report
        /// </summary>
        /// <param name="report">report object</param>
        /// <param name="fastReport">prepared fastreport object</param>
        /// <param name="logo">predefined report logo</param>
        /// <param name="projectID">predefined project ID for default report templates</param>
        private bool PrepareReport(Report report, FastReport.Report fastReport, Logo logo, int? projectID)
        {
            // All callers treat false as a preparation failure. They then skip the designer, the
            // preview or the export.
            if (fastReport == null)
            {
                return false;
            }

            try
            {
                // The project template is used only when the manager says this report data type
                // needs it and a project ID is given. Otherwise the logo branch below may apply.
                if (manager.ProjectLogoRequired(ReportsHelper.GetReportDataType(report)) && projectID.HasValue)
                {
                    var projectOptionWorker = new ProjectOptionsController(projectID.Value, UserName);
                    var reportTemplate = projectOptionWorker.GetReportTemplate();
                    if (reportTemplate != null)
                    {
                        var templateList = new List<DTO.ReportTemplate>();
                        // A one-row data source is built from the project's template. The
                        // template's own logo wins, and the selected logo's data is used only when
                        // the template has none.
                        var templateItem = new DTO.ReportTemplate()
                        {
                            ProjectID = reportTemplate.ProjectID,
                            LetterHeader = reportTemplate.LetterHeader,
                            LetterFooter = reportTemplate.LetterFooter,
                            ReportLogo = reportTemplate.ReportLogo ?? logo?.Data,
                            AddressImage = reportTemplate.AddressImage
                        };
                        // Project, contract and company fields stay null when the template has no
                        // loaded project or contract. Only the project's first company supplies
                        // the company details.
                        if (reportTemplate.Project != null)
                        {
                            templateItem.Project = reportTemplate.Project.Name;
                            templateItem.WBSName = reportTemplate.Project.WBSName;
                            templateItem.LocationName = reportTemplate.Project.LocationName;
                            if (reportTemplate.Project.Contract != null)
                            {
                                templateItem.ContractNumber = reportTemplate.Project.Contract.Number;
                                templateItem.ContractName = reportTemplate.Project.Contract.Name;
                            }

                            templateItem.ProjectNumber = reportTemplate.Project.ProjectNumber;
                            if (reportTemplate.Project.ProjectCompanies != null &&
                                reportTemplate.Project.ProjectCompanies.Any())
                            {
                                ProjectCompany projectCompany = reportTemplate.Project.ProjectCompanies.First();
                                templateItem.Company = projectCompany.Company.Name;
                                templateItem.Address1 = projectCompany.Company.Address1;
                                templateItem.Address2 = projectCompany.Company.Address2;
                                templateItem.Address3 = projectCompany.Company.Address3;
                                templateItem.Street = projectCompany.Company.Street;
                                templateItem.Zip = projectCompany.Company.Zip;
                                templateItem.Town = projectCompany.Company.Town;
                                templateItem.PhoneNumer = projectCompany.Company.Phone;
                                templateItem.FaxNumer = projectCompany.Company.Fax;
                                templateItem.EmailAddress = projectCompany.Company.Email;
                            }
                        }

                        templateItem.Version = Globals.ApplicationVersion.ToString(3);
                        templateList.Add(templateItem);
                        // The name "ReportTemplate" is the data source name that report
                        // definitions refer to.
                        fastReport.RegisterData(templateList, "ReportTemplate");
                    }
                }
                else if (logo != null)
                {
                    var settingsController = new ApplicationSettingsController();
                    var settings = settingsController.GetApplicationSettings();
                    if (logo != null)
                    {
                        var templateList = new List<DTO.Settings>()
                                 {
                                     new DTO.Settings()
                                          {
                                              CompanyName = settings.CompanyName,
                                              Logo = logo.Data,
                                              Version = Globals.ApplicationVersion.ToString(3)
                                          }
                                 };
                        fastReport.RegisterData(templateList, "ApplicationSettings");
                    }
                }

                if (manager != null)
                {
                    // The manager registers the report's own data after the template or settings
                    // source.
                    manager.RegisterData(report, fastReport);
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported once here and turned into false, so callers only show
                // their generic preparation error.
                OnDataError(ex);
                return false;
            }

            return true;
        }

        #endregion
    }

    #endregion

    #region Data Transfer Object

    /// <summary>
    /// Wraps a ReportTranslation entity for data binding. Key and Text read and write the entity
    /// directly and raise change notifications only when the value really changes. OriginalText
    /// exists only on the wrapper and is never stored.
    /// </summary>
    public class TranslationModel : NotifyObject
    {
        /// <summary>
        /// The wrapped entity, shared with the context and the report's collection. The constructor
        /// does not check for null, so a null entity makes Key, Text, Language and Report throw on
        /// access.
        /// </summary>
        private readonly ReportTranslation translation;

        private string originalText;

        public TranslationModel(ReportTranslation translation)
        {
            this.translation = translation;
        }

        /// <summary>
        /// Read through the entity's navigation property. It is empty until the entity is attached
        /// to or loaded with a report.
        /// </summary>
        public Report Report => translation.Report;
        public ReportTranslation Translation => translation;
        public string Language => translation.Language;

        /// <summary>
        /// The key is the entity's Name, which holds the TextObject's Name attribute from the
        /// report definition.
        /// </summary>
        public string Key
        {
            get => translation.Name;
            set
            {
                if (translation.Name != value)
                {
                    translation.Name = value;
                    OnPropertyChanged(() => Key);
                }
            }
        }

        /// <summary>
        /// The translated text that SetNodeTranslation writes into the TextObject's Text attribute.
        /// </summary>
        public string Text
        {
            get => translation.Text;
            set
            {
                if (translation.Text != value)
                {
                    translation.Text = value;
                    OnPropertyChanged(() => Text);
                }
            }
        }

        /// <summary>
        /// The source text currently in the report definition. RefreshReportTranslation sets it,
        /// and it is not persisted.
        /// </summary>
        public string OriginalText
        {
            get => originalText;
            set
            {
                if (originalText != value)
                {
                    originalText = value;
                    OnPropertyChanged(() => OriginalText);
                }
            }
        }
    }

    #endregion
}

namespace TALDAREN.Controllers.Reports.DTO
{
    /// <summary>
    /// Flat company data shape for report data sources. The list properties are get-only and start
    /// empty, so they are never null and are filled with Add.
    /// </summary>
    public class Company
    {
        public List<CompanyCertificate> Certificates { get; } = new List<CompanyCertificate>();

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string Address3 { get; set; }

        public string Category { get; set; }

        public string Comment { get; set; }

        public string Country { get; set; }

        public string DUNS { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// Nullable: null means no evaluation. The per-project evaluation in CompanyProject is an
        /// int instead.
        /// </summary>
        public double? Evaluation { get; set; }

        public string Fax { get; set; }

        public string Fields { get; set; }

        public string Homepage { get; set; }

        public string Name { get; set; }

        public bool IsDebarred { get; set; }

        public bool IsFavored { get; set; }

        public string Phone { get; set; }

        public string Street { get; set; }

        public string Town { get; set; }

        public string TradeAssociation { get; set; }

        public string TradeAssociationNumber { get; set; }

        public string Zip { get; set; }

        public List<Employee> Employees { get; } = new List<Employee>();

        /// <summary>
        /// Despite the property name, each entry is a CompanyProject row describing one project the
        /// company takes part in.
        /// </summary>
        public List<CompanyProject> ProjectCompanies { get; } = new List<CompanyProject>();
    }

    /// <summary>
    /// Certificate row for a company. Issued and ValidUntil are nullable, and Unlimited is kept as
    /// a separate flag.
    /// </summary>
    public class CompanyCertificate
    {
        public string CertificateType { get; set; }

        public string Description { get; set; }

        public bool IsSubmitted { get; set; }

        public DateTime? Issued { get; set; }

        public bool IsValid { get; set; }

        public bool Unlimited { get; set; }

        public DateTime? ValidUntil { get; set; }
    }

    /// <summary>
    /// Person data for report data sources. Certificates starts as an empty list, and Photo holds
    /// raw image bytes, or null when no photo is set.
    /// </summary>
    public class Employee
    {
        public List<EmployeeCertificate> Certificates { get; } = new List<EmployeeCertificate>();

        public DateTime? Birthday { get; set; }

        public string Country { get; set; }

        public string Department { get; set; }

        public string Email { get; set; }

        public string Fax { get; set; }

        public string FirstName { get; set; }

        public string HealthInsurance { get; set; }

        public string HealthInsuranceNumber { get; set; }

        public string LastName { get; set; }

        public string Mobile { get; set; }

        public string SpeedDial { get; set; }

        public string Name { get; set; }

        public bool NotEU { get; set; }

        public string PassportNumber { get; set; }

        public DateTime? PassportValidUntil { get; set; }

        public string PersonnelNumber { get; set; }

        public string Phone { get; set; }

        public string Position { get; set; }

        public string Title { get; set; }

        public byte[] Photo { get; set; }
    }

    /// <summary>
    /// Certificate row for an employee, with the same date fields and flags as CompanyCertificate
    /// but no IsSubmitted.
    /// </summary>
    public class EmployeeCertificate
    {
        public string CertificateType { get; set; }

        public string Description { get; set; }

        public DateTime? Issued { get; set; }

        public bool IsValid { get; set; }

        public bool Unlimited { get; set; }

        public DateTime? ValidUntil { get; set; }
    }

    /// <summary>
    /// A company's participation in one project, with its subcontracts in a get-only list that
    /// starts empty. Contract and project fields are plain strings.
    /// </summary>
    public class CompanyProject
    {
        public List<Subcontract> Subcontracts { get; } = new List<Subcontract>();

        public string SolicitationNumber { get; set; }

        public string Contract { get; set; }

        public string ContractNumber { get; set; }

        public string CostAccount { get; set; }

        public DateTime? EndDate { get; set; }

        public int? Evaluation { get; set; }

        public string EvaluationComment { get; set; }

        public bool IsExecutingCompany { get; set; }

        public string Project { get; set; }

        public string Responsibility { get; set; }

        public string ProjectNumber { get; set; }

        public DateTime? StartDate { get; set; }

        public string Comments { get; set; }

        /// <summary>
        /// Non-nullable, so a row without an amount shows 0.
        /// </summary>
        public decimal Amount { get; set; }
    }
}
