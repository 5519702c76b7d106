using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.DeliveryAggregator
{
    /// <summary>
    /// Контракт провайдера агрегаторов доставки.
    /// </summary>
    public interface IDeliveryAggregatorProvider
    {
        /// <summary>
        /// The aggregator type this provider serves; the factory selects providers by it.
        /// </summary>
        DeliveryAggregatorType Type { get; }

        /// <summary>
        /// Создаёт новый заказ в агрегаторе.
        /// </summary>
        Task<Result<DeliveryOrderCreatedResponse>> CreateAsync(IOrderCreateDto orderCreateDto, CancellationToken ct = default);

        /// <summary>
        /// Отправляет изменения по уже созданному заказу в агрегатор.
        /// </summary>
        Task<Result<DeliveryOrderCreatedResponse>> UpdateAsync(UpdatedOrderResponse updatedOrderResponse, DeliveryAggregatorDto requestDto, CancellationToken ct = default);

        /// <summary>
        /// Предварительная оценка заказа.
        /// </summary>
        Task<Result<DeliveryEvaluationResponse>> EvaluateAsync(IOrderCreateDto orderCreateDto, CancellationToken ct = default);

        /// <summary>
        /// Обрабатывает входящее уведомление от агрегатора о смене стадии.
        /// Стадии приходят как int по контракту агрегатора — провайдер сам определяет,
        /// какие из них означают отмену.
        /// </summary>
        Task HandleStageChangedAsync(AggregatorDeliveryStatusChangedDto statusChangedDto);

        /// <summary>
        /// Повторный заказ в агрегаторе.
        /// </summary>
        Task<Result<DeliveryReorderResponse>> ReorderAsync(int orderId, CancellationToken ct);

        /// <summary>Живой Detail по заказу из агрегатора.</summary>
        Task<Result<DeliveryOrderDetailDto>> GetDetailAsync(int orderId, CancellationToken ct);

        /// <summary>Отменяет заказ в агрегаторе.</summary>
        Task<Result> CancelAsync(int orderId, CancellationToken ct = default);

        /// <summary>
        /// Tells whether a raw stage number from the aggregator means the order was canceled.
        /// </summary>
        bool IsCanceledStage(int stage);
    }
}
