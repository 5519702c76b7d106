/*
 * Contract for sending a batch of stop-list changes, which returns a bool for the batch.
 */
using Telvidor.Application.Contract.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
    public interface IStopListSyncService
    {
        Task<bool> SendChangesAsync(IEnumerable<StopListChange> changes);
    }
}
