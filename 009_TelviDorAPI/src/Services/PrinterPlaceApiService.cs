/*
 * Binds the generic item service to PrinterPlace, passing the client to its base and adding no
 * members.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;

namespace TelviDor.API.Services
{
    public class PrinterPlaceApiService : GenericItemApiService<PrinterPlace>, IPrinterPlaceApiService
    {
        public PrinterPlaceApiService(TelviDorHttpClient httpClient) : base(httpClient)
        {
        }
    }
}
