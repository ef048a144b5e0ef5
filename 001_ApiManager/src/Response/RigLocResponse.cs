/*
 * Extends BaseListResponse with the returned list of RigLocSketch entities.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class RigLocResponse : BaseListResponse
    {
        public List<RigLocSketch> SketchAttachmentList { get; set; }
    }
}
