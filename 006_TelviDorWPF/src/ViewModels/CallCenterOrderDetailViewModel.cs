/*
 * Shows the detail lines of one call-center report row in a modal. OnDialogOpen copies the row's
 * food point and creation time into plain auto-properties and raises their change notifications by
 * hand, because those setters do not notify. It then fetches the detailed lines for the row's
 * OrderId on a background task. CancelCommand closes the modal through the navigation store.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.Models;
using TelviDor.WPF.Services;
using TelviDor.WPF.Stores;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class CallCenterOrderDetailViewModel : ViewModelBase, IModal<CallCenterReportModel>
    {
        private readonly IReportApiService _reportApiService;
        public event Action<ModelDialogParameter<CallCenterReportModel>> DialogClosed;

        public DateTime Created { get; set; }
        public string FoodPoint { get; set; }
        private ObservableCollection<CallCenterReportModelDetail> _collection;
        public ObservableCollection<CallCenterReportModelDetail> Collection
        {
            get { return _collection; }
            set { SetProperty(ref _collection, value); }
        }

        public DelegateCommand CancelCommand { get; set; }


        public CallCenterOrderDetailViewModel(ModalNavigationStore modalNavigationStore, IReportApiService reportApiService)
        {
            _reportApiService = reportApiService;
            CancelCommand = new DelegateCommand(() => modalNavigationStore.Close());
        }

        public void OnDialogOpen(CallCenterReportModel model)
        {
            FoodPoint = model.FoodPoint;
            Created = model.Created;
            OnPropertyChanged(nameof(FoodPoint));
            OnPropertyChanged(nameof(Created));

            Task.Run(async () =>
            {
                var response = await _reportApiService.GenerateCallCenterHistoryDetailedReport(model.OrderId);

                // A new collection is assigned rather than filling the old one, so SetProperty
                // raises the notification and the bound list shows the fetched lines.
                Collection = new ObservableCollection<CallCenterReportModelDetail>(response);
            }).ConfigureAwait(false);
        }
    }
}
