/*
 * Models a delivery order on top of OrderBase, with notifying phone, address, status and delivery
 * price. HasDeliveryPrice is derived from the price and is announced through the callback passed
 * with it to SetProperty.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class DeliverOrder : OrderBase, IInitial
    {
        public int ArticulId { get; set; }

        string _customerPhoneNumber;
        public string CustomerPhoneNumber
        {
            get { return _customerPhoneNumber; }
            set { SetProperty(ref _customerPhoneNumber, value); }
        }
        string _customerAddress;
        public string CustomerAddress
        {
            get { return _customerAddress; }
            set { SetProperty(ref _customerAddress, value); }
        }

        public bool IsInitial { get; set; }
        OrderStatus _orderStatus;
        public OrderStatus OrderStatus
        {
            get { return _orderStatus; }
            set { SetProperty(ref _orderStatus, value); }
        }

        decimal _deliveryPrice;
        public decimal DeliveryPrice
        {
            get { return _deliveryPrice; }
            set
            {
                // The callback lets bindings refresh the derived flag. For example, changing the
                // price from 0 to 15 turns HasDeliveryPrice from false to true.
                SetProperty(ref _deliveryPrice, value,
                    () => { OnPropertyChanged(nameof(HasDeliveryPrice)); });
            }
        }
        /// <summary>
        /// The price must be strictly positive, so zero or a negative price counts as having no
        /// delivery price.
        /// </summary>
        public bool HasDeliveryPrice => DeliveryPrice > decimal.Zero;
    }
}
