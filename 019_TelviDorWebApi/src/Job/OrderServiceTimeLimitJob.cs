/*
 * Quartz job that ends an order's timed service. It reads the order id and a timestamp from the
 * job data and stops the service through the order service inside a fresh DI scope. On success it
 * broadcasts the order and table ids to every CommonHub client. A failed stop is only logged, and
 * nothing is sent.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using TelviDor.Shared.DTO;
using TelviDor.WebApi.Hubs;
using Telvidor.Application.Contract.Services;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Quartz;

namespace TelviDor.WebApi.Job
{
    public class OrderServiceTimeLimitJob: IJob
    {
        private readonly ILogger<OrderServiceTimeLimitJob> _logger;
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public OrderServiceTimeLimitJob(ILogger<OrderServiceTimeLimitJob> logger,
            IServiceScopeFactory serviceScopeFactory)
        {
            _logger = logger;
            _serviceScopeFactory = serviceScopeFactory;
        }

        public async Task Execute(IJobExecutionContext context)
        {
            var orderId = int.Parse(context.JobDetail.JobDataMap["id"].ToString()!);
            var date = GetDate(context.JobDetail.JobDataMap["date"]);

            // A scope per run gives the scoped services their own lifetime and disposes them when
            // Execute returns.
            using var scope = _serviceScopeFactory.CreateScope();
            var orderServices = scope.ServiceProvider.GetRequiredService<IOrderServiceService>();
            
            
            var stoppedResult = await orderServices.StopService(orderId, date);

            if (!stoppedResult.IsSuccess)
            {
                _logger.LogError(
                    $"Something went wrong while stop service {stoppedResult.ErrorCode}-{stoppedResult.Message} orderid = {orderId}");
                return;
            }

            var hubContext = scope.ServiceProvider.GetRequiredService<IHubContext<CommonHub>>();

            // The ids come from the stop result, not from the job data.
            await hubContext.Clients.All.SendAsync("ServiceTimeLimitEnded", new ServiceTimeLimitCompleted()
            {
                OrderId = stoppedResult.Value.OrderId,
                TableId = stoppedResult.Value.TableId
            });
        }

        /// <summary>
        /// The text must match exactly: two-digit day and month, four-digit year and 24-hour time.
        /// Any other shape throws FormatException.
        /// </summary>
        private DateTime GetDate(object date)
        {
            return DateTime.ParseExact(date.ToString()!, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
