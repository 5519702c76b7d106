/*
 * Holds the server's activation state and keeps it in step with two sources: an encrypted expiry
 * date held by the registry provider and a remote check-key service. The state loads lazily from
 * the local cipher on the first read of ServerActivation. Each remote check replaces it through
 * ForceSet and writes the remote ActiveTo back encrypted, so later local reads see that date. Both
 * encryption and decryption use the server's unique key as the secret. CheckServerKey separately
 * compares that key with an HMAC of hardware ids plus organization and dealer codes, and stores
 * the outcome in IsServerKeyValid.
 */
using Telvidor.Application.Contract.Services;
using TelviDor.Shared.Models;
using TelviDor.Shared.Services;
using TelviDor.WebApi.Models;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Security;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Activation
{
    public class ServerActivationService : IServerActivationService
    {
        /// <summary>
        /// Cached state written by the lazy getter, ForceSet and
        /// CheckAndSetActivationKeyFromLocalServer.
        /// </summary>
        private ServerActivationDto _serverActivation;
        private readonly ILogger<ServerActivationService> _logger;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly IRegEditValueProvider _regEditValueProvider;
        private readonly IActivationApiService _activationApiService;

        /// <summary>
        /// Read from the provider on every access, not cached.
        /// </summary>
        public string ServerKey => _regEditValueProvider.GetUniqueServerKeyValue();
        public ServerActivationDto ServerActivation
        {
            get
            {
                // Loaded once; later changes to the stored cipher are seen only after ForceSet or
                // CheckAndSetActivationKeyFromLocalServer.
                if (_serverActivation == null)
                {
                    _serverActivation = CheckActivationKeyFromLocalServer();
                }
                return _serverActivation;
            }
        }

        public bool IsServerKeyValid { get; set; }
        /// <summary>
        /// The grace period is fixed at 0 days. In Calculate, any time past activeTo also passes
        /// the grace test and returns Expired, so the additional-day result is never produced
        /// locally.
        /// </summary>
        public int TotalAdditionalDays => 0;

        public ServerActivationService(ILogger<ServerActivationService> logger
            , IServiceScopeFactory serviceScopeFactory
            , IRegEditValueProvider regEditValueProvider
            , IActivationApiService activationApiService)
        {
            this._logger = logger;
            this._serviceScopeFactory = serviceScopeFactory;
            this._regEditValueProvider = regEditValueProvider;
            this._activationApiService = activationApiService;
        }

        /// <summary>
        /// A missing cipher and any decrypt or parse failure both give Expired with source Local; a
        /// readable date goes through Calculate and is marked LocalRepo.
        /// </summary>
        public ServerActivationDto CheckActivationKeyFromLocalServer()
        {
            var serverActivationCipher = _regEditValueProvider.GetServerActivationCipher();
            if (string.IsNullOrWhiteSpace(serverActivationCipher))
            {
                return new ServerActivationDto
                {
                    ServerAcivationExpired = ServerActivationExpired.Expired,
                    ErrorMessage = "activation key doesnt exist",
                    ResultSourceType = ResultSourceType.Local,
                };
            }
            try
            {
                var resultStr = HashDecryptor.DecryptCipherTextToPlainText(serverActivationCipher, this.ServerKey);
                // Parses with the current culture, the same culture that UpdateActiveTo's ToString
                // used when writing; if the culture differs, this throws and lands in the catch
                // below.
                var date = DateTime.Parse(resultStr);
                var loginfo = this.Calculate(date);
                loginfo.ResultSourceType = ResultSourceType.LocalRepo;
                return loginfo;
            }
            catch (Exception ex)
            {
                _logger.LogError("Error while parse server activation {0}", ex.ToString());
                return new ServerActivationDto
                {
                    ServerAcivationExpired = ServerActivationExpired.Expired,
                    ErrorMessage = "Parse activation key",
                    ResultSourceType = ResultSourceType.Local,
                };
            }
        }
        public ServerActivationDto Calculate(DateTime activeTo)
        {
            var serverValidDate = activeTo;
            var dateNow = DateTime.Now;

            // Example: an activeTo 10 days 6 hours ahead gives DaysRemain (int)10.25 = 10 and
            // state Active. One second past activeTo, with a grace of 0, the inner test is also
            // true and the state is Expired.
            if (dateNow > serverValidDate)
            {
                if (dateNow > serverValidDate.AddDays(TotalAdditionalDays))
                {
                    // ErrorMessage and ActiveTo are left unset on this result.
                    return new ServerActivationDto
                    {
                        ServerAcivationExpired = ServerActivationExpired.Expired
                    };
                }
                else
                {
                    return new ServerActivationDto
                    {
                        DaysRemain = 0,
                        ServerAcivationExpired = ServerActivationExpired.InactiveButAdditionalDayActive,
                        AdditionalTimeRemain = serverValidDate.AddDays(TotalAdditionalDays) - dateNow,
                        ActiveTo = activeTo,
                    };
                }
            }
            else
            {
                return new ServerActivationDto
                {
                    DaysRemain = (int)(serverValidDate - dateNow).TotalDays,
                    AdditionalTimeRemain = serverValidDate.AddDays(TotalAdditionalDays) - dateNow,
                    ServerAcivationExpired = ServerActivationExpired.Active,
                    ActiveTo = activeTo,
                };
            }

        }
        /// <summary>
        /// Replaces the cached state without touching the stored cipher.
        /// </summary>
        public void ForceSet(ServerActivationDto serverActivationDto)
        {
            _serverActivation = serverActivationDto;
        }
        public void UpdateActiveTo(DateTime activeTo)
        {
            // Stores the date's current-culture string encrypted with ServerKey, the form that
            // CheckActivationKeyFromLocalServer decrypts and parses.
            var cipher = HashDecryptor.EncryptPlainTextToCipherText(activeTo.ToString(), ServerKey);
            _regEditValueProvider.SetServerActivationCipher(cipher);
        }

        /// <summary>
        /// Asks the remote service for this key's state, maps it to a ServerActivationDto, syncs
        /// devices, caches the result and stores its ActiveTo. When anything throws, the cached
        /// state, or the lazily loaded local one, is kept and relabelled LocalRepo.
        /// </summary>
        public async Task<ServerActivationDto> CheckActivationKeyFromRemoteServer()
        {
            var serverKey = _regEditValueProvider.GetUniqueServerKeyValue();
            if (string.IsNullOrWhiteSpace(serverKey))
            {
                ForceSet(new ServerActivationDto
                {
                    ServerAcivationExpired = ServerActivationExpired.Expired,
                    ErrorMessage = "server key doesnt exist",
                    ResultSourceType = ResultSourceType.Local,
                });
                // ServerActivation now returns the forced Expired state, not a state read from the
                // local cipher.
                return ServerActivation;
            }
            try
            {
                // One day in seconds, the upper bound of the additional-day window.
                const int _24Hours = 86400;
                var resp = await _activationApiService.CheckActivationDataFromServer(serverKey);

                var result = new ServerActivationDto();
                // 0 while TotalAdditionalDays is 0, so the last branch sets AdditionalTimeRemain
                // to zero.
                var additionalTotalDays = TotalAdditionalDays * 3600 * 24;
                result.HasDebt = resp.IsDebt;
                // The branches run in order. Expired with no date gives Expired. 0 < seconds <=
                // 86400 (for example 3600) gives the additional-day state with one hour remaining.
                // Negative seconds give Expired. Anything else, 0 included, leaves
                // ServerAcivationExpired at the DTO default, with DaysRemain from the seconds
                // (200000 s gives 2).
                if (resp.IsExpired && resp.ActiveTo == null)
                {
                    result.ServerAcivationExpired = ServerActivationExpired.Expired;
                    result.ErrorMessage = "Activation server time expired";
                    // Stored by UpdateActiveTo below like any other date, so a later local read
                    // decodes a past date and Calculate returns Expired.
                    result.ActiveTo = new DateTime(1, 1, 1);
                }
                else if (resp.TotalSecondsLeft <= _24Hours && resp.TotalSecondsLeft > 0)
                {
                    result.AdditionalTimeRemain = TimeSpan.FromSeconds(resp.TotalSecondsLeft);
                    result.ServerAcivationExpired = ServerActivationExpired.InactiveButAdditionalDayActive;
                    // ActiveTo.Value throws when the reply has seconds left but no date; the
                    // general catch then keeps the previous state.
                    result.ActiveTo = resp.ActiveTo.Value;
                }
                else if (resp.TotalSecondsLeft < 0)
                {
                    result.ServerAcivationExpired = ServerActivationExpired.Expired;
                    result.ErrorMessage = "Activation server time expired";
                    result.ActiveTo = new DateTime(1, 1, 1);
                }
                else
                {
                    result.DaysRemain = (int)TimeSpan.FromSeconds(resp.TotalSecondsLeft).TotalDays;
                    result.AdditionalTimeRemain = TimeSpan.FromSeconds(additionalTotalDays);
                    result.ActiveTo = resp.ActiveTo.Value;
                }
                if (resp.PanelDeviceApp != null)
                {
                    // The device service is resolved from a new scope that is disposed after the
                    // update, so its scoped dependencies live only for this call.
                    using (var scope = _serviceScopeFactory.CreateScope())
                    {
                        var deviceService = scope.ServiceProvider.GetRequiredService<IAppDeviceService>();
                        await deviceService.CreateOrUpdateDeivces(resp.PanelDeviceApp);
                    }
                }
                result.ResultSourceType = ResultSourceType.Remote;
                // ForceSet runs before UpdateActiveTo, so if writing the cipher throws, the new
                // state is already cached and the catch only relabels it LocalRepo.
                this.ForceSet(result);
                this.UpdateActiveTo(result.ActiveTo);
            }
            catch (SecurityException)
            {
                // SecurityException is caught before the general handler; both keep the current
                // state and only change its source to LocalRepo.
                _logger.LogError("Нет доступа для обновление данных о подписке");
                // Reading ServerActivation here loads it from the local cipher if nothing was
                // cached yet.
                if (this.ServerActivation != null)
                {
                    this.ServerActivation.ResultSourceType = ResultSourceType.LocalRepo;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Ошибка при checkRemote");
                if (this.ServerActivation != null)
                {
                    this.ServerActivation.ResultSourceType = ResultSourceType.LocalRepo;
                }
            }
            return this.ServerActivation;
        }

        public async Task CheckServerKey()
        {
            try
            {
                IsServerKeyValid = await this.ValidateServerKey();
            }
            catch (InvalidOperationException ex)
            {
                // Without the HMAC secret (KeyParserHelper.ServerKey) no key can be verified, so none is valid.
                _logger.LogWarning("Server key cannot be verified: {Reason}", ex.Message);
                IsServerKeyValid = false;
            }
        }

        /// <summary>
        /// Builds "cpu-bios-base-org-dealer" from the trimmed hardware ids, where a null part
        /// becomes empty, plus the registry codes. It HMACs that string with
        /// KeyParserHelper.ServerKey and compares the result with the stored key by exact,
        /// case-sensitive string equality.
        /// </summary>
        private Task<bool> ValidateServerKey()
        {
            var serverKey = _regEditValueProvider.GetUniqueServerKeyValue();
            var organizationCode = _regEditValueProvider.GetOrganizationCode();
            var dealerCode = _regEditValueProvider.GetDealerCode();
            var keyString = string.Join("-", KeyParserHelper.CpuId()?.Trim(), KeyParserHelper.BiosId()?.Trim(), KeyParserHelper.BaseId()?.Trim(), organizationCode, dealerCode);
            var resultOfHash = KeyParserHelper.HmacSHA256Client(KeyParserHelper.ServerKey, keyString);
            if (resultOfHash == serverKey)
            {
                return Task.FromResult(true);
            }
            return Task.FromResult(false);
        }

        /// <summary>
        /// Re-reads the local cipher and overwrites the cache, replacing any state fetched from the
        /// remote service.
        /// </summary>
        public ServerActivationDto CheckAndSetActivationKeyFromLocalServer()
        {
            _serverActivation = this.CheckActivationKeyFromLocalServer();
            return _serverActivation;
        }
    }
}
