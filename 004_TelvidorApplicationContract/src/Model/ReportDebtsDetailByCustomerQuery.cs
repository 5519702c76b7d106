/*
 * Names the one customer whose debt detail is requested; there is no date range.
 */
namespace Telvidor.Application.Contract.Model
{
    public class ReportDebtsDetailByCustomerQuery
    {
        public int CustomerId { get; set; }
    }
}
