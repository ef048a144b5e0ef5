/*
 * Returns the result of an app version check: a latest flag, the newest version and any error
 * text.
 */
namespace ApiManager.Response
{
    public  class AppVersionResponse
    {
        public bool IsLatest { get; set; }
        public string LatestVersion { get; set; }

        public string ErrorMessage { get; set; }
    }
}
