/*
 * Contract for server activation. It exposes the current ServerActivationDto, key validity and
 * additional days, and checks the activation key against the local server or a remote one. It can
 * also recompute the activation from an end date or overwrite it directly.
 */
using TelviDor.Shared.Models;
using System;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.Activation
{
    public interface IServerActivationService
    {
        int TotalAdditionalDays { get; }

        bool IsServerKeyValid { get; set; }

        ServerActivationDto ServerActivation { get; }

        ServerActivationDto Calculate(DateTime activeTo);

        void ForceSet(ServerActivationDto serverActivationDto);

        Task CheckServerKey();

        ServerActivationDto CheckActivationKeyFromLocalServer();

        ServerActivationDto CheckAndSetActivationKeyFromLocalServer();

        void UpdateActiveTo(DateTime activeTo);

        Task<ServerActivationDto> CheckActivationKeyFromRemoteServer();
    }
}
