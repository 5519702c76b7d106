/*
 * Models a call-center order on top of OrderBase. Address, phone, status and the
 * product-not-in-sale text raise change notifications through SetProperty. Setting OrderStatus
 * also announces Title and ShowResend, because both are computed from the status and have no
 * fields of their own. Title maps each status to display text, taking some from localized
 * resources and using literal English for others. OrderCreatedByMobileApp and HasFoodPoint are
 * also derived, from FoodPointId and the status, but the status setter re-announces only Title and
 * ShowResend.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class CallCenterOrder : OrderBase, IInitial
    {
        public int ArticulId { get; set; }
        public bool IsInitial { get; set; }
        string _customerAddress;
        public string CustomerAddress
        {
            get { return _customerAddress; }
            set { SetProperty(ref _customerAddress, value); }
        }
        string _customerPhoneNumber;
        public string CustomerPhoneNumber
        {
            get { return _customerPhoneNumber; }
            set { SetProperty(ref _customerPhoneNumber, value); }
        }
        OrderStatus _orderStatus;
        public OrderStatus OrderStatus
        {
            get
            {
                return _orderStatus;
            }
            set
            {
                // SetProperty runs first so the two notifications below read the new status. They
                // run on every set, even when the value is the same.
                SetProperty(ref _orderStatus, value);
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(ShowResend));
            }
        }
        public OrderType OrderType { get; set; }
        string _productNotInSale;
        public string ProductNotInSale
        {
            get { return _productNotInSale; }
            set { SetProperty(ref _productNotInSale, value); }
        }

        public string Title
        {
            get
            {
                // The checks run in sequence and return at the first match. Any status not listed
                // falls through to the empty string, the same result as None.
                if (OrderStatus == OrderStatus.NeedRedirection)
                {
                    return Properties.Resources.NeedRedirection;
                }
                if (OrderStatus == OrderStatus.None)
                {
                    return "";
                }
                if (OrderStatus == OrderStatus.Ordered)
                {
                    return "Order accepted";
                }
                if (OrderStatus == OrderStatus.OnTheWay)
                {
                    return Properties.Resources.OnTheWay;
                }
                if (OrderStatus == OrderStatus.Canceled)
                {
                    return Properties.Resources.Canceled;
                }
                if (OrderStatus == OrderStatus.Arrived)
                {
                    return "Arrived";
                }
                if (OrderStatus == OrderStatus.Completed)
                {
                    return "Completed";
                }
                if (OrderStatus == OrderStatus.Failed)
                {
                    return "Failed";
                }
                return string.Empty;
            }
        }
        public int FoodPointId { get; set; }
        public string FoodPointTitle { get; set; }
        public bool ShowResend => OrderStatus == OrderStatus.Failed;
        /// <summary>
        /// True only when there is no food point (id 0) and the status still needs redirection. For
        /// example, FoodPointId 0 with status Ordered gives false.
        /// </summary>
        public bool OrderCreatedByMobileApp => FoodPointId == 0 && OrderStatus == OrderStatus.NeedRedirection;
        /// <summary>
        /// An id of 0 is treated as no food point assigned.
        /// </summary>
        public bool HasFoodPoint => FoodPointId != 0;
    }
}
