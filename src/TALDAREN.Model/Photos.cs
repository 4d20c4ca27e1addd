/*
 * Working photos with their EXIF data and the companies responsible for what they show; a photo can belong to daily
 * reports, deficiencies and QC items.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        /// <summary>
        /// Photos are shared by daily reports, deficiencies, QC items and meeting items, and
        /// PhotoResponsibles links each photo to companies.
        /// </summary>
        public virtual DbSet<Photo> Photos { get; set; }
        public virtual DbSet<PhotoResponsible> PhotoResponsibles { get; set; }
    }

    public partial class Photo : IGeneralFileAttachment
    {
        /// <summary>
        /// ProjectID here and Project in the second part of the class below describe the same
        /// relation, and both parts map to one entity.
        /// </summary>
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public string Location { get; set; }
        public Guid? GUID { get; set; }
        public string FileName { get; set; }
        public DateTime? FileDate { get; set; }
        /// <summary>Size of the stored image in KB.</summary>
        public int? FileSize { get; set; }
        public double? CRC { get; set; }
        public int? Width { get; set; }
        public int? Height { get; set; }
        public int? HorizontalResolution { get; set; }
        public int? VerticalResolution { get; set; }
        public string Headline { get; set; }
        public string Description { get; set; }
        public string Keywords { get; set; }
        public string Occasion { get; set; }
        public bool Internal { get; set; }
        public bool EnteredByClient { get; set; }
        /// <summary>
        /// WBSItem and PhotoTakenBy have no foreign-key properties, so the links are set only
        /// through the navigations.
        /// </summary>
        public virtual WBSItem WBSItem { get; set; }
        public DateTime? PhotoTaken { get; set; }
        public virtual Employee PhotoTakenBy { get; set; }
        public string Artist { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public string ImageDescription { get; set; }
        public string Compression { get; set; }
        public int? ISO { get; set; }
        public double? ExposureTime { get; set; }
        public double? FNumber { get; set; }
        public double? FocalLength { get; set; }
        /// <summary>
        /// The GPS coordinates are nullable doubles and stay null when no location is known.
        /// </summary>
        public double? GPSLatitude { get; set; }
        public double? GPSLongitude { get; set; }
        public virtual ICollection<PhotoResponsible> Responsibles { get; set; } = new HashSet<PhotoResponsible>();
        /// <summary>
        /// These are collections, so one photo can be linked from several daily reports,
        /// deficiencies and QC items at the same time.
        /// </summary>
        public virtual ICollection<DailyReport> DailyReports { get; set; } = new HashSet<DailyReport>();
        public virtual ICollection<Deficiency> Deficiencies { get; set; } = new HashSet<Deficiency>();
        public virtual ICollection<QCItem> QCItems { get; set; } = new HashSet<QCItem>();
    }

    public partial class PhotoResponsible
    {
        public int ID { get; set; }
        /// <summary>
        /// Photo has no foreign-key property here, while CompanyID is a non-nullable int, so every
        /// responsible row must name a company.
        /// </summary>
        public virtual Photo Photo { get; set; }
        public int CompanyID { get; set; }
        public virtual Company Company { get; set; }
    }

    public partial class Photo
    {
        public virtual Project Project { get; set; }
        public int? BitDepth { get; set; }
    }

    public partial class PhotoResponsible
    {
        public string Comment { get; set; }
    }
}
