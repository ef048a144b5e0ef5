/*
 * Adds a list of container equipment entities to the inherited base list response.
 */
using System.Collections.Generic;
using DORVERIX.Entities;

namespace ApiManager.Response
{
    public class ContainerEquipmentListResponse : BaseListResponse
    {
        public List<ContainerEquipmentModel> ContainerEquipmentList { get; set; }
    }
}
