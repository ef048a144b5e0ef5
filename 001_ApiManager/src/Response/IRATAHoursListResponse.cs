/*
 * Adds a list of IRATA hours entities to the inherited base list response.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class IRATAHoursListResponse:BaseListResponse
    {
        public List<IRATAHoursModel> InspIRATAExpList {  get; set; }
    }
}
