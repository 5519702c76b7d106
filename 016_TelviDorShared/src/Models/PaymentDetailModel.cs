/*
 * One line within PaymentDetailRoot.PaymentDetails, holding product title, count, price,
 * SelfPrice, total, worker name, a deletion flag and the creation time.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;

using System;

namespace TelviDor.Shared.Models
{
    public class PaymentDetailModel
    {
        public int Id { get; set; }
        public decimal SelfPrice { get; set; }
        public string ProductTitle { get; set; }

        /// <summary>
        /// Count is a double while the prices are decimal, so any arithmetic between them needs an
        /// explicit conversion.
        /// </summary>
        public double Count { get; set; }

        public decimal Price { get; set; }

        public decimal Total { get; set; }

        public string WorkerFIO { get; set; }

        public bool IsDeleted { get; set; }

        public DateTime Created { get; set; }
    }
}
