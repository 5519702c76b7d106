/*
 * Collects view models into one bindable list while keeping typed references to the cart-detail
 * and customer-data view models added through the two Add methods, so callers can reach either one
 * without searching the list.
 */
using System.Collections.ObjectModel;
using TelviDor.WPF.ViewModels;

namespace TelviDor.WPF.Models
{
    public class CartDetailOrCustomerObservableCollection : ObservableCollection<ViewModelBase>
    {
        public PaymentCartDetailViewModel PaymentCartDetailViewModel { get; private set; }
        public OrderPaymentCustomerDataViewModel OrderPaymentCustomerDataViewModel { get; private set; }

        /// <summary>
        /// Calling this again replaces the property reference, but the earlier instance stays in
        /// the list because nothing is removed.
        /// </summary>
        public void AddCartDetailViewModel(PaymentCartDetailViewModel paymentCartDetailViewModel)
        {
            PaymentCartDetailViewModel = paymentCartDetailViewModel;
            Add(paymentCartDetailViewModel);
        }

        public void AddCustomerDataViewModel(OrderPaymentCustomerDataViewModel orderPaymentCustomerDataViewModel)
        {
            OrderPaymentCustomerDataViewModel = orderPaymentCustomerDataViewModel;
            Add(orderPaymentCustomerDataViewModel);
        }
    }
}
