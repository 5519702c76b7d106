/*
 * One item line of an ordered product. Only Count raises a change notification, so later changes
 * to IsReady or the other plain properties are not announced to bindings.
 */
using TelviDor.Shared.Models;
using TelviDor.WPF.ViewModels;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class OrderedProductItem : ViewModelBase, IHaveImage
    {
        private double _count;

        public int OrderItemId { get; set; }
        public int ProductId { get; set; }
        public string ProductTitle { get; set; }
        public double Count
        {
            get
            {
                return _count;
            }
            set
            {
                SetProperty(ref _count, value);
            }
        }
        public string Image { get; set; }
        public bool IsReady { get; set; }
        public bool HasImage { get; set; }
        public int GroupNumber { get; set; }
    }
}
