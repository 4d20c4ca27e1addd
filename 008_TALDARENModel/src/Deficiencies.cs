/*
 * Deficiencies and their attachments.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<Deficiency> Deficiencies { get; set; }
        public virtual DbSet<DeficiencyAttachment> DeficiencyAttachments { get; set; }
        public virtual DbSet<DeficiencyCauser> DeficiencyCausers { get; set; }
        public virtual DbSet<DeficiencyType> DeficiencyTypes { get; set; }
        public virtual DbSet<DeficiencyStatus> DeficiencyStatuses { get; set; }
    }

    public partial class Deficiency
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public string Location { get; set; }
        public virtual WBSItem WBSItem { get; set; }
        public virtual DeficiencyType DeficiencyType { get; set; }
        public virtual DeficiencyStatus Status { get; set; }
        public virtual ICollection<DeficiencyCauser> Causers { get; set; } = new HashSet<DeficiencyCauser>();
    }

    public partial class DeficiencyAttachment : IGeneralFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
    }

    public partial class DeficiencyCauser
    {
        public int ID { get; set; }
        public virtual Deficiency Deficiency { get; set; }
    }

    public partial class DeficiencyType
    {
        public int ID { get; set; }
    }

    public partial class DeficiencyStatus
    {
        public int ID { get; set; }
    }
}
