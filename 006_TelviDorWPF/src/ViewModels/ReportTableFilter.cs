/*
 * Edits a table report filter by mapping its worker ids and ignore-date flag to and from
 * view-model properties. InitializeFilter copies the model into the selected workers and the flag,
 * and BuildModelBeforeConfirm writes them back into the filter; both override hooks of
 * ReportFilterViewModelBase.
 */
using TelviDor.Domain.Entities;
using TelviDor.WPF.Stores;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Worker = TelviDor.Domain.Entities.Worker;

namespace TelviDor.WPF.ViewModels
{
    public class ReportTableFilterViewModel: ReportFilterViewModelBase<ReportTableFilter>
    {
        public Worker SelectedWorkerCreatedId { get; set; }
        public Worker SelectedWorkerClosedId { get; set; }
        public bool IgnoreDate { get; set; }
        public ReportTableFilterViewModel(
            ModalNavigationStore modalNavigationStore,
            IServiceProvider serviceProvider)
            : base(modalNavigationStore, serviceProvider)
        {
        }

        protected override void BuildModelBeforeConfirm(ReportTableFilter reportFilterBase)
        {
            // A null selection is stored as id 0, so clearing the worker choice writes 0 rather
            // than keeping the previous id.
            reportFilterBase.WorkerClosedId = SelectedWorkerClosedId == null ? 0 : SelectedWorkerClosedId.Id;
            reportFilterBase.WorkerCreatedId = SelectedWorkerCreatedId == null ? 0 : SelectedWorkerCreatedId.Id;
            reportFilterBase.IgnoreDate = IgnoreDate;
        }

        protected override void InitializeFilter(ReportTableFilter model)
        {
            // Looks workers up by id; an id with no match, such as the 0 written for no selection,
            // yields null and clears the selection. These are auto-properties that raise nothing
            // themselves, hence the explicit OnPropertyChanged calls below.
            SelectedWorkerClosedId = Workers.FirstOrDefault(rr => rr.Id == model.WorkerClosedId);
            SelectedWorkerCreatedId = Workers.FirstOrDefault(rr => rr.Id == model.WorkerCreatedId);
            IgnoreDate = model.IgnoreDate;
            OnPropertyChanged(nameof(SelectedWorkerClosedId));
            OnPropertyChanged(nameof(SelectedWorkerCreatedId));
            OnPropertyChanged(nameof(IgnoreDate));
        }
    }

    public class ReportTableFilter : ReportFilterBase
    {
        public bool IgnoreDate { get; set; }
        public int WorkerClosedId { get; set; }
        public int WorkerCreatedId { get; set; }
    }
}
