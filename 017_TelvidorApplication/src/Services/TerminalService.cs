/*
 * Keeps the database records of client terminals, which are found by token or by connection id.
 * When registration or lookup finds no matching token, it adds a new terminal with a random
 * four-character short name. Connection events switch the active state on and off by connection
 * id. Admin edits copy settings onto the stored terminal and clear the KDS outbox cache when the
 * KDS flag changes. Most writes set NeedSync to true and save through the injected context, but
 * SetActive runs a raw SQL UPDATE instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Services;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public class TerminalService : ITerminalService
    {
        private readonly TelviDorDbContext _dbContext;
        /// <summary>
        /// Used only to invalidate its cache when a terminal's KDS flag changes.
        /// </summary>
        private readonly IKDSOutboxService _kDSOutboxService;

        public TerminalService(TelviDorDbContext dbContext, IKDSOutboxService kDSOutboxService)
        {
            _dbContext = dbContext;
            _kDSOutboxService = kDSOutboxService;
        }

        public async Task RegisterOrUpdate(TerminalInfoDto terminalInfoDto)
        {
            // A new terminal is only added to the context by CreateDefault, so the single save at
            // the end persists it together with the device fields.
            var terminal = await _dbContext.Terminals.FirstOrDefaultAsync(x => x.Token == terminalInfoDto.Token);
            if(terminal == null)
                terminal = await CreateDefault(terminalInfoDto.Token);

            // DetectOSFamily calls Contains on OSName, so a null OSName throws here before
            // anything is saved.
            terminal.OSFamily = DetectOSFamily(terminalInfoDto.OSName);
            terminal.OSName = terminalInfoDto.OSName;
            terminal.LastIpAddress = terminalInfoDto.IPAddress;
            terminal.DeviceName = terminalInfoDto.DeviceName;
            // Only Windows counts as desktop; Android, iOS and Unknown all become Mobile.
            terminal.DeviceType = terminal.OSFamily == OSFamily.Windows ?
                TerminalDeviceType.Desktop : TerminalDeviceType.Mobile;
            terminal.NeedSync = true;
            
            await _dbContext.SaveChangesAsync();
        }
        public async Task<Terminal> GetOrCreateTerminal(string terminalToken)
        {
            var terminal = await _dbContext.Terminals.FirstOrDefaultAsync(x => x.Token == terminalToken);

            if (terminal == null)
                terminal = await CreateDefault(terminalToken);


            // Persists a newly created terminal; for an existing one nothing has changed, so the
            // save writes nothing.
            await _dbContext.SaveChangesAsync();

            return terminal;
        }
        public async Task SetActive(string connectionId)
        {
            DateTime dateTime = DateTime.Now;
            // The interpolated values are sent as parameters. NeedSync turns on only when the
            // stored LastActiveAt is at least 6 hours before now: last active at 08:00 and now
            // 14:30 gives 6.5 and sets it. A NULL LastActiveAt makes the comparison NULL, so
            // NeedSync keeps its value. The update bypasses the change tracker, so Terminal
            // entities already loaded in this context keep their old values.
            await _dbContext.Database.ExecuteSqlInterpolatedAsync($@"
					UPDATE ""Terminals""
					SET
						""IsActive"" = true,
						""LastActiveAt"" = {dateTime},
						""NeedSync"" = CASE
							WHEN EXTRACT(EPOCH FROM ({dateTime}::timestamp - ""LastActiveAt"")) / 3600 >= 6 THEN true
							ELSE ""NeedSync""
						END
					WHERE ""ConnectionId"" = {connectionId}
					");
        }

        /// <summary>
        /// Nothing is saved here; the caller must call SaveChangesAsync to persist the terminal.
        /// </summary>
        private async Task<Terminal> CreateDefault(string token)
        {
            var shortName = await GenerateUniqueCode();
            var terminal = new Terminal
            {
                Token = token,
                DisplayShortName = shortName,
                NeedSync = true
            };

            _dbContext.Add(terminal);
            
            return terminal;
        }

        private async Task<string> GenerateUniqueCode()
        {
            string guid;
            do
            {
                // Four uppercase hex digits from a GUID allow 65,536 codes; the loop retries until
                // the database holds no terminal with that code. Terminals added but not yet saved
                // are not checked.
                guid = Guid.NewGuid().ToString().Substring(0, 4).ToUpper();
            } while (await _dbContext.Terminals.AnyAsync(x => x.DisplayShortName == guid));

            return guid;
        }


        /// <summary>
        /// IsActive is derived from a non-blank ConnectionId rather than read from the stored
        /// column.
        /// </summary>
        public async Task<List<GetTerminalDto>> GetTerminals()
        {
            return await _dbContext.Terminals.OrderBy(x => x.DisplayShortName)
                .Select(t => new GetTerminalDto
                {
                    AcceptAwaitingTableOrderNotification = t.AcceptAwaitingTableOrderNotification,
                    AcceptDeliveryAggregatorNotification = t.AcceptDeliveryAggregatorNotification,
                    AcceptPreOrderNotification = t.AcceptPreOrderNotification,
                    AcceptQuavonoPaymentNotification = t.AcceptQuavonoPaymentNotification,
                    Balance = t.Balance,
                    ConnectionId = t.ConnectionId,
                    DeviceName = t.DeviceName,
                    DisplayShortName = t.DisplayShortName,
                    Id = t.Id,
                    IsActive = !string.IsNullOrWhiteSpace(t.ConnectionId),
                    LastActiveAt = t.LastActiveAt,
                    LastIpAddress = t.LastIpAddress,
                    LastLoginWorkerName = t.LastLoginWorkerId.HasValue ? t.LastLoginWorker.Name : null,
                    Title = t.Title,
                    Token = t.Token,
                    OSFamily = t.OSFamily,
                    OSName = t.OSName,
                    LastLoginAt = t.LastLoginAt,
                    UpdateStage = t.UpdateStage,
                    Version = t.AppVersion,
                    UsingKDS = t.IsKDS,
                    DeviceType = t.DeviceType,
                }).ToListAsync();
        }

        public async Task<Terminal> GetTerminalByConnectionId(string id)
        {
            return await _dbContext.Terminals.FirstOrDefaultAsync(x => x.ConnectionId == id);
        }

        public async Task SetInactive(string connectionId)
        {
            var terminal = await _dbContext.Terminals.FirstOrDefaultAsync(x => x.ConnectionId == connectionId);
            // An unknown connection id is silently ignored.
            if (terminal is not null)
            {
                terminal.ConnectionId = null;
                terminal.IsActive = false;
                terminal.NeedSync = true;
                await _dbContext.SaveChangesAsync();
            }
        }
        public async Task Update(Terminal terminal)
        {
            // The Id must exist; otherwise FindAsync yields null and reading IsKDS throws.
            var currentTerminal = await _dbContext.Terminals.FindAsync(terminal.Id);
            // The old flag is captured before being overwritten, so that a change can be detected
            // below.
            var isKDS = currentTerminal.IsKDS;
            currentTerminal.Title = terminal.Title;
            currentTerminal.AcceptPreOrderNotification = terminal.AcceptPreOrderNotification;
            currentTerminal.AcceptQuavonoPaymentNotification = terminal.AcceptQuavonoPaymentNotification;
            currentTerminal.AcceptDeliveryAggregatorNotification = terminal.AcceptDeliveryAggregatorNotification;
            currentTerminal.IsKDS = terminal.IsKDS;
            currentTerminal.NeedSync = true;
            if (isKDS != currentTerminal.IsKDS)
            {
                _kDSOutboxService.InvalidateCache();
            }
            await _dbContext.SaveChangesAsync();

        }

        /// <summary>
        /// Windows and Mac match case-sensitively anywhere in the name: "Microsoft Windows 10"
        /// gives Windows and "MacOS" gives iOS. Android and iOS must equal the whole name ignoring
        /// case, so "Android 13" gives Unknown.
        /// </summary>
        private OSFamily DetectOSFamily(string osName)
        {
            if (osName.Contains("Windows"))
                return OSFamily.Windows;

            if (osName.Equals("Android", StringComparison.OrdinalIgnoreCase))
                return OSFamily.Android;

            if (osName.Equals("iOS", StringComparison.OrdinalIgnoreCase) || osName.Contains("Mac"))
                return OSFamily.iOS;

            return OSFamily.Unknown;
        }

        public async Task<Terminal> GetTerminal(string terminalToken)
        {
            return await _dbContext.Terminals.FirstOrDefaultAsync(x => x.Token == terminalToken);
        }

        /// <summary>
        /// Fails with EntityNotFound when no terminal has the token. This method leaves NeedSync
        /// unchanged.
        /// </summary>
        public async Task<Result> UpdateStage(TerminalUpdateStageRequest terminalUpdateStageRequest, string terminalToken)
        {
            var terminal = await GetTerminal(terminalToken);
            if (terminal is null)
                return Result.CreateFail(Constants.EntityNotFound);

            terminal.UpdateStage = terminalUpdateStageRequest.Stage;
            // A blank Version keeps the previous AppVersion, while the stage is always
            // overwritten.
            if(!string.IsNullOrWhiteSpace(terminalUpdateStageRequest.Version))
                terminal.AppVersion = terminalUpdateStageRequest.Version;

            await _dbContext.SaveChangesAsync();
            return Result.Success;
        }

        public async Task<IEnumerable<string>> GetCurrentKDSUsedTerminalsToken()
        {
            // Returns the tokens of all terminals flagged as KDS, in no set order.
            return await _dbContext.Terminals.Where(t => t.IsKDS)
                .Select(t => t.Token).ToListAsync();
        }
    }
}
