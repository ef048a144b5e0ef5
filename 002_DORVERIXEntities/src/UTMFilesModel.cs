/*
 * Holds one attached file (a picture, PDF or spreadsheet) as a bindable model, and maps it to JSON
 * through Json.NET attributes. Local-only keys and raw int flags are kept out of the JSON, and
 * several members are sent under other names. The PDF and sketch flags are stored once, as
 * nullable ints, and exposed to JSON as nullable bools through the IsPDFFlag and IsSketchFlag
 * wrappers. PicturePath drives the computed IsAvailable and PictureSource members, so its setter
 * raises their change notifications as well.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DORVERIX.Entities
{
    public class UTMFilesModel : BaseModel
    {
        /// <summary>
        /// Identifies the row locally only; JsonIgnore keeps it out of the JSON.
        /// </summary>
        private int _localId;
        private int? _pictureId;
        private int? _localReportId;
        private int? _reportId;
        private string _picturePath;
        private string _picture;
        private string _syncId;
        private string _thumbnailPath;
        private int? _oldItemId;
        private int? _oldPictureId;
        private string _comments;
        /// <summary>
        /// Single store behind both IsPDF and IsPDFFlag; _isSketch below plays the same role for
        /// the sketch pair.
        /// </summary>
        private int? _isPDF;
        private string _inspFiles;
        private int? _isSketch;
        private DateTime _createdOn;
        private DateTime _modifiedOn;
        private string _createdBy;
        private string _modifiedBy;

        private string _extension;

        [JsonIgnore]
        public int LocalId
        {
            get { return _localId; }
            set { SetProperty(ref _localId, value); }
        }

        public int? PictureId
        {
            get { return _pictureId; }
            set { SetProperty(ref _pictureId, value); }
        }

        [JsonIgnore]
        public int? LocalReportId
        {
            get { return _localReportId; }
            set { SetProperty(ref _localReportId, value); }
        }

        /// <summary>
        /// Sent in JSON as "UTMInspectionId", while LocalReportId stays local.
        /// </summary>
        [JsonProperty("UTMInspectionId")]
        public int? ReportId
        {
            get { return _reportId; }
            set { SetProperty(ref _reportId, value); }
        }

        public string PicturePath
        {
            get { return _picturePath; }
            set
            {
                // IsAvailable and PictureSource are computed from the path, so bindings are told
                // to re-read them only when SetProperty reports a change.
                if (SetProperty(ref _picturePath, value))
                {
                    OnPropertyChanged(nameof(IsAvailable));
                    // The string must match the PictureSource property name, or bound images will
                    // not refresh.
                    OnPropertyChanged("PictureSource");
                }
            }
        }

        /// <summary>
        /// Sent in JSON as "ImageBase64".
        /// </summary>
        [JsonProperty("ImageBase64")]
        public string Picture
        {
            get { return _picture; }
            set { SetProperty(ref _picture, value); }
        }

        public string SyncId
        {
            get { return _syncId; }
            set { SetProperty(ref _syncId, value); }
        }
        public string Extension
        {
            get { return _extension; }
            set { SetProperty(ref _extension, value); }
        }
        public string ThumbnailPath
        {
            get { return _thumbnailPath; }
            set { SetProperty(ref _thumbnailPath, value); }
        }

        public int? OldItemId
        {
            get { return _oldItemId; }
            set { SetProperty(ref _oldItemId, value); }
        }

        public int? OldPictureId
        {
            get { return _oldPictureId; }
            set { SetProperty(ref _oldPictureId, value); }
        }

        public string Comments
        {
            get { return _comments; }
            set { SetProperty(ref _comments, value); }
        }

        /// <summary>
        /// Kept out of the JSON as an int; the value travels through IsPDFFlag under the name
        /// "IsPDF".
        /// </summary>
        [JsonIgnore]
        public int? IsPDF
        {
            get { return _isPDF; }
            set
            {
                // IsPDFFlag reads the same field, so its bindings need their own notification.
                if (SetProperty(ref _isPDF, value))
                    OnPropertyChanged("IsPDFFlag");
            }
        }

        [JsonIgnore]
        public int? IsSketch
        {
            get { return _isSketch; }
            set
            {
                if (SetProperty(ref _isSketch, value))
                    OnPropertyChanged("IsSketchFlag");
            }
        }
        [JsonProperty("IsPDF")]
        public bool? IsPDFFlag
        {
            // Any non-zero value reads as true: 0 gives false, 1 or 2 give true, and null stays
            // null.
            get { return _isPDF.HasValue ? _isPDF.Value != 0 : null; }
            // true stores 1 and false stores 0; going through the IsPDF setter makes both change
            // notifications fire.
            set { IsPDF = value.HasValue ? (value.Value ? 1 : 0) : null; }
        }

        [JsonProperty("IsSketch")]
        public bool? IsSketchFlag
        {
            get { return _isSketch.HasValue ? _isSketch.Value != 0 : null; }
            set { IsSketch = value.HasValue ? (value.Value ? 1 : 0) : null; }
        }

        public string InspFiles
        {
            get { return _inspFiles; }
            set { SetProperty(ref _inspFiles, value); }
        }

        public DateTime CreatedOn
        {
            get { return _createdOn; }
            set { SetProperty(ref _createdOn, value); }
        }

        public DateTime ModifiedOn
        {
            get { return _modifiedOn; }
            set { SetProperty(ref _modifiedOn, value); }
        }

        /// <summary>
        /// Sent in JSON as "CreatedById"; ModifiedBy below becomes "ModifiedById".
        /// </summary>
        [JsonProperty("CreatedById")]
        public string CreatedBy
        {
            get { return _createdBy; }
            set { SetProperty(ref _createdBy, value); }
        }

        [JsonProperty("ModifiedById")]
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { SetProperty(ref _modifiedBy, value); }
        }

        /// <summary>
        /// True for any non-empty path, even when no file exists there.
        /// </summary>
        [JsonIgnore]
        public bool IsAvailable => !string.IsNullOrEmpty(PicturePath);

        [JsonIgnore]
        public ImageSource PictureSource
        {
            get
            {
                if (string.IsNullOrEmpty(PicturePath))
                    return null;

                // Lowercasing lets ".PDF" or ".XLSX" match the checks below.
                string extension = Path.GetExtension(PicturePath)?.ToLower();

                // Document types show a fixed icon instead of their content, so their own file is
                // not checked for existence.
                if (extension == ".pdf" || extension == ".xls" || extension == ".xlsx")
                {
                    // ".pdf" maps to pdf.png, and ".xls" and ".xlsx" both map to excel.png, loaded
                    // from the Assets folder under the application base directory.
                    string iconFile = extension == ".pdf" ? "pdf.png" : "excel.png";
                    return new BitmapImage(new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", iconFile), UriKind.Absolute));
                }

                // Every other extension is treated as an image; a missing file yields null instead
                // of a failed load.
                if (!File.Exists(PicturePath))
                    return null;

                // Each read of the property builds a new bitmap.
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // UriKind.Absolute needs a full path; a relative path throws UriFormatException.
                bitmap.UriSource = new Uri(PicturePath, UriKind.Absolute);
                // OnLoad reads the whole file during EndInit and then releases it, so the file can
                // be replaced or deleted while the image is shown.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                return bitmap;
            }
        }
    }
}
