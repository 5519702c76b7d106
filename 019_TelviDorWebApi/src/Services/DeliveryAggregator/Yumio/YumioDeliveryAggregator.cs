/*
 * Implements the common delivery aggregator provider for Yumio by delegating to
 * IYumioDeliveryAggregatorService and mapping its results into the shared response types. Failures
 * keep the service's error code and message. Reorder and detail lookups are not supported and
 * throw. Cancellation first checks the order in the database, then cancels at Yumio, and removes
 * the order's delivery detail only after Yumio reports success.
 */
using Telvidor.Application.Contract.Models;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Stores;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using TelviDor.WebApi.DeliveryAggregators;

namespace TelviDor.WebApi.Services.DeliveryAggregator.Yumio;

public sealed class YumioDeliveryAggregator : IDeliveryAggregatorProvider
{
    /// <summary>
    /// Used only by CancelAsync to load and update the order's delivery detail.
    /// </summary>
    private readonly TelviDorDbContext _dbContext;
    private readonly DeliveryAggregatorEventStore _store;
    /// <summary>
    /// Performs every Yumio operation this provider supports.
    /// </summary>
    private readonly IYumioDeliveryAggregatorService _yumioDeliveryAggregatorService;
    private readonly IHubContext<CommonHub> _hubContext;
    private readonly ILogger<YumioDeliveryAggregator> _logger;

    public YumioDeliveryAggregator(
        TelviDorDbContext dbContext,
        DeliveryAggregatorEventStore store,
        IYumioDeliveryAggregatorService yumioDeliveryAggregatorService,
        IHubContext<CommonHub> hubContext,
        ILogger<YumioDeliveryAggregator> logger)
    {
        _dbContext                     = dbContext;
        _store                         = store;
        _yumioDeliveryAggregatorService = yumioDeliveryAggregatorService;
        _hubContext                    = hubContext;
        _logger                        = logger;
    }

    /// <summary>
    /// The factory matches providers on this value.
    /// </summary>
    public DeliveryAggregatorType Type => DeliveryAggregatorType.Yumio;

    /// <summary>
    /// Unlike the Noor adapter, DeliveryPrice comes from the Yumio service result, and
    /// ExternalDisplayId is set from YumioOrderNumber.
    /// </summary>
    public async Task<Result<DeliveryOrderCreatedResponse>> CreateAsync(IOrderCreateDto orderCreateDto, CancellationToken ct)
    {
        var responseTask                  = await _yumioDeliveryAggregatorService.CreateAsync(orderCreateDto, ct);

        if (!responseTask.IsSuccess)
        {
            return Result<DeliveryOrderCreatedResponse>.CreateFail(responseTask.ErrorCode, responseTask.Message);
        }

        var response                      = new DeliveryOrderCreatedResponse
                                            {
                                                ExternalOrderId = responseTask.Value.ExternalId,
                                                OnlineOrderId   = responseTask.Value.OnlineOrderId,
                                                DeliveryPrice   = responseTask.Value.DeliveryPrice,
                                                ExternalDisplayId = responseTask.Value.YumioOrderNumber,
                                                Stage            = responseTask.Value.Stage
                                            };

        return Result<DeliveryOrderCreatedResponse>.CreateSuccess(response);
    }

    /// <summary>
    /// The request DTO is passed through unchanged, and the response is mapped the same way as in
    /// CreateAsync.
    /// </summary>
    public async Task<Result<DeliveryOrderCreatedResponse>> UpdateAsync(UpdatedOrderResponse updatedOrderResponse, DeliveryAggregatorDto requestDto, CancellationToken ct)
    {
        var responseTask                  = await _yumioDeliveryAggregatorService.UpdateAsync(updatedOrderResponse, requestDto, ct);

        if (!responseTask.IsSuccess)
        {
            return Result<DeliveryOrderCreatedResponse>.CreateFail(responseTask.ErrorCode, responseTask.Message);
        }

        var response                      = new DeliveryOrderCreatedResponse
                                            {
                                                ExternalOrderId = responseTask.Value.ExternalId,
                                                OnlineOrderId   = responseTask.Value.OnlineOrderId,
                                                DeliveryPrice   = responseTask.Value.DeliveryPrice,
                                                ExternalDisplayId = responseTask.Value.YumioOrderNumber,
                                                Stage           = responseTask.Value.Stage
                                            };

        return Result<DeliveryOrderCreatedResponse>.CreateSuccess(response);
    }

    /// <summary>
    /// The cancellation token is not forwarded to Evaluate. A successful evaluation exposes the
    /// service's Price as TotalDeliveryPrice.
    /// </summary>
    public async Task<Result<DeliveryEvaluationResponse>> EvaluateAsync(IOrderCreateDto orderCreateDto, CancellationToken ct = default)
    {
        var evaluation                    = await _yumioDeliveryAggregatorService.Evaluate(orderCreateDto);

        if (!evaluation.IsSuccess)
        {
            return Result<DeliveryEvaluationResponse>.CreateFail(evaluation.ErrorCode, evaluation.Message);
        }

        return Result<DeliveryEvaluationResponse>.CreateSuccess(new DeliveryEvaluationResponse
        {
            TotalDeliveryPrice = evaluation.Value.Price
        });
    }

    public async Task HandleStageChangedAsync(AggregatorDeliveryStatusChangedDto statusChangedDto)
    {
        // Logs the order id and stage before delegating, so each incoming Yumio stage change
        // leaves a trace.
        _logger.LogInformation("Handling stage change from Yumio, OnlineOrderId: {OnlineOrderId}, Stage: {Stage}", statusChangedDto.OnlineOrderId, statusChangedDto.Stage);
        await _yumioDeliveryAggregatorService.HandleStageChanged(statusChangedDto);
    }

    /// <summary>
    /// Because the method is async, the NotSupportedException is placed in the returned Task and
    /// surfaces when the caller awaits it.
    /// </summary>
    public async Task<Result<DeliveryReorderResponse>> ReorderAsync(int orderId, CancellationToken ct)
    {
        _logger.LogInformation("Reordering courier in Yumio aggregator, OrderId: {OrderId}", orderId);

        // Yumio doesn't support reordering a courier
        throw new NotSupportedException("Yumio ReorderAsync not implemented");
    }

    /// <summary>
    /// Like ReorderAsync, it logs and then faults the returned Task with NotSupportedException.
    /// </summary>
    public async Task<Result<DeliveryOrderDetailDto>> GetDetailAsync(int orderId, CancellationToken ct)
    {
        _logger.LogInformation("Getting order details from Yumio aggregator, OrderId: {OrderId}", orderId);

        throw new NotSupportedException("Yumio GetDetailAsync not implemented");
    }

    public async Task<Result> CancelAsync(int orderId, CancellationToken ct)
    {
        _logger.LogInformation("Cancelling order in Yumio aggregator, OrderId: {OrderId}", orderId);
        
        // Includes DeliveryDetail so the null check below and RemoveDeliveryDetail work on loaded
        // data.
        var order                          = await _dbContext.Orders.Include(t => t.DeliveryDetail).FirstOrDefaultAsync(t => t.Id == orderId);

        // A missing order and an order without a delivery detail both end here with
        // ArgumentException, before Yumio is called.
        if (order?.DeliveryDetail == null)
        {
            throw new ArgumentException($"order with id {orderId} doesnt have active delivery order");
        }

        var deliveryOrderResult            = await _yumioDeliveryAggregatorService.CancelAsync(orderId, ct);

        // The local delivery detail is removed and saved only after Yumio confirms the
        // cancellation. On failure the database is left unchanged and the failure result is
        // returned.
        if (deliveryOrderResult.IsSuccess)
        {
            order.RemoveDeliveryDetail();
            await _dbContext.SaveChangesAsync();
        }

        return deliveryOrderResult;
    }

    /// <summary>
    /// Only the Canceled and Failed Yumio stages count as cancelled. Any other value, including an
    /// int with no YumioStage member, returns false.
    /// </summary>
    public bool IsCanceledStage(int stage)
    {
        var stageName = (YumioStage)stage;
        return new[] { YumioStage.Canceled, YumioStage.Failed }.Contains(stageName);
    }
}
