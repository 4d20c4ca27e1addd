using System.Collections.Generic;

namespace TALDAREN.Controllers.Reports.DTO
{
    /// <summary>
    /// Photo
    /// </summary>
    public class Photo : IPhotoFilterable
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// BitDepth
        /// </summary>
        public int? BitDepth { get; set; }
        /// <summary>
        /// Data
        /// </summary>
        public byte[] Data { get; set; }
        /// <summary>
        /// FileName
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// FileDate
        /// </summary>
        public System.DateTime? FileDate { get; set; }
        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// WBSItem
        /// </summary>
        public string WBSItem { get; set; }
        /// <summary>
        /// Location
        /// </summary>
        public string Location { get; set; }
        /// <summary>
        /// FileSize
        /// </summary>
        public int? FileSize { get; set; }
        /// <summary>
        /// Headline
        /// </summary>
        public string Headline { get; set; }
        /// <summary>
        /// Height
        /// </summary>
        public int? Height { get; set; }

        /// <summary>
        /// HorizontalResolution
        /// </summary>
        public int? HorizontalResolution { get; set; }
        /// <summary>
        /// Keywords
        /// </summary>
        public string Keywords { get; set; }
        /// <summary>
        /// Occasion
        /// </summary>
        public string Occasion { get; set; }
        /// <summary>
        /// PhotoTaken
        /// </summary>
        public System.DateTime? PhotoTaken { get; set; }
        /// <summary>
        /// PhotoTakenBy
        /// </summary>
        public string PhotoTakenBy { get; set; }
        /// <summary>
        /// EnteredByClient
        /// </summary>
        public bool EnteredByClient { get; set; }
        /// <summary>
        /// Internal
        /// </summary>
        public bool Internal { get; set; }
        /// <summary>
        /// VerticalResolution
        /// </summary>
        public int? VerticalResolution { get; set; }
        /// <summary>
        /// Width
        /// </summary>
        public int? Width { get; set; }

        /// <summary>
        /// Repsonsibles
        /// </summary>
        public List<Responsible> Responsibles { get; } = new List<Responsible>();
    }

    /// <summary>
    /// Responsible
    /// </summary>
    public class Responsible
    {
        /// <summary>
        /// Company
        /// </summary>
        public string Company { get; set; }
        /// <summary>
        /// Comment
        /// </summary>
        public string Comment { get; set; }
    }
}
