/*
 * Result of validating an order: either success with an optional order, or an error message, code
 * and list of ids.
 */
using System.Collections.Generic;
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;

namespace TelviDor.WebApi.Models
{
    public class ValidateOrder
    {
        /// <summary>
        /// Each access builds a new instance, with ErrorCode left at 0 and Order left null.
        /// </summary>
        public static ValidateOrder Success => new ValidateOrder {IsSuccess = true};
        public static ValidateOrder CreateSuccess(OrderDtoResponse order) => new ValidateOrder {IsSuccess = true, Order = order};

        public OrderDtoResponse Order { get; set; }
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
        public int ErrorCode { get; set; }
        public IEnumerable<int> Ids { get; set; }
    }
}
