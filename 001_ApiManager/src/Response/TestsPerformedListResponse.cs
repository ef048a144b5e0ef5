/*
 * List response from BaseListResponse carrying the performed tests in TestsList.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class TestsPerformedListResponse : BaseListResponse
    {
        public List<TestsPerformedModel> TestsList { get; set; }
    }
}
