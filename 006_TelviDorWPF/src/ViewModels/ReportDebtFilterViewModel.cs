/*
 * Maps a debt report filter to and from editable fields: the chosen worker becomes an id, and the
 * saved id is matched back to an entry in Workers.
 */
using TelviDor.Domain.Entities;
using TelviDor.WPF.Stores;
using System;
using System.Linq;

namespace TelviDor.WPF.ViewModels
{
    public class ReportDebtFilterViewModel : ReportFilterViewModelBase<ReportDebtFilter>
    {
        public Worker? SelectedWorkerCreatedId { get; set; }
        public bool IgnoreDate { get; set; }
        public string? PhoneNumber { get; set; } = default!;

        public ReportDebtFilterViewModel(ModalNavigationStore modalNavigationStore, IServiceProvider serviceProvider) : base(modalNavigationStore, serviceProvider)
        {
        }

        protected override void BuildModelBeforeConfirm(ReportDebtFilter reportFilterBase)
        {
            // No selected worker is stored as id 0.
            reportFilterBase.WorkerCreatedId = SelectedWorkerCreatedId == null ? 0 : SelectedWorkerCreatedId.Id;
            reportFilterBase.IgnoreDate = IgnoreDate;
            reportFilterBase.PhoneNumber = PhoneNumber;
        }

        protected override void InitializeFilter(ReportDebtFilter model)
        {
            // An id with no matching worker, such as 0, leaves the selection null unless a worker
            // actually has that Id.
            SelectedWorkerCreatedId = Workers.FirstOrDefault(rr => rr.Id == model.WorkerCreatedId);
            IgnoreDate = model.IgnoreDate;
            PhoneNumber = model.PhoneNumber;

            // The properties raise no change events themselves, so each one is announced here.
            OnPropertyChanged(nameof(SelectedWorkerCreatedId));
            OnPropertyChanged(nameof(IgnoreDate));
            OnPropertyChanged(nameof(PhoneNumber));
        }
    }
}
