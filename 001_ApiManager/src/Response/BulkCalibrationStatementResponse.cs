/*
 * Holds one calibration statement, pairing its integer id with its text.
 */
namespace ApiManager.Response {
    public class BulkCalibrationStatementResponse {
        public int StatementId { get; set; }
        public string Statement { get; set; }
    }
}
