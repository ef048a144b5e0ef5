/*
 * Describes one additional inspection file of a job as a bindable entity. Each property keeps its
 * value in a private field and writes it only through BaseModel's SetProperty, passing the field
 * by reference, so any change handling in BaseModel applies to every property alike. The file
 * content can travel as base64 text in PdfAddInspFileBase64 beside its URL and thumbnail path.
 */
namespace DORVERIX.Entities
{
    /// <summary>
    /// Additional inspection file (PDF or sheet) of a job (table AdditionalalInspFiles).
    /// </summary>
    public class AddInspFile : BaseModel
    {
        /// <summary>
        /// Id is this file row's own key, while AdditionalalInspId and JobNo link it to its parent
        /// record and job.
        /// </summary>
        private int _id;
        private int _additionalalInspId;
        private int _jobNo;
        private string _fileName;
        private string _fileExtension;
        private string _fileType;
        private string _fileUrl;
        private string _thumbnailPath;
        /// <summary>
        /// Holds the whole file encoded as base64 text, so it can be large; FileUrl and
        /// ThumbnailPath hold locations only and are separate fields.
        /// </summary>
        private string _pdfAddInspFileBase64;
        private string _sectionName;
        private string _slot;
        /// <summary>
        /// FileOrder is a plain int that reads 0 until set; nothing here keeps order values unique
        /// within a section or slot.
        /// </summary>
        private int _fileOrder;
        private string _userId;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int AdditionalalInspId
        {
            get { return _additionalalInspId; }
            set { SetProperty(ref _additionalalInspId, value); }
        }
        public int JobNo
        {
            get { return _jobNo; }
            set { SetProperty(ref _jobNo, value); }
        }
        public string FileName
        {
            get { return _fileName; }
            set { SetProperty(ref _fileName, value); }
        }
        public string FileExtension
        {
            get { return _fileExtension; }
            set { SetProperty(ref _fileExtension, value); }
        }
        public string FileType
        {
            get { return _fileType; }
            set { SetProperty(ref _fileType, value); }
        }
        public string FileUrl
        {
            get { return _fileUrl; }
            set { SetProperty(ref _fileUrl, value); }
        }
        public string ThumbnailPath
        {
            get { return _thumbnailPath; }
            set { SetProperty(ref _thumbnailPath, value); }
        }
        public string PdfAddInspFileBase64
        {
            get { return _pdfAddInspFileBase64; }
            set { SetProperty(ref _pdfAddInspFileBase64, value); }
        }
        public string SectionName
        {
            get { return _sectionName; }
            set { SetProperty(ref _sectionName, value); }
        }
        public string Slot
        {
            get { return _slot; }
            set { SetProperty(ref _slot, value); }
        }
        public int FileOrder
        {
            get { return _fileOrder; }
            set { SetProperty(ref _fileOrder, value); }
        }
        public string UserId
        {
            get { return _userId; }
            set { SetProperty(ref _userId, value); }
        }
    }
}
