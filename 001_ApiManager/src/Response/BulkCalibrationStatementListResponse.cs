/*
 * Response that carries a list of bulk calibration statements, on top of BaseListResponse.
 */
using System.Collections.Generic;

namespace ApiManager.Response {
    public class BulkCalibrationStatementListResponse : BaseListResponse {
        public List<BulkCalibrationStatementResponse> CalibrationStatement { get; set; }
    }
}
