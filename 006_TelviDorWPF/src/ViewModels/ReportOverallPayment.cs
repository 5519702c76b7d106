/*
 * Pairs a payment title with a regular amount and a fiskal amount.
 */
namespace TelviDor.WPF.ViewModels
{
    public class ReportOverallPayment
    {
        public ReportOverallPayment(string paymentTitle, decimal amount, decimal fiskalAmount)
        {
            PaymentTitle = paymentTitle;
            Amount = amount;
            FiskalAmount = fiskalAmount;
        }
        public string PaymentTitle { get; set; }
        public decimal Amount { get; set; }
        public decimal FiskalAmount { get; set; }
        /// <summary>
        /// Summed on each read, so setting either amount changes it; for example 100 and 40 give
        /// 140.
        /// </summary>
        public decimal TotalAmount => Amount + FiskalAmount;
    }
}
