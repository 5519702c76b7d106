/*
 * Declares one payment of an order, identified by both an int Id and a string GuidId, with amount,
 * method, type and a prepayment flag.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;

namespace Telvidor.Application.Contract.Models.Common
{
    public interface IPaymentData
    {
        int Id { get; set; }
        int OrderId { get; set; }
        string GuidId { get; set; }
        decimal PaymentAmount { get; set; }
        int PaymentMethodId { get; set; }
        string Title { get; set; }
        PaymentType PaymentType { get; set; }
        bool IsPrePay { get; set; }
    }
}
