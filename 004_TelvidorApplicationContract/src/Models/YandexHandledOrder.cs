/*
 * Outcome of handling an external order. It holds the order's lines and kitchen data, number, id,
 * worker, total and closed flag, plus a call-center order and an external detail object.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Shared.DTO;
using Telvidor.Application.Contract.Models.Common;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    public class YandexHandledOrder
    {
        /// <summary>
        /// Both OrderItems and KitchenData.OrderItems can hold lines, and nothing here keeps them
        /// the same.
        /// </summary>
        public IEnumerable<IAmOrderItem> OrderItems
        {
            get;
            set;
        }

        public IOrderKitchenData KitchenData
        {
            get;
            set;
        }

        public string OrderNumber
        {
            get;
            set;
        }

        public int OrderId
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so a handled order may have no worker.
        /// </summary>
        public int? WorkerId
        {
            get;
            set;
        }

        public decimal Total
        {
            get;
            set;
        }

        public bool IsClosed
        {
            get;
            set;
        }

        public CallCenterOrderDTO CallCenterOrder {
            get; 
            set;
        }

        public ExternalYandexDetailDto ExternalYandexDetail {
            get; 
            set;
        }
    }
}
