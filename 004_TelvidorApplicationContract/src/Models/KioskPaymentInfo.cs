/*
 * Payment details for a kiosk order: status, payment system, optional payment time, transaction
 * string and a test flag.
 */
using System;

namespace Telvidor.Application.Contract.Models
{
    public class KioskPaymentInfo
    {
        public string Status { get; set; }
        public string PaymentSystem { get; set; }
        public DateTime? PaymentTime { get; set; }
        public string Transaction { get; set; }
        public bool IsTest { get; set; }
    }
}
