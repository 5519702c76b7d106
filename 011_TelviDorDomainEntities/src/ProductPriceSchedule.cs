/*
 * Time window in which a product gets another price, with an active flag and the worker who set
 * it.
 */
using TelviDor.Domain.Entities.Common;
using System;

namespace TelviDor.Domain.Entities
{
    public class ProductPriceSchedule : BaseEntity
    {
        public TimeSpan FromTime { get; set; }
        public TimeSpan ToTime { get; set; }

        public Product Product { get; set; }
        public int ProductId { get; set; }

        public bool IsActive { get; set; }
        public decimal NewPrice { get; set; }
        public int WorkerId { get; set; }
        public Worker Worker { get; set; }

        /// <summary>
        /// For FromTime 09:30, ToTime 14:00, NewPrice 25000 and a product titled Soup this gives
        /// 09:30-14:00 25000 = Soup; a null Product leaves the text after = empty.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0:hh':'mm}-{1:hh':'mm} {2} = {3}", FromTime, ToTime, NewPrice, Product?.Title);
        }

        /// <summary>
        /// Copies Id, ProductId, WorkerId, both times, the price and the flag, but not the Product
        /// or Worker navigations.
        /// </summary>
        public ProductPriceSchedule Clone()
        {
            return new ProductPriceSchedule
            {
                FromTime = FromTime,
                Id = Id,
                IsActive = IsActive,
                NewPrice = NewPrice,
                ProductId = ProductId,
                ToTime = ToTime,
                WorkerId = WorkerId
            };
        }

    }
}
