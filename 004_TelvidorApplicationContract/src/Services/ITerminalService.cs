/*
 * Declares terminal management keyed by terminal token or connection id. It covers lookup and
 * lookup-or-create by token, registration from TerminalInfoDto, active and inactive toggling by
 * connection, entity updates, and a stage change that returns a Result.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface ITerminalService
    {   
        Task<IEnumerable<string>> GetCurrentKDSUsedTerminalsToken();
        Task<List<GetTerminalDto>> GetTerminals();
        Task<Terminal> GetOrCreateTerminal(string terminalToken);
        Task<Terminal> GetTerminal(string terminalToken);
        Task SetActive(string connectionId);
        Task SetInactive(string connectionId);
        Task Update(Terminal terminal);
        Task RegisterOrUpdate(TerminalInfoDto terminalInfoDto);
        /// <summary>
        /// The terminal token is passed beside the request rather than inside it.
        /// </summary>
        Task<Result> UpdateStage(TerminalUpdateStageRequest terminalUpdateStageRequest, string terminalToken);
    }
}
