/*
 * Menu product contract: catalog fields, sale and combo flags, barcode data and an optional stock
 * remainder read through UseRemainder and Remainder, plus Clone for a copy of the product.
 */
using System.Collections.Generic;

namespace TelviDor.WPF.Models
{
    public interface IMenuProduct
    {
        int Id { get; set; }
        int Priority { get; set; } 
        string Title { get; set; }
        decimal Price { get; set; }
        decimal? Remainder { get; }
        bool InSale { get; set; }
        bool IsCombo { get; set; }
        bool IsConfiguredCombo { get; set; }
        int ProductCategoryId { get; set; }
        int BarCodePrinterId { get; set; }
        string BarCode { get; set; }
        string Icps { get; set; }
        bool UseInServicePercentage { get; set; }
        bool UseLabel { get; set; }
        bool IsCatchWeight { get; set; }

        bool UseRemainder { get; }

        string ImageSource { get; set; }

        /// <summary>
        /// Remainder has only a getter here, so these three methods are the interface's only way to
        /// change it; SetRemainder takes a nullable value.
        /// </summary>
        void SetRemainder(decimal? remainder);
        void RemoveRemainder(decimal quantity);
        void AddRemainder(decimal quantity);

        IMenuProduct Clone();
        IEnumerable<IComboCategory> ComboCategories { get; set; }
    }
}
