/*
 * Declares async terminal management: listing, registration or update from TerminalInfoDto, and
 * several update-package queries returning ClientPatchLoadedInfo inside a Result. Terminals report
 * update progress through ReportUpdateStage.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface ITerminalApiService
    {
        Task<Result> UpdateTerminal(Terminal terminal);
        Task<List<GetTerminalDto>> GetTerminals();
        Task<GetTerminalContainerDto> GetTerminalContainer();
        Task<Result> RegisterOrUpdateTerminal(TerminalInfoDto terminalInfoDto);
        Task<Result<ClientPatchLoadedInfo>> GetZipUpdate();
        Task<Result> ReportUpdateStage(TerminalUpdateStageRequest terminalUpdateStageRequest);
        Task<Result<ClientPatchLoadedInfo>> CheckKdsUpdate();
        /// <summary>
        /// The only update query that takes an input, the caller's current version string.
        /// </summary>
        Task<Result<ClientPatchLoadedInfo>> GetRequiredUpdaterInfoAsync(string currentVersion);
        Task<Result> StartBatchUpdating();
    }
}
