/*
 * Shared response envelope holding an Id, an error message and an error list whose contents decide
 * success.
 */
using System.Collections.Generic;
using System.Linq;

namespace ApiManager.Response
{
    public class BaseResponse
    {
        public BaseResponse()
        {
            Errors = new List<string>();
        }
        public void AddError(string error)
        {
            Errors.Add(error);
        }
        public int Id { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// True only while Errors is empty; ErrorMessage is not consulted.
        /// </summary>
        public bool Success => !Errors.Any();

        public List<string> Errors { get; set; }
    }
}
