/*
 * Application-wide settings and logos.
 */
using System;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<ApplicationSetting> ApplicationSettings { get; set; }
        public virtual DbSet<Logo> Logos { get; set; }
    }

    public partial class ApplicationSetting
    {
        public int ID { get; set; }
        public string Version { get; set; }
        public string CompanyName { get; set; }
        public string Code { get; set; }
        /// <summary>The licence as encrypted JSON.</summary>
        public string License { get; set; }
        public DateTime? LastServerConnection { get; set; }
        public DateTime? LastSync { get; set; }
    }

    public partial class Logo
    {
        public int ID { get; set; }
        public byte[] Data { get; set; }
        public bool IsStandard { get; set; }
    }
}
