/*
 * Integer error codes for Evnovik results, grouped by range. Codes 1000 to 1004 cover general
 * failures such as HTTP, JSON and validation errors. The 10100, 10200, 10300 and 10400 ranges
 * cover marking and offline, Z-report, refund and label errors. Because these are const fields
 * they are compiled into callers, so changing a value means rebuilding those callers.
 */
namespace TelviDor.VCR.Models.Evnovik
{
    public class EvnovikVCRError
    {
        public const int HttpError = 1000;
        public const int JsonError = 1001;
        public const int ValidationError = 1002;
        public const int TerminalIdNotFound = 1003;
        public const int UnknownError = 1004;
        public const int MarkingValidationFailed = 10100;
        public const int OfflineAccessError = 10101;
        
        public const int CannotCloseEmptyZReport = 10200;
        public const int OpenZReport = 10201;
        public const int SyncZReport = 10202;
        
        public const int SaleIsAlreadyRefunded = 10300;
        
        public const int ShiftIdDoesntHaveZReportIndex = 10400;
        public const int InvalidLabel = 10401;
        public const int LabelDoesntBelongYou = 10402;
        public const int LabelsLenghtDoesntMatchItemQty = 10403;
        public const int LabelDoesntMatchIcps = 10404;
        public const int LabelIsProccessing = 10405;
        public const int LabelOutofSale = 10406;
    }
}
