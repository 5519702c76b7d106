/*
 * Contract for sending one kitchen ticket model to its printers.
 */
using Telvidor.Printing.Models;

namespace Telvidor.Printing.Services
{
    public interface IKitchenPrintService
    {
        void Print(KitchenPrintModel model);
    }
}
