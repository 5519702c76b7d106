/*
 * Message envelopes pairing a string Type with a Data payload, in a typed and an object form, plus
 * two payloads: a payment amount with its method, and an order close with an optional worker.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Models.Integrator
{
    public class IntegratorMessage<T>
    {
        public string Type { get; set; }
        public T Data { get; set; }
    }
    
    public class IntegratorMessage
    {
        public string Type { get; set; }
        public object Data { get; set; }
    }
    

    public class IntegratorPaymentData
    {
        public int OrderId { get; set; }
        public decimal Amount { get; set; }
        public int PaymentMethodId { get; set; }
    }
    
    public class IntegratorCloseOrderData
    {
        public int OrderId { get; set; }
        public int? WorkerId { get; set; }
    }
}
