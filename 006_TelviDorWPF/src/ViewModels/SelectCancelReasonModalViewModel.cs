/*
 * Modal for choosing why a product is being cancelled. It lists the reasons held in
 * CancelReasonsStore and shows the product name and quantity it was opened with. It returns the
 * chosen reason and comment as its result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Stores;

namespace TelviDor.WPF.ViewModels
{
    public class SelectCancelReasonModalViewModel:
        ItemDialogViewModelBase<SelectCancelReasonModalViewModelParam>
    {

        private readonly CancelReasonsStore _deleteReasonsStore;
        private CancelReasonViewModel _selectedReason;
        private string _comment;

        /// <summary>
        /// The list is read from the shared store on every access, not copied.
        /// </summary>
        public IEnumerable<CancelReasonViewModel> Reasons=> _deleteReasonsStore.Reasons;

        /// <summary>
        /// A reason must be picked. When that reason has RequireComment set, a non-blank comment is
        /// also needed. For example, a reason that requires a comment plus a comment of only spaces
        /// keeps confirm disabled.
        /// </summary>
        public override bool CanConfirm =>
            SelectedReason != null && (!SelectedReason.RequireComment || 
                                       !string.IsNullOrWhiteSpace(Comment));

        public CancelReasonViewModel SelectedReason
        {
            get => _selectedReason;
            set => SetProperty(ref _selectedReason, value, ()=> OnPropertyChanged(nameof(CanConfirm)));
        }

        public string Comment
        {
            get => _comment;
            // The comment also raises CanConfirm, because its blankness matters for reasons that
            // require a comment.
            set => SetProperty(ref _comment, value, ()=> OnPropertyChanged(nameof(CanConfirm)));
        }

        public string ProductName { get; set; }
        
        public decimal QtytoRemove { get; set; }

        public SelectCancelReasonModalViewModel(ModalNavigationStore storeBase, 
            CancelReasonsStore deleteReasonsStore) : base(storeBase)
        {
            _deleteReasonsStore = deleteReasonsStore;
        }

        public override Task ExecuteConfirmCommand()
        {
            // The result reuses the parameter type, but only Comment and SelectedReason are filled
            // in. Its product name and quantity stay at their defaults.
            CloseDialogOnSuccess(new SelectCancelReasonModalViewModelParam
            {
                Comment = Comment,
                SelectedReason = SelectedReason
            });
            
            return base.ExecuteConfirmCommand();
        }

        public override void OnDialogOpen(SelectCancelReasonModalViewModelParam param)
        {
            // A null parameter gives a null name and a quantity of 0. Both are plain
            // auto-properties, so change notifications are raised by hand below.
            ProductName = param?.ProductName;
            QtytoRemove = param?.QtyToRemove ?? 0;
            
            OnPropertyChanged(nameof(ProductName));
            OnPropertyChanged(nameof(QtytoRemove));
        }
    }

    public class SelectCancelReasonModalViewModelParam
    {
        public CancelReasonViewModel SelectedReason { get; set; }

        public string Comment { get; set; }

        public decimal QtyToRemove { get; set; }

        public string ProductName { get; set; }
    }
}
