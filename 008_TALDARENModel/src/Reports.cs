/*
 * Report definitions by module, with their translated texts.
 */
using System.Collections.Generic;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<Report> Reports { get; set; }
    }

    public partial class Report
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public virtual Module Module { get; set; }
        public virtual ICollection<ReportTranslation> Translations { get; set; } = new HashSet<ReportTranslation>();

        public override string ToString() => Name;
    }

    public partial class ReportTranslation
    {
        public int ID { get; set; }
    }
}
