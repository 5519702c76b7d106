/*
 * Implements the cheque printing interface on PrintChequeBase, taking a ChequePrintModel for each
 * print call.
 */
using TelviDor.WPF.PrinterView;
using System.Drawing.Printing;
using System.Windows;
using Size = System.Windows.Size;

namespace TelviDor.WPF.Services
{
    public class PrintRegosCheque : PrintChequeBase, IPrintCheque
    {
        public void PrintTicket(ChequePrintModel cart)
        {
            
        }
    }
}
