/*
 * Takeaway order with a ready flag. The ready button is shown only while the order is not ready
 * and CanMakeAsReady is true.
 */
namespace TelviDor.WPF.Models.Infrastructure
{
    public class TakeAwayOrder : OrderBase, IInitial
    {

        private bool _isOrderReady;

        public bool IsOrderReady
        {
            get => _isOrderReady;
            // Setting IsOrderReady also raises DispalyReadyButton. CanMakeAsReady is a plain
            // auto-property, so changing it raises no notification.
            set => SetProperty(ref _isOrderReady, value, () =>
            {
                OnPropertyChanged(nameof(DispalyReadyButton));
            });
        }

        public bool IsInitial { get; set; }
        public bool CanMakeAsReady { get; set; }
        public bool DispalyReadyButton => !IsOrderReady && CanMakeAsReady;
    }
}
