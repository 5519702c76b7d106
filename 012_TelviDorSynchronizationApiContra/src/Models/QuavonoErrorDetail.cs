/*
 * Error code and details, both strings; QuavonoPaymentResponse uses this type for its Error
 * property.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class QuavonoErrorDetail
    {
        public string Code { get; set; }
        public string Details { get; set; }
    }
}
