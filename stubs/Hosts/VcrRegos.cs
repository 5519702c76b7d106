// Stand-in for the Regos / "Cube" fiscal register (prefix /vcr/regos, or /vcr/regos/{device}): JSON-RPC posts to the base,
// {id, method, auth, params}: Sys.GetInfo, Receipt.Sale, Receipt.Refund, Receipt.GetInfo, Receipt.duplicate.
// Answers {id, ok, jsonrpc, result}. A position's vat_value is its VAT rate × 100, as the Evnovik register's. This register keeps its Z-report itself: a receipt opens one when none is open.
using System.Text.Json.Nodes;

namespace TelviDor.Stubs;

public static class VcrRegos
{
    private static IResult Answer(JsonNode body, bool ok, JsonNode result) =>
        Results.Json(new JsonObject { ["id"] = (body?["id"] ?? 1).DeepClone(), ["ok"] = ok, ["jsonrpc"] = "2.0", ["result"] = result });

    public static void MapVcrRegos(this WebApplication app)
    {
        FiscalRegister.MapDevices(app, "/vcr/regos", "regos", (group, device) => group.MapPost("/", async (HttpContext context) =>
        {
            var body = await Store.ReadBody(context.Request);
            var register = device(context);
            var param = body?["params"];
            var method = (string)(body?["method"] ?? body?["Method"]);
            switch (method)
            {
                case "Sys.GetInfo":
                    return Answer(body, true, new JsonObject { ["TerminalID"] = register.TerminalId });
                case "Receipt.Sale":
                case "Receipt.Refund":
                    var cash = FiscalRegister.Sum(param?["payments"], p => FiscalRegister.Num(p["type"]) == 1 ? FiscalRegister.Num(p["value"]) : 0);
                    var card = FiscalRegister.Sum(param?["payments"], p => FiscalRegister.Num(p["type"]) == 1 ? 0 : FiscalRegister.Num(p["value"]));
                    var vat = FiscalRegister.Sum(param?["positions"], p => FiscalRegister.Vat(FiscalRegister.Num(p["amount"]) - FiscalRegister.Num(p["discount"]), FiscalRegister.Num(p["vat_value"])));
                    var receipt = register.Add(context.Request, method == "Receipt.Sale" ? "sale" : "refund", cash, card, vat, body, out _, open: true);
                    return Answer(body, true, new JsonObject
                    {
                        ["id"] = receipt.Seq.ToString(), ["QRCodeURL"] = receipt.QrCodeUrl, ["TerminalID"] = register.TerminalId,
                        ["ReceiptNo"] = receipt.Seq.ToString(), ["FiscalSign"] = receipt.FiscalSign, ["DateTime"] = receipt.DateTime
                    });
                case "Receipt.GetInfo":
                    var id = (string)param?["Id"];
                    var found = long.TryParse(string.IsNullOrEmpty(id) ? (string)param?["ReceiptNo"] : id, out var seq) ? register.FindReceipt(seq) : null;
                    if (found == null) return Answer(body, false, new JsonObject { ["error"] = "not found", ["description"] = $"Receipt {id} not found" });
                    return Answer(body, true, new JsonObject
                    {
                        ["Id"] = found.Seq.ToString(), ["Amount"] = found.Total.ToString(), ["TerminalID"] = register.TerminalId,
                        ["ReceiptNo"] = found.Seq.ToString(), ["DateTime"] = found.DateTime, ["FiscalSign"] = found.FiscalSign
                    });
                case "Receipt.duplicate":
                    var copy = (string)param?["id"];
                    var exists = long.TryParse(copy, out var copySeq) && register.FindReceipt(copySeq) != null;
                    return Results.Json(new JsonObject
                    {
                        ["id"] = copy, ["error"] = exists ? null : "not found", ["description"] = exists ? null : $"Receipt {copy} not found"
                    });
                default:
                    return Answer(body, false, new JsonObject { ["error"] = "unknown method", ["description"] = method });
            }
        }));
    }
}
