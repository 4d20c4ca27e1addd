/*
 * Quality control: lists of checks by trade and phase, their items and the check templates. GUID of an item, trade,
 * phase or template is its identifier in the QC catalogue (QCServerHelper); an item's GUID names its template.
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
        public virtual DbSet<QCTrade> QCTrades { get; set; }
        public virtual DbSet<QCPhase> QCPhases { get; set; }
        public virtual DbSet<QCTemplate> QCTemplates { get; set; }
    }

    public partial class QCList
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public string Name { get; set; }
        public string CheckedBy { get; set; }
        public DateTime CheckedOn { get; set; }
        public bool IsCompleted { get; set; }
        public bool IsMatrix { get; set; }
        public int? QCPhaseID { get; set; }
        public virtual QCPhase QCPhase { get; set; }
        public int? QCTradeID { get; set; }
        public virtual QCTrade QCTrade { get; set; }
        public virtual ICollection<QCItem> QCItems { get; set; } = new HashSet<QCItem>();
    }

    public partial class QCItem : IAttachment
    {
        public int ID { get; set; }
        public string Location { get; set; }
        public virtual QCList QCList { get; set; }
        public Guid? GUID { get; set; }
        public int QCListID { get; set; }
        public int Sort { get; set; }
        public string Category { get; set; }
        public string Check { get; set; }
        public string AcceptanceCriteria { get; set; }
        public string Comments { get; set; }
        public virtual WBSItem WBSItem { get; set; }
        /// <summary>The deficiency made from this item when its check failed.</summary>
        public int? DeficiencyID { get; set; }
        public virtual ICollection<Photo> Photos { get; set; } = new HashSet<Photo>();
    }

    public partial class QCTrade
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<QCList> QCLists { get; set; } = new HashSet<QCList>();
        public virtual ICollection<QCTemplate> QCTemplates { get; set; } = new HashSet<QCTemplate>();

        public override string ToString() => NameDE;
    }

    public partial class QCPhase
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<QCList> QCLists { get; set; } = new HashSet<QCList>();
        public virtual ICollection<QCTemplate> QCTemplates { get; set; } = new HashSet<QCTemplate>();

        public override string ToString() => NameDE;
    }

    /// <summary>
    /// A check offered for new QC lists, with how often it was used and how often it led to a deficiency.
    /// </summary>
    public partial class QCTemplate
    {
        public int ID { get; set; }
        public Guid GUID { get; set; }
        public virtual QCPhase QCPhase { get; set; }
        public virtual QCTrade QCTrade { get; set; }
        public int Sort { get; set; }
        public string Check { get; set; }
        public string AcceptanceCriteria { get; set; }
        public bool ApprovalPending { get; set; }
        public string SubmittedBy { get; set; }
        public DateTime? SubmittedOn { get; set; }
        public int Checked { get; set; }
        public int ChecksFailed { get; set; }
        public int DeficienciesCreated { get; set; }
    }

    public partial class QCPhase
    {
        public string Name => NameDE;
    }

    public partial class QCTrade
    {
        public string Name => NameDE;
    }

    public partial class QCItem
    {
        /// <summary>The check's result: passed, failed or not checked yet (null).</summary>
        public bool? CheckOK { get; set; }
    }
}
