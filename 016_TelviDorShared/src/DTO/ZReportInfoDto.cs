/*
 * Summary of a fiscal Z report: sale and refund counts, sale and refund totals split by cash, card
 * and VAT, the first and last receipt sequence, terminal id, report number, and open and close
 * times. The times and sequences are strings and are not parsed here.
 */
namespace TelviDor.Shared.DTO;

public class ZReportInfoDto
{
    public string AppletVersion { get; set; }
    public int TotalRefundCount { get; set; }
    public int Count { get; set; }
    public decimal TotalSaleVAT { get; set; }
    public decimal TotalSaleCard { get; set; }
    public decimal TotalRefundCard { get; set; }
    public decimal TotalRefundVAT { get; set; }
    public string FirstReceiptSeq { get; set; }
    public string LastReceiptSeq { get; set; }
    public string TerminalID { get; set; }
    public decimal TotalRefundCash { get; set; }
    public decimal TotalSaleCash { get; set; }
    public string OpenTime { get; set; }
    public string CloseTime { get; set; }
    public int Number { get; set; }
    public int TotalSaleCount { get; set; }
}
