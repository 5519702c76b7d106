/*
 * Prints a KitchenPrintModel synchronously.
 */
using TelviDor.WebApi.Models;

namespace TelviDor.WebApi.Services
{
    public interface IKitchenPrintService
    {
        void Print(KitchenPrintModel model);
    }
}
