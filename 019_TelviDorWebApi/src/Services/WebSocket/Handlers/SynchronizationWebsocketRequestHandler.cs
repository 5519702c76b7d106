/*
 * Routes incoming synchronization WebSocket messages to the CRUD message handler, based on the
 * message's "model" property. SubscribeWebSocketMessages must be called first, because it attaches
 * the callback to the client's event. For "Product", "Category" or "Worker", the full text is
 * deserialized into the matching typed root, and only its ModelFields are passed on. The callback
 * does not await the handler's task. Instead, it observes the task on the thread pool, so failures
 * are logged and not thrown back into the client.
 */
using TelviDor.Shared.Websocket;
using TelviDor.WebApi.Services.WebSocket.Client;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using Websocket.Client;

namespace TelviDor.WebApi.Services.WebSocket.Handlers
{
    public class SynchronizationWebsocketRequestHandler : ISynchronizationWebsocketRequestHandler
    {
        private readonly ILogger<SynchronizationWebsocketRequestHandler> _logger;
        private readonly SynchronizationWebsocketClient _websocketClient;
        private readonly ISynchronizationWebsocketCRUDMessageHandler _synchronizationWebsocketCRUDMessageHandler;
        public SynchronizationWebsocketRequestHandler(ILogger<SynchronizationWebsocketRequestHandler> logger,
            SynchronizationWebsocketClient websocketClient,
            ISynchronizationWebsocketCRUDMessageHandler synchronizationWebsocketCRUDMessageHandler)
        {
            _logger = logger;
            _websocketClient = websocketClient;
            _synchronizationWebsocketCRUDMessageHandler = synchronizationWebsocketCRUDMessageHandler;
        }
        /// <summary>
        /// Each call attaches the callback again, so after two calls every message is processed
        /// twice.
        /// </summary>
        public void SubscribeWebSocketMessages() => _websocketClient.OnMessageReceivedEvent += WebsocketClient_OnMessageReceivedEvent;
        private void WebsocketClient_OnMessageReceivedEvent(ResponseMessage responseMessage)
        {
            // JObject.Parse throws on text that is not a JSON object, and nothing here catches
            // that exception.
            var jsonObj = JObject.Parse(responseMessage.Text);
            // Messages with no "model" property, or with a blank model value, are dropped
            // silently.
            if (!jsonObj.TryGetValue("model", out var modelObj))
                return;
            var model = modelObj.Value<string>();
            if (string.IsNullOrWhiteSpace(model))
                return;
            Task task = null;
            // The comparisons are exact and case-sensitive. For example, "product" matches none of
            // the branches, task stays null, and the message is dropped at the null check below.
            if (model == "Product")
            {
                var product = JsonConvert.DeserializeObject<SynchronizationWebsocketRoot<WebsocketProduct>>(responseMessage.Text);
                task = _synchronizationWebsocketCRUDMessageHandler.HandleProduct(product.ModelFields);
            }
            if (model == "Category")
            {
                var category = JsonConvert.DeserializeObject<SynchronizationWebsocketRoot<WebsocketCategory>>(responseMessage.Text);
                task = _synchronizationWebsocketCRUDMessageHandler.HandleCategory(category.ModelFields);
            }
            if (model == "Worker")
            {
                var worker = JsonConvert.DeserializeObject<SynchronizationWebsocketRoot<WebsocketWorker>>(responseMessage.Text);
                task = _synchronizationWebsocketCRUDMessageHandler.HandleWorker(worker.ModelFields);
            }
            if (task == null)
                return;
            // The handler method has already started running when it was called above. This
            // wrapper only waits for it to finish and turns an exception into a log entry, so the
            // exception is not left unobserved.
            Task.Run(async () =>
            {
                try
                {
                    await task;
                    _logger.LogInformation("Success");
                }
                catch (Exception exception)
                {
                    _logger.LogError(exception.ToString());
                }
            });//Так нужно, потому что task асинхронный, в противном случае оно синхронно будет ждать окончания задачи, что выглядит плохо, потому что задачи могут быть выполнены за минуты
        }
    }
}
