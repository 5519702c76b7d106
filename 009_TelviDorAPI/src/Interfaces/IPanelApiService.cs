/*
 * Declares two lookups wrapped in Result: a build Patch selected by type and key strings, and
 * legal information selected by an organization code.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using System.Net.Http;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IPanelApiService
    {
        Task<Result<Patch>> GetCurrentApplicationBuildVersion(string type, string key);
        Task<Result<OrganizationLegalInfo>> GetOrganizationLeganInfo(string orgCode);
    }
}
