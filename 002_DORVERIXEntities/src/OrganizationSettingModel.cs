/*
 * Keeps the settings of one organization: its ids, names, a logo URL, the logo bytes and a report
 * footer, each set through SetProperty of BaseModel. Only OrgLogoImageBinary is excluded from
 * JSON, so the logo travels as a URL and the bytes exist only on the local side.
 */
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Settings of the user's organization (table OrganizationSetting), with the downloaded logo.
    /// </summary>
    public class OrganizationSettingModel : BaseModel
    {
        private int _id;
        private int _organizationId;
        private string _organization;
        private string _organizationName;
        private string _skyClient;
        private string _organiztionLogo1URL;
        private byte[] _orgLogoImageBinary;
        private string _reportFooter;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int OrganizationId
        {
            get { return _organizationId; }
            set { SetProperty(ref _organizationId, value); }
        }
        public string Organization
        {
            get { return _organization; }
            set { SetProperty(ref _organization, value); }
        }
        public string OrganizationName
        {
            get { return _organizationName; }
            set { SetProperty(ref _organizationName, value); }
        }
        public string SkyClient
        {
            get { return _skyClient; }
            set { SetProperty(ref _skyClient, value); }
        }
        /// <summary>
        /// The URL and the bytes below are independent fields; setting one never changes the other.
        /// </summary>
        public string OrganiztionLogo1URL
        {
            get { return _organiztionLogo1URL; }
            set { SetProperty(ref _organiztionLogo1URL, value); }
        }
        /// <summary>
        /// Null after deserialization, since JsonIgnore applies to reading as well as writing.
        /// </summary>
        [JsonIgnore]
        public byte[] OrgLogoImageBinary
        {
            get { return _orgLogoImageBinary; }
            set { SetProperty(ref _orgLogoImageBinary, value); }
        }
        /// <summary>
        /// ReportFooter is free text with no length or format rule here.
        /// </summary>
        public string ReportFooter
        {
            get { return _reportFooter; }
            set { SetProperty(ref _reportFooter, value); }
        }
    }
}
