/*
 * Moves FastReport report layouts between the file system and the reports context. Each layout is
 * a .frx file, optionally paired with an .xml file of the same name that holds a serialized
 * ReportDefinition with the GUID, module, data type, name, order and translations. Importing reads
 * both files into a Model.Report and its ReportTranslation rows. Exporting writes them back under
 * basePath/module/dataType, the same layout the bulk import walks, so an exported folder can be
 * imported again. Progress and failures inside a single import or export are raised through the
 * Message and Error events and written to LogBook rather than thrown.
 */
using TALDAREN.Model;
using FastReport;
using FastReport.Export.Pdf;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BELVOVEX.Tools.General;
using BELVOVEX.Tools;
using SystemTools = BELVOVEX.Tools.SystemTools;
using BELVOVEX.Log;
using BELVOVEX.Log.Providers;
using TALDAREN.Controllers.Configuration;
using System.Drawing.Imaging;

namespace TALDAREN.Controllers.Reports
{
    public class ReportDataManager
    {
        /// <summary>
        /// Occurs when message need to be displayed
        /// </summary>
        public event EventHandler<MessageEventArgs> Message;
        /// <summary>
        /// Occurs when exception need to be displayed
        /// </summary>
        public event EventHandler<BELVOVEX.Tools.General.ErrorEventArgs> Error;

        /// <summary>
        /// Source of the Reports, Modules and ReportTranslations sets; this class adds and edits
        /// entities in it, and its only SaveChanges call is for the GUID assignment during export,
        /// so saving imports is left to the caller.
        /// </summary>
        private readonly IReportsContext context;

        /// <summary>
        /// Creates new ReportDataManager
        /// </summary>
        public ReportDataManager(IReportsContext context)
        {
            this.context = context;
        }

        #region ImportReports

        /// <summary>
        /// Import all reports and save them in database
        /// </summary>
        public void ImportReports(string basePath)
        {
            foreach (ModuleType module in Enum.GetValues(typeof(ModuleType)))
            {
                foreach (ReportDataType type in Enum.GetValues(typeof(ReportDataType)))
                {
                    string folderPath = Path.Combine(basePath, module.ToString(), type.ToString());
                    if (Directory.Exists(folderPath))
                    {
                        var di = new DirectoryInfo(folderPath);
                        var files = di.GetFiles("*.frx", SearchOption.TopDirectoryOnly);
                        foreach (var file in files)
                        {
                            // Bulk imports are marked locked and tied to the module of the folder
                            // they were found in, unless their definition file names another
                            // module.
                            ImportReport(file.FullName, locked: true, module);
                        }
                    }
                }
            }

            OnMessage(ResX.Config.AllReportsImported);
        }
        #endregion

        #region ImportReport

        /// <summary>
        /// Import single report and save it in database
        /// </summary>
        public Model.Report ImportReport(string fileName, ModuleType moduleType)
        {
            // Reports imported one at a time are never locked, so a later import of the same GUID
            // won't match them and creates a new report instead.
            return ImportReport(fileName, false, moduleType);
        }

        private Model.Report ImportReport(string fileName, bool locked, ModuleType? moduleType = null)
        {
            string reportFile = fileName;
            string definitionFile = Path.ChangeExtension(fileName, ".xml");

            // A missing layout is reported through Error and gives null; a missing definition file
            // is allowed and only means defaults are used below.
            if (!File.Exists(reportFile))
            {
                OnError(new FileNotFoundException(string.Format(ResX.Config.ReportFileNotFound, reportFile)));
                return null;
            }

            ReportDefinition definition = null;

            try
            {
                if (File.Exists(definitionFile))
                {
                    // Definition file exists, load report definition header
                    XmlSerializer xs = new XmlSerializer(typeof(ReportDefinition));
                    using (FileStream fs = File.OpenRead(definitionFile))
                    {
                        definition = (ReportDefinition)xs.Deserialize(fs);
                    }
                }

                // Without a definition there is no stored identity, so a fresh GUID is made, the
                // lookup below finds nothing and every such import adds a new report. A malformed
                // GUID string makes the Guid constructor throw, which the catch turns into an
                // Error and a null result.
                var guid = definition != null ? new Guid(definition.GUID) : Guid.NewGuid();
                // Load report from database
                var report = context.Reports.FirstOrDefault(x => x.GUID != null && x.GUID == guid && x.Locked == true);
                // When nothing matches, a new report is created; the module name comes from the
                // definition first and the parameter second, and if neither names an existing
                // Modules row, Module stays null.
                if (report == null)
                {
                    // ModuleType is specified from parameter or from definition
                    string moduleName = definition?.Module ?? moduleType?.ToString();

                    // Report not yet in database, create new one
                    report = new Model.Report
                    {
                        Module = context.Modules.FirstOrDefault(x => x.Name == moduleName),

                        // First import is locked, all others must be manually updated by user some other time
                        Locked = locked,

                        CreatedOn = DateTime.Now,
                        CreatedBy = Environment.UserName,

                        // We must set ID otherwise user can enter names for reports that will be imported next
                        GUID = guid
                    };

                    context.Reports.Add(report);
                }

                // These fields are refreshed on new and existing reports alike; missing definition
                // values fall back to Standard, the file name without extension and order 0.
                report.ReportDataType = definition?.DataType ?? ReportDataType.Standard.ToString();
                report.Description = definition?.Description;
                report.Name = definition?.Name ?? Path.GetFileNameWithoutExtension(fileName);
                report.Data = File.ReadAllText(reportFile);
                report.Order = definition?.Order ?? 0;
                context.UpdateEntityBeforeSaving(report);

                // Translations are synced only when a definition exists: rows whose Name and
                // Language pair is absent from the definition are removed, matching rows get the
                // new text, and the rest are added. Without a definition the report's existing
                // translations stay as they are.
                if (definition != null)
                {
                    foreach (var oldTranslation in report.Translations.ToList())
                    {
                        if (!definition.Translations.Any(x => x.Key == oldTranslation.Name && x.Language == oldTranslation.Language))
                        {
                            // Remove old translation
                            context.ReportTranslations.Remove(oldTranslation);
                        }
                    }

                    foreach (var item in definition.Translations)
                    {
                        // Add or update
                        ReportTranslation translation = report.Translations.FirstOrDefault(x => x.Name == item.Key && x.Language == item.Language)
                            ?? context.ReportTranslations.Add(new ReportTranslation { Language = item.Language, Name = item.Key, Report = report });
                        translation.Text = item.Value;
                        context.UpdateEntityBeforeSaving(translation);
                    }
                }

                OnMessage(string.Format(ResX.Config.ReportImported, definition?.Name ?? Path.GetFileName(fileName)));

                return report;
            }
            catch (Exception ex)
            {
                OnError(ex);
                return null;
            }
        }
        #endregion

        #region ExportReports

        /// <summary>
        /// Export reports from database to the specified folder
        /// </summary>
        public void ExportReports(string basePath, int[] reportIDs)
        {
            foreach (var report in context.Reports.ToList())
            {
                // A null reportIDs exports every report; otherwise only reports whose ID is in the
                // array are exported, so an empty array exports none.
                if (reportIDs == null || reportIDs.Contains(report.ID))
                {
                    // Reports without a module go directly under basePath/dataType, because
                    // Path.Combine drops the empty module segment.
                    string folderPath = Path.Combine(basePath, report.Module?.Name ?? "", report.ReportDataType);
                    string fileName = Path.Combine(folderPath, SystemTools.IO.GetValidFileName(report.Name) + ".frx");
                    ExportReport(fileName, report);
                }
            }

            OnMessage(ResX.Config.ExportReportsEnded);
        }


        /// <summary>
        /// Export report from database to the specified file
        /// </summary>
        public void ExportReport(string fileName, Model.Report report)
        {
            try
            {
                // Reports with blank Data are skipped without writing any file or raising a
                // message.
                if (!string.IsNullOrWhiteSpace(report.Data))
                {
                    ReportDefinition definition = new ReportDefinition
                    {
                        Description = report.Description,
                        FileName = SystemTools.IO.GetValidFileName(report.Name) + ".frx",
                        Module = report.Module?.Name,
                        Name = report.Name,
                        DataType = report.ReportDataType,
                        Order = report.Order
                    };

                    // A report lacking a GUID gets one and is saved at once, so the GUID written
                    // to the .xml is the stored one and a later import can match the report by it.
                    if (!report.GUID.HasValue)
                    {
                        report.GUID = Guid.NewGuid();
                        context.SaveChanges();
                    }

                    definition.GUID = report.GUID.Value.ToString();

                    if (!Directory.Exists(Path.GetDirectoryName(fileName)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                    }

                    // Any existing file, or an empty directory, at the target path is removed
                    // first so that WriteAllText can create the layout file.
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }

                    if (Directory.Exists(fileName))
                    {
                        Directory.Delete(fileName);
                    }

                    File.WriteAllText(fileName, report.Data);


                    // Translations are read from the context by ReportID rather than from the
                    // report's navigation collection.
                    var translations = context.ReportTranslations.Where(x => x.ReportID == report.ID).ToList();
                    if (translations != null)
                    {
                        foreach (var translation in translations)
                        {
                            definition.Translations.Add(new TranslationItem { Key = translation.Name, Language = translation.Language, Value = translation.Text });
                        }
                    }

                    string definitionFile = Path.ChangeExtension(fileName, ".xml");
                    if (File.Exists(definitionFile))
                    {
                        File.Delete(definitionFile);
                    }

                    XmlSerializer xs = new XmlSerializer(typeof(ReportDefinition));
                    using (FileStream fs = File.Create(definitionFile))
                    {
                        xs.Serialize(fs, definition);
                        fs.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the report's name and the original message are kept in the wrapped
                // exception; because the error is caught here, ExportReports continues with the
                // next report.
                OnError(new ApplicationException(string.Format(ResX.Config.ExportReportsError, report.Name) + Environment.NewLine + ex.Message));
            }
        }
        #endregion

        #region OnMessage
        /// <summary>
        /// Raises Message for any listener, then logs the same text as Information; with no
        /// subscribers the text is still logged.
        /// </summary>
        protected void OnMessage(string text)
        {
            Message?.Invoke(this, new MessageEventArgs(text));
            LogBook.Instance.Add(text, LogDetail.Information);
        }
        #endregion

        #region OnError
        /// <summary>
        /// Error subscribers get the exception wrapped in ErrorEventArgs, and LogBook records it
        /// through an ExceptionLogProvider.
        /// </summary>
        protected void OnError(Exception ex)
        {
            Error?.Invoke(this, BELVOVEX.Tools.General.ErrorEventArgs.Exception(ex));
            LogBook.Instance.Add(new ExceptionLogProvider(ex));
        }
        #endregion
    }
}
