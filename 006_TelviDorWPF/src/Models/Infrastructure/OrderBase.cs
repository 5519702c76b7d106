/*
 * Base for the order view models in this folder, holding total, order number, creation time and
 * id. The setters of the three notifying properties pass SetProperty a callback that calls the
 * virtual ClassPropertyChanged with the property's name. Subclasses can override it to react to
 * those changes.
 */
using TelviDor.WPF.ViewModels;
using System;
using System.Runtime.CompilerServices;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class OrderBase : ViewModelBase, IHaveOrderId
    {
        private decimal _total;
        private string _orderNumber;
        private DateTime _created;

        public decimal Total
        {
            get 
            { 
                return _total; 
            }
            set
            {
                SetProperty(ref _total, value, () => ClassPropertyChanged(nameof(Total)));
            }
        }
        public string OrderNumber
        {
            get
            {
                return _orderNumber;
            }
            set
            {
                SetProperty(ref _orderNumber, value, () => ClassPropertyChanged(nameof(OrderNumber)));
            }
        }
        /// <summary>
        /// Plain property: unlike Total, OrderNumber and Created, assigning it raises no
        /// notification.
        /// </summary>
        public int OrderId { get; set; }
        public DateTime Created
        {
            get 
            { 
                return _created; 
            }
            set
            {
                SetProperty(ref _created, value, () => ClassPropertyChanged(nameof(Created)));
            }
        }

        /// <summary>
        /// The base body does nothing. The setters always pass the name explicitly, and
        /// CallerMemberName fills it only when a caller leaves the argument out.
        /// </summary>
        public virtual void ClassPropertyChanged([CallerMemberName] string name = null)
        {
        }
    }
}
