using Telvidor.Application.Contract.Models.Loyalty;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Responses;
using System.Threading;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services.Loyalty
{
    /// <summary>
    /// Интерфейс провайдера лояльности
    /// 
    /// Используется как для внутренней, так и для внешних платформ лояльности.
    /// Позволяет легко заменить провайдер без изменения бизнес-логики.
    /// </summary>
    public interface ILoyaltyProvider
    {
        /// <summary>
        /// Тип провайдера
        /// </summary>
        LoyaltyProviderType ProviderType { get; }

        /// <summary>
        /// Проверить доступность провайдера
        /// Для внешних провайдеров — ping endpoint
        /// Для внутреннего — всегда true
        /// </summary>
        /// <param name="ct">Токен отмены</param>
        /// <returns>Доступен ли провайдер</returns>
        Task<bool> IsAvailableAsync(CancellationToken ct = default);

        /// <summary>
        /// Получить информацию о балансе клиента
        /// </summary>
        /// <param name="qrData">QR-код клиента для поиска</param>
        /// <param name="customerCode">QR-код заказа от внешнего провайдера eats2</param>
        /// <param name="ct">Токен отмены</param>
        /// <returns>Информация о балансе и доступных бонусах</returns>
        Task<Result<LoyaltyLookupDto>> LookupBalanceAsync(string qrData, string customerCode = null, CancellationToken ct = default);

        /// <summary>
        /// Списание бонусов по чеку
        /// </summary>
        /// <param name="orderId">ID заказа для привязки операции</param>
        /// <param name="qrData">QR-код клиента</param>
        /// <param name="customerCode">QR-код заказа от внешнего провайдера</param>
        /// <param name="points">Количество бонусов для списания</param>
        /// <param name="ct">Токен отмены</param>
        /// <returns>Результат списания с суммой дисконта</returns>
        Task<Result<LoyaltyRedemptionResultDto>> RedeemAsync(
            int orderId,
            string qrData,
            string customerCode,
            int points,
            CancellationToken ct = default);

        /// <summary>
        /// Откат операции списания
        /// </summary>
        /// <param name="redemptionId">ID операции списания</param>
        /// <param name="reason">Причина отката</param>
        /// <param name="ct">Токен отмены</param>
        /// <returns>Результат отката</returns>
        Task<Result> ReverseAsync(
            string redemptionId,
            string reason = null,
            CancellationToken ct = default);
    }
}
