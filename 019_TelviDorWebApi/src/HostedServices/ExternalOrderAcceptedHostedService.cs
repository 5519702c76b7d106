/*
 * Every ten seconds, reports waiting orders not yet marked accepted to the synchronization API and
 * flags each one the API confirms. Each pass opens a scope, resolves the order store, logger and
 * API client, and picks the call by order type. Call-center orders go through
 * CallCenterOrderAccepted, keyed by ArticulId. The three external types send an "Accepted" status
 * transition, keyed by the request's OrderId. Setting Accepted on the stored value drops the order
 * from later passes; every other order is retried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.WebApi.Stores;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.HostedServices
{
    public class ExternalOrderAcceptedHostedService : BackgroundService
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public ExternalOrderAcceptedHostedService(IServiceScopeFactory serviceScopeFactory)
        {
            _serviceScopeFactory = serviceScopeFactory;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                await PublishOrderEvents(stoppingToken);
            }
        }

        /// <summary>
        /// The ten-second wait sits outside the try, so cancellation during it leaves the method
        /// instead of being logged.
        /// </summary>
        private async Task PublishOrderEvents(CancellationToken cancellationToken)
        {
            while(cancellationToken.IsCancellationRequested == false)
            {
                //Every 10 seconds
                await Task.Delay(TimeSpan.FromSeconds(10), cancellationToken);

                using (var scope =  _serviceScopeFactory.CreateScope())
                {
                    var orderAcceptedStore = scope.ServiceProvider.GetRequiredService<ExternalWaitingOrderStore>();
                    var logger = scope.ServiceProvider.GetRequiredService<ILogger<ExternalOrderAcceptedHostedService>>();
                    // This and the next variable resolve ISynchronizationApiClient from the same
                    // scope; one serves call-center orders, the other external ones.
                    var orderApiService = scope.ServiceProvider.GetRequiredService<ISynchronizationApiClient>();
                    var synchronizationApiClient = scope.ServiceProvider.GetRequiredService<ISynchronizationApiClient>();
                    try
                    {
                        var acceptedResultsModels = orderAcceptedStore.Orders.Where(t => t.Value.Accepted == false);
                        foreach (var acceptedResult in acceptedResultsModels)
                        {
                            // The request built from the stored order supplies the fields copied
                            // into either payload below.
                            var acceptedRequest = acceptedResult.Value.GetAcceptedRequest();
                            // Stays null for a type that is neither CallCenter nor external, so
                            // such an order is never flagged and is revisited every pass.
                            ResponseResult? response = null;
                            if (acceptedResult.Value.Type is EOrderType.CallCenter)
                            {
                                response = await orderApiService.CallCenterOrderAccepted(acceptedResult.Value.ArticulId, new CallCenterOrderAcceptedV2Dto
                                {
                                    ErrorCode = acceptedRequest.ErrorCode,
                                    ErrorMessage = acceptedRequest.ErrorMessage,
                                    OrderNumber = acceptedRequest.OrderNumber,
                                    Success = acceptedRequest.Success,
                                    Version = acceptedRequest.Version
                                });
                            }
                            
                            // CallCenter is not among the external types, so at most one call is
                            // made per order.
                            if(IsExternal(acceptedResult.Value.Type))
                            {
                                response = await synchronizationApiClient.StatupUpdated(acceptedRequest.OrderId, new OrderStatusTransitionDto
                                {
                                    Status = "Accepted",
                                    Metadata = new Dictionary<string, object>
                                    {
                                        ["orderNumber"] = acceptedRequest.OrderNumber,
                                        ["event"] = acceptedRequest.Event
                                    }
                                });
                            }

                            if (response != null && response.Success)
                            {
                                acceptedResult.Value.Accepted = true;
                            }
                        }
                    }
                    catch (HttpRequestException) {
                        logger.LogError("Сервер не отвечает (таймаут)");
                        // This wait takes no token, so shutdown is not observed until it ends.
                        // Together with the ten-second wait, a failed request spaces passes 25
                        // seconds apart.
                        await Task.Delay(TimeSpan.FromSeconds(15));
                        continue;
                    }
                    catch (TaskCanceledException)
                    {
                        logger.LogError("Сервер долго не отвечает (возможен таймаут)");
                        await Task.Delay(TimeSpan.FromSeconds(15));
                        continue;
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Что то пошло не так при попытке оповестить что заказ был принят точкой");
                    }
                }
            }
        }

        /// <summary>
        /// True only for ExternalUpdated, ExternalCreated and ExternalCanceled; every other type,
        /// CallCenter included, gives false.
        /// </summary>
        private bool IsExternal(EOrderType eOrderType)
        {
            return (eOrderType == EOrderType.ExternalUpdated
                || eOrderType == EOrderType.ExternalCreated
                || eOrderType == EOrderType.ExternalCanceled);
        }
    }
}
