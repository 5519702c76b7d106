/*
 * Routes delivery-aggregator operations to a provider chosen by the DeliveryAggregatorType in the
 * URL, and stores per-aggregator enable settings in the database. Each order action first asks
 * IDeliveryAggregatorFactory whether that type is available and returns 400 if it is not. It then
 * gets the provider and awaits its call with the request's cancellation token. The result's
 * IsSuccess picks between 200 and 400, and the result object is the body either way. The settings
 * endpoints seed default rows on the first read and save a whole setting entity on write.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Services.DeliveryAggregator;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers;

public class DeliveryAggregatorController : BaseController
{
    private readonly TelviDorDbContext _dbContext;
    private readonly IDeliveryAggregatorFactory _aggregatorFactory;

    public DeliveryAggregatorController(TelviDorDbContext dbContext, IDeliveryAggregatorFactory aggregatorFactory)
    {
        _dbContext = dbContext;
        _aggregatorFactory = aggregatorFactory;
    }

    [HttpPost("{aggregatorType}/evaluate")]
    public async Task<IActionResult> Evaluate(DeliveryAggregatorType aggregatorType,
        CompleteOrderDto completeOrderDto, CancellationToken ct)
    {
        // The availability check comes first, so a type with no usable provider gets a 400 that
        // names it, and GetProvider is only reached for available types.
        if (!_aggregatorFactory.IsProviderAvailable(aggregatorType))
        {
            return BadRequest($"Aggregator '{aggregatorType}' is not available");
        }

        var provider = _aggregatorFactory.GetProvider(aggregatorType);

        // ct is the request-aborted token bound by ASP.NET Core; it is passed on so the provider
        // call can stop when the client disconnects.
        var evaluateResult = await provider.EvaluateAsync(completeOrderDto, ct);

        return evaluateResult.IsSuccess ? Ok(evaluateResult) : BadRequest(evaluateResult);
    }


    [HttpPost("{aggregatorType}/reorder")]
    public async Task<IActionResult> Reorder(DeliveryAggregatorType aggregatorType,
        int orderId, CancellationToken ct)
    {
        if (!_aggregatorFactory.IsProviderAvailable(aggregatorType))
        {
            return BadRequest($"Aggregator '{aggregatorType}' is not available");
        }

        var provider = _aggregatorFactory.GetProvider(aggregatorType);

        // orderId is not in the route template, which only holds aggregatorType, so it binds from
        // the query string or form.
        var reorderResponse = await provider.ReorderAsync(orderId, ct);

        return reorderResponse.IsSuccess ? Ok(reorderResponse) : BadRequest(reorderResponse);
    }

    [HttpGet("{aggregatorType}/detail")]
    public async Task<IActionResult> GetDetail(DeliveryAggregatorType aggregatorType,
        int orderId, CancellationToken ct)
    {
        if (!_aggregatorFactory.IsProviderAvailable(aggregatorType))
        {
            return BadRequest($"Aggregator '{aggregatorType}' is not available");
        }

        var provider = _aggregatorFactory.GetProvider(aggregatorType);
        var detailResponse = await provider.GetDetailAsync(orderId, ct);

        return detailResponse.IsSuccess ? Ok(detailResponse) : BadRequest(detailResponse);
    }

    [HttpPost("{aggregatorType}/cancel")]
    public async Task<IActionResult> Cancel(DeliveryAggregatorType aggregatorType,
        int orderId, CancellationToken ct)
    {
        if (!_aggregatorFactory.IsProviderAvailable(aggregatorType))
        {
            return BadRequest($"Aggregator '{aggregatorType}' is not available");
        }

        var provider = _aggregatorFactory.GetProvider(aggregatorType);

        var cancelResponse = await provider.CancelAsync(orderId, ct);

        return cancelResponse.IsSuccess ? Ok(cancelResponse) : BadRequest(cancelResponse);
    }

    [HttpGet("available")]
    public IActionResult GetAvailableAggregators()
    {
        // Each of the three listed types is checked against the factory separately. The response
        // pairs each type with its availability flag, for example (Yandex, false) when that
        // provider is not available.
        var responses = new[]
        {
            (DeliveryAggregatorType.Yandex, _aggregatorFactory.IsProviderAvailable(DeliveryAggregatorType.Yandex)),
            (DeliveryAggregatorType.CourierLogistics, _aggregatorFactory.IsProviderAvailable(DeliveryAggregatorType.CourierLogistics)),
            (DeliveryAggregatorType.ClientOrders, _aggregatorFactory.IsProviderAvailable(DeliveryAggregatorType.ClientOrders)),
        };

        return Ok(responses);
    }


    [HttpGet("setting")]
    public async Task<IActionResult> GetSetting()
    {
        // When the table is empty on a read, disabled rows for Yandex and CourierLogistics are
        // inserted and saved so the client has settings to edit. ClientOrders gets no seeded row.
        var hasAggregators = await _dbContext.DeliveryAggregatorsSetting.AnyAsync();
        if (!hasAggregators)
        {
            _dbContext.DeliveryAggregatorsSetting.Add(new DeliveryAggregatorSetting()
            {
                IsEnabled = false,
                Type = DeliveryAggregatorType.Yandex
            });

            _dbContext.DeliveryAggregatorsSetting.Add(new DeliveryAggregatorSetting()
            {
                IsEnabled = false,
                Type = DeliveryAggregatorType.CourierLogistics
            });

            await _dbContext.SaveChangesAsync();
        }

        // Ordering by Type keeps the list in enum order across calls.
        var deliveryAggregatorSettings = await _dbContext.DeliveryAggregatorsSetting
            .OrderBy(t => t.Type)
            .ToListAsync();

        return Ok(deliveryAggregatorSettings);
    }

    [HttpPut("setting")]
    public async Task<IActionResult> GetSetting(DeliveryAggregatorSetting setting)
    {
        // Update attaches the posted entity as modified, so every column of the row with that key
        // is overwritten with the posted values. The response is the shared success result, not
        // the saved entity.
        _dbContext.Update(setting);
        await _dbContext.SaveChangesAsync();

        return Ok(Result.Success);
    }
}
