/*
 * Declares creation of an order from a contract YandexOrder model, returning a YandexHandledOrder
 * wrapped in a Result.
 */
using Telvidor.Application.Contract.Models;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IYandexOrderService
    {
        Task<Result<YandexHandledOrder>> CreateYandexOrder(Models.YandexOrder yandexOrder);
    }
}
