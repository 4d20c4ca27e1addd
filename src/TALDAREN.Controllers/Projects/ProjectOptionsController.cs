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
        private ReportTemplate template;

        public ProjectOptionsController(ConnectionManager connectionManager, int projectID, string userName) : base(connectionManager, projectID, userName) { }
        public ProjectOptionsController(int projectID, string userName) : base(projectID, userName) { }

	    public bool CanEdit()
	    {
            return HasRight(Rights.EditProjectOptions);
	    }

	    public WBSItem GetWBSItem(int id)
	    {
            var query = from x in context.WBSItems.Include(x => x.Children)
                        where x.ID == id
                        select x;
            return Executor.GetFirstOrDefault(query);
        }

        public WBSItem AddWBSItem(string name)
        {
            var item = new WBSItem { ProjectID = projectID, Name = name};
            context.WBSItems.Add(item);
            return item;
        }
        public WBSItem AddWBSItem(WBSItem parent, string name)
        {
            var item = new WBSItem { ProjectID = projectID, Name = name };
            parent.Children.Add(item);
            return item;
        }

        public void DeleteWBSItem(WBSItem item, WBSItem replacement)
        {
            if (replacement != null)
            {
                if (item == replacement)
                {
                    OnDataError(new ApplicationException("Item " + item.ToString() + " and replacement cannot be equal"));
                    return;
                }

                foreach (var child in item.Children.ToList())
                {
                    DeleteWBSItem(child, replacement);
                }

                //Deficiencies
                foreach (var x in item.Deficiencies.ToList())
                {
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
            DeleteTree(item);
        }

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
                    context.Entry(template).LoadReferenceIfNotLoaded(x => x.Project);
                }
            }
            return template;
        }

        public System.Windows.Media.Imaging.BitmapSource GetAddressImage()
        {
            return ES.WPF.Drawing.Images.LoadImage(GetReportTemplate().AddressImage);
        }

        public void SetAddressImage(string fileName)
        {
            template = GetReportTemplate();
            template.AddressImage = LoadFile(fileName);
        }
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

            Bitmap mnb = new Bitmap(image);

            image.Dispose();
            return BELVOVEX.Tools.Drawing.Images.ImageToByteArray(mnb);
        }

        public void CopyOptionsFromProject(int id, bool copyProjectData, bool copyMachines, bool copyDesignManagementItems)
        {
            var fromProject = GetProject(ProjectID);
            var toProject = GetProject(id);
            if (fromProject == null || toProject == null)
            {
                throw new ApplicationException("Project or other is null");
            }
            if (copyProjectData)
            {
                context.Entry(toProject).LoadCollectionIfNotLoaded(x => x.Letters);
                context.Entry(toProject).LoadCollectionIfNotLoaded(x => x.ReportTemplates);
                context.Entry(toProject).LoadCollectionIfNotLoaded(x => x.WBSItems);
                context.Entry(toProject).LoadCollectionIfNotLoaded(x => x.EmailLists);

                //WBS
                fromProject.WBSName = toProject.WBSName;
                fromProject.LocationName = toProject.LocationName;
                CopyWBSItems(fromProject, new System.Collections.ObjectModel.ObservableCollection<WBSItem>(toProject.WBSItems.Where(x => x.ParentID == null)), fromProject.WBSItems);

                foreach (var item in toProject.Letters)
                {
                    var pl = item.Clone();
                    context.ProjectLetters.Add(pl);
                    fromProject.Letters.Add(pl);
                }
                foreach (var item in toProject.ReportTemplates)
                {
                    var pl = item.Clone();
                    context.ReportTemplates.Add(pl);
                    fromProject.ReportTemplates.Add(pl);
                }
                foreach (var item in toProject.EmailLists)
                {
                    var pl = item.Clone();
                    context.EmailLists.Add(pl);
                    fromProject.EmailLists.Add(pl);
                }
            }
            if (copyMachines)
            {
                context.Entry(toProject).LoadCollectionIfNotLoaded(x => x.Machines);
                foreach (var item in toProject.Machines)
                {
                    var pl = item.Clone();
                    context.Machines.Add(pl);
                    fromProject.Machines.Add(pl);
                }
            }
            if (copyDesignManagementItems)
            {
                context.Entry(toProject).LoadCollectionIfNotLoaded(x => x.DrawingCustomAttributes);
                fromProject.DrawingCustomAttributesName = toProject.DrawingCustomAttributesName;
                foreach (var item in toProject.DrawingCustomAttributes)
                {
                    var pl = item.Clone();
                    context.DrawingCustomAttributes.Add(pl);
                    fromProject.DrawingCustomAttributes.Add(pl);
                }
                fromProject.DesignPhasesName = toProject.DesignPhasesName;
                foreach (var item in toProject.DesignPhases)
                {
                    var pl = item.Clone();
                    context.DesignPhases.Add(pl);
                    fromProject.DesignPhases.Add(pl);
                }
                fromProject.DesignStatesName = toProject.DesignStatesName;
                foreach (var item in toProject.DesignStates)
                {
                    var pl = item.Clone();
                    context.DesignStates.Add(pl);
                    fromProject.DesignStates.Add(pl);
                }
                fromProject.DrawingKindsName = toProject.DrawingKindsName;
                foreach (var item in toProject.DrawingKinds)
                {
                    var pl = item.Clone();
                    context.DrawingKinds.Add(pl);
                    fromProject.DrawingKinds.Add(pl);
                }
                fromProject.DrawingTypesName = toProject.DrawingTypesName;
                foreach (var item in toProject.DrawingTypes)
                {
                    var pl = item.Clone();
                    context.DrawingTypes.Add(pl);
                    fromProject.DrawingTypes.Add(pl);
                }
            }
        }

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
