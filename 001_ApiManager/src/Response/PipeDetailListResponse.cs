/*
 * Counted response carrying pipe details in PipeDetailsList, which remains null until a caller
 * assigns it.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    #region Get Pipe Details List Response

    public class PipeDetailListResponse : BaseListResponse
    {
        public List<PipeDetailModel> PipeDetailsList { get; set; }
    }

    #endregion
}
