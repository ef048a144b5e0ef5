/*
 * Adds a list of option set entities to the inherited base list response.
 */
using System.Collections.Generic;
using DORVERIX.Entities;

namespace ApiManager.Response
{
    public class OptionSetListResponse : BaseListResponse
    {
        public List<OptionSet> OptionSetList { get; set; }
    }
   
}
