/*
 * Holds a receipt's identifying fields as plain strings and formats them into one line of
 * Name=value pairs.
 */
namespace TelviDor.VCR.Models
{
    public class ReceiptInfo
    {
        public string Id { get; set; }

        public string Amount { get; set; }

        public string TerminalID { get; set; }

        public string ReceiptNo { get; set; }

        public string DateTime { get; set; }

        public string FiscalSign { get; set; }

        public override string ToString()
        {
            // Fields appear in declaration order, and a null property prints as nothing after its
            // equals sign.
            return $"Id={Id}" +
                   $"-Amount={Amount}" +
                   $"-TerminalID={TerminalID}" +
                   $"-ReceiptNo={ReceiptNo}" +
                   $"DateTime={DateTime}" +
                   $"-FiscalSign={FiscalSign}";
        }
    }
}
