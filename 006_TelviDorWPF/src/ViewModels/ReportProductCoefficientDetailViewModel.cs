/*
 * Dialog that displays one product coefficient report row, passed in through OnDialogOpen, and
 * sizes itself from the layout store once at construction.
 */
using TelviDor.Shared.Models;
using TelviDor.WPF.Stores;

namespace TelviDor.WPF.ViewModels
{
    internal class ReportProductCoefficientDetailViewModel : ItemDialogViewModelBase<ProductCoefficientReportModel>
    {
        public ProductCoefficientReportModel ProductCoefficientReportModel { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public ReportProductCoefficientDetailViewModel(ModalNavigationStore storeBase, HeigthWidthStore heigthWidthStore) : base(storeBase)
        {
            // Width is ActualWidth less half of OneSeventhOfHalfWidth; for example, 1400 and 100
            // give 1350.
            Width = heigthWidthStore.ActualWidth - heigthWidthStore.OneSeventhOfHalfWidth/2;
            Height = heigthWidthStore.LayoutContentHeigth;
        }
        public override void OnDialogOpen(ProductCoefficientReportModel model)
        {
            ProductCoefficientReportModel = model;
            OnPropertyChanged(nameof(ProductCoefficientReportModel));
        }
    }
}
