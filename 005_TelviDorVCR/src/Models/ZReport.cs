/*
 * Declares payment-method and card-kind enums whose alias members reuse existing values, so
 * alternate spellings compare equal.
 */
namespace TelviDor.VCR.Models
{
    public enum VcrPaymentType
    {
        Cash = 1,
        Card = 2,
        /// <summary>
        /// Cashless and CashLess both equal Card (2), so ToString on 2 may yield any of these
        /// names.
        /// </summary>
        Cashless = Card,
        CashLess = Card
    }

    public enum VCRCardType
    {
        Unknown=0,
        Coorporate=1,
        Personal=2,
        Corporate=Coorporate,
        Uzcard=3,
        Humo=4,
        MobileBank=5,
        CreditCard=6,
        Payme=7
    }
}
