/*
 * Wraps a completed order with a debt comment, a debt amount and an optional due date.
 */
using System;
using TelviDor.Shared.JsonConfig;
using Newtonsoft.Json;

namespace TelviDor.Shared.DTO
{
    public class CreateDebtOrderDto
    {
        /// <summary>
        /// Newtonsoft cannot create an interface on its own, so this converter is given
        /// CompleteOrderDto as the type paired with ICompleteOrderDto.
        /// </summary>
        [JsonConverter(typeof(InterfaceConverter<ICompleteOrderDto, CompleteOrderDto>))]
        public ICompleteOrderDto CompleteOrderDto { get; set; }

        public string CommentToDebt { get; set; }
        public decimal DebtAmount { get; set; }
        public DateTime? DueDate { get; set; }
    }
}
