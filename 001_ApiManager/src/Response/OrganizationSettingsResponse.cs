/*
 * Counted response holding organization settings in a public field initialized empty, so unset it
 * serializes as [].
 */
using System.Collections.Generic;
using DORVERIX.Entities;
using Newtonsoft.Json;

namespace ApiManager.Response
{
    public class OrganizationSettingsResponse : BaseListResponse
    {
        public List<OrganizationSettingModel> OrganizationSettings = new List<OrganizationSettingModel>();
    }
}
