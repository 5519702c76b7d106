/*
 * Says which amount input is selected: cash, card, discount or service.
 */
namespace TelviDor.WPF.Models.Enumerations
{
    public enum SelectedTextBoxType
    {
        Cash,
        Card,
        Discount,
        Service
    }
}
