/*
 * Holds one sketch record as plain properties (ids, a file name and attachment location, a base64
 * image string, and creation and modification stamps), with every setter going through the
 * inherited SetProperty so its behavior applies to all twelve alike.
 */
using System;

namespace DORVERIX.Entities
{
    public class RigLocSketch : BaseModel
    {
        /// <summary>
        /// Two sketch ids and two location ids are stored side by side, and nothing here keeps each
        /// pair consistent, so callers must set them.
        /// </summary>
        private int _localSketchId;
        private int _locSketchId;
        private int _internalRigLocationId;
        private int _localInternalLocationId;
        private int _rigId;
        private string _fileName;
        private string _fileAttachmentUrl;
        /// <summary>
        /// If never set, these stay at default(DateTime), which is DateTime.MinValue, not the
        /// current time.
        /// </summary>
        private DateTime _createdOn;
        private DateTime _modifiedOn;
        private string _createdBy;
        private string _modifiedBy;
        /// <summary>
        /// Kept as text; this class does no encoding or decoding.
        /// </summary>
        private string _imagebase64;

        public int LocalSketchId { get => _localSketchId; set => SetProperty(ref _localSketchId, value); }
        public int LocSketchId { get => _locSketchId; set => SetProperty(ref _locSketchId, value); }
        public int InternalRigLocationId { get => _internalRigLocationId; set => SetProperty(ref _internalRigLocationId, value); }
        public int LocalInternalLocationId { get => _localInternalLocationId; set => SetProperty(ref _localInternalLocationId, value); }
        public int RigId { get => _rigId; set => SetProperty(ref _rigId, value); }
        public string FileName { get => _fileName; set => SetProperty(ref _fileName, value); }
        public string FileAttachmentUrl { get => _fileAttachmentUrl; set => SetProperty(ref _fileAttachmentUrl, value); }
        public DateTime CreatedOn { get => _createdOn; set => SetProperty(ref _createdOn, value); }
        public DateTime ModifiedOn { get => _modifiedOn; set => SetProperty(ref _modifiedOn, value); }
        public string CreatedBy { get => _createdBy; set => SetProperty(ref _createdBy, value); }
        public string ModifiedBy { get => _modifiedBy; set => SetProperty(ref _modifiedBy, value); }
        public string ImageBase64 { get => _imagebase64; set => SetProperty(ref _imagebase64, value); }

        /// <summary>
        /// Sets nothing, so ints start at 0 and strings at null.
        /// </summary>
        public RigLocSketch()
        {
        }
   
    }
}
