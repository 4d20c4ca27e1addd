/*
 * Quality control lists and their items; an item's GUID is the file id of its picture.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<QCList> QCLists { get; set; }
        public virtual DbSet<QCItem> QCItems { get; set; }
        public virtual DbSet<QCPhase> QCPhases { get; set; }
        public virtual DbSet<QCTrade> QCTrades { get; set; }
        public virtual DbSet<QCTemplate> QCTemplates { get; set; }
    }

    public partial class QCList
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public virtual QCPhase QCPhase { get; set; }
        public virtual QCTrade QCTrade { get; set; }
        public virtual ICollection<QCItem> QCItems { get; set; } = new HashSet<QCItem>();
    }

    public partial class QCItem : IAttachment
    {
        public int ID { get; set; }
        public string Location { get; set; }
        public virtual QCList QCList { get; set; }
        public Guid? GUID { get; set; }
        public virtual WBSItem WBSItem { get; set; }
    }

    public partial class QCPhase
    {
        public int ID { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<QCList> QCLists { get; set; } = new HashSet<QCList>();
        public virtual ICollection<QCTemplate> QCTemplates { get; set; } = new HashSet<QCTemplate>();
    }

    public partial class QCTrade
    {
        public int ID { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<QCList> QCLists { get; set; } = new HashSet<QCList>();
        public virtual ICollection<QCTemplate> QCTemplates { get; set; } = new HashSet<QCTemplate>();
    }

    public partial class QCTemplate
    {
        public int ID { get; set; }
        public int Sort { get; set; }
        public int Checked { get; set; }
        public int ChecksFailed { get; set; }
        public int DeficienciesCreated { get; set; }
        public virtual QCPhase QCPhase { get; set; }
        public virtual QCTrade QCTrade { get; set; }
    }
}
