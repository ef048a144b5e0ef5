/*
 * Holds one picture record with its sync and audit fields, and lazily builds a WPF BitmapImage for
 * display. The BitmapImage getter tries, in order, a web address or a file path resolved on this
 * machine, then the base64 text, then the thumbnail path. It caches the first image that loads.
 * Failures at each step are caught, so the getter yields null instead of throwing. Decoded images
 * are limited to a fixed width and frozen.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Media.Imaging;

namespace VelteVel.APIResponses
{
    /// <summary>
    /// A photo or sketch attached to an inspection item.
    /// </summary>
    public class UTG_InspectionItems_Pictures : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// JsonIgnore keeps Id, IsUpdated and IsDeleted out of JSON, while the remaining public
        /// properties are serialized by default.
        /// </summary>
        [JsonIgnore]
        public int Id { get; set; }

        [JsonIgnore]
        public int? IsUpdated { get; set; }

        [JsonIgnore]
        public int? IsDeleted { get; set; }

        public string SyncId { get; set; }

        public string PicturePath { get; set; }
        public string Picture { get; set; }
        public int UTGInspectionId { get; set; }
        public int UTGItemMasterId { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string CreatedById { get; set; }
        public string ModifiedById { get; set; }
        public string ThumbnailPath { get; set; }
        public byte[] ItemImageBinary { get; set; }
        public string ImageBase64 { get; set; }

        public int PictureId { get; set; }

        /// <summary>
        /// Comments raises PropertyChanged so an edit shows up in bound views.
        /// </summary>
        public string Comments
        {
            get => _comments;
            set { _comments = value; OnPropertyChanged(nameof(Comments)); }
        }

        public bool IsSketch { get; set; }

        [JsonIgnore]
        public BitmapImage BitmapImage
        {
            get
            {
                // Only a non-null image is reused. A failed load leaves the field null, so every
                // later read retries every source, including any download.
                if (_bitmapImage != null)
                {
                    return _bitmapImage;
                }

                // Try the path and the embedded bytes, then fall back to the thumbnail.
                var img = CreateBitmap(PicturePath, ImageBase64);

                // The thumbnail is passed with no base64 data, so only its path or web address is
                // tried.
                if (img == null && !string.IsNullOrWhiteSpace(ThumbnailPath))
                {
                    img = CreateBitmap(ThumbnailPath, null);
                }

                return _bitmapImage = img;
            }
            // Assigning null clears the cache, so the next read rebuilds the image from the
            // current paths.
            set
            {
                _bitmapImage = value;
                OnPropertyChanged(nameof(BitmapImage));
            }
        }

        // Decode previews at a reduced width to keep memory use down.
        private const int PreviewDecodeWidth = 900;

        /// <summary>
        /// A path starting with "http" (which also covers "https") is downloaded; otherwise it is
        /// resolved as a file. An exception from either route falls through to base64, and invalid
        /// base64 gives null.
        /// </summary>
        private static BitmapImage CreateBitmap(string path, string base64)
        {
            // 1) A web address or a file path that resolves on this machine.
            try
            {
                if (!string.IsNullOrWhiteSpace(path) &&
                    path.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    return FromUri(path);
                }

                // ResolveFile returns null for an empty path, so the base64 step is reached
                // without throwing.
                var resolved = ResolveFile(path);
                if (resolved != null) return FromFile(resolved);
            }
            catch
            {
                // unreadable path - fall through to the embedded bytes
            }

            // 2) The embedded base64 data.
            try
            {
                if (!string.IsNullOrWhiteSpace(base64))
                {
                    return FromBytes(Convert.FromBase64String(base64));
                }
            }
            catch
            {
            }

            return null;
        }

        // Returns an existing file path, resolving relative paths against the base dir.
        private static string ResolveFile(string path)
        {
            // Web addresses are rejected here so they are never probed as file names.
            if (string.IsNullOrWhiteSpace(path) || path.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            // The path is tried first relative to the current working directory, then relative to
            // the application base directory. For example, "Pictures\a.jpg" not found in the
            // working directory is looked up as BaseDirectory\Pictures\a.jpg.
            if (File.Exists(path)) return Path.GetFullPath(path);

            if (!Path.IsPathRooted(path))
            {
                var combined = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
                if (File.Exists(combined)) return combined;
            }

            return null;
        }

        private static BitmapImage FromFile(string filePath)
        {
            var bmp = new BitmapImage();
            bmp.BeginInit();
            // UriKind.Absolute needs a full path, which both branches of ResolveFile return.
            bmp.UriSource = new Uri(filePath, UriKind.Absolute);
            bmp.DecodePixelWidth = PreviewDecodeWidth;
            // OnLoad reads the whole image during EndInit. Freezing then makes the bitmap
            // read-only and usable from other threads.
            bmp.CacheOption = BitmapCacheOption.OnLoad;
            bmp.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
            bmp.EndInit();
            if (bmp.CanFreeze) bmp.Freeze();
            return bmp;
        }

        private static BitmapImage FromUri(string path)
        {
            // Download synchronously so that a failure throws here and the caller can fall back.
            using (var client = new WebClient())
            {
                // The blocking DownloadData call throws on network or HTTP errors, and the bytes
                // are decoded the same way as base64 data.
                return FromBytes(client.DownloadData(new Uri(NormalizeUrl(path), UriKind.Absolute)));
            }
        }

        // Collapses doubled slashes in the part of the address after the scheme.
        private static string NormalizeUrl(string path)
        {
            int schemeEnd = path.IndexOf("://", StringComparison.Ordinal);
            // Text with no "://" is returned unchanged.
            if (schemeEnd < 0) return path;

            string scheme = path.Substring(0, schemeEnd + 3);
            string rest = path.Substring(schemeEnd + 3).Replace("//", "/");
            return scheme + rest;
        }

        private static BitmapImage FromBytes(byte[] bytes)
        {
            // Null or empty bytes give null, so the caller moves on to its next source.
            if (bytes == null || bytes.Length == 0) return null;

            var bmp = new BitmapImage();
            bmp.BeginInit();
            // Because CacheOption is OnLoad, the stream is fully read when EndInit runs.
            bmp.StreamSource = new MemoryStream(bytes);
            bmp.DecodePixelWidth = PreviewDecodeWidth;
            bmp.CacheOption = BitmapCacheOption.OnLoad;
            bmp.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
            bmp.EndInit();
            if (bmp.CanFreeze) bmp.Freeze();
            return bmp;
        }

        public string SyncStatus { get; set; }

        public int? OldItemId { get; set; }
        public int? OldPictureId { get; set; }

        private BitmapImage _bitmapImage;
        private string _comments;
    }
}
