/*
 * Exports photos as a static HTML gallery into a target folder. Export sorts the photos by WBS
 * full name and builds index.html from a template. It then copies the template's css, images and
 * js files and writes each downloadable photo plus a 150x150 thumbnail into the images subfolder.
 * ProcessTemplate groups the photos in two levels (root WBS ancestor, then the ancestor just below
 * it). It expands the nested GroupLevel1, GroupLevel2 and GroupImage marker blocks by repeating
 * each block's inner text once per group or photo. Export and GetLevel2Text build thumbnail names
 * with the same "name_thumb.ext" pattern, so the HTML points at the files written.
 */
using TALDAREN.Controllers.Files;
using TALDAREN.Model;
using BELVOVEX.Tools;
using BELVOVEX.Tools.Drawing;

using ES.WPF.Drawing;
using BELVOVEX.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;

namespace TALDAREN.Controllers.Photos
{
    public class HtmlPhotoGallery
    {
        /// <summary>
        /// Used only for the ##Project## title; Export hands this field to ProcessTemplate.
        /// </summary>
        private readonly TALDAREN.Model.Project project;

        #region const

        /// <summary>
        /// Each Start/End pair must occur in the template, nested Level1 &gt; Level2 &gt; Image. A
        /// missing marker gives IndexOf -1, and Substring then throws. The text between a pair is
        /// the block repeated per group or photo; the single tags are placeholders filled inside a
        /// block.
        /// </summary>
        private const string level1Tag = "##Level1##";
        private const string level2Tag = "##Level2##";
        private const string groupLevel1StartTag = "##GroupLevel1##";
        private const string groupLevel1EndTag = "##GroupLevel1End##";
        private const string groupLevel2StartTag = "##GroupLevel2##";
        private const string groupLevel2EndTag = "##GroupLevel2End##";
        private const string groupImageStartTag = "##GroupImage##";
        private const string groupImageEndTag = "##GroupImageEnd##";
        private const string imageFileNameTag = "##FileName##";
        private const string thumbFileNameTag = "##ThumbFileName##";
        private const string descriptionTag = "##Description##";
        private const string categoryTag = "##Category##";
        private const string classTag = "##Class##";

        #endregion

        public HtmlPhotoGallery(TALDAREN.Model.Project project)
        {
            this.project = project;
        }

        public void Export(string path, List<Photo> items)
        {
            // Sorting keeps photos of one WBS branch together and sets the order in which
            // GetWBSItems meets groups and photos. Photos without a WBS item have a null key,
            // which sorts first.
            var photos = items.OrderBy(x => x.WBSItem?.FullName).ToList();
            // The HTML is built from every photo, including those whose file is skipped below for
            // lacking a GUID.
            var template = this.ProcessTemplate(photos, project);

            SaveTemplate(template, path);

            var imagePath = Path.Combine(path, "images");

            if (!Directory.Exists(imagePath))
            {
                Directory.CreateDirectory(imagePath);
            }

            for (int i = 0; i < photos.Count; i++)
            {
                var photo = photos[i];

                if (photo.GUID != null)
                {
                    // GetFileName drops any directory part, so each file lands directly in the
                    // images folder.
                    var fileName = Path.GetFileName(photo.FileName);

                    if (!string.IsNullOrWhiteSpace(fileName))
                    {
                        var imageFilePath = Path.Combine(imagePath, fileName);
                        // Example: "IMG_01.jpg" becomes "IMG_01_thumb.jpg" beside it.
                        var thumbFilePath = Path.Combine(imagePath, Path.GetFileNameWithoutExtension(fileName) + "_thumb" + Path.GetExtension(fileName));

                        // Files left in the same folder by an earlier export are removed before
                        // writing.
                        if (File.Exists(imageFilePath))
                        {
                            File.Delete(imageFilePath);
                        }

                        if (File.Exists(thumbFilePath))
                        {
                            File.Delete(thumbFilePath);
                        }

                        var fileManager = FileManagerFactory.Instance.FileManager;
                        var bytes = fileManager.Download(photo.GUID.Value, null);

                        File.WriteAllBytes(imageFilePath, bytes);

                        // thumb
                        bytes = BELVOVEX.Tools.Drawing.Images.ByteArrayToImage(bytes).ChangeSize(150, 150).ImageToByteArray();
                        File.WriteAllBytes(thumbFilePath, bytes);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the template file is absent; ReplaceWBSItems then fails to
        /// find its markers.
        /// </summary>
        private string LoadTemplate()
        {
            var path = System.IO.Path.Combine(Globals.CurrentPath, "Templates", "Gallery", "index.html");

            if (!File.Exists(path))
            {
                return string.Empty;
            }

            return File.ReadAllText(path);
        }

        /// <summary>
        /// Copies only the top-level files of the template's css, images and js folders into
        /// same-named subfolders of path, then writes index.html. EnumerateFiles throws if one of
        /// those template folders is missing.
        /// </summary>
        private static void SaveTemplate(string template, string path)
        {
            foreach (var file in Directory.EnumerateFiles(System.IO.Path.Combine(Globals.CurrentPath, "Templates", "Gallery", "css")))
            {
                CopyTemplateFile(file, System.IO.Path.Combine(path, "css"));
            }

            foreach (var file in Directory.EnumerateFiles(System.IO.Path.Combine(Globals.CurrentPath, "Templates", "Gallery", "images")))
            {
                CopyTemplateFile(file, System.IO.Path.Combine(path, "images"));
            }

            foreach (var file in Directory.EnumerateFiles(System.IO.Path.Combine(Globals.CurrentPath, "Templates", "Gallery", "js")))
            {
                CopyTemplateFile(file, System.IO.Path.Combine(path, "js"));
            }

            File.WriteAllText(Path.Combine(path, "index.html"), template);
        }

        /// <summary>
        /// A missing source file is skipped. The target folder is created on demand, and an
        /// existing target is deleted because File.Copy without the overwrite flag throws when the
        /// target exists.
        /// </summary>
        private static void CopyTemplateFile(string sourcePath, string targetDirectory)
        {
            var targetPath = Path.Combine(targetDirectory, Path.GetFileName(sourcePath));

            if (File.Exists(sourcePath))
            {
                if (!Directory.Exists(targetDirectory))
                {
                    Directory.CreateDirectory(targetDirectory);
                }

                if (File.Exists(targetPath))
                {
                    File.Delete(targetPath);
                }

                File.Copy(sourcePath, targetPath);
            }
        }

        private string ProcessTemplate(List<Photo> photos, TALDAREN.Model.Project project)
        {
            // ##Project## is replaced everywhere before the group blocks are cut out, so a title
            // inside a block is repeated already filled.
            var template = LoadTemplate();

            var wbsItems = this.GetWBSItems(photos);
            template = template.Replace("##Project##", HttpUtility.HtmlEncode(project.Name));
            template = ReplaceWBSItems(template, wbsItems);

            return template;
        }

        /// <summary>
        /// Builds level1 text -&gt; level2 text -&gt; photos in the order photos arrive. Example:
        /// photos under A/B/C and A/B share groups["A"]["B"]. A photo placed directly on root A
        /// goes to groups["A"]["(Empty)"], using the resource text in parentheses.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<Photo>>> GetWBSItems(List<Photo> photos)
        {
            var groups = new Dictionary<string, Dictionary<string, List<Photo>>>();

            foreach (var photo in photos)
            {
                var levels = GetLevels(photo.WBSItem);
                var level1 = levels.Item1;
                var level2 = levels.Item2;

                if (!groups.ContainsKey(level1))
                {
                    groups.Add(level1, new Dictionary<string, List<Photo>>());
                }

                if (!groups[level1].ContainsKey(level2))
                {
                    groups[level1].Add(level2, new List<Photo>());
                }

                groups[level1][level2].Add(photo);
            }

            return groups;
        }

        /// <summary>
        /// Walks up to the root. For C under B under A, the loop sets level2 to C, then to B, and
        /// stops at A, giving (A, B). A root item gives (root, empty placeholder), and a null item
        /// gives placeholders for both.
        /// </summary>
        private Tuple<string, string> GetLevels(WBSItem wbsItem)
        {
            var item = wbsItem;
            WBSItem level2 = null;

            for (; item?.Parent != null; item = item.Parent)
            {
                level2 = item;
            }

            var level1 = item?.ToString() ?? "(" + TALDAREN.ResX.TALDAREN.Empty + ")";
            var level2Text = level2?.ToString() ?? "(" + TALDAREN.ResX.TALDAREN.Empty + ")";

            return Tuple.Create(level1, level2Text);
        }

        /// <summary>
        /// Cuts the first Level1 block out of the template, strips its markers, and inserts one
        /// expanded copy per group at the block's old position. pos advances by each inserted
        /// length. Example: "A##GroupLevel1##X##GroupLevel1End##B" with two groups gives "A" + X1 +
        /// X2 + "B".
        /// </summary>
        private string ReplaceWBSItems(string template, Dictionary<string, Dictionary<string, List<Photo>>> wbs)
        {
            var level1Start = template.IndexOf(groupLevel1StartTag);
            // Adding the tag length makes the end index point past the end marker, so the cut
            // includes it.
            var level1End = template.IndexOf(groupLevel1EndTag) + groupLevel1EndTag.Length;
            var level1Text = template.Substring(level1Start, level1End - level1Start);
            // Replace removes every occurrence of this exact block text, not only the one at
            // level1Start.
            var ret = template.Replace(level1Text, "");

            level1Text = level1Text.Replace(groupLevel1StartTag, "").Replace(groupLevel1EndTag, "");

            var pos = level1Start;

            foreach (var wbsItem in wbs.Keys)
            {
                var s = this.GetLevel1Text(level1Text, wbsItem, wbs[wbsItem]);

                ret = ret.Insert(pos, s);
                pos = pos + s.Length;
            }

            return ret;
        }

        /// <summary>
        /// Same cut-and-insert pattern one level down. The header is filled in before searching, so
        /// level2Start is measured in the already filled block.
        /// </summary>
        private string GetLevel1Text(string template, string level1Header, Dictionary<string, List<Photo>> wbs)
        {
            template = template.Replace(level1Tag, HttpUtility.HtmlEncode(level1Header));

            var level2Start = template.IndexOf(groupLevel2StartTag);
            var level2End = template.IndexOf(groupLevel2EndTag) + groupLevel2EndTag.Length;
            var level2Text = template.Substring(level2Start, level2End - level2Start);
            var ret = template.Replace(level2Text, "");

            level2Text = level2Text.Replace(groupLevel2StartTag, "").Replace(groupLevel2EndTag, "");

            var pos = level2Start;

            foreach (var wbsItem in wbs.Keys)
            {
                var s = this.GetLevel2Text(level2Text, wbsItem, wbs[wbsItem]);

                ret = ret.Insert(pos, s);
                pos = pos + s.Length;
            }

            return ret;
        }

        /// <summary>
        /// Repeats the GroupImage block once per photo, filling file name, thumbnail name,
        /// description and category. Every value is HTML-encoded.
        /// </summary>
        private string GetLevel2Text(string template, string level2Header, List<Photo> photos)
        {
            template = template.Replace(level2Tag, HttpUtility.HtmlEncode(level2Header));

            var imageStart = template.IndexOf(groupImageStartTag);
            var imageEnd = template.IndexOf(groupImageEndTag) + groupImageEndTag.Length;
            var imageText = template.Substring(imageStart, imageEnd - imageStart);
            var ret = template.Replace(imageText, "");

            imageText = imageText.Replace(groupImageStartTag, "").Replace(groupImageEndTag, "");

            var pos = imageStart;
            int i = 0;

            foreach (var photo in photos)
            {
                var s = imageText.Replace(imageFileNameTag, HttpUtility.HtmlEncode(photo.FileName));

                // Uses the same _thumb pattern as Export; GetFileNameWithoutExtension also drops
                // any directory part of FileName.
                s = s.Replace(thumbFileNameTag, HttpUtility.HtmlEncode(Path.GetFileNameWithoutExtension(photo.FileName) + "_thumb" + Path.GetExtension(photo.FileName)));
                s = s.Replace(descriptionTag, HttpUtility.HtmlEncode(photo.Description));
                s = s.Replace(categoryTag, HttpUtility.HtmlEncode(GetCategory(photo)));

                // The first photo is checked before the last. Three photos get "single first",
                // "single" and "single last", and a lone photo gets only "single first".
                if (i == 0)
                {
                    s = s.Replace(classTag, "single first");
                }
                else if (i == photos.Count - 1)
                {
                    s = s.Replace(classTag, "single last");
                }
                else
                {
                    s = s.Replace(classTag, "single");
                }

                ret = ret.Insert(pos, s);
                pos = pos + s.Length;

                i++;
            }

            return ret;
        }

        /// <summary>
        /// Lowercases the WBS full name and removes spaces, &amp;, double quotes, backslashes and
        /// slashes. Example: "Floor 1 / A&amp;B" becomes "floor1ab". A missing or blank result
        /// becomes "cat1".
        /// </summary>
        private static string GetCategory(Photo photo)
        {
            var ret = (photo.WBSItem?.FullName ?? string.Empty).ToLower();

            ret = ret.Replace(" ", "");
            ret = ret.Replace("&", "");
            ret = ret.Replace("\"", "");
            ret = ret.Replace("\\", "");
            ret = ret.Replace("/", "");

            if (string.IsNullOrWhiteSpace(ret))
            {
                ret = "cat1";
            }

            return ret;
        }
    }
}
