/*
 * Drawings: their attachments.
 */
using System;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<DrawingAttachment> DrawingAttachments { get; set; }
    }

    public partial class DrawingAttachment : IGeneralFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
    }
}
