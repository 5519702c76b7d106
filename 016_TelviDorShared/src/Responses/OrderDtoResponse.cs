/*
 * Returns an order's money summary: totals, paid amount, change, discount, cashback, service
 * percentage and delivery price, all as decimals, along with the order number, creation time,
 * payments, prepayments, fiscal data and debt amounts. There is no logic and there are no JSON
 * attributes, so serialized names are the property names.
 */
using System;
using System.Collections.Generic;
using TelviDor.Shared.DTO;

namespace TelviDor.Shared.Responses
{
    public class OrderDtoResponse
    {
        public int CallCenterOrderId { get; set; }
        public decimal Total { get; set; }
        public int OrderId { get; set; }
        public decimal PayedTotal { get; set; }
        public decimal Change { get; set; }
        public decimal DiscountTotal { get; set; }
        public decimal Cashback { get; set; }
        public decimal ServicePercentage { get; set; }
        public DateTime Created { get; set; }
        public string OrderNumber { get; set; }
        public bool ToTheDoor { get; set; }
        public decimal DeliverPrice { get; set; }
        public IEnumerable<PaymentOrderDto> PaymentOrders { get; set; }
        public IEnumerable<PreOrderPrePaymentGetDto> PrePayments { get; set; }
        /// <summary>
        /// IsFiskal and IsFiskalCanceled are separate flags. Nothing here ties them to each other
        /// or to whether FiskalData is set.
        /// </summary>
        public bool IsFiskal { get; set; }
        public bool IsFiskalCanceled { get; set; }
        public FiskalDto FiskalData { get; set; }
        public QuavonoOrderResponseDto QuavonoResponse { get; set; }
        public decimal DebtAmount { get; set; }
        public decimal TotalDebtAmount { get; set; }
    }
}
