/*
 * Manages a project's photos: visibility-filtered queries, adding photos from local files with
 * EXIF metadata, rotating, exporting to disk, deleting, and linking responsible companies.
 * Entities are added to or removed from the shared context, and file GUIDs are queued in
 * UploadedFiles and FilesToDelete. No save happens here, so callers must persist the context
 * afterwards. File bytes move through the inherited DownloadFile, UploadFile and UploadImageFile
 * helpers, with the photo's CRC passed along or refreshed. Errors from file and EXIF work are
 * reported through OnDataError rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Data.Entity;
using Stream = System.IO.Stream;
using Path = System.IO.Path;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using ES.WPF.Drawing;
using ES.WPF;
using BELVOVEX.Log;
using TALDAREN.Model;
using TALDAREN.Controllers.Configuration;
using TALDAREN.Controllers.Files;

namespace TALDAREN.Controllers.Photos
{
    public class PhotosController : ProjectController
    {
        public PhotosController(ConnectionManager connectionManager, int projectID, string userName) : base(connectionManager, projectID, userName) { }
        public PhotosController(int projectID, string userName) : base(projectID, userName) { }
        public bool CanEdit()
        {
            return HasRight(Rights.WorkingPhotoList);
        }
        public bool CanEditAsClient()
        {
            return HasRight(Rights.ClientCanEditPhotos);
        }
        public bool CanDownload()
        {
            return HasRight(Rights.WorkingPhotoDownload);
        }
        public bool CanPrint()
        {
            return HasRight(Rights.WorkingPhotoPrint);
        }
        public List<Photo> GetPhotos()
        {
            // Non-internal photos are visible to everyone, but an internal photo shows only when
            // its EnteredByClient flag equals whether the current user has the client-edit right.
            // Client users therefore see internal photos entered by clients, and other users see
            // internal photos not entered by clients.
            var userIsClient = CanEditAsClient();
            var entities = from x in context.Photos
                            where x.ProjectID == projectID && (x.Internal == false || x.EnteredByClient == userIsClient)
                            orderby x.PhotoTaken descending
                            select x;


            return Executor.GetList(entities);
        }
        public Photo GetPhoto(int id)
        {
            var entity = from x in context.Photos
                         where x.ID == id
                         select x;
            return Executor.GetFirstOrDefault(entity);
        }
        private byte[] getPhotoFile(Photo photo)
        {
            // A photo without a GUID has no stored file, so null is returned instead of attempting
            // a download.
            if (photo != null && photo.GUID.HasValue)
            {
                return DownloadFile(photo.GUID.Value, (uint?)photo.CRC);
            }
            return null;
        }
        public void LoadPhotoDetails(List<Photo> items)
        {
            // Empty or null input returns early, so no query with an empty ID list is sent.
            if (items == null || items.Count() == 0)
            {
                return;
            }
            var ids = items.ConvertAll(x => x.ID);
            // The returned list is discarded; the query runs only so the context loads
            // Responsibles for the Photo instances it already tracks.
            var entities = context.Photos.Include(x => x.Responsibles).Where(x => ids.Contains(x.ID));
            Executor.GetList(entities);
        }
        public void RefreshPhoto(Photo item)
        {
            RefreshItem(item, context.Photos);
        }
        public void SavePhotos(List<Photo> photos, string path)
        {
            // Events are switched off for the whole batch and back on afterwards. Each photo's
            // failure is caught, so a single bad file doesn't stop the loop or skip the re-enable.
            eventsEnabled = false;
            for (int i = 0; i < photos.Count; i++)
            {
                Photo item = photos[i];
                try
                {
                    // Only the file-name part of the stored name is kept, so every photo lands
                    // directly in path. Two photos with the same name overwrite each other in list
                    // order.
                    var fileName = path + "\\" + Path.GetFileName(item.FileName);
                    // An existing file is deleted even when the photo has no GUID, so such a photo
                    // leaves no file behind.
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                    if (item.GUID.HasValue)
                    {
                        DownloadFile(item.GUID.Value, fileName, (uint?)item.CRC);
                    }
                }
                catch (Exception ex)
                {
                    OnDataError(ex);
                }
            }
            eventsEnabled = true;
        }
        public void SavePhoto(Photo item, string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                if (item.GUID.HasValue)
                {
                    DownloadFile(item.GUID.Value, fileName, (uint?)item.CRC);
                }
            }
            catch (Exception ex)
            {
                OnDataError(ex);
            }
        }
        public BitmapSource RotatePhoto(Photo item, int degrees)
        {
            // The stored bytes are downloaded, rotated and re-encoded, and the result is uploaded
            // as a new file rather than overwriting the old one.
            var image = Images.LoadImage(getPhotoFile(item));
            if (image == null)
            {
                return null;
            }
            image = Images.RotateBitmap(image, degrees);
            var bytes = Images.SaveImage(image);
            FileData fileData = UploadFile(bytes);
            if (fileData != null)
            {
                // The new GUID is recorded as uploaded and the old one queued for deletion. The
                // photo then points at the new file and CRC.
                UploadedFiles.Add(fileData.ID);
                FilesToDelete.Add(item.GUID.Value);
                item.GUID = fileData.ID;
                item.CRC = fileData.CRC;
                // Width and height are swapped, and so are the two resolutions, so the stored
                // dimensions follow the turned image.
                var width = item.Width;
                item.Width = item.Height;
                item.Height = width;
                var hResolution = item.HorizontalResolution;
                item.HorizontalResolution = item.VerticalResolution;
                item.VerticalResolution = hResolution;
                // Size is in whole kilobytes through integer division; for example 250000 bytes
                // gives 244.
                item.FileSize = bytes.Length / 1024;
                return image;
            }
            return null;
        }
        public Photo AddPhoto()
        {
            // The new photo is attached to the current project and added to the context. It is not
            // saved here.
            Photo newItem = new Photo() { ProjectID = projectID };
            context.Photos.Add(newItem);
            return newItem;
        }
        public Photo AddPhoto(string fileName, string description, string keywords, WBSItem wbs, string location, Employee photoTakenBy, DateTime? photoTaken, string header, string occasion, bool isInternal, bool addToDailyReports)
        {
            // A missing file is reported through OnDataError and null is returned, so nothing is
            // added to the context.
            if (!File.Exists(fileName))
            {
                OnDataError(new System.IO.FileNotFoundException(string.Format(ResX.TALDAREN.FileNotFound, fileName)));
                return null;
            }
            Photo newItem = AddPhoto();
            if (photoTakenBy != null)
            {
                // Employee and WBS item are looked up again by ID, so the photo references
                // instances from this controller's context rather than the caller's objects.
                newItem.PhotoTakenBy = GetEmployee(photoTakenBy.ID);
            }
            newItem.FileName = Path.GetFileName(fileName);
            FileInfo info = new FileInfo(fileName);
            newItem.FileDate = info.CreationTime;
            newItem.Description = description;
            newItem.Keywords = keywords;
            newItem.EnteredByClient = CanEditAsClient();
            newItem.Internal = isInternal;
            if (wbs != null)
            {
                newItem.WBSItem = GetWBSItem(wbs.ID);
            }
            newItem.Location = location;
            newItem.Headline = header;
            if (!string.IsNullOrWhiteSpace(occasion))
            {
                newItem.Occasion = occasion;
            }
            // EXIF is read after the caller's fields are set. It may fill PhotoTaken, which the
            // fallback chain below respects.
            applyExifData(newItem, fileName);
            // PhotoTaken is chosen in priority order: explicit argument, then EXIF
            // DateTimeOriginal, then file creation time, then the current time.
            if (photoTaken != null)
            {
                newItem.PhotoTaken = photoTaken.Value;
            }
            else if (newItem.PhotoTaken == null)
            {
                try
                {
                    if (info.CreationTime!=DateTime.MinValue)
                    {
                        newItem.PhotoTaken = info.CreationTime;
                    }
                }
                catch (Exception ex)
                {
                    OnDataError(ex);
                }
            }
            if (newItem.PhotoTaken == null)
            {
                newItem.PhotoTaken = DateTime.Now;
            }
            if (addToDailyReports)
            {
                if (newItem.PhotoTaken != null)
                {
                    // The daily report is matched on calendar day only. If none exists for that
                    // day, one is created and added to the context.
                    var entity = from x in context.DailyReports
                                 where x.ProjectID == ProjectID && DbFunctions.TruncateTime(x.Day) == DbFunctions.TruncateTime(newItem.PhotoTaken.Value)
                                 select x;
                    var dr = Executor.GetFirstOrDefault(entity);
                    if (dr == null)
                    {
                        dr = new DailyReport() { Day = newItem.PhotoTaken.Value.Date, ProjectID = ProjectID };
                        context.DailyReports.Add(dr);
                    }
                    dr.Photos.Add(newItem);
                }
            }
            // The upload is limited by the configured maximum image size. When it fails, the photo
            // stays in the context without a GUID or image metadata.
            var image = UploadImageFile(fileName, ProgramSettingsHelper.Settings.MaxImageSize);
            if (image != null)
            {
                UploadedFiles.Add(image.ID);
                newItem.GUID = image.ID;
                newItem.CRC = image.CRC;
                newItem.FileSize = image.FileSize;
                newItem.Width = image.Width;
                newItem.Height = image.Height;
                newItem.HorizontalResolution = image.HorizontalResolution;
                newItem.VerticalResolution = image.VerticalResolution;
            }
            return newItem;
        }
        private void applyExifData(Photo newItem, string fileName)
        {
            try
            {
                using (var reader = new ExifLib.ExifReader(fileName))
                {
                    // The initial value is never stored; PhotoTaken is set only when the tag is
                    // present.
                    var ptaken = DateTime.Now;

                    if (reader.GetTagValue(ExifLib.ExifTags.DateTimeOriginal, out ptaken))
                    {
                        newItem.PhotoTaken = ptaken;
                    }
                    string value;
                    if (reader.GetTagValue(ExifLib.ExifTags.Artist, out value))
                    {
                        newItem.Artist = value;
                    }
                    if (reader.GetTagValue(ExifLib.ExifTags.Make, out value))
                    {
                        newItem.Make = value;
                    }
                    if (reader.GetTagValue(ExifLib.ExifTags.Model, out value))
                    {
                        newItem.Model = value;
                    }

                    if (reader.GetTagValue(ExifLib.ExifTags.ImageDescription, out value))
                    {
                        newItem.ImageDescription = value;
                    }

                    if (reader.GetTagValue(ExifLib.ExifTags.Compression, out value))
                    {
                        newItem.Compression = value;
                    }

                    ushort iso;
                    if (reader.GetTagValue(ExifLib.ExifTags.ISOSpeedRatings, out iso))
                    {
                        newItem.ISO = iso;
                    }


                    double val;
                    if (reader.GetTagValue(ExifLib.ExifTags.ExposureTime, out val))
                    {
                        newItem.ExposureTime = val;
                    }
                    if (reader.GetTagValue(ExifLib.ExifTags.FNumber, out val))
                    {
                        newItem.FNumber = val;
                    }
                    double[] gps;
                    // Degrees, minutes and seconds are combined into decimal degrees, negated for
                    // the southern hemisphere. For example, 48, 30, 36 with reference S gives 48 +
                    // 0.5 + 0.01 = -48.51.
                    if (reader.GetTagValue(ExifLib.ExifTags.GPSLatitude, out gps))
                    {
                        newItem.GPSLatitude = (gps[0] + gps[1] / 60 + gps[2] / 3600) * (reader.GetTagValue(ExifLib.ExifTags.GPSLatitudeRef, out value) && value == "S" ? -1 : 1);
                    }
                    if (reader.GetTagValue(ExifLib.ExifTags.GPSLongitude, out gps))
                    {
                        // Same conversion as latitude, negated when the reference is W.
                        newItem.GPSLongitude = (gps[0] + gps[1] / 60 + gps[2] / 3600) * (reader.GetTagValue(ExifLib.ExifTags.GPSLongitudeRef, out value) && value == "W" ? -1 : 1);
                    }
                    if (reader.GetTagValue(ExifLib.ExifTags.FocalLength, out val))
                    {
                        newItem.FocalLength = val;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any read failure is reported, and fields already set before the failure stay on
                // the photo.
                OnDataError(ex);
            }
        }
        public void DeletePhoto(Photo item)
        {
            if (item.GUID != null)
            {
                // The stored file is only queued for deletion, so it is handled together with the
                // rest of the pending changes.
                FilesToDelete.Add(item.GUID.Value);
            }
            // Responsibles are deleted before the photo. The loop runs over a copy, so deletions
            // that alter the collection don't disturb it.
            item.Responsibles.ToList().ForEach(x => { DeletePhotoResponsible(x); });
            DeleteItem(item, context.Photos);
        }
        public List<PhotoResponsible> GetPhotoResponsibles(Photo photo)
        {
            var entity = from x in context.PhotoResponsibles
                         where x.Photo.ID == photo.ID
                         select x;
            return Executor.GetList(entity);
        }
        public PhotoResponsible AddPhotoResponsible(Photo photo, Company company)
        {
            PhotoResponsible responsible = new PhotoResponsible() { Company = company };
            // The responsible is attached through the photo's collection and gets its Photo link
            // from there, not through a direct context add.
            photo.Responsibles.Add(responsible);
            return responsible;
        }
        public void DeletePhotoResponsible(PhotoResponsible item)
        {
            DeleteItem(item, context.PhotoResponsibles);
        }
        public void RemovePhotoResponsible(Photo photo, Company company)
        {
            var entity = from x in context.PhotoResponsibles
                         where x.Photo.ID == photo.ID && x.CompanyID==company.ID
                         select x;
            // Only the first matching link is removed; when none exists nothing happens.
            var reponsible = Executor.GetFirstOrDefault(entity);
            if (reponsible != null)
            {
                DeletePhotoResponsible(reponsible);
            }
        }
        public List<string> GetOccasions()
        {
            // Uses the same visibility rule as GetPhotos, so only occasions of photos the user can
            // see are returned. A null occasion can appear as one of the distinct values.
            var userIsClient = CanEditAsClient();
            var entity = (from x in context.Photos
                         where x.ProjectID == projectID && (x.Internal == false || x.EnteredByClient == userIsClient)
                         select x.Occasion).Distinct();
            return Executor.GetList(entity);
        }
    }
}
