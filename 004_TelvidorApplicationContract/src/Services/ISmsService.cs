using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    /// <summary>
    /// SMS sending either awaited with a Result or queued in the background.
    /// </summary>
    public interface ISmsService
    {
        /// <summary>
        /// Отправить SMS с надежной фоновой отправкой.
        /// </summary>
        Task<TelviDor.Shared.Responses.Result> SendAsync(
            string phoneNumber,
            string message,
            int workerId,
            int? orderId = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Отправить SMS по шаблону.
        /// </summary>
        Task<TelviDor.Shared.Responses.Result> SendTemplateAsync(
            SmsTemplateType smsTemplateType,
            string phoneNumber,
            Dictionary<string, string> placeholders,
            int workerId,
            int? orderId = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Отправить SMS в фоне (fire-and-forget, не блокирует UI)
        /// </summary>
        void SendInBackground(
            string phoneNumber,
            string message,
            int workerId,
            int? orderId = null);

        /// <summary>
        /// Отправить SMS по шаблону в фоне (fire-and-forget, НЕ блокирует UI)
        /// </summary>
        void SendTemplateInBackground(
            SmsTemplateType smsTemplateType,
            string phoneNumber,
            Dictionary<string, string> placeholders,
            int workerId,
            int? orderId = null);
    }
}
