/*
 * Contract for handling incoming Yandex orders and their cancel requests, each of which returns a
 * Result.
 */
using Telvidor.Application.Contract.Models;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
    public interface IYandexManager
    {
        Task<Result> HandleOrder(YandexOrder yandexOrder);
        Task<Result> Cancel(YandexCancelRequest cancelRequest);
    }
}
