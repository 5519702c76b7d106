/*
 * Declares one call that uploads the current printer set and reports success through a
 * ResponseResult.
 */
using System.Threading.Tasks;
using TelviDor.Synchronization.Api.Contracts.Models;

namespace TelviDor.Synchronization.Api.Contracts
{
    public interface ISynchronizationPrinterApiService
    {
        Task<ResponseResult> UploadCurrentPrinters(SynchronizationPrinterRequest synchronizationPrinterRequest);
    }
}
