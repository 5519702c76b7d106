/*
 * Describes a product for kitchen output: id, title, print properties, a combo flag and combo
 * items as id and decimal amount pairs.
 */
using TelviDor.Domain.Entities;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models.Common
{
    public class ProductKitchenInfo
    {
        public ProductKitchenInfo(int id, string title, PrintProductPropertyItem printProperty,
            bool isCombo, IEnumerable<IdAndAmountDecimal> comboItems)
        {
            Id = id;
            Title = title;
            PrintProperty = printProperty;
            IsCombo = isCombo;
            ComboItems = comboItems;
        }

        public int Id { get; }
        public string Title { get; }
        public PrintProductPropertyItem PrintProperty { get; }
        public bool IsCombo { get; }
        /// <summary>
        /// ComboItems is the only property with a setter, so the list can be replaced after
        /// construction.
        /// </summary>
        public IEnumerable<IdAndAmountDecimal> ComboItems { get; set; }
    }
}
