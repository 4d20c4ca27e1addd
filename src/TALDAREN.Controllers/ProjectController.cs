/*
 * Adds a project scope to the general controller; its queries filter on the stored project ID.
 * HasRight grants access in layers, from general roles to roles on this project. Work-breakdown
 * items are read as roots with their children and then flattened depth first. Locations from four
 * kinds of record are merged into one sorted, distinct list. Email lists and their items are
 * attached to, removed from or refreshed in the shared context.
 */
using TALDAREN.Controllers.Configuration;
using TALDAREN.Model;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using static TALDAREN.Controllers.Localization;
namespace TALDAREN.Controllers
{
    public abstract class ProjectController : GeneralController
	{
		protected int projectID;

		protected ProjectController(ConnectionManager connectionManager, int projectID, string userName) : base(connectionManager, userName) { this.projectID = projectID; }

		protected ProjectController(int projectID, string userName) : base(userName) { this.projectID = projectID; }

		public int ProjectID => projectID;




        /// <summary>
        /// Rights are checked in order. A general role that is not project-based and carries the
        /// right grants it outright. A user who passes the base check for project or company
        /// administration is also granted it by a project-based general role. No user means no
        /// right.
        /// </summary>
        public override bool HasRight(Rights right)
        {
            if(User == null)
                return false;

            var rightName = right.ToString();
            var result = User.GeneralRoles.Any(x => !x.IsProjectBased && x.Rights.Any(z => z.Name == rightName));
            if (result)
                return true;
            if (base.HasRight(Rights.ProjectAdministration) || base.HasRight(Rights.AdministrationOfCompany))
            {
                var isEmployeeRole = User.GeneralRoles.Any(x => x.IsProjectBased && x.Rights.Any(z => z.Name == rightName));
                if (isEmployeeRole)
                    return true;
            }

            // Here any general role counts, project-based or not, but only when this project is
            // among the user's visible projects.
            return User.VisibleProjects.Any(x => x.ProjectID == ProjectID &&  (x.Roles.Any(y => y.Rights.Any(z => z.Name == rightName)) || User.GeneralRoles.Any(y => y.Rights.Any(z => z.Name == rightName))));
        }



        public List<WBSItem> GetWBSItems()
        {
            // Only root items with no parent are queried, with their direct Children included,
            // ordered by name.
            var query = context.WBSItems.Include(x => x.Children).Where(x => x.ProjectID == ProjectID && x.Parent == null).OrderBy(x => x.Name);
            return Executor.GetList(query);
        }

        public List<WBSItem> GetAllWBSItems()
        {
            List<WBSItem> result = new List<WBSItem>();
            addSubWBSItems(result, GetWBSItems());
            return result;
        }

        public WBSItem GetWBSItem(int id)
        {
            // Flattens the whole tree on every call and searches it linearly; returns null when no
            // item has the ID.
            var list = GetAllWBSItems();
            return list.FirstOrDefault(x => x.ID == id);
        }


        /// <summary>
        /// Pre-order walk: each item is added before its children, and siblings are sorted by name
        /// at every level. A root A with children C and B gives A, B, C.
        /// </summary>
        private void addSubWBSItems(List<WBSItem> result, IEnumerable<WBSItem> subItems)
        {
            if (subItems == null)
                return;
            foreach (var item in subItems.OrderBy(x => x.Name))
            {
                result.Add(item);
                addSubWBSItems(result, item.Children);
            }
        }

        /// <summary>
        /// Nulls are dropped and repeats are kept once through a linear Contains check.
        /// Deficiencies at "Roof" twice and a QC item at "Basement" give ["Basement", "Roof"] after
        /// the final sort.
        /// </summary>
        public List<string> GetLocations()
        {
            List<string> result = new List<string>();
            var deficiencyQuery = context.Deficiencies.Where(i => i.ProjectID == ProjectID).Select(i => i.Location);
            var deficiencyLocations = Executor.GetList(deficiencyQuery);
            foreach (var item in deficiencyLocations)
            {
                if (item != null && !result.Contains(item))
                    result.Add(item);
            }

            var workItemQuery = context.WorkItems.Where(i => i.DailyReport.ProjectID == ProjectID).Select(i => i.Location);
            var workItemLocations = Executor.GetList(workItemQuery);
            foreach (var item in workItemLocations)
            {
                if (item != null && !result.Contains(item))
                    result.Add(item);
            }

            var photoQuery = context.Photos.Where(i => i.ProjectID == ProjectID).Select(i => i.Location);
            var photoLocations = Executor.GetList(photoQuery);
            foreach (var item in photoLocations)
            {
                if (item != null && !result.Contains(item))
                    result.Add(item);
            }

            var qcItemQuery = context.QCItems.Where(i => i.QCList.ProjectID == ProjectID).Select(i => i.Location);
            var qcItemLocations = Executor.GetList(qcItemQuery);
            foreach (var item in qcItemLocations)
            {
                if (item != null && !result.Contains(item))
                    result.Add(item);
            }

            result.Sort();
            return result;
        }

        public List<EmailList> GetEmailLists()
        {
            var query = context.EmailLists.Where(i => i.ProjectID == ProjectID).OrderBy(i=>i.Name);
            return Executor.GetList(query);
        }

        public EmailList AddEmailList()
        {
            // Only attaches the new list to the context and returns it for the caller to fill in.
            var lItem = new EmailList { ProjectID = ProjectID };
            context.EmailLists.Add(lItem);
            return lItem;
        }

        public void DeleteEmailList(EmailList item)
        {
            // ToList takes a snapshot first, so the loop is not walking Items while its entries
            // are deleted; the list itself is deleted after its items.
            item.Items.ToList().ForEach(x => DeleteEmailListItem(x));
            DeleteItem(item, context.EmailLists);
        }

        public EmailListItem AddEmailListItem(EmailList list)
        {
            var lItem = new EmailListItem { List = list };
            context.EmailListItems.Add(lItem);
            return lItem;
        }

        public void DeleteEmailListItem(EmailListItem item)
        {
            DeleteItem(item, context.EmailListItems);
        }

        public void RefreshEmailListItem(EmailListItem item)
        {
            RefreshItem(item, context.EmailListItems);
        }
    }
}
