/*
 * Declares an empty processor type with only a parameterless constructor.
 */
namespace ApiManager
{
    public class ApiProcessor
    {
        public ApiProcessor()
        {
        }
    }
}
