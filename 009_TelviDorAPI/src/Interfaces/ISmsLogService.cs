/*
 * Declares async reading of SMS logs, either per order id or as a paged set filtered by a concrete
 * Dictionary of query strings.
 */
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface ISmsLogService
    {
        Task<IEnumerable<SmsOrderLogDto>> GetSmsLogsByOrderId(int orderId);
        Task<PaginationObjectSmsLog<SendedSmsLogDto>> GetSmsLog(Dictionary<string, string> queries);
    }
}
