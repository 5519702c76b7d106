/*
 * A settable tariff modification whose Price ServiceScheduleManager adds to an interval's hourly
 * price; TariffId ties it to one tariff.
 */
using System;

namespace Telvidor.Data.Schedule
{
    public class CustomTariffModification : ITariffModification, ICloneable
    {
        public CustomTariffModification(int id, string title, decimal price, int tariffId)
        {
            Id = id;
            Title = title;
            Price = price;
            TariffId = tariffId;
        }
        
        public int Id { get; set; }
        /// <summary>
        /// Title.
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Price.
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// TariffId.
        /// </summary>
        public int TariffId { get; set; }

        public object Clone()
        {
            // Makes a shallow copy; every member is a value type or an immutable string, so the
            // copy shares no mutable state.
            return this.MemberwiseClone();
        }
    }
}
