/*
 * Pairs a product id and title with a count whose setter routes through SetProperty from
 * ViewModelBase.
 */
using TelviDor.WPF.ViewModels;

namespace TelviDor.WPF.Models
{
    public class CountableProduct : ViewModelBase
    {
        public int Id { get; set; }
        public string Title { get; set; }
        private double _count;

        public double Count
        {
            get { return _count; }
            set { SetProperty(ref _count, value); }
        }

        /// <summary>
        /// Joins title and count with a dash, so Title "Milk" with Count 3 gives "Milk - 3".
        /// </summary>
        public override string ToString()
        {
            return $"{Title} - {Count}";
        }
    }
}
