using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers
{
    /// <summary>
    /// The lines of text of a PDF written by the FastReport stand-in (PdfSharpCore writes glyph codes, Identity-H; they
    /// are mapped back to text through the fonts' ToUnicode maps).
    /// </summary>
    internal static class PdfText
    {
        public static List<string> Lines(byte[] pdf)
        {
            Assert.StartsWith("%PDF-", Encoding.ASCII.GetString(pdf, 0, 5));
            var latin1 = Encoding.GetEncoding(28591);
            var streams = Regex.Matches(latin1.GetString(pdf), @"obj(.*?)stream\r?\n(.*?)endstream", RegexOptions.Singleline).Cast<Match>()
                .Select(m => m.Groups[1].Value.Contains("/FlateDecode") ? Inflate(latin1.GetBytes(m.Groups[2].Value)) : m.Groups[2].Value)
                .ToList();
            var glyphs = new Dictionary<int, char>();
            foreach (Match m in Regex.Matches(string.Join("\n", streams), "<([0-9A-F]{4})><([0-9A-F]{4})><([0-9A-F]{4})>"))
            {
                int first = Hex(m.Groups[1].Value), last = Hex(m.Groups[2].Value), text = Hex(m.Groups[3].Value);
                for (int g = first; g <= last; g++)
                    glyphs[g] = (char)(text + g - first);
            }

            // long strings are written over several lines
            return streams.SelectMany(s => Regex.Matches(s, @"<([0-9A-F\s]*)> Tj").Cast<Match>())
                .Select(m => Regex.Replace(m.Groups[1].Value, @"\s", ""))
                .Select(codes => new string(Enumerable.Range(0, codes.Length / 4).Select(i => glyphs[Hex(codes.Substring(i * 4, 4))]).ToArray()))
                .ToList();
        }

        private static int Hex(string text) => Convert.ToInt32(text, 16);

        private static string Inflate(byte[] data)
        {
            // zlib: two header bytes before the deflate data
            using (var inflater = new DeflateStream(new MemoryStream(data, 2, data.Length - 2), CompressionMode.Decompress))
            using (var reader = new StreamReader(inflater, Encoding.GetEncoding(28591)))
                return reader.ReadToEnd();
        }
    }
}
