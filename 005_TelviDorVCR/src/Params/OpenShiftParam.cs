/*
 * Merchant id and worker name used to open a shift.
 */
namespace TelviDor.VCR.Params
{
    public class OpenShiftParam
    {
        public string MerchantId { get; set; }

        public string WorkerName { get; set; }
    }
}
