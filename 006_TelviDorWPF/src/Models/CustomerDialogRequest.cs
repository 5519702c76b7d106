/*
 * Bundles a CompleteOrderViewModelBase, a phone number and a CustomerAddress into one object of
 * settable properties.
 */
using TelviDor.Domain.Entities;
using TelviDor.WPF.ViewModels;

namespace TelviDor.WPF.Models
{
    public class CustomerDialogRequest
    {
        public CompleteOrderViewModelBase ViewModelBase { get; set; }
        public string PhoneNumber { get; set; }
        public CustomerAddress CustomerAddress { get; set; }
    }
}
