/*
 * Declares an upload of Mxik codes, which reports its outcome through a Result, and a read of the
 * MxikPrefix list.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IMxikPrefixApiService
    {
        Task<Result> UploadMxiks();

        Task<IEnumerable<MxikPrefix>> GetMxikPrefix();
    }
}
