/*
 * Holds the call-center orders shown to the operator, led by a placeholder entry from
 * CallCenterOrder.GetInitial. Load fills Orders from the API. The SignalR status event updates
 * matching entries or appends new ones on the application dispatcher. Cancel and Close remove an
 * entry once the API reports success.
 */
using TelviDor.API;
using TelviDor.API.Interfaces;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.State.Accounts;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace TelviDor.WPF.Stores
{
    public class CallCenterOrderStore
    {
        private readonly IAccountStore _accountStore;
        private readonly IApiClient _apiClient;
        private readonly SignalRService _signalRService;
        /// <summary>
        /// Single-slot gate for Load, tried with a zero timeout, so an overlapping Load returns at
        /// once instead of queueing.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        public ObservableCollection<CallCenterOrder> Orders { get; } = new ObservableCollection<CallCenterOrder>();
        public CallCenterOrderStore(IAccountStore accountStore, IApiClient apiClient, SignalRService signalRService)
        {
            _accountStore = accountStore;
            _apiClient = apiClient;
            _signalRService = signalRService;

            _signalRService.CallCenterOrdersStatusUpdatedEvent += OrderStatusUpdated;
        }
        /// <summary>
        /// For each DTO, an order with the same OrderId gets its status, error data and number
        /// updated; an unknown id becomes a new CallCenterOrder for the current account.
        /// </summary>
        private void OrderStatusUpdated(IEnumerable<GetActiveCallCenterOrderDto> callCenterOrderDtos)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (var dto in callCenterOrderDtos)
                {
                    var vm = Orders.FirstOrDefault(t => t.OrderId == dto.Id);

                    if (vm != null)
                    {
                        vm.StatusUpdated(dto.Status, dto.ErrorData, dto.OrderNumber);
                    }
                    else
                    {
                        Orders.Add(new CallCenterOrder(dto, _accountStore.CurrentAccount));
                    }
                }
            });
        }
        public async Task Load()
        {
            if (!await _semaphore.WaitAsync(0))
            {
                return;
            }

            try
            {
                // The placeholder goes in first so it stays at the top, then one entry per DTO. If
                // the API throws, the list keeps only the placeholder and the semaphore is still
                // released.
                Orders.Clear();

                Orders.Add(CallCenterOrder.GetInitial());
                IEnumerable<GetActiveCallCenterOrderDto> orders = await _apiClient.GetCallCenterOrders();

                foreach (var dto in orders)
                {
                    Orders.Add(new CallCenterOrder(dto, _accountStore.CurrentAccount));
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Any exception from the API becomes a failed Result carrying
        /// Constants.SomethingWentWrong. IsBusy is cleared on every path, and the order leaves the
        /// list only on success.
        /// </summary>
        public async Task<Result> Cancel(CallCenterOrder order)
        {
            order.IsBusy = true;
            try
            {
                var response = await _apiClient.CancelCallCenterOrder(order.OrderId);
                if (response.IsSuccess)
                {
                    Orders.Remove(order);
                }
                return response;
            }
            catch (System.Exception)
            {
                return Result.CreateFail(Constants.SomethingWentWrong);
            }
            finally
            {
                order.IsBusy = false;
            }
        }
        /// <summary>
        /// Removes the order only for a non-null successful result. The result itself is not
        /// returned, and API exceptions are not caught here.
        /// </summary>
        public async Task Close(CallCenterOrder order)
        {
            var result = await _apiClient.CloseCallCenterOrder(order.OrderId);

            if (result != null && result.IsSuccess)
            {
                Orders.Remove(order);
            }
        }
    }
}
