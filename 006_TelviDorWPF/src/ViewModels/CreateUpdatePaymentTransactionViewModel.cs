/*
 * Runs the dialog that creates or edits one income or expense payment transaction through a
 * CreateUpdatePaymentTransactionDto bound to the view. The constructor prepares a new DTO dated
 * now with a cash payment method. OnDialogOpen copies an existing transaction into a fresh DTO
 * when one is given, and in both cases loads categories and workers for the pickers. Confirm
 * normalizes the worker ids, stamps the creating worker and payment method, calls create for Id 0
 * or update otherwise, and closes the dialog only on success.
 */
namespace TelviDor.WPF.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media.Media3D;
    using TelviDor.API.Interfaces;
    using TelviDor.Domain.Entities;
    using TelviDor.Domain.Enumerations;
    using TelviDor.Shared.DTO;
    using TelviDor.Shared.Responses;
    using TelviDor.WPF.Models;
    using TelviDor.WPF.Models.Infrastructure;
    using TelviDor.WPF.Models.ViewModels;
    using TelviDor.WPF.State.Accounts;
    using TelviDor.WPF.Stores;

    public class CreateUpdatePaymentTransactionViewModel : ItemDialogViewModelBase<PaymentTransactionsDto>
    {
        private readonly IAccountStore _accountStore;
        private readonly IPaymentTransactionApiService _paymentTransactionApiService;
        private readonly IPaymentTransactionCategoryApiService _paymentTransactionCategoryApiService;
        private readonly IWorkerApiService _workerApiService;

        public CreateUpdatePaymentTransactionDto PaymentTransactionDto { get; set; }
        public ObservableCollection<Worker> Workers { get; set; }
        public List<PaymentTransactionCategoryItemDto> Reasons { get; set; }
        public List<EnumItem<PaymentTransactionType>> PaymentTransactionTypes { get; set; }

        public CreateUpdatePaymentTransactionViewModel(ModalNavigationStore storeBase, 
            IAccountStore accountStore, 
            IPaymentTransactionApiService paymentOutcomeApiService,
            IPaymentTransactionCategoryApiService paymentOutcomeReasonApiService,
            IWorkerApiService workerApiService) : base(storeBase)
        {
            _accountStore = accountStore;
            _paymentTransactionApiService = paymentOutcomeApiService;
            _paymentTransactionCategoryApiService = paymentOutcomeReasonApiService;
            _workerApiService = workerApiService;

            PaymentTransactionDto = new CreateUpdatePaymentTransactionDto { CreatedAt = DateTime.Now };
            // The group turns the view's payment method choice into a single PaymentMethod value,
            // which confirm copies into the DTO.
            PaymentMethodBooleanGroup = new PaymentMethodBooleanGroup(PaymentMethod.Cash);
            Title = Properties.Resources.CreatingExpense_Income;
            PaymentTransactionTypes = new List<EnumItem<PaymentTransactionType>>(EnumItemStorage.GenerateTransactionType());
        }

        public override async Task ExecuteConfirmCommand()
        {
            // The Nobody entry inserted into Workers has the default Id, so choosing it yields 0
            // here; it is sent as null instead.
            if (PaymentTransactionDto.AssignedToWorkerId == 0)
            {
                PaymentTransactionDto.AssignedToWorkerId = null;
            }

            // Without a chosen category the method returns silently and the dialog stays open.
            if (PaymentTransactionDto.PaymentTransactionCategoryItemId == 0)
            {
                return;
            }

            // The creating worker is overwritten with the signed-in account on every save, edits
            // included.
            PaymentTransactionDto.CreatedWorkerId = _accountStore.CurrentAccount.Id;
            PaymentTransactionDto.PaymentMethod = PaymentMethodBooleanGroup.PaymentMethod;
            var success = false;
            // Create returns a Result whose ErrorCode is shown on failure. Update returns only a
            // bool, so a failed update shows nothing and simply keeps the dialog open.
            if (PaymentTransactionDto.Id == 0)
            {
                var result = await _paymentTransactionApiService.CreatePaymentTransaction(PaymentTransactionDto);
                success = result.IsSuccess;

                if (!success)
                {
                    MessageBox.Show(ErrorContainer.GetErrorMessage(result.ErrorCode));
                }
            }
            else
            {
                success = await _paymentTransactionApiService.UpdatePaymentTransaction(PaymentTransactionDto);
            }

            if (success)
            {
                CloseDialogOnSuccess(null);
            }
        }

        /// <summary>
        /// A null model means a new transaction; the category and worker lists load for both create
        /// and edit.
        /// </summary>
        public override async void OnDialogOpen(PaymentTransactionsDto model)
        {
            if (model != null)
            {
                Title = Properties.Resources.EditingExpense_Income;
                PaymentTransactionDto = new CreateUpdatePaymentTransactionDto
                {
                    Amount = model.Amount,
                    AssignedToWorkerId = model.AssignedToWorkerId,
                    Comment = model.Comment,
                    CreatedAt = model.CreatedAt,
                    CreatedWorkerId = model.CreatedWorkerId,
                    Id = model.Id,
                    PaymentMethod = model.PaymentMethod,
                    PaymentTransactionCategoryItemId = model.PaymentTransactionCategoryItemId,
                    PaymentTransactionType = model.PaymentTransactionType
                };
                // The property has no change notification of its own, so it is raised here after
                // the group is rebuilt from the copied method.
                PaymentMethodBooleanGroup = new PaymentMethodBooleanGroup(PaymentTransactionDto.PaymentMethod);
                OnPropertyChanged(nameof(PaymentMethodBooleanGroup));
            }

            var paymentReasons = await _paymentTransactionCategoryApiService.GetAllCategoryItems();
            var workers = await _workerApiService.GetAllWorkers();

            Application.Current.Dispatcher.Invoke(() =>
            {
                Reasons = new List<PaymentTransactionCategoryItemDto>(paymentReasons);
                Workers = new ObservableCollection<Worker>(workers);
                // A placeholder entry at index 0 lets the picker represent no assigned worker.
                Workers.Insert(0, new Worker { Name = Properties.Resources.Nobody });

                // Worker ids are re-resolved against the loaded list: an AssignedToWorkerId of 7
                // with no worker 7 becomes null, and an unmatched CreatedWorkerId becomes 0. A
                // null assigned id matches nothing and stays null.
                var assignedWorker = Workers.FirstOrDefault(x => x.Id == PaymentTransactionDto.AssignedToWorkerId);
                var createdWorker = Workers.FirstOrDefault(x => x.Id == PaymentTransactionDto.CreatedWorkerId);
                PaymentTransactionDto.AssignedToWorkerId = assignedWorker?.Id;
                PaymentTransactionDto.CreatedWorkerId = createdWorker?.Id ?? 0;

                // Reasons and Workers are plain properties, so the bindings are told about the new
                // lists explicitly.
                OnPropertyChanged(nameof(Reasons));
                OnPropertyChanged(nameof(Workers));
            });
        }

        public PaymentMethodBooleanGroup PaymentMethodBooleanGroup { get; set; }
    }
}
