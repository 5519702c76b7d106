/*
 * Holds the customer chosen in a customer selection modal.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.WPF.ViewModels
{
    public class CustomerSelectionModalParam
    {
        public Customer SelectedCustomer { get; set; }
    }
}
