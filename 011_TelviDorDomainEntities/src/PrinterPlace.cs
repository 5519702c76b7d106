/*
 * Names a printing destination by printer name and title, and links it to products both directly
 * and through ProductPrinterPlace rows.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    public class PrinterPlace : BaseEntity, INeedSync, ISyncable
    {
        public string PrinterName { set; get; }
        public string Title { set; get; }

        public virtual ICollection<ProductPrinterPlace> ProductPrinterPlaces { get; set; }
        public virtual ICollection<Product> Products { get; set; }

        public bool NeedSync { get; set; }
        public Guid SyncId { get; set; }

        /// <summary>
        /// Only Id, Title, PrinterName and SyncId are copied, so the copy has null product
        /// collections and NeedSync set to false.
        /// </summary>
        public PrinterPlace Clone()
        {
            return new PrinterPlace
            {
                Id = Id,
                Title = Title,
                PrinterName = PrinterName,
                SyncId = SyncId
            };
        }
    }
}
