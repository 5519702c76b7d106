/*
 * A dialog for choosing a courier from a CourierStore. The constructor sizes the dialog from the
 * layout store, subscribes to CouriersLoaded and starts loading. When loading finishes, the bound
 * list and the loading flag are refreshed. Confirm is enabled once a courier is selected, and it
 * closes the dialog with that courier as the result.
 */
using TelviDor.Shared.DTO;
using TelviDor.WPF.Stores;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class SelectCourierViewModel : ItemDialogViewModelBase<CourierDto>
    {
        private readonly CourierStore _courierStore;

        public IEnumerable<CourierDto> Couriers => _courierStore.Couriers;
        public IEnumerable<CourierDto> LastSelectedCouriers => _courierStore.LastSelectedCouries;
        /// <summary>
        /// Computed on each read. CouriersLoaded does not raise a change for this property or for
        /// LastSelectedCouriers.
        /// </summary>
        public bool HasLastSelectedCouriers => (_courierStore.LastSelectedCouries.Any());
        private CourierDto _selectedCourier;
        public CourierDto SelectedCourier
        {
            get { return _selectedCourier; }
            set
            {
                // Raising CanConfirm here lets the confirm binding re-check whenever the selection
                // changes.
                SetProperty(ref _selectedCourier, value, () =>
                {
                    OnPropertyChanged(nameof(CanConfirm));
                });
            }
        }

        public bool CouriersLoading => _courierStore.CouriersLoading;

        public override bool CanConfirm => SelectedCourier != null;

        public double Width { get; set; } = 600;
        public double Height { get; set; } = 600;

        public SelectCourierViewModel(
            ModalNavigationStore storeBase,
            HeigthWidthStore heigthWidthStore,
            CourierStore courierStore) : base(storeBase)
        {
            // With ActualWidth 1400 and OneSeventhOfHalfWidth 100, the width is 1400 - 50 = 1350.
            Width = heigthWidthStore.ActualWidth - (heigthWidthStore.OneSeventhOfHalfWidth / 2);
            Height = heigthWidthStore.LayoutContentHeigth;
            _courierStore = courierStore;
            // The handler is subscribed before LoadCouriers is called, so a completion raised
            // during the call is still received.
            _courierStore.CouriersLoaded += CouriersLoaded;
            _courierStore.LoadCouriers();
        }
        public override Task ExecuteConfirmCommand()
        {
            CloseDialogOnSuccess(SelectedCourier);
            return base.ExecuteConfirmCommand();
        }
        private void CouriersLoaded()
        {
            OnPropertyChanged(nameof(Couriers));
            OnPropertyChanged(nameof(CouriersLoading));
        }
        public override void Dispose()
        {
            _courierStore.CouriersLoaded -= CouriersLoaded;
            base.Dispose();
        }
    }
}
