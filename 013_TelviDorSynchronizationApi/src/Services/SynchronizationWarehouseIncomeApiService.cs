/*
 * Pushes real-time warehouse notifications for incomes, inventories, ingredient write-offs,
 * movements, transactions and semi-products to the synchronization service. Each public method
 * only builds a path of the form real-time-<entity>/{id}/<event> and passes it with the request
 * object to the private generic MakeRequest. MakeRequest serializes that object to JSON and sends
 * it as a PUT. Each method returns a plain Task and discards the response, so callers observe only
 * exceptions thrown by the client, never the status or body.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Request;
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Services
{
    public class SynchronizationWarehouseIncomeApiService : ISynchronizationWarehouseIncomeApiService
    {
        private readonly SynchronizationHttpClient _client;

        public SynchronizationWarehouseIncomeApiService(SynchronizationHttpClient client)
        {
            _client = client;
        }

        public async Task IncomeAccepted(int id, RealTimeRequest realTimeRequest)
        {
            var uri = $"real-time-income/{id}/accepted";
            await MakeRequest(uri, realTimeRequest);
        }

        public async Task IncomeCanceled(int id, RealTimeRequest realTimeRequest)
        {
            var uri = $"real-time-income/{id}/canceled";
            await MakeRequest(uri, realTimeRequest);
        } 
        
        public async Task InventoryCanceled(int id, RealTimeRequest realTimeRequest)
        {
            var uri = $"real-time-inventory/{id}/canceled";
            await MakeRequest(uri, realTimeRequest);
        }

        public async Task InventoryAccepted(int id, RealTimeRequest realTimeRequest)
        {
            var uri = $"real-time-inventory/{id}/accepted";
            await MakeRequest(uri, realTimeRequest);
        }

        public async Task InventoryUpdated(int id, RealTimeRequest realTimeRequest)
        {
            var uri = $"real-time-inventory/{id}/updated";
            await MakeRequest(uri, realTimeRequest);
        }

        /// <summary>
        /// Creation is reported on the "accepted" path, so IngredientWriteoffCreated(12, ...) PUTs
        /// to real-time-ingredient-writeoff/12/accepted.
        /// </summary>
        public async Task IngredientWriteoffCreated(int id, RealTimeRequest realTimeRequest)
        {
            var uri = $"real-time-ingredient-writeoff/{id}/accepted";
            await MakeRequest(uri, realTimeRequest);
        }

        public async Task IngredientWriteoffCanceled(int id, RealTimeRequest realTimeRequest)
        {
            var uri = $"real-time-ingredient-writeoff/{id}/canceled";
            await MakeRequest(uri, realTimeRequest);
        }

        /// <summary>
        /// Carries a typed payload of IngredientWriteoffEditedDto, while the accepted and canceled
        /// variants send the non-generic RealTimeRequest.
        /// </summary>
        public async Task IngredientWriteoffEdited(int id, RealTimeRequest<IngredientWriteoffEditedDto> realTimeRequest)
        {
            var uri = $"real-time-ingredient-writeoff/{id}/edited";
            await MakeRequest(uri, realTimeRequest);
        }

        /// <summary>
        /// Both movement events carry a WorkerIdDto payload in the request.
        /// </summary>
        public async Task MovementAccepted(int id, RealTimeRequest<WorkerIdDto> realTimeRequest)
        {
            var uri = $"real-time-movement/{id}/accepted";
            await MakeRequest(uri, realTimeRequest);
        }

        public async Task MovementCanceled(int id, RealTimeRequest<WorkerIdDto> realTimeRequest)
        {
            var uri = $"real-time-movement/{id}/canceled";
            await MakeRequest(uri, realTimeRequest);
        }

        /// <summary>
        /// Like write-offs, a created transaction goes to the "accepted" path, e.g. id 5 gives
        /// real-time-transaction/5/accepted.
        /// </summary>
        public async Task TransactionCreated(int id, RealTimeRequest realTimeRequest)
        {
            var uri = $"real-time-transaction/{id}/accepted";
            await MakeRequest(uri, realTimeRequest);
        }

        public async Task TransactionCanceled(int id, RealTimeRequest realTimeRequest)
        {
            var uri = $"real-time-transaction/{id}/canceled";
            await MakeRequest(uri, realTimeRequest);
        }
        
        /// <summary>
        /// The payload type is left open to the caller, and the path nests "shift/updated" under
        /// the transaction id.
        /// </summary>
        public async Task ShiftTransactionUpdated<T>(int id, RealTimeRequest<T> realTimeRequest)
        {
            var uri = $"real-time-transaction/{id}/shift/updated";
            await MakeRequest(uri, realTimeRequest);   
        }

        public async Task SemiProductAccepted(int id, RealTimeRequest realTimeRequest)
        {
            var uri = $"real-time-semi-product/{id}/accepted";
            await MakeRequest(uri, realTimeRequest);
        }

        public async Task SemiProductCanceled(int id, RealTimeRequest realTimeRequest)
        {
            var uri = $"real-time-semi-product/{id}/canceled";
            await MakeRequest(uri, realTimeRequest);
        }

        /// <summary>
        /// Being generic lets both RealTimeRequest and RealTimeRequest&lt;T&gt; share this single
        /// send path, and Newtonsoft serializes the object's runtime type.
        /// </summary>
        private async Task MakeRequest<T>(string uri, T data)
        {
            var httpContent = new StringContent(
                JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
            // The returned response is ignored, so a 4xx or 5xx reply still completes the Task
            // normally.
            await _client.PutAsync(uri, httpContent);
        }
    }
}
