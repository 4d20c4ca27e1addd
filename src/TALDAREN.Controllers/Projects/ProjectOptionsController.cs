/*
 * Edits per-project options on the entity context inherited from ProjectController. These options
 * are the WBS item tree, project letters, the report template's images and a bulk copy of options
 * from another project. Every method works on tracked entities, adding to or changing the context,
 * and none calls SaveChanges, so persisting is left to the caller. The report template is cached
 * in a field: it is loaded once, or created from the application template, and every image getter
 * and setter goes through that same instance.
 */
using TALDAREN.Controllers.Admin;
using TALDAREN.Controllers.Configuration;
using TALDAREN.Controllers.General;
using TALDAREN.DB;
using TALDAREN.Model;
using TALDAREN.ResX;
using BELVOVEX.Tools.Drawing;
using ES.WPF.Drawing;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Drawing;
using System.IO;
using System.Linq;

namespace TALDAREN.Controllers.Projects
{
    public class ProjectOptionsController : ProjectController
    {
        /// <summary>
        /// Null until the first GetReportTemplate call, then reused by every image getter and
        /// setter of this controller.
        /// </summary>
        private ReportTemplate template;

        public ProjectOptionsController(ConnectionManager connectionManager, int projectID, string userName) : base(connectionManager, projectID, userName) { }
        public ProjectOptionsController(int projectID, string userName) : base(projectID, userName) { }

	    public bool CanEdit()
	    {
            return HasRight(Rights.EditProjectOptions);
	    }

	    /// <summary>
	    /// Include loads only the direct Children of the item. The result is null when no item has
	    /// this id.
	    /// </summary>
	    public WBSItem GetWBSItem(int id)
	    {
            var query = from x in context.WBSItems.Include(x => x.Children)
                        where x.ID == id
                        select x;
            return Executor.GetFirstOrDefault(query);
        }

        /// <summary>
        /// Creates a root item with no parent, added straight to the context set.
        /// </summary>
        public WBSItem AddWBSItem(string name)
        {
            var item = new WBSItem { ProjectID = projectID, Name = name};
            context.WBSItems.Add(item);
            return item;
        }
        /// <summary>
        /// Creates a child item that is not added to context.WBSItems here; it enters the context
        /// through the parent's Children collection.
        /// </summary>
        public WBSItem AddWBSItem(WBSItem parent, string name)
        {
            var item = new WBSItem { ProjectID = projectID, Name = name };
            parent.Children.Add(item);
            return item;
        }

        /// <summary>
        /// With a null replacement, the whole subtree is deleted and nothing linked to it is moved.
        /// With a replacement, children are handled first by recursion, then the item's own linked
        /// records are moved, and then the tree is deleted.
        /// </summary>
        public void DeleteWBSItem(WBSItem item, WBSItem replacement)
        {
            if (replacement != null)
            {
                // Passing the same item as both arguments is reported through OnDataError, and
                // nothing is deleted or moved.
                if (item == replacement)
                {
                    OnDataError(new ApplicationException("Item " + item.ToString() + " and replacement cannot be equal"));
                    return;
                }

                // The children are copied to a list first, because the recursive delete changes
                // the Children collection while the loop runs.
                foreach (var child in item.Children.ToList())
                {
                    DeleteWBSItem(child, replacement);
                }

                //Deficiencies
                foreach (var x in item.Deficiencies.ToList())
                {
                    // Each linked deficiency, and below it each drawing, photo, QC item and work
                    // item, is pointed at the replacement so it is not lost with the deleted item.
                    x.WBSItem = replacement;
                }
                foreach (var x in item.Drawings.ToList())
                {
                    x.WBSItem = replacement;
                }
                foreach (var x in item.Photos.ToList())
                {
                    x.WBSItem = replacement;
                }
                foreach (var x in item.QCItems.ToList())
                {
                    x.WBSItem = replacement;
                }
                foreach (var x in item.WorkItems.ToList())
                {
                    x.WBSItem = replacement;
                }
            }
            // This step runs whether or not a replacement was given.
            DeleteTree(item);
        }

        /// <summary>
        /// Deletes in post-order, so every descendant is deleted before its parent.
        /// </summary>
        private void DeleteTree(WBSItem item)
        {
            item.Children.ToList().ForEach(x=>DeleteTree(x)); 
            DeleteItem(item, context.WBSItems);
        }

        public List<ProjectLetter> GetProjectLetters()
        {
            var query = from i in context.ProjectLetters
                        where i.ProjectID == projectID
                        select i;
            return Executor.GetList(query);
        }

        public ProjectLetter AddProjectLetter()
        {
            var item = new ProjectLetter { ProjectID = projectID };
            context.ProjectLetters.Add(item);
            return item;
        }

        public void DeleteProjectLetter(ProjectLetter item)
        {
            DeleteItem(item, context.ProjectLetters);
        }

        /// <summary>
        /// Every letter template becomes a new project letter, added to the context through
        /// AddProjectLetter. Nothing checks for existing letters, so calling this twice gives two
        /// copies of each template.
        /// </summary>
        public List<ProjectLetter> CopyStandardLetters()
        {
            List<ProjectLetter> result = new List<ProjectLetter>();
            var letters = context.LetterTemplates.ToList();
            foreach (var letter in letters)
            {
                ProjectLetter l = AddProjectLetter();
                l.LetterEnd = letter.LetterEnd;
                l.LetterStart = letter.LetterStart;
                l.Name = letter.Name;
                l.Subject = letter.Subject;
                result.Add(l);
            }
            return result;
        }

        /// <summary>
        /// On the first call, the project's stored template is queried. If there is none, a new one
        /// is built from the application template's address image, header and footer plus the
        /// standard logo, and linked to this project. Later calls return the cached instance
        /// without querying again.
        /// </summary>
        public ReportTemplate GetReportTemplate()
        {
            if (template == null)
            {
                var query = from x in context.ReportTemplates where x.ProjectID == projectID select x;
                template = Executor.GetFirstOrDefault(query);
                if (template == null)
                {
                    AdminController ac = new AdminController(UserName);
                    var at = ac.GetApplicationTemplate();
                    template = new ReportTemplate();
                    context.ReportTemplates.Add(template);
                    template.AddressImage = at.AddressImage;
                    template.LetterHeader = at.LetterHeader;
                    template.LetterFooter = at.LetterFooter;
                    ApplicationSettingsController asc = new ApplicationSettingsController();
                    template.ReportLogo = asc.GetStandardLogo();
                    template.Project = GetProject(projectID);
                    context.ReportTemplates.Add(template);
                }
                else
                {
                    // The template already exists, so only its Project reference is loaded if it
                    // isn't already.
                    context.Entry(template).LoadReferenceIfNotLoaded(x => x.Project);
                }
            }
            return template;
        }

        public System.Windows.Media.Imaging.BitmapSource GetAddressImage()
        {
            return ES.WPF.Drawing.Images.LoadImage(GetReportTemplate().AddressImage);
        }

        /// <summary>
        /// Going through GetReportTemplate means a template is created first if the project has
        /// none. If LoadFile throws, the stored image stays unchanged.
        /// </summary>
        public void SetAddressImage(string fileName)
        {
            template = GetReportTemplate();
            template.AddressImage = LoadFile(fileName);
        }
        /// <summary>
        /// Setting the field to null removes the stored address image from the template.
        /// </summary>
        public void ClearAddressImage()
        {
            template = GetReportTemplate();
            template.AddressImage = null;
        }

        public System.Windows.Media.Imaging.BitmapSource GetLetterHeader()
        {
            return ES.WPF.Drawing.Images.LoadImage(GetReportTemplate().LetterHeader);
        }

        public void SetLetterHeader(string fileName)
        {
            template = GetReportTemplate();
            template.LetterHeader = LoadFile(fileName);
        }

        public void ClearLetterHeader()
        {
            template = GetReportTemplate();
            template.LetterHeader = null;
        }

        public System.Windows.Media.Imaging.BitmapSource GetLetterFooter()
        {
            return ES.WPF.Drawing.Images.LoadImage(GetReportTemplate().LetterFooter);
        }
        public void SetLetterFooter(string fileName)
        {
            template = GetReportTemplate();
            template.LetterFooter = LoadFile(fileName);
        }

        public void ClearLetterFooter()
        {
            template = GetReportTemplate();
            template.LetterFooter = null;
        }

        public System.Windows.Media.Imaging.BitmapSource GetLogo()
        {
            return ES.WPF.Drawing.Images.LoadImage(GetReportTemplate().ReportLogo);
        }

        public void SetLogo(string fileName)
        {
            template = GetReportTemplate();
            template.ReportLogo = LoadFile(fileName);
        }

        public void ClearLogo()
        {
            template = GetReportTemplate();
            template.ReportLogo = null;
        }

        /// <summary>
        /// Reads an image file into bytes for a template field. A missing file throws
        /// FileNotFoundException. The extension is lower-cased before the check, so "Logo.PNG"
        /// passes as ".png", while ".gif" throws NotSupportedException.
        /// </summary>
        private byte[] LoadFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(string.Format(TALDAREN.ResX.TALDAREN.FileNotFound, fileName));
            }
            string ext = Path.GetExtension(fileName).ToLower();
            if (ext != ".jpg" && ext != ".bmp" && ext != ".wmf" && ext != ".emf" && ext != ".png")
            {
                throw new NotSupportedException("Cannot use file format");
            }
            Image image = Image.FromFile(fileName);

            // The pixels are copied into a new Bitmap so the image loaded from the file can be
            // disposed, which releases the lock that Image.FromFile holds on the file.
            Bitmap bitmap = new Bitmap(image);

            image.Dispose();
            return BELVOVEX.Tools.Drawing.Images.ImageToByteArray(bitmap);
        }

        /// <summary>
        /// Copies options from the project with the given id into this project. It throws if either
        /// project is not found. The three flags act independently, and each cloned item is added
        /// both to its context set and to the target project's collection.
        /// </summary>
        public void CopyOptionsFromProject(int id, bool copyProjectData, bool copyMachines, bool copyDesignManagementItems)
        {
            var targetProject = GetProject(ProjectID);
            var sourceProject = GetProject(id);
            if (targetProject == null || sourceProject == null)
            {
                throw new ApplicationException("Project or other is null");
            }
            if (copyProjectData)
            {
                // The source collections are loaded before the loops read them.
                context.Entry(sourceProject).LoadCollectionIfNotLoaded(x => x.Letters);
                context.Entry(sourceProject).LoadCollectionIfNotLoaded(x => x.ReportTemplates);
                context.Entry(sourceProject).LoadCollectionIfNotLoaded(x => x.WBSItems);
                context.Entry(sourceProject).LoadCollectionIfNotLoaded(x => x.EmailLists);

                //WBS
                targetProject.WBSName = sourceProject.WBSName;
                targetProject.LocationName = sourceProject.LocationName;
                // Only the root items, those with a null ParentID, are passed in; CopyWBSItems
                // recurses through their Children, so the whole tree is copied with its structure.
                CopyWBSItems(targetProject, new System.Collections.ObjectModel.ObservableCollection<WBSItem>(sourceProject.WBSItems.Where(x => x.ParentID == null)), targetProject.WBSItems);

                foreach (var item in sourceProject.Letters)
                {
                    var pl = item.Clone();
                    context.ProjectLetters.Add(pl);
                    targetProject.Letters.Add(pl);
                }
                foreach (var item in sourceProject.ReportTemplates)
                {
                    var pl = item.Clone();
                    context.ReportTemplates.Add(pl);
                    targetProject.ReportTemplates.Add(pl);
                }
                foreach (var item in sourceProject.EmailLists)
                {
                    var pl = item.Clone();
                    context.EmailLists.Add(pl);
                    targetProject.EmailLists.Add(pl);
                }
            }
            // Machines are cloned one by one, and the project-level names are left untouched.
            if (copyMachines)
            {
                context.Entry(sourceProject).LoadCollectionIfNotLoaded(x => x.Machines);
                foreach (var item in sourceProject.Machines)
                {
                    var pl = item.Clone();
                    context.Machines.Add(pl);
                    targetProject.Machines.Add(pl);
                }
            }
            // Each design list's display name is copied along with its cloned entries, for drawing
            // attributes, phases, states, kinds and types.
            if (copyDesignManagementItems)
            {
                context.Entry(sourceProject).LoadCollectionIfNotLoaded(x => x.DrawingCustomAttributes);
                targetProject.DrawingCustomAttributesName = sourceProject.DrawingCustomAttributesName;
                foreach (var item in sourceProject.DrawingCustomAttributes)
                {
                    var pl = item.Clone();
                    context.DrawingCustomAttributes.Add(pl);
                    targetProject.DrawingCustomAttributes.Add(pl);
                }
                targetProject.DesignPhasesName = sourceProject.DesignPhasesName;
                foreach (var item in sourceProject.DesignPhases)
                {
                    var pl = item.Clone();
                    context.DesignPhases.Add(pl);
                    targetProject.DesignPhases.Add(pl);
                }
                targetProject.DesignStatesName = sourceProject.DesignStatesName;
                foreach (var item in sourceProject.DesignStates)
                {
                    var pl = item.Clone();
                    context.DesignStates.Add(pl);
                    targetProject.DesignStates.Add(pl);
                }
                targetProject.DrawingKindsName = sourceProject.DrawingKindsName;
                foreach (var item in sourceProject.DrawingKinds)
                {
                    var pl = item.Clone();
                    context.DrawingKinds.Add(pl);
                    targetProject.DrawingKinds.Add(pl);
                }
                targetProject.DrawingTypesName = sourceProject.DrawingTypesName;
                foreach (var item in sourceProject.DrawingTypes)
                {
                    var pl = item.Clone();
                    context.DrawingTypes.Add(pl);
                    targetProject.DrawingTypes.Add(pl);
                }
            }
        }

        /// <summary>
        /// Copies depth-first. Each source item is cloned, pointed at the target project, added to
        /// the context and to the target collection, and then its children are copied into the
        /// clone's own Children. For example, a root A with children B and C gives a new A in the
        /// target, with new B and C inside the new A's Children.
        /// </summary>
        public void CopyWBSItems(Project targetProject, System.Collections.ObjectModel.ObservableCollection<WBSItem> source, System.Collections.ObjectModel.ObservableCollection<WBSItem> target)
        {
            foreach (var child in source)
            {
                var newChild = child.Clone();
                newChild.Project = targetProject;
                context.WBSItems.Add(newChild);
                target.Add(newChild);
                CopyWBSItems(targetProject, child.Children, newChild.Children);
            }
        }
    }
}
