/*
 * Editable item that pairs a product id with its title and a fractional count. Title and count go
 * through SetProperty, while ProductId is a plain auto-property.
 */
namespace TelviDor.WPF.Models.ViewModels
{
    public class ReadyProductItemViewModel : CreateUpdateItemViewModel
    {
        public int ProductId { get; set; }

        private string _productTitle;

        public string ProductTitle
        {
            get { return _productTitle; }
            set { SetProperty(ref _productTitle, value); }
        }

        private double _count;

        public double Count
        {
            get { return _count; }
            set { SetProperty(ref _count, value); }
        }

    }
}
