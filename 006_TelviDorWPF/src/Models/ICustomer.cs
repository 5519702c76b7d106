/*
 * Contract for a customer record with a writable phone number and name.
 */
namespace TelviDor.WPF.Models;

public interface ICustomer
{
    string PhoneNumber { get; set; }
    string Name { get; set; }
}
