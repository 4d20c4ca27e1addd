/*
 * Supplies FastReport with photo data in two modes: a single current photo (Element) or a list of
 * photos (List). Both modes first load each photo's Responsibles through the PhotosController.
 * They then convert each PhotoModel to a report DTO with DummyHelper and register it with the
 * base-class helpers. The parameterless constructor leaves the manager and photo fields null, so
 * RegisterData can only be used on an instance built with the full constructor.
 */
using System;
using System.Collections.Generic;
using TALDAREN.Controllers.Reports.DTO;
using TALDAREN.Controllers.Reports;
using ES.WPF;
using FastReport;
using TALDAREN.Model;
using Image = System.Drawing.Image;
using Report = FastReport.Report;
using Photo = TALDAREN.Model.Photo;

namespace TALDAREN.Controllers.Photos
{
    public class PhotosReportController : ReportControllerBase
    {
        private readonly PhotosController manager;
        private readonly PhotoModel currentPhoto;
        private readonly List<PhotoModel> photos;

        public PhotosReportController(PhotosController manager, PhotoModel currentPhoto, List<PhotoModel> photos, params IUserControlFilter[] filters) : base(filters)
        {
            this.manager = manager;
            this.currentPhoto = currentPhoto;
            this.photos = photos;
        }
        public PhotosReportController() : base(null)
        {
        }
        public override ReportDataType[] ReportTypes => new ReportDataType[] { ReportDataType.List, ReportDataType.Element };

        public override bool ProjectLogoRequired(ReportDataType dataType)
        {
            return true;
        }

        public override bool IsSingleItemDataType(ReportDataType dataType)
        {
            return dataType == ReportDataType.Element;
        }

        public override void RegisterData(Model.Report report, Report fastReport)
        {
            // The data type stored on the report picks between single-photo and list registration.
            // Any other type registers nothing.
            if (report.GetReportDataType() == ReportDataType.Element)
            {
                RegisterPhoto(report, fastReport);
            }
            if (report.GetReportDataType() == ReportDataType.List)
            {
                RegisterPhotos(report, fastReport);
            }
        }
        private void RegisterPhoto(Model.Report report, Report fastReport)
        {
            // With no current photo nothing is registered, so the report gets no Element data.
            if (currentPhoto != null)
            {
                // Responsibles are loaded before conversion so the DTO can include them.
                manager.LoadPhotoDetails(new List<Photo>() { currentPhoto.Photo });
                RegisterItem(report, fastReport, DummyHelper.GetDummy(currentPhoto));

            }
        }
        private void RegisterPhotos(Model.Report report, Report fastReport)
        {
            List<Reports.DTO.Photo> list = new List<Reports.DTO.Photo>();
            OnProgressStart();
            // Details for all photos are loaded in one query instead of one per photo.
            manager.LoadPhotoDetails(photos.ConvertAll(x => x.Photo));
            for (int i = 0; i < photos.Count; i++)
            {
                // Processes pending UI messages so progress stays visible during long conversions.
                ApplicationHelper.DoEvents();
                var item = photos[i];
                list.Add(DummyHelper.GetDummy(item));
                // Progress is reported before each item counts as done. For example, 4 photos
                // report 0, 25, 50 and 75, and OnProgressEnd marks completion.
                OnProgress(i * 100.0 / photos.Count);
            }
            OnProgressEnd();
            RegisterItems(report, fastReport, list, Filters);
        }
    }
}
