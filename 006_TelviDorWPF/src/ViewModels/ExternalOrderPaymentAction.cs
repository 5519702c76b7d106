/*
 * Two payment actions for an external order: CourierTook and CustomerTook.
 */
namespace TelviDor.WPF.ViewModels;

public enum ExternalOrderPaymentAction
{
    CourierTook,
    CustomerTook,
}
