/*
 * Merchant id and worker name used to close a shift.
 */
namespace TelviDor.VCR.Params
{
    public class CloseShiftParam
    {
        public string MerchantId { get; set; }

        public string WorkerName { get; set; }
    }
}
