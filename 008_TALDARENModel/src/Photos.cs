/*
 * Working photos.
 */
using System;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<Photo> Photos { get; set; }
        public virtual DbSet<PhotoResponsible> PhotoResponsibles { get; set; }
    }

    public partial class Photo : IGeneralFileAttachment
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public string Location { get; set; }
        public Guid? GUID { get; set; }
        public double? CRC { get; set; }
        public virtual WBSItem WBSItem { get; set; }
    }

    public partial class PhotoResponsible
    {
        public int ID { get; set; }
        public virtual Company Company { get; set; }
    }
}
