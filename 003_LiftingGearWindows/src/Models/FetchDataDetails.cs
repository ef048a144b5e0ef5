/*
 * Holds a job's number, rig, client, inspector and numeric id as settable properties, each written
 * through the inherited SetProperty helper along with its own property name.
 */
using DORVERIX.Entities;

namespace LiftingGear_Windows.Models
{
    public class FetchDataDetails : BaseModel
    {
        #region -- Variables --
        private string _job;
        private string _rig;
        private string _client;
        private string _inspector;

        /// <summary>
        /// Holds the numeric job id alongside the JobNo text; the constructor leaves it at the int
        /// default of zero.
        /// </summary>
        private int _JobId;
        #endregion

        #region -- Properties --
        public string JobNo
        {
            get { return _job; }
            set { SetProperty(ref _job, value, "JobNo"); }
        }

        public string Rig
        {
            get { return _rig; }
            set { SetProperty(ref _rig, value, "Rig"); }
        }

        public string Client
        {
            get { return _client; }
            set { SetProperty(ref _client, value, "Client"); }
        }

        public string Inspector
        {
            get { return _inspector; }
            set { SetProperty(ref _inspector, value, "Inspector"); }
        }

        public int JobId
        {
            get { return _JobId; }
            set { SetProperty(ref _JobId, value, "JobId"); }
        }
        #endregion

        #region -- Constructor --
        /// <summary>
        /// Assigns through the property setters, so the four text properties start as empty strings
        /// rather than null.
        /// </summary>
        public FetchDataDetails()
        {
            JobNo = "";
            Rig = "";
            Client = "";
            Inspector = "";
        }
        #endregion

    }
}
