/*
 * Describes a timed service on an order: an optional time limit and expected close date, a start
 * flag, and priced intervals, each tied to a tariff.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class OrderServiceDto
    {
        public int Id { get; set; }

        public int ServiceId { get; set; }

        public TimeSpan? TimeLimit { get; set; }

        public DateTime? ExpectedTimeLimitClosedDate { get; set; }

        /// <summary>
        /// Этот признак нужен, чтобы запускать строка заказа со сбросом цены и расчите времени
        /// </summary>
        public bool IsStarted { get; set; }

        public IEnumerable<OrderServiceItemIntervalDto> Intervals { get; set; }
    }

    public class OrderServiceItemIntervalDto
    {
        public int Id { get; set; }

        public decimal Price { get; set; }

        public int TariffId { get; set; }

        public int? TariffModificationId { get; set; }

        public DateTime StartedAt { get; set; }

        /// <summary>
        /// Nullable, unlike StartedAt, so an interval can exist without an end time.
        /// </summary>
        public DateTime? CompletedAt { get; set; }
    }
}
