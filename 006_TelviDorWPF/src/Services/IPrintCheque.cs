/*
 * Declares printing of a single cheque described by a ChequePrintModel.
 */
using TelviDor.WPF.PrinterView;

namespace TelviDor.WPF.Services
{
    public interface IPrintCheque
    {
        void PrintTicket(ChequePrintModel cart);
    }
}
