/*
 * Adapts the Noor aggregator service to the common IDeliveryAggregatorProvider contract. Each
 * method calls the Noor service and copies a failure's error code and message into a result of the
 * shared type. On success it maps Noor-specific fields, such as NoorOrderId and NoorDisplayId,
 * into the shared response DTOs.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using Telvidor.Application.Contract.Models;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Services.Noor;

namespace TelviDor.WebApi.Services.DeliveryAggregator;

public sealed class NoorDeliveryAggregatorAdapter : IDeliveryAggregatorProvider
{
    private readonly INoorDeliveryAggregator _noorAggregator;

    public NoorDeliveryAggregatorAdapter(INoorDeliveryAggregator noorAggregator)
    {
        _noorAggregator = noorAggregator;
    }

    /// <summary>
    /// The factory matches providers on this value.
    /// </summary>
    public DeliveryAggregatorType Type => DeliveryAggregatorType.Noor;

    /// <summary>
    /// The created response takes DeliveryPrice from the incoming DTO's DeliverPrice, not from the
    /// Noor result.
    /// </summary>
    public async Task<Result<DeliveryOrderCreatedResponse>> CreateAsync(IOrderCreateDto orderCreateDto, CancellationToken ct)
    {
        var result = await _noorAggregator.CreateAsync(orderCreateDto, ct);
        if (!result.IsSuccess)
        {
            return Result<DeliveryOrderCreatedResponse>.CreateFail(result.ErrorCode, result.Message);
        }

        var response = new DeliveryOrderCreatedResponse
        {
            OnlineOrderId = result.Value.OnlineOrderId,
            ExternalOrderId = result.Value.NoorOrderId,
            ExternalDisplayId = result.Value.NoorDisplayId,
            Stage = result.Value.Stage,
            DeliveryPrice = orderCreateDto.DeliverPrice
        };
        return Result<DeliveryOrderCreatedResponse>.CreateSuccess(response);
    }

    public async Task<Result<DeliveryOrderCreatedResponse>> UpdateAsync(UpdatedOrderResponse updatedOrderResponse, DeliveryAggregatorDto requestDto, CancellationToken ct)
    {
        // Rebuilds the request with the aggregator type forced to Noor, copying the other four
        // fields from the caller's DTO.
        var noorDto = new DeliveryAggregatorDto(DeliveryAggregatorType.Noor, requestDto.ProductPaid, requestDto.CommentToDestination, requestDto.CommentToOrigin, requestDto.PaymentType);
        var result = await _noorAggregator.UpdateAsync(updatedOrderResponse, noorDto, ct);
        if (!result.IsSuccess)
        {
            return Result<DeliveryOrderCreatedResponse>.CreateFail(result.ErrorCode, result.Message);
        }

        var response = new DeliveryOrderCreatedResponse
        {
            OnlineOrderId = result.Value.OnlineOrderId,
            ExternalOrderId = result.Value.NoorOrderId,
            ExternalDisplayId = result.Value.NoorDisplayId,
            Stage = result.Value.Stage,
            DeliveryPrice = updatedOrderResponse.DeliverPrice
        };
        return Result<DeliveryOrderCreatedResponse>.CreateSuccess(response);
    }

    /// <summary>
    /// The cancellation token is not passed to Evaluate. On success the value is null, so callers
    /// get no TotalDeliveryPrice from this provider.
    /// </summary>
    public async Task<Result<DeliveryEvaluationResponse>> EvaluateAsync(IOrderCreateDto orderCreateDto, CancellationToken ct = default)
    {
        var result = await _noorAggregator.Evaluate(orderCreateDto);
        if (!result.IsSuccess)
        {
            return Result<DeliveryEvaluationResponse>.CreateFail(result.ErrorCode, result.Message);
        }

        return Result<DeliveryEvaluationResponse>.CreateSuccess(null!);
    }

    /// <summary>
    /// Forwards the status-change notification to the Noor service unchanged.
    /// </summary>
    public async Task HandleStageChangedAsync(AggregatorDeliveryStatusChangedDto statusChangedDto)
    {
        await _noorAggregator.HandleStageChanged(statusChangedDto);
    }

    public async Task<Result<DeliveryReorderResponse>> ReorderAsync(int orderId, CancellationToken ct)
    {
        var result = await _noorAggregator.ReorderAsync(orderId, ct);
        if (!result.IsSuccess)
        {
            return Result<DeliveryReorderResponse>.CreateFail(result.ErrorCode, result.Message);
        }

        var response = new DeliveryReorderResponse
        {
            Stage = (int)result.Value.Stage
        };
        return Result<DeliveryReorderResponse>.CreateSuccess(response);
    }

    public async Task<Result<DeliveryOrderDetailDto>> GetDetailAsync(int orderId, CancellationToken ct)
    {
        var result = await _noorAggregator.GetNoorDetail(orderId, ct);
        if (!result.IsSuccess)
        {
            return Result<DeliveryOrderDetailDto>.CreateFail(result.ErrorCode, result.Message);
        }

        // Nested parts are copied only when present. Null Pricing, Distance, Origin, Destination
        // or Client stay null in the DTO.
        var noor = result.Value;
        var detail = new DeliveryOrderDetailDto
        {
            Id = noor.Id,
            VendorId = noor.VendorId,
            Reason = noor.Reason,
            Stage = noor.Stage,
            PaymentType = noor.PaymentType,
            DisplayId = noor.DisplayId.ToString(),
            AggregatorType = DeliveryAggregatorType.Noor,
            Origin = MapStop(noor.Origin),
            Destination = MapStop(noor.Destination),
            Pricing = noor.Pricing == null ? null : new DeliveryPricingDto
            {
                Total = noor.Pricing.Total,
                Products = noor.Pricing.Products,
                Order = noor.Pricing.Order,
                DeadHead = noor.Pricing.DeadHead,
                AdditionalFixedPrice = noor.Pricing.AdditionalFixedPrice,
                DoorToDoor = noor.Pricing.DoorToDoor,
                WaitPrice = noor.Pricing.WaitPrice
            },
            Distance = noor.Distance == null ? null : new DeliveryDistanceDto
            {
                Order = noor.Distance.Order,
                DeadHead = noor.Distance.DeadHead,
                InitialDeadHeadDistance = noor.Distance.InitialDeadHeadDistance
            }
        };
        return Result<DeliveryOrderDetailDto>.CreateSuccess(detail);
    }

    public async Task<Result> CancelAsync(int orderId, CancellationToken ct)
    {
        // The Noor cancel result is returned as is, with no mapping.
        var result = await _noorAggregator.CancelNoor(orderId, ct);
        return result;
    }

    /// <summary>
    /// Casts the raw stage to NoorStage and treats five stages as cancelled, including Fixed. An
    /// int with no matching NoorStage member returns false.
    /// </summary>
    public bool IsCanceledStage(int stage)
    {
        var noorStage = (NoorStage)stage;
        return noorStage == NoorStage.Canceled ||
               noorStage == NoorStage.CanceledByOwner ||
               noorStage == NoorStage.DidNotSucceed ||
               noorStage == NoorStage.OrderDeletedOnSite ||
               noorStage == NoorStage.Fixed;
    }

    /// <summary>
    /// A null stop maps to null. Otherwise, address fields and the optional client are copied
    /// one-to-one.
    /// </summary>
    private static DeliveryStopDto? MapStop(NoorDetailStop? stop)
    {
        if (stop == null) return null;
        return new DeliveryStopDto
        {
            Id = stop.Id,
            Address = stop.Address,
            Entrance = stop.Entrance,
            DoorPhone = stop.DoorPhone,
            Apartment = stop.Apartment,
            Floor = stop.Floor,
            Comment = stop.Comment,
            Client = stop.Client == null ? null : new DeliveryClientDto
            {
                Phone = stop.Client.Phone,
                Name = stop.Client.Name
            }
        };
    }
}
