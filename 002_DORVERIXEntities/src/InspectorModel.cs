/*
 * Holds an inspector's identity and contact details together with the signature, which is kept
 * both as a URL that is serialized and as raw bytes that Json.NET skips. All setters go through
 * BaseModel.SetProperty.
 */
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Inspector row (table Inspector) with the downloaded signature image.
    /// </summary>
    public class InspectorModel : BaseModel
    {
        /// <summary>
        /// Local key, serialized alongside InspectorId since neither carries [JsonIgnore].
        /// </summary>
        private int _id;
        private int _inspectorId;
        private string _inspectorName;
        private string _qualification;
        /// <summary>
        /// EmailAddress and Email are two separate fields; this class never copies one into the
        /// other.
        /// </summary>
        private string _emailAddress;
        private string _email;
        private string _permitNo;
        /// <summary>
        /// Signature location as a string; it is the signature field that appears in JSON.
        /// </summary>
        private string _signatureUrl;
        /// <summary>
        /// Signature bytes, filled independently of SignatureUrl; nothing here derives one from the
        /// other.
        /// </summary>
        private byte[] _singImageBinary;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int InspectorId
        {
            get { return _inspectorId; }
            set { SetProperty(ref _inspectorId, value); }
        }
        public string InspectorName
        {
            get { return _inspectorName; }
            set { SetProperty(ref _inspectorName, value); }
        }
        public string Qualification
        {
            get { return _qualification; }
            set { SetProperty(ref _qualification, value); }
        }
        public string EmailAddress
        {
            get { return _emailAddress; }
            set { SetProperty(ref _emailAddress, value); }
        }
        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }
        public string PermitNo
        {
            get { return _permitNo; }
            set { SetProperty(ref _permitNo, value); }
        }
        public string SignatureUrl
        {
            get { return _signatureUrl; }
            set { SetProperty(ref _signatureUrl, value); }
        }
        /// <summary>
        /// [JsonIgnore] keeps the image bytes out of JSON in both directions.
        /// </summary>
        [JsonIgnore]
        public byte[] SingImageBinary
        {
            get { return _singImageBinary; }
            set { SetProperty(ref _singImageBinary, value); }
        }
    }
}
