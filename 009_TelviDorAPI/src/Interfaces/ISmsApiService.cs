/*
 * Declares async reading and updating of SMS configuration and templates; each update, including a
 * template update by id, reports a Result.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface ISmsApiService
    {
        Task<IEnumerable<SmsTemplateDto>> GetSmsTemplates();
        Task<SmsConfigDto> GetSmsConfig();
        Task<Result> UpdateSmsConfig(SmsConfigDto config);
        Task<Result> UpdateSmsTemplate(int id , UpdateTemplateDto dto);
    }
}
