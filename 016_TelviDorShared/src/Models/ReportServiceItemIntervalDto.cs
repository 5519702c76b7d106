/*
 * One tariff interval of a timed service, with cost, price, modification and times. It derives a
 * display title, a combined price and whole minutes.
 */
using System;

namespace TelviDor.Shared.Models
{
    public class ReportServiceItemIntervalDto
    {
        public int Id { get; set; }
        public int TariffId { get; set; }
        public string TariffTitle { get; set; }
        /// <summary>
        /// Cost is stored separately and is not tied to DisplayPrice.
        /// </summary>
        public decimal Cost { get; set; }
        public decimal Price { get; set; }
        public decimal ModificationPrice { get; set; }

        public DateTime StartedAt { get; set; }
        public DateTime? CompletedAt { get; set; }
        public TimeSpan ElapsedTime { get; set; }
        public string ModificationTitle { get; set; }

        /// <summary>
        /// Appends the modification to the tariff title, so "Hourly" with "Night" gives "Hourly +
        /// Night". A blank modification leaves only the tariff title.
        /// </summary>
        public string Title => string.IsNullOrWhiteSpace(ModificationTitle)
            ? TariffTitle
            : $"{TariffTitle} + {ModificationTitle}";

        /// <summary>
        /// Price 100 plus ModificationPrice 20 gives 120.
        /// </summary>
        public decimal DisplayPrice => Price + ModificationPrice;

        /// <summary>
        /// Rounds any part of a minute up: 12 min 1 s gives 13, and exactly 12 min gives 12.
        /// </summary>
        public int TotalMinutes => (int) Math.Ceiling(ElapsedTime.TotalMinutes);
    }
}
