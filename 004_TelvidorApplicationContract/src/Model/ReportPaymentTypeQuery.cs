/*
 * Payment-type report query that adds nothing to the inherited From/To range.
 */
namespace Telvidor.Application.Contract.Model
{
    public class ReportPaymentTypeQuery : ReportQuery
    {
    }
}
