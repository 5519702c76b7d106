/*
 * Settable record of one stop-list change for a product, with a quantity, an unlimited flag and a
 * timestamp.
 */
using System;

namespace Telvidor.Application.Contract.Models
{
    public class StopListChange
    {
        public int ProductId
        {
            get;
            set;
        }

        public decimal Quantity
        {
            get;
            set;
        }
        /// <summary>
        /// Quantity and IsUnlimited are independent here, and nothing ties them together.
        /// </summary>
        public bool IsUnlimited
        {
            get;
            set;
        }
        /// <summary>
        /// Время успешного сохранения изменения стоп листа
        /// </summary>
        public DateTime Timestamp
        {
            get;
            set;
        }
    }
}
