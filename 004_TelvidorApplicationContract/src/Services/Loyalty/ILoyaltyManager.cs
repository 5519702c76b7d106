using Telvidor.Application.Contract.Models.Loyalty;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Responses;
using System.Threading;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services.Loyalty
{
    /// <summary>
    /// Менеджер лояльности — фасад для работы с провайдерами
    /// 
    /// Определяет активный провайдер из настроек и вызывает соответствующий адаптер.
    /// </summary>
    public interface ILoyaltyManager
    {
        /// <summary>
        /// Поиск баланса по QR-коду клиента
        /// Сначала проверяет локальный кеш, затем обращается к провайдеру
        /// </summary>
        /// <param name="qrData">QR-код клиента</param>
        /// <param name="ct">Токен отмены</param>
        /// <returns>Информация о балансе и бонусах</returns>
        Task<Result<LoyaltyLookupDto>> LookupAsync(string qrData, string customerCode = null, CancellationToken ct = default);

        /// <summary>
        /// Списание бонусов по заказу
        /// </summary>
        /// <param name="orderId">ID заказа для привязки операции</param>
        /// <param name="qrData">QR-код клиента</param>
        /// <param name="customerCode">QR-код заказа от внешнего провайдера eats2</param>
        /// <param name="points">Количество бонусов для списания</param>
        /// <param name="ct">Токен отмены</param>
        /// <returns>Информация о списанном дисконте</returns>
        Task<Result<LoyaltyRedemptionResultDto>> RedeemAsync(
            int orderId,
            string qrData,
            string customerCode,
            int points,
            CancellationToken ct = default);

        /// <summary>
        /// Откат списания бонусов (при отмене заказа/возврате)
        /// </summary>
        /// <param name="orderId">ID заказа</param>
        /// <param name="reason">Причина отката</param>
        /// <param name="ct">Токен отмены</param>
        Task<Result> ReverseRedemptionAsync(
            int orderId,
            string reason = null,
            CancellationToken ct = default);

        /// <summary>
        /// Получить текущий активный тип провайдера
        /// </summary>
        LoyaltyProviderType GetActiveProvider();

        /// <summary>
        /// Проверить, включена ли система лояльности
        /// </summary>
        Task<bool> IsLoyaltyEnabledAsync(CancellationToken ct = default);
    }
}
