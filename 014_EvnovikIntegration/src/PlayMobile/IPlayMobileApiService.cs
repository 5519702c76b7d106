/*
 * Sends an SMS batch; endpoint and credentials come in a config passed with each call.
 */
using System.Threading;
using System.Threading.Tasks;
using Evnovik.Integration.PlayMobile.Models;

namespace Evnovik.Integration.PlayMobile;

public interface IPlayMobileApiService
{
    Task<PlayMobileResponse> SendSmsAsync(PlayMobileConfig config, SmsMessagesDto smsMessages, CancellationToken cancellationToken = default);
}
