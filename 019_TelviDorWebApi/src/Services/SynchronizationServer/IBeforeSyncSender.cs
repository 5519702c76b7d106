/*
 * Declares two parameterless async sends: one for tables with halls, and one for sync service
 * items.
 */
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.SynchronizationServer
{
    public interface IBeforeSyncSender
    {
        Task SendTablesAndHalls();
        Task SendSyncServiceItems();
    }
}
