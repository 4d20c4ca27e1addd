using TALDAREN.Controllers.Configuration;
using TALDAREN.Model;
using TALDAREN.Model.Extensions;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace TALDAREN.Controllers.Links
{
    public class LinksController : GeneralController
    {
        public LinksController(ConnectionManager connectionManager, string userName)
            : base(connectionManager, userName)
        {
        }

        public LinksController(string userName)
            : base(userName)
        {
        }

        /// <summary>
        /// Determains whether manager has Add or Change rights
        /// </summary>
        /// <returns>True if had</returns>
        public bool CanEdit()
        {
            return HasRight(Rights.Links);
        }

        /// <summary>
        /// Determains whether manager has Print rights
        /// </summary>
        /// <returns>True if had</returns>
        public bool CanPrint()
        {
            return HasRight(Rights.LinksPrint);
        }

        /// <summary>
        /// Gets all links
        /// </summary>
        /// <returns>List of links</returns>
        public List<Link> GetLinks()
        {
            var query = from i in context.Links
                        select i;
            return Executor.GetList(query);
        }

        /// <summary>
        /// Gets link by ID
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>Link or null if not found</returns>
        public Link GetLink(int id)
        {
            var query = from i in context.Links
                        where i.ID == id
                        select i;
            return Executor.GetFirstOrDefault(query);
        }

        /// <summary>
        /// Creates new link
        /// </summary>
        /// <returns>New item</returns>
        public Link AddLink()
        {
            var item = new Link();
            context.Links.Add(item);
            return item;
        }

        /// <summary>
        /// Copies a new link
        /// </summary>
        /// <param name="oldLink">Link to copy</param>
        /// <returns>New link</returns>
        public Link CopyLink(Link oldLink)
        {
            var item = oldLink.Copy();
            context.Links.Add(item);
            return item;
        }

        /// <summary>
        /// Marks link as deleted
        /// </summary>
        /// <param name="item">Link to delete</param>
        public void DeleteLink(Link item)
        {
            if (context.Links.Local.Contains(item) && context.Entry(item).State == EntityState.Added)
            {
                context.Links.Remove(item);
            }
            else
            {
                DeleteItem(item, context.Links);
            }
        }

        /// <summary>
        /// Reloads link from database
        /// </summary>
        /// <param name="item">Link to refresh</param>
        public void RefreshLink(Link item)
        {
            RefreshItem(item, context.Links);
        }
    }
}
