/*
 * Carries the arguments for register shift calls. Only Url is required, and a null url throws
 * ArgumentNullException. Merchant id, worker name and auth default to null, and Number defaults to
 * 0.
 */
using System;

namespace TelviDor.WebApi.Services
{
    public class ZReportParam
    {
        public ZReportParam(string url, string merchantId = null, string workerName = null, int number = 0, string base64Auth = null)
        {
            Url = url ?? throw new ArgumentNullException(nameof(url));
            MerchantId = merchantId;
            WorkerName = workerName;
            Number = number;
            Base64Auth = base64Auth;
        }

        public string Url { get; set; }
        public int Number { get; set; }
        public string Base64Auth { get; set; }
        public string MerchantId { get; set; }
        public string WorkerName { get; set; }
    }
}
