/*
 * Holds one line of a printed receipt for WPF binding: the constructor copies the position's
 * values, marks the line as shown, and for combo products with items builds the Combo text through
 * FillCombo. The get-only properties turn flags and amounts into Visibility values and title
 * strings for the print layout. Discount, TotalWithDiscount, Label, PackageName, ItemMargin and
 * DisplayTakeAway are not set by the parameterized constructor, so they must be assigned
 * afterwards for the related outputs to show.
 */
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Properties;
using System.Linq;
using System.Windows;

namespace TelviDor.WPF.PrinterView.Models
{
    public class PrintPosition
    {

        public PrintPosition()
        {

        }
        /// <summary>
        /// Only a combo with a non-null, non-empty item list gets its Combo text built here;
        /// otherwise Combo stays null.
        /// </summary>
        public PrintPosition(int number, int productId, string title, decimal count, decimal price, decimal total, string icps, string barCode,
            decimal vatPercent, decimal vatValue, bool isCombo, bool isTakeAway, string ownerType, System.Collections.Generic.IEnumerable<ProductComboItemViewModel> comboItemViewModels)
        {
            Number = number;
            ProductId = productId;
            Title = title;
            Count = count;
            Price = price;
            Total = total;
            ShowLine = true;
            IsCombo = isCombo;
            ComboItems = comboItemViewModels;
            // IsDefault is get-only, so this is the only place it is set; the parameterless
            // constructor leaves it false.
            IsDefault = !isCombo;
            Icps = icps;
            BarCode = barCode;
            VATPercent = vatPercent;
            VATValue = vatValue;
            IsTakeAway = isTakeAway;
            OwnerType = ownerType;
            if (isCombo && comboItemViewModels != null && comboItemViewModels.Count() > 0)
            {
                FillCombo(comboItemViewModels);
            }
        }

        /// <summary>
        /// Appends one line per combo item to the current Combo value, separated by "\n" with no
        /// trailing newline, and does nothing when IsCombo is false.
        /// </summary>
        public void FillCombo(System.Collections.Generic.IEnumerable<ProductComboItemViewModel> productComboItemViewModels)
        {
            if (IsCombo)
            {
                var comboItemCount = productComboItemViewModels.Count();
                for (int i = 0; i < comboItemCount; i++)
                {
                    var item = productComboItemViewModels.ElementAt(i);
                    // Each item's quantity is scaled by this position's Count, e.g. an item Count
                    // of 1.5 on a position Count of 2 prints 3 formatted by FormatNumber(2).
                    Combo += $"    -{item.ProductTitle} {(item.Count * Count).FormatNumber(2)} шт";
                    if (i + 1 < comboItemCount)
                    {
                        Combo += "\n";
                    }
                }
            }
        }

        public string OwnerType { get; set; }
        public int ProductId { get; set; }

        public bool IsTakeAway { get; set; }

        public bool IsDefault { get; }

        public bool IsCombo { get; set; }

        public Visibility ComboVisible
        {
            get
            {
                return IsCombo ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Collapsed rather than Hidden, so the discount row takes no space when Discount is zero
        /// or negative.
        /// </summary>
        public Visibility HasDiscount 
        {
             get
             {
                  return Discount > 0 ? Visibility.Visible : Visibility.Collapsed;
             }
        }
        public string Combo { get; set; }

        public System.Collections.Generic.IEnumerable<ProductComboItemViewModel> ComboItems { get; set; }

        public int Number { get; set; }

        public string Title { get; set; }

        public string Label { get; set; }

        public decimal Count { get; set; }

        public decimal Price { get; set; }

        public decimal Discount { get; set; }

        public decimal TotalWithDiscount { get; set; }

        public decimal Total { get; set; }

        public string NumberWithTitle
        {
            get
            {
                // Concatenating null adds nothing, e.g. Number 3 and Title "Tea" give "3. Tea", or
                // "3. Tea(" plus Resources.TakeAway plus ")" when DisplayTakeAway is set;
                // IsTakeAway is not consulted.
                return Number + ". " + Title + (DisplayTakeAway ? "(" + Resources.TakeAway + ")" : null);
            }
        }

        public string FiscalNumberWithTitle
        {
            get
            {
                // Same as NumberWithTitle, plus " (PackageName)" when PackageName has
                // non-whitespace text.
                return Number + ". " + Title + (DisplayTakeAway ? "(" + Resources.TakeAway + ")" : null) + (!string.IsNullOrWhiteSpace(PackageName) ? $" ({PackageName})" : "");
            }
        }

        public bool ShowLine { get; set; }

        public Visibility ShowLineVisibility
        {
            get
            {
                if (ShowLine)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public Thickness ItemMargin { get; set; }

        public string Icps { get; set; }
        public string BarCode { get; set; }

        public decimal VATPercent { get; set; }

        public string PackageName { get; set; }

        public decimal VATValue { get; set; }

        public Visibility HasVatValue
        {
            get
            {
                // Visibility depends on VATPercent, not on VATValue.
                return VATPercent > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool DisplayTakeAway { get; set; }
    }

}
