/*
 * At host start, has the order number provider load its initial state and returns that task, so
 * startup waits until LoadInitial completes.
 */
using System.Threading;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;

namespace TelviDor.WebApi.HostedServices
{
    public class OrderNumberHostedService : CustomHostedService
    {
        private readonly IOrderNumberProvider _orderNumberProviderService;

        public OrderNumberHostedService(IOrderNumberProvider orderNumberProviderService)
        {
            _orderNumberProviderService = orderNumberProviderService;
        }

        public override Task StartAsync(CancellationToken cancellationToken)
        {
            return _orderNumberProviderService.LoadInitial();
        }
    }
}
