namespace TelviDor.VCR.Models
{
    /// <summary>
    /// Defines the model object that returns from the API after successfull zreporting has been executed.
    /// </summary>
    public interface IZReportInfo
    {
        /// <summary>
        /// Gets/Sets the value that specifies the issuer application version.
        /// </summary>
        string AppletVersion { get; set; }

        /// <summary>
        /// Gets/sets the value that specifies the count of refund issued by the terminal.
        /// </summary>
        int TotalRefundCount { get; set; }

        /// <summary>
        /// Gets/sets the value that specifies the count of refunds issued by the terminal.
        /// </summary>
        int Count { get; set; }

        /// <summary>
        /// Gets/Sets the value that specifies total sale allocated tax of the terminal.
        /// </summary>
        decimal TotalSaleVAT { get; set; }

        /// <summary>
        /// Gets/sets the value that specifies the total amount of sale to the card.
        /// </summary>
        decimal TotalSaleCard { get; set; }

        /// <summary>
        /// Gets/sets the value that specifies the total refund amount to the card.
        /// </summary>
        decimal TotalRefundCard { get; set; }

        /// <summary>
        /// Gets/Sets the value that specifies the refunded amount of tax.
        /// </summary>
        decimal TotalRefundVAT { get; set; }

        /// <summary>
        /// Gets/Sets the value that specifies the first sequence of the receipt of the shift.
        /// </summary>
        string FirstReceiptSeq { get; set; }

        /// <summary>
        /// Gets/Sets the value that specifies the last sequence of the receipt of the shift.
        /// </summary>
        string LastReceiptSeq { get; set; }

        /// <summary>
        /// Gets/Sets the value that specifies the unique id assigned to the issuer terminal.
        /// </summary>
        string TerminalID { get; set; }

        /// <summary>
        /// Gets/sets the value that specifies the refund amount to the cash.
        /// </summary>
        decimal TotalRefundCash { get; set; }

        /// <summary>
        /// Gets/sets the value that specifies the sale amount to the cash.
        /// </summary>
        decimal TotalSaleCash { get; set; }

        /// <summary>
        /// Gets/Sets the value that specifies the time when the the zreport has been opened.
        /// </summary>
        string OpenTime { get; set; }

        /// <summary>
        /// Gets/sets the valure that specifies the time of the closing of the zreport.
        /// </summary>
        string CloseTime { get; set; }

        /// <summary>
        /// Gets/sets the value that specifies the number of teh zreport for the device.
        /// </summary>
        int Number { get; set; }

        /// <summary>
        /// Gets/sets the value that specifies the count of sales made with the device.
        /// </summary>
        int TotalSaleCount { get; set; }

        /// <summary>
        /// Gets the value that indicates whether the shift of this report is open. The interface
        /// shows no setter, so implementations derive it rather than accept it from callers.
        /// Nothing shown here ties it to OpenTime, CloseTime or IsClosed.
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// Gets the value that indicates whether the shift of this report is closed. It is declared
        /// separately from IsOpen, so callers should read whichever flag they need rather than
        /// assume one is always the negation of the other.
        /// </summary>
        bool IsClosed { get; }
    }
}
