/*
 * View model wrapping a Photo for WPF binding: it tracks selection, loads the image for Source in
 * the background, and builds a cached list of ExifItem rows from the photo's metadata. The first
 * read of Source returns a frozen hourglass image and starts a BackgroundWorker. The worker
 * downloads the bytes through the file manager, shrinking them to 100x100 unless fullSize, and a
 * change for Source is raised when it completes so bindings fetch the final image. Setting Photo
 * clears both caches so they rebuild for the new photo. Equality and hash code follow the wrapped
 * Photo.
 */
using TALDAREN.Controllers.Files;
using TALDAREN.Model;
using TALDAREN.ResX;
using BELVOVEX.Tools;
using BELVOVEX.Tools.Drawing;
using BELVOVEX.Tools.SystemTools;
using ES.WPF.Drawing;
using ES.WPF.MVVM;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace TALDAREN.Controllers.Photos
{
    public class PhotoModel : NotifyObject
    {
        private bool isSelected;
        private Photo photo;
        private BitmapSource source;
        /// <summary>
        /// Fixed at construction; when false, Source shrinks the image before decoding. GetBytes
        /// ignores this flag.
        /// </summary>
        private readonly bool fullSize;
        /// <summary>
        /// Null until EXIFData is first read, and again after Photo changes.
        /// </summary>
        private List<ExifItem> exifData;

        public PhotoModel(TALDAREN.Model.Photo photo, bool fullSize)
        {
            this.photo = photo;
            this.fullSize = fullSize;
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    this.OnPropertyChanged(() => this.IsSelected);
                }
            }
        }

        public Photo Photo
        {
            get
            {
                return this.photo;
            }

            set
            {
                if (this.photo != value)
                {
                    this.photo = value;
                    // Cached image and metadata belong to the old photo; nulling them makes the
                    // next reads rebuild.
                    this.source = null;
                    this.exifData = null;
                    this.OnPropertyChanged(() => this.Photo);
                    this.OnPropertyChanged(() => this.Source);
                    this.OnPropertyChanged(() => this.EXIFData);
                }
            }
        }

        public BitmapSource Source
        {
            get
            {
                // Without a usable GUID nothing is downloaded or cached and bindings get null.
                if (Photo.GUID == null || Photo.GUID.Value == Guid.Empty)
                {
                    return null;
                }

                if (this.source == null)
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.UriSource = new Uri("pack://application:,,,/TALDAREN.ResX;component/Images/Hourglass.png", UriKind.Absolute);
                    image.EndInit();
                    // Freezing makes the bitmap read-only so it can be shared across threads.
                    image.Freeze();

                    // Caching the placeholder first means later reads during the download,
                    // including the one this notification triggers, return it instead of starting
                    // a second worker.
                    this.source = image;

                    this.OnPropertyChanged(() => this.Source);

                    var worker = new BackgroundWorker();
                    
                    worker.DoWork += (o, e) =>
                    {
                        try
                        {
                            var fileManager = FileManagerFactory.Instance.FileManager;
                            // The GUID arrives as the worker argument, captured when the load
                            // started.
                            byte[] bytes = fileManager.Download((Guid)e.Argument, null);

                            if (!fullSize)
                            {
                                var img = bytes.ByteArrayToImage();
                                img = img.ChangeSize(100, 100);

                                bytes = img.ImageToByteArray();
                            }

                            // Assigned on the worker thread; bindings learn of it through the
                            // completion handler below.
                            this.source = bytes.LoadImage();
                        }
                        catch (Exception)
                        {
                            // download or decoding failed: the broken-file image below
                            this.source = null;
                        }

                        // Covers both a caught exception and LoadImage returning null.
                        if (this.source == null)
                        {
                            var img = new BitmapImage();
                            img.BeginInit();
                            img.UriSource = new Uri("pack://application:,,,/TALDAREN.ResX;component/Images/FileBroken.png", UriKind.Absolute);
                            img.EndInit();
                            // Frozen because it is created on the worker thread and must be usable
                            // on the UI thread.
                            img.Freeze();

                            this.source = img;
                        }
                    };

                    // RunWorkerCompleted runs through the starting thread's synchronization
                    // context, so when Source was read on the UI thread the notification is raised
                    // there.
                    worker.RunWorkerCompleted += (o, e) =>
                    {
                        this.OnPropertyChanged(() => this.Source);
                    };

                    worker.RunWorkerAsync((Guid)this.Photo.GUID);
                }

                return this.source;
            }
        }

        /// <summary>
        /// Clearing the cache and reading Source starts a fresh background load. The returned value
        /// is the hourglass placeholder (or null without a GUID), not the final image.
        /// </summary>
        public BitmapSource RefreshSource()
        {
            this.source = null;
            this.OnPropertyChanged(() => this.Source);

            return this.Source;
        }

        /// <summary>
        /// Synchronous download that also passes the photo's CRC. Returns null when there is no
        /// photo or GUID.
        /// </summary>
        public byte[] GetBytes()
        {
            if (photo != null)
            {
                if (photo.GUID != null)
                {
                    var fileManager = FileManagerFactory.Instance.FileManager;

                    return fileManager.Download(photo.GUID.Value, (uint?)photo.CRC);
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces the cached image with the given bytes without downloading, and without the
        /// 100x100 shrink of Source.
        /// </summary>
        public void SetBytes(byte[] bytes)
        {
            this.source = bytes.LoadImage();
            this.OnPropertyChanged(() => this.Source);
        }

        #region Object Overrides

        /// <summary>
        /// Two models wrapping equal photos are equal even when their fullSize differs.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj is PhotoModel) && this.Photo.Equals((obj as PhotoModel).Photo);
        }

        public override int GetHashCode()
        {
            return this.Photo.GetHashCode();
        }

        #endregion

        /// <summary>
        /// FileName is always the first row; every other row is added only when its field is
        /// non-null or non-blank, in the fixed order below.
        /// </summary>
        public List<ExifItem> EXIFData
        {
            get
            {
                if (this.exifData == null)
                {
                    this.exifData = new List<ExifItem>();
                    this.exifData.Add(new ExifItem(TALDAREN.ResX.TALDAREN.FileName, this.photo.FileName));

                    if (this.photo.FileSize != null)
                    {
                        // FileSize is scaled by IO.Kilobyte before the FileSize() extension
                        // formats it.
                        this.exifData.Add(new ExifItem(TALDAREN.ResX.TALDAREN.FileSize, (this.photo.FileSize.Value * IO.Kilobyte).FileSize()));
                    }

                    if (this.photo.Width != null)
                    {
                        this.exifData.Add(new ExifItem(TALDAREN.ResX.TALDAREN.Width, this.photo.Width.Value + " Pixel"));
                    }

                    if (this.photo.Height != null)
                    {
                        this.exifData.Add(new ExifItem(TALDAREN.ResX.TALDAREN.Height, this.photo.Height.Value + " Pixel"));
                    }

                    if (!string.IsNullOrWhiteSpace(this.photo.Make))
                    {
                        this.exifData.Add(new ExifItem(TALDAREN.ResX.TALDAREN.Manufacturer, this.photo.Make));
                    }

                    if (!string.IsNullOrWhiteSpace(this.photo.Model))
                    {
                        this.exifData.Add(new ExifItem(TALDAREN.ResX.TALDAREN.Model, this.photo.Model));
                    }

                    if (!string.IsNullOrWhiteSpace(this.photo.Artist))
                    {
                        this.exifData.Add(new ExifItem(TALDAREN.ResX.TALDAREN.PhotoTakenBy, this.photo.Artist));
                    }

                    if (!string.IsNullOrWhiteSpace(this.photo.ImageDescription))
                    {
                        this.exifData.Add(new ExifItem(TALDAREN.ResX.TALDAREN.Description, this.photo.ImageDescription));
                    }

                    if (this.photo.ISO != null)
                    {
                        this.exifData.Add(new ExifItem("ISO", "ISO-" + this.photo.ISO.Value.ToString()));
                    }

                    if (this.photo.ExposureTime != null)
                    {
                        // Shown as a reciprocal: an exposure of 0.004 gives 1 / 0.004 = 250,
                        // displayed as "1/250 s".
                        this.exifData.Add(new ExifItem(TALDAREN.ResX.TALDAREN.ExposureTime, "1/" + (1 / this.photo.ExposureTime.Value).ToString() + " s"));
                    }

                    if (this.photo.FocalLength != null)
                    {
                        this.exifData.Add(new ExifItem(TALDAREN.ResX.TALDAREN.FocalLength, this.photo.FocalLength.Value + " mm"));
                    }

                    if (this.photo.FNumber != null)
                    {
                        this.exifData.Add(new ExifItem(TALDAREN.ResX.TALDAREN.FNumber, "f/" + this.photo.FNumber.Value));
                    }

                    if (!string.IsNullOrWhiteSpace(this.photo.Compression))
                    {
                        this.exifData.Add(new ExifItem(TALDAREN.ResX.TALDAREN.Compression, this.photo.Compression));
                    }

                    if (this.photo.GPSLatitude != null)
                    {
                        this.exifData.Add(new ExifItem(TALDAREN.ResX.TALDAREN.Latitude, this.photo.GPSLatitude.Value.ToString()));
                    }

                    if (this.photo.GPSLongitude != null)
                    {
                        this.exifData.Add(new ExifItem(TALDAREN.ResX.TALDAREN.Longitude, this.photo.GPSLongitude.Value.ToString()));
                    }

                    // Resolution appears only when both values exist, e.g. "72/72 DPI".
                    if (this.photo.HorizontalResolution != null)
                    {
                        if (this.photo.VerticalResolution != null)
                        {
                            this.exifData.Add(new ExifItem(TALDAREN.ResX.TALDAREN.Resolution, this.photo.HorizontalResolution.Value + "/" + this.photo.VerticalResolution.Value + " DPI"));
                        }
                    }
                }

                return this.exifData;
            }
        }
    }
}
