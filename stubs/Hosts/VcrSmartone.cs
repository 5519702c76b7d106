// Stand-in for the Smartone fiscal register. Its client fixes http://{host}:8008 and absolute paths, so it answers at
// the root of port 8008 only: POST /sale, /refund, /open_shift, /close_shift, /check_shift, /withdraw with the form body
// data=base64(json)&sign=... (the sign is not checked). Answers {status, code, message, ...}; code 6: the shift is closed,
// 26: the shift has no receipts, 27: the cash must be withdrawn before closing. A receipt's cash is payments.cashAmount,
// its card the sum of extraPayments, its VAT taken out of each item at its itemTaxes' taxPrc (percent × 100).
using System.Text;
using System.Text.Json.Nodes;

namespace TelviDor.Stubs;

public static class VcrSmartone
{
    private static IResult Answer(JsonObject fields)
    {
        fields["status"] = "success";
        fields["code"] = 0;
        return Results.Json(fields);
    }

    private static IResult Fail(int code, string message) =>
        Results.Json(new JsonObject { ["status"] = "error", ["code"] = code, ["message"] = message });

    private static async Task<JsonNode> ReadData(HttpRequest request)
    {
        var form = await new StreamReader(request.Body).ReadToEndAsync();
        var data = form.Split('&').FirstOrDefault(p => p.StartsWith("data="))?[5..];
        return data == null ? null : JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(Uri.UnescapeDataString(data))));
    }

    public static void MapVcrSmartone(this WebApplication app)
    {
        FiscalRegister.MapDevices(app, "", "smartone", (group, device) =>
        {
            group.MapPost("/open_shift", (HttpContext context) =>
            {
                var z = device(context).Open();
                return Answer(new JsonObject { ["shiftID"] = z.Number, ["fiscalShiftID"] = z.Number });
            });
            group.MapPost("/close_shift", (HttpContext context) =>
            {
                var register = device(context);
                var number = register.Current?.Number;
                var error = register.Close(z => z.SaleCash - z.RefundCash - z.Withdrawn > 0 ? "withdraw the cash before closing the shift" : null);
                if (error == null) return Answer(new JsonObject { ["fiscalShiftID"] = number.ToString() });
                return Fail(error == FiscalRegister.NotOpen ? 6 : error == FiscalRegister.Empty ? 26 : 27, error);
            });
            group.MapPost("/check_shift", (HttpContext context) =>
            {
                var register = device(context);
                return Answer(new JsonObject
                {
                    ["shiftId"] = register.Find(0)?.Number ?? 0, ["isShiftOpen"] = register.Current != null ? "true" : "false"
                });
            });
            foreach (var kind in new[] { "sale", "refund", "withdraw" })
            {
                group.MapPost("/" + kind, async (HttpContext context) =>
                {
                    var body = await ReadData(context.Request);
                    var register = device(context);
                    var cash = FiscalRegister.Num(kind == "withdraw" ? body?["amount"] : body?["payments"]?["cashAmount"]);
                    var card = FiscalRegister.Sum(body?["extraPayments"], p => FiscalRegister.Num(p["amount"]));
                    var vat = FiscalRegister.Sum(body?["items"], i => FiscalRegister.Vat(FiscalRegister.Num(i["itemAmount"]) - FiscalRegister.Num(i["discount"]), FiscalRegister.Sum(i["itemTaxes"], t => FiscalRegister.Num(t["taxPrc"]))));
                    var receipt = register.Add(context.Request, kind, cash, kind == "withdraw" ? 0 : card, vat, body, out var error);
                    if (receipt == null) return Fail(6, error);
                    if (kind == "withdraw") return Answer(new JsonObject { ["documentID"] = receipt.Seq, ["fiscalID"] = receipt.FiscalSign });
                    return Answer(new JsonObject
                    {
                        ["documentID"] = receipt.Seq, ["fiscalID"] = receipt.FiscalSign, ["fiscalNum"] = receipt.Seq.ToString(),
                        ["checkNum"] = receipt.Seq.ToString(), ["docTime"] = receipt.DateTime, ["fiscalUrl"] = receipt.QrCodeUrl,
                        ["shiftOrdersCnt"] = register.Receipts.Count(r => r.ZReport == receipt.ZReport && r.Kind != "withdraw")
                    });
                });
            }
        }, "*:8008");
    }
}
