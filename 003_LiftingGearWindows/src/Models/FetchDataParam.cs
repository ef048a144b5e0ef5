/*
 * Static fetch state shared by all callers: the rig, job, client and location for the fetch, the
 * session id, progress flags, and where an interrupted fetch should resume, down to
 * inspection-item pages. Values stay until overwritten.
 */
using System;

namespace LiftingGear_Windows.Models
{
    public class FetchDataParam
    {
        public static Int32 rigId { get; set; }
        public static Int32 jobNo { get; set; }
        public static Int32 clientId { get; set; }
        public static Int32 LocationId { get; set; }
        public static Int32 fetchSessionId { get; set; }
        public static Boolean hasIncompleteFetchSession { get; set; }
        public static Boolean isFetchInProgress { get; set; }
        public static Boolean resumeFetchFromStep { get; set; }
        public static Int32 resumeFetchStepIndex { get; set; }
        public static Boolean resumeInspectionItemsFetch { get; set; }
        public static Boolean continueIncompleteFetchWithoutClearing { get; set; }
        public static Int32 resumeInspectionItemsStartPage { get; set; }
        public static Int32 resumeInspectionItemsTotalPages { get; set; }
        public static Int32 resumeInspectionItemsLastSuccessfulPage { get; set; }

        /// <summary>
        /// Resets only the resume fields to false and 0; rigId, jobNo, clientId, LocationId,
        /// fetchSessionId and both progress flags keep their values.
        /// </summary>
        public static void ResetFetchResumeState()
        {
            resumeFetchFromStep = false;
            resumeFetchStepIndex = 0;
            resumeInspectionItemsFetch = false;
            continueIncompleteFetchWithoutClearing = false;
            resumeInspectionItemsStartPage = 0;
            resumeInspectionItemsTotalPages = 0;
            resumeInspectionItemsLastSuccessfulPage = 0;
        }
    }
}
