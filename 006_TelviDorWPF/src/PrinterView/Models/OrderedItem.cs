/*
 * Describes one numbered line of a printed order, with its title, quantity, price, total and VAT
 * details. Visibility properties let the printed layout hide the separator line, the combo block
 * and the VAT row. For a combo product, the constructor builds a multi-line text listing each
 * component with its quantity scaled by the ordered count.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TelviDor.WPF.Models.ViewModels;

namespace TelviDor.WPF.PrinterView.Models
{
    public class OrderedItem
    {
        public OrderedItem(
            int number,
            string title,
            double count,
            decimal price,
            decimal total,
            string icps,
            string barCode,
            decimal vatPercent,
            decimal vatValue,
            bool isCombo,
            IEnumerable<ProductComboItemViewModel> comboItemViewModels
            )
        {
            Number = number;
            Title = title;
            Count = count;
            Price = price;
            Total = total;
            ShowLine = true;
            IsCombo = isCombo;
            ComboItems = comboItemViewModels;
            // IsDefault is always the opposite of IsCombo, so the layout can show exactly one of
            // the two item templates.
            IsDefault = !isCombo;
            Icps = icps;
            BarCode = barCode;
            VATPercent = vatPercent;
            VATValue = vatValue;
            // A VAT value of exactly zero hides the VAT row; any other value, including a negative
            // one, shows it.
            HasVatValue = vatValue == 0 ?  Visibility.Collapsed : Visibility.Visible;

            // Combo is left null when the item is not a combo or has no components. String
            // concatenation with += treats the starting null as empty.
            if (isCombo && comboItemViewModels != null && comboItemViewModels.Count() > 0)
            {
                var itemsCount = comboItemViewModels.Count();
                for (int i = 0; i < itemsCount; i++)
                {
                    var item = comboItemViewModels.ElementAt(i);
                    // Component quantity is multiplied by the ordered count and right-aligned to
                    // width 2. For example, a component count of 2 in an order of 3 prints as "
                    // 6".
                    Combo += $"    -{item.ProductTitle} {item.Count * count,2} шт";

                    // A newline is added only between entries, so the text has no trailing line
                    // break.
                    if (i + 1 < itemsCount)
                    {
                        Combo += $"\n";
                    }
                }
            }
        }
        public bool IsDefault { get; }
        public bool IsCombo { get; }
        public Visibility ComboVisible
        {
            get
            {
                if (!IsCombo)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }
        public string Combo { get; set; }
        public IEnumerable<ProductComboItemViewModel> ComboItems { get; set; }
        public int Number { get; set; }
        public string Title { get; set; }
        public double Count { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        /// <summary>
        /// Gives text such as "3. Soup" for Number 3 and Title "Soup".
        /// </summary>
        public string NumberWithTitle { get => Number.ToString() + ". " + Title; }
        public bool ShowLine { get; set; }
        public Visibility ShowLineVisibility 
        { 
            get 
            {
                if (!ShowLine)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            } 
        }

        public string Icps { get; set; }
        public string BarCode { get; set; }
        public decimal VATPercent { get; set; }
        public decimal VATValue { get; set; }
        public Visibility HasVatValue { get; }

    }
}
