/*
 * Quality control lists and their items; an item's GUID is the file id of its picture.
 */
using System;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<QCList> QCLists { get; set; }
        public virtual DbSet<QCItem> QCItems { get; set; }
    }

    public partial class QCList
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
    }

    public partial class QCItem : IAttachment
    {
        public int ID { get; set; }
        public string Location { get; set; }
        public virtual QCList QCList { get; set; }
        public Guid? GUID { get; set; }
        public virtual WBSItem WBSItem { get; set; }
    }
}
