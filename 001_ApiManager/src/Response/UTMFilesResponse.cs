/*
 * Extends BaseListResponse with a list of UTMFilesModel entries.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class UTMFilesResponse : BaseListResponse
    {
        /// <summary>
        /// Null until assigned, because nothing here initializes it.
        /// </summary>
        public List<UTMFilesModel> UTMFilesList { get; set; }
    }
}
