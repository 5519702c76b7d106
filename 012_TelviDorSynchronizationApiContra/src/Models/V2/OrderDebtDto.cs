/*
 * Records a debt on one order for one customer: the amount, the recording worker, copied customer
 * name and phone, an optional due date and a FullyPayed flag. Its route equals EntityToUrl's value
 * for OrderDebt.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class OrderDebtDto : IDto
    {
        public int Id { get; set; }

        public DateTime CreatedAt { get; set; }

        public string Comment { get; set; }

        public decimal Amount { get; set; }

        public int OrderId { get; set; }

        public int CustomerId { get; set; }

        public string CustomerName { get; set; }

        public int WorkerServerId { get; set; }

        public bool FullyPayed { get; set; }

        public string CustomerPhoneNumber { get; set; }

        public DateTime? DueDate { get; set; }

        public string Url => "orderdebt";

    }

}
