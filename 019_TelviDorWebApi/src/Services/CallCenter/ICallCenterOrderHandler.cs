/*
 * Contract on the call-center side for handling an order together with its customer, address and
 * kitchen comment, and for assigning orders to a courier or removing them from one.
 */
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;

namespace TelviDor.WebApi.Services.CallCenter
{
    public interface ICallCenterOrderHandler
    {
        Task<Result<CallCenterOrderResponse>> HandleOrder(int orderId, CustomerAndAddress customerAndAddress,string commentToKitchen, string idempotencyKey, bool isNewOrder);

        /// <summary>
        /// Assignment takes the order ids, the courier and a timestamp, while unassignment needs
        /// only the ids.
        /// </summary>
        Task<Result> AssignOrder(IEnumerable<int> orderIdList, int courierId, DateTime dateTime);

        Task<Result> UnAssignOrder(IEnumerable<int> orderIdList);
    }
}
