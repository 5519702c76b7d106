/*
 * Generic page containers: each holds one page of items as a list plus an item count, and the
 * subclasses add totals, counts or average times that travel alongside that same page.
 * PaginationTimeObject builds on the totals variant, so it carries every total plus an average
 * time, while the debt, courier and table-order variants derive straight from the base.
 */
using System.Collections.Generic;

namespace TelviDor.Domain.Entities.DTO
{
    public class PaginationObject<TModel>
    {
        /// <summary>
        /// This constructor leaves Items null, so code that builds a page this way must set Items
        /// before enumerating it.
        /// </summary>
        public PaginationObject()
        {

        }

        public PaginationObject(IEnumerable<TModel> items, int itemsCount)
        {
            // The sequence is copied into a new list, so later changes to the source do not show
            // in Items; a null items argument makes the List constructor throw
            // ArgumentNullException.
            Items = new List<TModel>(items);
            // ItemsCount is taken as given and never checked against Items, so it can hold a count
            // across all pages, for example 3 items on this page with itemsCount 250.
            ItemsCount = itemsCount;
        }

        public List<TModel> Items { get; set; }
        public int ItemsCount { get; set; }
    }

    public class PaginationObjectWithTotal<TModel> : PaginationObject<TModel>
    {
        public decimal Total { get; set; }
        public decimal TotalCash { get; set; }
        public decimal TotalCard { get; set; }
        public decimal TotalDiscount { get; set; }
        public decimal TotalChange { get; set; }
        public decimal TotalIfDiscountDoesntExsit { get; set; }
        public int TotalOrdersCount { get; set; }
        public decimal TotalExternalAmount { get; set; }
        public decimal TotalDebt { get; set; }
        public decimal TotalPayedDebt { get; set; }
        public decimal Cashback { get; set; }
    }
    
    public class PaginationDebtObject<TModel> : PaginationObject<TModel>
    {
        public decimal TotalDebt { get; set; }
        public decimal TotalPayedDebt { get; set; }
        public int TotalCustomersCount { get; set; }
        public decimal TotalOverdueDebt { get; set; }
        public int TotalOverdueCustomersCount { get; set; }
    }

    public class PaginationTimeObject<TModel> : PaginationObjectWithTotal<TModel>
    {
        public System.TimeSpan AverageTime { get; set; }
    }

    public class PaginationCourierObject<TModel> : PaginationObject<TModel>
    {
        public int TakeAwayOrdersCount { get; set; }
        public int DeliverOrdersCount { get; set; }
        public System.TimeSpan AverageTime { get; set; }
        public decimal Total { get; set; }
        public decimal TotalDeliver { get; set; }
        public decimal TotalTakeAway { get; set; }
        public decimal DeliveryPrice { get; set; }
    }

    public class PaginationTableOrderObject<TModel> : PaginationObject<TModel>
    {
        public int NotCanceledOrdersCount { get; set; }
        public decimal WorkerSalary { get; set; }
        public decimal ServiceTotal { get; set; }
        public decimal Total { get; set; }
        public decimal TotalDebt { get; set; }
        public bool AnyWaitingStatus { get; set; }
    }
}
