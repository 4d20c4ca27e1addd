// Plain stand-in for FastReport's PDF export (FastReport is not served): not the engine's layout. It writes, with
// PdfSharpCore, a PDF that lists the report's name and, for each registered data source, its name and its rows,
// one line per public property of the row's object. It never opens a viewer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using PdfSharpCore;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace FastReport.Export.Pdf
{
    public class PDFExport : IDisposable
    {
        /// <summary>
        /// Every line is drawn in this one font family at fixed sizes, whereas FastReport's PDF
        /// export draws each report object in the font set on that object.
        /// </summary>
        private const string FontFamily = "DejaVu Sans";
        private const double Margin = 40;

        private PdfDocument document;
        private PdfPage page;
        private XGraphics graphics;
        private double y;

        /// <summary>Kept only: the stand-in never opens the written file.</summary>
        public bool AllowOpenAfter { get; set; } = true;

        public void Export(Report report, string fileName)
        {
            using (var stream = File.Create(fileName))
            {
                Export(report, stream);
            }
        }

        /// <summary>
        /// Internal here, so only this assembly can export to a stream; FastReport's export base
        /// class offers Export(Report, Stream) publicly.
        /// </summary>
        internal void Export(Report report, Stream stream)
        {
            if (!report.IsPrepared)
            {
                throw new InvalidOperationException("The report is not prepared.");
            }

            var name = !string.IsNullOrWhiteSpace(report.Name) ? report.Name
                : report.FileName != null ? Path.GetFileNameWithoutExtension(report.FileName) : "Report";
            document = new PdfDocument();
            // PdfSharpCore's compression calls a Windows API under Mono
            document.Options.NoCompression = Type.GetType("Mono.Runtime") != null;
            document.Info.Title = name;
            var titleFont = new XFont(FontFamily, 14, XFontStyle.Bold);
            var headingFont = new XFont(FontFamily, 11, XFontStyle.Bold);
            var rowFont = new XFont(FontFamily, 9, XFontStyle.Bold);
            var textFont = new XFont(FontFamily, 9, XFontStyle.Regular);
            try
            {
                NewPage();
                WriteLine(name, titleFont, 0);
                foreach (var source in report.DataSources)
                {
                    var rows = source.Value.Cast<object>().ToList();
                    y += 8;
                    WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} ({1} rows)", source.Key, rows.Count), headingFont, 0);
                    var elementType = ElementType(source.Value.GetType());
                    for (int i = 0; i < rows.Count; i++)
                    {
                        WriteLine("#" + (i + 1).ToString(CultureInfo.InvariantCulture), rowFont, 10);
                        if (rows[i] == null)
                        {
                            continue;
                        }

                        foreach (var property in Columns(elementType ?? rows[i].GetType()))
                        {
                            WriteLine(property.Name + ": " + Format(property.GetValue(rows[i], null)), textFont, 20);
                        }
                    }
                }

                graphics.Dispose();
                graphics = null;
                document.Save(stream, false);
            }
            finally
            {
                graphics?.Dispose();
                document.Dispose();
                document = null;
                graphics = null;
            }
        }

        public void Dispose()
        {
        }

        private static Type ElementType(Type type)
        {
            var enumerable = type.GetInterfaces().Concat(new[] { type })
                .FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            var elementType = enumerable?.GetGenericArguments()[0];
            return elementType == typeof(object) ? null : elementType;
        }

        private static IEnumerable<PropertyInfo> Columns(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(x => x.CanRead && x.GetIndexParameters().Length == 0);
        }

        private static string Format(object value)
        {
            switch (value)
            {
                case null:
                    return string.Empty;
                case string text:
                    return text;
                case byte[] bytes:
                    return string.Format(CultureInfo.InvariantCulture, "({0} bytes)", bytes.Length);
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.CurrentCulture);
                case IEnumerable items:
                    return string.Format(CultureInfo.InvariantCulture, "({0} items)", items.Cast<object>().Count());
                default:
                    return value.ToString();
            }
        }

        private void NewPage()
        {
            graphics?.Dispose();
            page = document.AddPage();
            page.Size = PageSize.A4;
            graphics = XGraphics.FromPdfPage(page);
            y = Margin;
        }

        /// <summary>Writes text at the indent, wrapped at the page's width, going on to a new page at its foot.</summary>
        private void WriteLine(string text, XFont font, double indent)
        {
            var width = page.Width.Point - 2 * Margin - indent;
            var height = font.GetHeight();
            foreach (var paragraph in text.Replace("\r\n", "\n").Replace('\r', '\n').Replace('\t', ' ').Split('\n'))
            {
                foreach (var line in Wrap(paragraph, font, width))
                {
                    if (y + height > page.Height.Point - Margin)
                    {
                        NewPage();
                    }

                    graphics.DrawString(line, font, XBrushes.Black, new XPoint(Margin + indent, y), XStringFormats.TopLeft);
                    y += height;
                }
            }
        }

        private IEnumerable<string> Wrap(string text, XFont font, double width)
        {
            var line = string.Empty;
            foreach (var word in text.Split(' '))
            {
                var candidate = line.Length == 0 ? word : line + " " + word;
                if (graphics.MeasureString(candidate, font).Width <= width)
                {
                    line = candidate;
                    continue;
                }

                if (line.Length > 0)
                {
                    yield return line;
                }

                line = word;
                while (line.Length > 1 && graphics.MeasureString(line, font).Width > width)
                {
                    int fit = Math.Min(line.Length - 1,
                        Math.Max(1, (int)(line.Length * width / graphics.MeasureString(line, font).Width)));
                    while (fit > 1 && graphics.MeasureString(line.Substring(0, fit), font).Width > width)
                    {
                        fit--;
                    }

                    yield return line.Substring(0, fit);
                    line = line.Substring(fit);
                }
            }

            yield return line;
        }
    }
}
