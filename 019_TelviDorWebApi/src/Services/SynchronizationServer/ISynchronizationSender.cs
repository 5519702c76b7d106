/*
 * Declares an async send of all stored data that returns a Result, plus a settable error flag.
 */
using System.Threading.Tasks;
using TelviDor.Shared.Responses;

namespace TelviDor.WebApi.Services.SynchronizationServer
{
    public interface ISynchronizationSender
    {
        bool LastError403 { get; set; }
        Task<Result> SendAllStoredData();
    }
}
