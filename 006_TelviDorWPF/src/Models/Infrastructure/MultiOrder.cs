/*
 * Holds one order row with customer contact data, status and order type on top of OrderBase.
 * Phone, address, status and the ready flag raise change notifications through SetProperty, while
 * the remaining properties are plain. ShowIsReadyButton is derived from IsOrderReady and
 * OrderType, and it is re-announced only when IsOrderReady is set.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Models;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class MultiOrder : OrderBase, IHaveOrderTypeAndCallCenter
    {
        private string _customerPhoneNumber;
        private string _customerAddress;
        private OrderStatus _orderStatus;
        private bool _isOrderReady;

        public int ArticulId { get; set; }
        public string CustomerPhoneNumber
        {
            get
            {
                return _customerPhoneNumber;
            }
            set
            {
                SetProperty(ref _customerPhoneNumber, value);
            }
        }
        public string CustomerAddress
        {
            get
            {
                return _customerAddress;
            }
            set
            {
                SetProperty(ref _customerAddress, value);
            }
        }
        public OrderStatus OrderStatus
        {
            get
            {
                return _orderStatus;
            }
            set
            {
                SetProperty(ref _orderStatus, value);
            }
        }
        public bool IsOrderReady
        {
            get
            {
                return _isOrderReady;
            }
            set
            {
                SetProperty(ref _isOrderReady, value);
                // This runs after SetProperty on every assignment, so bindings re-read the button
                // state even when the assigned value is unchanged.
                OnPropertyChanged(nameof(ShowIsReadyButton));
            }
        }
        /// <summary>
        /// True only for a Restoraunt order that is not ready. Assigning OrderType sends no
        /// notification for this property.
        /// </summary>
        public bool ShowIsReadyButton => !IsOrderReady && OrderType == OrderType.Restoraunt;
        public bool IsInitial { get; set; }
        public OrderType OrderType { get; set; }


        public bool IsCallCenter { get; set; }
        public bool CanMakeOnTheWay { get; set; }
    }
}
