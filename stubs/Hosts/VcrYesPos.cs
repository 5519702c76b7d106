// Stand-in for the YesPos fiscal register (prefix /vcr/yespos, or /vcr/yespos/{device}): every call is a POST to the base
// with {method, params}: Api.GetZReportCount, Api.OpenZReport, Api.CloseZReport, Api.ZReportInfo, SaleReceipt, RefundReceipt.
// Answers {Code, Message, Data}, Message "OK" on success (the count as {Result: {Count}}); a receipt's totals come from
// params.ReceivedCash/ReceivedCard and the items' VAT.
using System.Text.Json.Nodes;

namespace TelviDor.Stubs;

public static class VcrYesPos
{
    private static IResult Answer(string error, JsonNode data = null) =>
        Results.Json(new JsonObject { ["Code"] = error == null ? 0 : 1, ["Message"] = error ?? "OK", ["Data"] = error == null ? data : null });

    public static void MapVcrYesPos(this WebApplication app)
    {
        FiscalRegister.MapDevices(app, "/vcr/yespos", "yespos", (group, device) => group.MapPost("/", async (HttpContext context) =>
        {
            var body = await Store.ReadBody(context.Request);
            var register = device(context);
            var param = body?["params"];
            switch ((string)body?["method"])
            {
                case "Api.GetZReportCount":
                    return Results.Json(new JsonObject { ["Result"] = new JsonObject { ["Count"] = register.ZReports.Count } });
                case "Api.OpenZReport":
                    return Answer(null, register.Open().Number.ToString());
                case "Api.CloseZReport":
                    return register.Close() is { } closeError ? Answer(closeError) : Answer(null, new JsonObject());
                case "Api.ZReportInfo":
                    var number = (int)FiscalRegister.Num(param?["Number"]);
                    return register.Find(number) is { } z ? Answer(null, register.Info(z)) : Answer($"Z-report {number} not found");
                case "SaleReceipt":
                case "RefundReceipt":
                    var kind = (string)body["method"] == "SaleReceipt" ? "sale" : "refund";
                    var vat = FiscalRegister.Sum(param?["Items"], i => FiscalRegister.Num(i["VAT"]));
                    var receipt = register.Add(context.Request, kind, FiscalRegister.Num(param?["ReceivedCash"]), FiscalRegister.Num(param?["ReceivedCard"]), vat, body, out var error);
                    if (receipt == null) return Answer(error);
                    return Answer(null, new JsonObject
                    {
                        ["QRCodeURL"] = receipt.QrCodeUrl, ["TerminalID"] = register.TerminalId, ["ReceiptSeq"] = receipt.Seq.ToString(),
                        ["DateTime"] = receipt.DateTime, ["FiscalSign"] = receipt.FiscalSign
                    });
                default:
                    return Answer($"Unknown method {body?["method"]}");
            }
        }));
    }
}
