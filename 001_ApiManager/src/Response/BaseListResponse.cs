/*
 * Adds a total record count to the shared response used for lists.
 */
namespace ApiManager.Response
{
    public class BaseListResponse : BaseResponse
    {
        public int TotalRecords { get; set; }
    }
}
