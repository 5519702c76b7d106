/*
 * Gates the stock outcome and the ingredient restore for an order behind the application's
 * CanMakeOutcome flag, passing through to IOrderOutcomeService only when the flag is set.
 */
using Telvidor.Application.Contract.Services;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services;

public class StockService : IStockService
{
    private readonly IOrderOutcomeService _orderOutcomeService;
    private readonly IApplicationStateProvider _stateProvider;

    public StockService(IOrderOutcomeService orderOutcomeService, IApplicationStateProvider stateProvider)
    {
        _orderOutcomeService = orderOutcomeService;
        _stateProvider = stateProvider;
    }

    public async Task MakeOutcomeByOrderId(int orderId)
    {
        // When outcomes are disabled, the call returns without doing anything and without
        // reporting it.
        if (!_stateProvider.CanMakeOutcome) return;
        await _orderOutcomeService.MakeOutcomeByOrderId(orderId);
    }

    public async Task RestoreIngredients(int orderId)
    {
        if (!_stateProvider.CanMakeOutcome) return;
        await _orderOutcomeService.RestoreIngredientsAndSemiProductsByOrderId(orderId);
    }
}
