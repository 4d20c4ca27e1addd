/*
 * Links (web addresses) kept for all users.
 */
using System;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<Link> Links { get; set; }
    }

    public partial class Link
    {
        public int ID { get; set; }
        public string Area { get; set; }
        public string Category { get; set; }
        public DateTime Date { get; set; }
        public string Description { get; set; }
        public string URL { get; set; }
        public string Usage { get; set; }
    }
}

namespace TALDAREN.Model.Extensions
{
    public static class LinkExtensions
    {
        /// <summary>
        /// A new link holding the same data as the given one (not yet added to a context).
        /// </summary>
        public static Link Copy(this Link link)
        {
            return new Link
            {
                Area = link.Area,
                Category = link.Category,
                Date = link.Date,
                Description = link.Description,
                URL = link.URL,
                Usage = link.Usage,
            };
        }
    }
}
