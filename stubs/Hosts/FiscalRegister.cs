// Memory of the stand-in fiscal registers (the files Vcr*.cs): per device its Z-reports and receipts, numbered in order
// and summed from what the program sends. A receipt needs an open Z-report; closing needs at least one receipt in it.
// Every register answers a GET on its base path with its whole memory and GET {base}/receipt/{seq} with one receipt
// (the receipts' QR link points there).
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace TelviDor.Stubs;

public class ZReport
{
    public int Number { get; set; }
    public string OpenTime { get; set; }
    public string CloseTime { get; set; }
    public int SaleCount { get; set; }
    public int RefundCount { get; set; }
    public long SaleCash { get; set; }
    public long SaleCard { get; set; }
    public long SaleVat { get; set; }
    public long RefundCash { get; set; }
    public long RefundCard { get; set; }
    public long RefundVat { get; set; }
    public long Withdrawn { get; set; }
    public long FirstReceiptSeq { get; set; }
    public long LastReceiptSeq { get; set; }
}

public class Receipt
{
    public long Seq { get; set; }
    public string Kind { get; set; }
    public int ZReport { get; set; }
    public long Cash { get; set; }
    public long Card { get; set; }
    public long Vat { get; set; }
    public long Total => Cash + Card;
    public string DateTime { get; set; }
    public string FiscalSign { get; set; }
    public string QrCodeUrl { get; set; }
    public JsonNode Request { get; set; }
}

public class FiscalRegister
{
    public const string NotOpen = "Z-report is not open";
    public const string Empty = "Z-report has no receipts";
    private static readonly ConcurrentDictionary<string, FiscalRegister> Devices = new();

    public string TerminalId { get; init; }
    public string BasePath { get; init; }
    public List<ZReport> ZReports { get; } = new();
    public List<Receipt> Receipts { get; } = new();
    public ZReport Current => ZReports.LastOrDefault() is { CloseTime: null } z ? z : null;
    public ZReport Find(int number) => number == 0 ? ZReports.LastOrDefault() : ZReports.FirstOrDefault(z => z.Number == number);
    public Receipt FindReceipt(long seq) => Receipts.FirstOrDefault(r => r.Seq == seq);
    private static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

    public ZReport Open()
    {
        lock (this)
        {
            if (Current == null) ZReports.Add(new ZReport { Number = ZReports.Count + 1, OpenTime = Now() });
            return Current;
        }
    }

    // Gives the error text, or null when the Z-report was closed.
    public string Close(Func<ZReport, string> check = null)
    {
        lock (this)
        {
            var z = Current;
            var error = z == null ? NotOpen : z.SaleCount + z.RefundCount == 0 ? Empty : check?.Invoke(z);
            if (error == null) z.CloseTime = Now();
            return error;
        }
    }

    // kind: sale, refund or withdraw. Null with the error text when no Z-report is open (unless open is set).
    public Receipt Add(HttpRequest request, string kind, long cash, long card, long vat, JsonNode body, out string error, bool open = false)
    {
        lock (this)
        {
            var z = open ? Open() : Current;
            error = z == null ? NotOpen : null;
            if (z == null) return null;
            var receipt = new Receipt { Seq = Receipts.Count + 1, Kind = kind, ZReport = z.Number, Cash = cash, Card = card, Vat = vat, DateTime = Now(), Request = body };
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes($"{TerminalId}|{receipt.Seq}|{kind}|{receipt.Total}|{receipt.DateTime}"));
            receipt.FiscalSign = (BitConverter.ToUInt64(hash) % 1_000_000_000_000UL).ToString("D12");
            receipt.QrCodeUrl = $"{request.Scheme}://{request.Host}{BasePath}/receipt/{receipt.Seq}";
            Receipts.Add(receipt);
            if (z.FirstReceiptSeq == 0) z.FirstReceiptSeq = receipt.Seq;
            z.LastReceiptSeq = receipt.Seq;
            if (kind == "sale") { z.SaleCount++; z.SaleCash += cash; z.SaleCard += card; z.SaleVat += vat; }
            else if (kind == "refund") { z.RefundCount++; z.RefundCash += cash; z.RefundCard += card; z.RefundVat += vat; }
            else z.Withdrawn += cash;
            return receipt;
        }
    }

    // The Z-report in the shape the EPOS and YesPos clients read (IZReportInfo).
    public JsonObject Info(ZReport z) => new()
    {
        ["Number"] = z.Number, ["TerminalID"] = TerminalId, ["OpenTime"] = z.OpenTime, ["CloseTime"] = z.CloseTime,
        ["Count"] = z.SaleCount + z.RefundCount, ["TotalSaleCount"] = z.SaleCount, ["TotalRefundCount"] = z.RefundCount,
        ["TotalSaleCash"] = z.SaleCash, ["TotalSaleCard"] = z.SaleCard, ["TotalSaleVAT"] = z.SaleVat,
        ["TotalRefundCash"] = z.RefundCash, ["TotalRefundCard"] = z.RefundCard, ["TotalRefundVAT"] = z.RefundVat,
        ["FirstReceiptSeq"] = z.FirstReceiptSeq.ToString(), ["LastReceiptSeq"] = z.LastReceiptSeq.ToString()
    };

    public static long Num(JsonNode node) =>
        node is JsonValue value ? value.TryGetValue(out long l) ? l : value.TryGetValue(out decimal d) ? (long)d : 0 : 0;

    // The VAT in a net amount at a rate sent as percent × 100 (1200 = 12 %; -1 or 0: none).
    public static long Vat(long net, long rate) => rate <= 0 ? 0 : (long)Math.Round(net * rate / (10000m + rate), MidpointRounding.AwayFromZero);

    public static long Sum(JsonNode array, Func<JsonNode, long> select) => array is JsonArray items ? items.Sum(i => i == null ? 0 : select(i)) : 0;

    // Maps a register under prefix and (unless it is the root) under prefix/{device}, one device per path;
    // map gets the group and a way to find the called device.
    public static void MapDevices(WebApplication app, string prefix, string name, Action<RouteGroupBuilder, Func<HttpContext, FiscalRegister>> map, string host = null)
    {
        foreach (var path in prefix == "" ? new[] { prefix } : new[] { prefix, prefix + "/{device}" })
        {
            var group = app.MapGroup(path);
            if (host != null) group.RequireHost(host);
            FiscalRegister Of(HttpContext context)
            {
                var device = context.GetRouteValue("device") as string;
                var basePath = device == null ? prefix : $"{prefix}/{device}";
                return Devices.GetOrAdd(basePath, _ => new FiscalRegister
                {
                    BasePath = basePath, TerminalId = $"STUB-{name}{(device == null ? "" : "-" + device)}".ToUpperInvariant()
                });
            }
            map(group, Of);
            group.MapGet("/", (HttpContext context) => Results.Json(Of(context)));
            group.MapGet("/receipt/{seq:long}", (HttpContext context, long seq) =>
                Of(context).FindReceipt(seq) is { } receipt ? Results.Json(receipt) : Results.NotFound());
        }
    }
}
