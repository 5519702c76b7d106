/*
 * Closed generic request types that fix the params shape for each call: untyped, sale, refund and
 * Z-report lookup.
 */
namespace TelviDor.VCR.Models.YesPos
{
    public class YesPosRequestBase: YesPosRequest<object>
    {

    }

    public class YesPosSaleRequest: YesPosRequest<YesPosSale>
    {
    }

    public class YesPosRefundRequest: YesPosRequest<YesPosRefund>
    {
    }

    public class YesPosGetZReportInfo : YesPosRequest<YesPosGetZReportModel>
    {

    }
}
