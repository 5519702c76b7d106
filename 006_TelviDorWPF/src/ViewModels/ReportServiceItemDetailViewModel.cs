/*
 * Dialog view model that, when opened with an id, fetches one service report item's detail and
 * exposes it as Data, sized from the shared layout store.
 */
using TelviDor.API.Interfaces;
using TelviDor.WPF.Stores;
using System;

namespace TelviDor.WPF.ViewModels
{
    public class ReportServiceItemDetailViewModel : ItemDialogViewModelBase<int>
    {
        private readonly IReportApiService _reportApiService;

        public Shared.Models.ReportServiceItemDetailDto Data { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }

        public ReportServiceItemDetailViewModel(ModalNavigationStore storeBase, HeigthWidthStore heigthWidthStore, IReportApiService reportApiService) 
            : base(storeBase)
        {
            _reportApiService = reportApiService;
            // Sizes are read once, at construction; with an ActualWidth of 1400 and
            // OneSeventhOfHalfWidth of 100 the width is 1400 - 50 + 150 = 1500.
            Width = heigthWidthStore.ActualWidth - heigthWidthStore.OneSeventhOfHalfWidth / 2 + 150;
            Height = heigthWidthStore.LayoutContentHeigth;
        }

        public override async void OnDialogOpen(int id)
        {
            // Data is replaced only after the request completes, then raised so the dialog
            // rebinds.
            Data = await _reportApiService.GetServiceItemDetail(id);
            OnPropertyChanged(nameof(Data));
        }
    }
}
