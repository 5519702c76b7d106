/*
 * One product row for a category detail report, with date, count, price, total, order number,
 * order type and a call-center flag.
 */
using TelviDor.Domain.Entities;
using System;

namespace TelviDor.Shared.Models
{
    public class CategoryDetailReport : IHaveOrderTypeAndCallCenter
    {
        public string ProductTitle { get; set; }

        public DateTime Created { get; set; }

        public double Count { get; set; }

        public decimal Price { get; set; }

        public decimal Total { get; set; }

        public string OrderNumber { get; set; }

        public OrderType OrderType { get; set; }
        public bool IsCallCenter { get; set; }
    }
}
