/*
 * Hall order view model that adds a ready flag to OrderBase, and derives DispalyReadyButton, which
 * is true only while the order is not ready and CanMakeAsReady is set.
 */
using TelviDor.WPF.ViewModels;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class HallOrder : OrderBase, IInitial
    {
        private bool _isOrderReady;
        public bool IsOrderReady
        {
            get
            {
                return _isOrderReady;
            }
            set
            {
                // The callback raises a notification for DispalyReadyButton so bindings refresh.
                // CanMakeAsReady is a plain property and raises none.
                SetProperty(ref _isOrderReady, value, () =>
                 {
                     OnPropertyChanged(nameof(DispalyReadyButton));
                 });
            }
        }

        public bool IsInitial { get; set; }
        public bool CanMakeAsReady { get; set; }


        public bool DispalyReadyButton => !IsOrderReady && CanMakeAsReady;
    }
}
