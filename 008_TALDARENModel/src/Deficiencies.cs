/*
 * Deficiencies and their attachments.
 */
using System;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<Deficiency> Deficiencies { get; set; }
        public virtual DbSet<DeficiencyAttachment> DeficiencyAttachments { get; set; }
    }

    public partial class Deficiency
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public string Location { get; set; }
    }

    public partial class DeficiencyAttachment : IGeneralFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
    }
}
