// Stand-in for the EPOS fiscal register (prefix /vcr/epos, or /vcr/epos/{device}): every call is a POST to the base,
// its body's "method" (checkStatus, openZreport, closeZreport, getZReportCount, getZreportInfo, getZReportInfoByNumber,
// sale, refund) or "action" (getReceiptInfoByNumber) picks what to do. Answers {error, message, ...}; a sale's totals come
// from params.receivedCash/receivedCard and the items' vat.
using System.Text.Json.Nodes;

namespace TelviDor.Stubs;

public static class VcrEpos
{
    private static IResult Answer(string error, JsonNode message = null) =>
        Results.Json(new JsonObject { ["error"] = error != null, ["message"] = error ?? message });

    public static void MapVcrEpos(this WebApplication app)
    {
        FiscalRegister.MapDevices(app, "/vcr/epos", "epos", (group, device) => group.MapPost("/", async (HttpContext context) =>
        {
            var body = await Store.ReadBody(context.Request);
            var register = device(context);
            var method = (string)body?["method"] ?? (string)body?["action"];
            switch (method)
            {
                case "checkStatus":
                    return Answer(null);
                case "openZreport":
                    register.Open();
                    return Answer(null);
                case "closeZreport":
                    return Answer(register.Close());
                case "getZReportCount":
                    return Answer(null, new JsonObject { ["Count"] = register.ZReports.Count });
                case "getZreportInfo":
                case "getZReportInfoByNumber":
                    var number = method == "getZreportInfo" ? 0 : (int)FiscalRegister.Num(body["zReportId"]);
                    return register.Find(number) is { } z ? Answer(null, register.Info(z)) : Answer($"Z-report {number} not found");
                case "getReceiptInfoByNumber":
                    var found = long.TryParse((string)body["receiptnumber"], out var seq) ? register.FindReceipt(seq) : null;
                    if (found == null) return Answer($"Receipt {body["receiptnumber"]} not found");
                    return Answer(null, new JsonObject
                    {
                        ["terminalId"] = register.TerminalId, ["receiptSeq"] = found.Seq.ToString(), ["fiscalSign"] = found.FiscalSign, ["dateTime"] = found.DateTime
                    });
                case "sale":
                case "refund":
                    var param = body["params"];
                    var vat = FiscalRegister.Sum(param?["items"], i => FiscalRegister.Num(i["vat"]));
                    var receipt = register.Add(context.Request, method, FiscalRegister.Num(param?["receivedCash"]), FiscalRegister.Num(param?["receivedCard"]), vat, body, out var error);
                    if (receipt == null) return Answer(error);
                    return Results.Json(new JsonObject
                    {
                        ["error"] = false, ["message"] = null, ["payCheck"] = receipt.Seq.ToString(), ["dateTime"] = receipt.DateTime,
                        ["info"] = new JsonObject
                        {
                            ["terminalId"] = register.TerminalId, ["receiptSeq"] = receipt.Seq.ToString(), ["fiscalSign"] = receipt.FiscalSign,
                            ["dateTime"] = receipt.DateTime, ["qrCodeURL"] = receipt.QrCodeUrl
                        }
                    });
                default:
                    return Answer($"Unknown method {method}");
            }
        }));
    }
}
