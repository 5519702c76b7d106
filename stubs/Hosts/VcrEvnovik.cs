// Stand-in for the Evnovik fiscal register (prefix /vcr/evnovik, or /vcr/evnovik/{device} for one more device):
// POST api/health, api/zreport/open|close|info, api/sale, api/refund, each answered as EvnovikVCRResult {Code, Description, Success, Data}.
// Payments of Type 1 are cash, the others card. An item's VatValue is its VAT rate × 100 (1200 = 12 %, -1 = none), so the
// receipt's VAT is the sum over the items of (Amount - Discount) × rate / (100 + rate).
using System.Text.Json.Nodes;

namespace TelviDor.Stubs;

public static class VcrEvnovik
{
    private static IResult Ok(object data = null) => Results.Json(new { Code = 0, Description = (string)null, Success = true, Data = data });

    // 10201: a Z-report must be open, 10200: an empty Z-report cannot be closed (the codes of EvnovikVCRError).
    private static IResult Fail(string error) =>
        Results.Json(new { Code = error == FiscalRegister.Empty ? 10200 : 10201, Description = error, Success = false });

    private static object Totals(long sale, long refund) => new { Sale = sale, Refund = refund };

    public static void MapVcrEvnovik(this WebApplication app)
    {
        FiscalRegister.MapDevices(app, "/vcr/evnovik", "evnovik", (group, device) =>
        {
            group.MapPost("/api/health", () => Ok());
            group.MapPost("/api/zreport/open", (HttpContext context) => Ok(new { Id = device(context).Open().Number }));
            group.MapPost("/api/zreport/close", (HttpContext context) => device(context).Close() is { } error ? Fail(error) : Ok());
            group.MapPost("/api/zreport/info", (HttpContext context) =>
            {
                var register = device(context);
                var z = register.Find(0) ?? new ZReport();
                return Ok(new
                {
                    EvnovikVCRShiftId = z.Number == 0 ? (int?)null : z.Number, TerminalID = register.TerminalId,
                    z.OpenTime, z.CloseTime, ZReportIndex = z.Number, TotalSaleCount = z.SaleCount, TotalRefundCount = z.RefundCount,
                    z.FirstReceiptSeq, z.LastReceiptSeq, TotalCash = Totals(z.SaleCash, z.RefundCash),
                    TotalCard = Totals(z.SaleCard, z.RefundCard), TotalVAT = Totals(z.SaleVat, z.RefundVat)
                });
            });
            foreach (var kind in new[] { "sale", "refund" })
            {
                group.MapPost("/api/" + kind, async (HttpContext context) =>
                {
                    var body = await Store.ReadBody(context.Request);
                    var cash = FiscalRegister.Sum(body?["Payments"], p => FiscalRegister.Num(p["Type"]) == 1 ? FiscalRegister.Num(p["Amount"]) : 0);
                    var card = FiscalRegister.Sum(body?["Payments"], p => FiscalRegister.Num(p["Type"]) == 1 ? 0 : FiscalRegister.Num(p["Amount"]));
                    var vat = FiscalRegister.Sum(body?["Items"], i => FiscalRegister.Vat(FiscalRegister.Num(i["Amount"]) - FiscalRegister.Num(i["Discount"]), FiscalRegister.Num(i["VatValue"])));
                    var register = device(context);
                    var receipt = register.Add(context.Request, kind, cash, card, vat, body, out var error);
                    if (receipt == null) return Fail(error);
                    return Ok(new
                    {
                        Id = receipt.Seq.ToString(), Amount = receipt.Total, QRCodeURL = receipt.QrCodeUrl, TerminalID = register.TerminalId,
                        ReceiptSeq = receipt.Seq.ToString(), receipt.DateTime, receipt.FiscalSign
                    });
                });
            }
        });
    }
}
