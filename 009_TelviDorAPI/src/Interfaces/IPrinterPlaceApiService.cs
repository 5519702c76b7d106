/*
 * Declares the item API service for PrinterPlace entities, with no members of its own.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.API.Interfaces
{
    public interface IPrinterPlaceApiService : IItemApiService<PrinterPlace>
    {
    }
}
