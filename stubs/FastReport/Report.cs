// Plain stand-in for the FastReport engine, designer and preview (FastReport is not served): not the engine. Only the
// members TALDAREN.Controllers calls, written from its callers. A Report keeps the .frx template text it is given and
// the data registered under each name; Prepare checks that the template is a well-formed .frx (root <Report>);
// PDFExport writes a PDF that lists the report's name and the rows of each registered data source. There is no
// designer and no preview window: Design and ShowPrepared open nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using FastReport.Export.Pdf;

namespace FastReport
{
    /// <summary>Script language of a report template.</summary>
    public enum Language
    {
        CSharp
    }

    /// <summary>Descriptive data written into a new template.</summary>
    public class ReportInfo
    {
        public string Author { get; set; }

        public bool SavePreviewPicture { get; set; }
    }

    /// <summary>A report: its .frx template and the data sources registered for it.</summary>
    public class Report : IDisposable
    {
        private string template;
        private readonly List<KeyValuePair<string, IEnumerable>> dataSources = new List<KeyValuePair<string, IEnumerable>>();

        public ReportInfo ReportInfo { get; } = new ReportInfo();

        /// <summary>Kept only: the stand-in always writes the template as plain XML.</summary>
        public bool Compressed { get; set; }

        public bool DoublePass { get; set; }

        public Language ScriptLanguage { get; set; }

        /// <summary>The report's name: ReportInfo.Name (else Name) of the loaded template, or the one set.</summary>
        public string Name { get; private set; }

        /// <summary>The file the report was loaded from.</summary>
        public string FileName { get; set; }

        internal bool IsPrepared { get; private set; }

        internal IList<KeyValuePair<string, IEnumerable>> DataSources => dataSources;

        public static Report FromFile(string fileName)
        {
            var report = new Report();
            report.LoadFromString(File.ReadAllText(fileName));
            report.FileName = fileName;
            return report;
        }

        public void SetName(string name)
        {
            Name = name;
        }

        /// <summary>Loads a template: the .frx XML text, or the base64 of its UTF-8 bytes.</summary>
        public void LoadFromString(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException(nameof(text));
            }

            if (!StripBOM(text).TrimStart().StartsWith("<"))
            {
                text = Encoding.UTF8.GetString(Convert.FromBase64String(text.Trim()));
            }

            using (var reader = XmlReader.Create(new StringReader(StripBOM(text))))
            {
                reader.MoveToContent();
                Name = reader.GetAttribute("ReportInfo.Name") ?? reader.GetAttribute("Name");
            }

            template = text;
            IsPrepared = false;
        }

        /// <summary>The loaded template as it was given; for a new report a template built from its settings.</summary>
        public string SaveToString()
        {
            return template ?? NewTemplate();
        }

        /// <summary>Registers a data source under a name; a later one under the same name replaces it.</summary>
        public void RegisterData(IEnumerable data, string name)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            dataSources.RemoveAll(x => x.Key == name);
            dataSources.Add(new KeyValuePair<string, IEnumerable>(name, data));
            IsPrepared = false;
        }

        /// <summary>Checks the template: throws an XmlException when it is not well-formed XML, returns false when
        /// its root is not a Report.</summary>
        public bool Prepare()
        {
            var document = new XmlDocument();
            document.LoadXml(StripBOM(SaveToString()));
            IsPrepared = document.DocumentElement.Name == "Report";
            return IsPrepared;
        }

        public void Export(PDFExport export, Stream stream)
        {
            export.Export(this, stream);
        }

        /// <summary>No designer: the template and its file stay as they are.</summary>
        public bool Design(bool modal)
        {
            return false;
        }

        /// <summary>No preview window: nothing is shown.</summary>
        public void ShowPrepared(bool modal)
        {
        }

        public void Dispose()
        {
            dataSources.Clear();
        }

        private string NewTemplate()
        {
            var document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
            var root = document.CreateElement("Report");
            root.SetAttribute("ScriptLanguage", ScriptLanguage.ToString());
            if (DoublePass)
            {
                root.SetAttribute("DoublePass", "true");
            }

            if (!string.IsNullOrEmpty(Name))
            {
                root.SetAttribute("ReportInfo.Name", Name);
            }

            if (!string.IsNullOrEmpty(ReportInfo.Author))
            {
                root.SetAttribute("ReportInfo.Author", ReportInfo.Author);
            }

            if (ReportInfo.SavePreviewPicture)
            {
                root.SetAttribute("ReportInfo.SavePreviewPicture", "true");
            }

            root.AppendChild(document.CreateElement("Dictionary"));
            var page = document.CreateElement("ReportPage");
            page.SetAttribute("Name", "Page1");
            root.AppendChild(page);
            document.AppendChild(root);
            return document.OuterXml;
        }

        private static string StripBOM(string text)
        {
            return text.TrimStart('\uFEFF');
        }
    }
}
