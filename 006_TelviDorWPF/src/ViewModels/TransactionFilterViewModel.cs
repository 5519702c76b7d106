/*
 * Runs the modal that edits a transaction report filter. The constructor starts loading accounts
 * and payment categories in the background and keeps that task. InitializeFilter waits on the
 * task, then maps the incoming TransactionFilterViewModel's ids and enum values onto the selected
 * items. BuildModelBeforeConfirm writes the selections back into the model. Choosing a category
 * rebuilds SubCategories through OnCategoryChanged, and an "All" entry heads each lookup list.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Enumerations;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Properties;
using TelviDor.WPF.Stores;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class TransactionFilterModalViewModel : ReportFilterViewModelBase<TransactionFilterViewModel>
    {
        /// <summary>
        /// No public property exposes this flag. It is copied from the model in InitializeFilter
        /// and written back unchanged in BuildModelBeforeConfirm.
        /// </summary>
        private bool _includeClosingWorkerShiftTransaction;
        /// <summary>
        /// Holds the load started in the constructor. InitializeFilter awaits it, so its lookups
        /// search filled Categories and Accounts.
        /// </summary>
        private Task _task;
        private bool _disableWorkerShift;
        private PaymentTransactionCategoryDto _selectedCategory;
        private readonly IPaymentTransactionCategoryApiService _paymentTransactionCategoryApiService;

        public bool DisableWorkerShift
        {
            get => _disableWorkerShift;
            set => SetProperty(ref _disableWorkerShift, value);
        }
        public ObservableCollection<PaymentTransactionCategoryDto> Categories { get; set; }
        public ObservableCollection<PaymentTransactionCategoryItemDto> SubCategories { get; set; }
        public ObservableCollection<AccountDto> Accounts { get; set; }

        public PaymentTransactionCategoryDto SelectedCategory
        {
            get => _selectedCategory;
            // OnCategoryChanged is passed to SetProperty as its change callback, so a new category
            // refills SubCategories.
            set => SetProperty(ref _selectedCategory, value, OnCategoryChanged);
        }
        /// <summary>
        /// This is a plain auto-property with no change notification. Code that assigns it raises
        /// OnPropertyChanged itself.
        /// </summary>
        public PaymentTransactionCategoryItemDto SelectedSubCategory { get; set; }
        public AccountDto SelectedAccount { get; set; }
        public IEnumerable<EnumItem<HasOrNotFilter>> CommentFilters { get; set; }
        public IEnumerable<EnumItem<TransactionOutcomeIncomeFilter>> TransactionOutcomeIncomeFilters { get; set; }
        public EnumItem<HasOrNotFilter> SelectedCommentFilter { get; set; }
        public EnumItem<TransactionOutcomeIncomeFilter> SelectedTransactionOutcomeIncomeFilter { get; set; }
        public string Comment { get; set; }

        public TransactionFilterModalViewModel(ModalNavigationStore modalNavigationStore,
                                               IServiceProvider serviceProvider,
                                               IPaymentTransactionCategoryApiService paymentTransactionCategoryApiService) : base(modalNavigationStore, serviceProvider)
        {
            Categories = new ObservableCollection<PaymentTransactionCategoryDto>();
            SubCategories = new ObservableCollection<PaymentTransactionCategoryItemDto>();
            Accounts = new ObservableCollection<AccountDto>();
            _paymentTransactionCategoryApiService = paymentTransactionCategoryApiService;
            // The "--" entry comes first, so it is what InitializeFilter falls back to when the
            // model's HasOrNotFilter matches no entry.
            CommentFilters = new List<EnumItem<HasOrNotFilter>>(new EnumItem<HasOrNotFilter>[] { new EnumItem<HasOrNotFilter>("--", HasOrNotFilter.None),
                                                                                      new EnumItem<HasOrNotFilter>(Resources.Contains, HasOrNotFilter.Has),
                                                                                      new EnumItem<HasOrNotFilter>(Resources.DoesntContain, HasOrNotFilter.DoesntHave)});
            TransactionOutcomeIncomeFilters = new List<EnumItem<TransactionOutcomeIncomeFilter>>(new EnumItem<TransactionOutcomeIncomeFilter>[] {
                new EnumItem<TransactionOutcomeIncomeFilter>(Resources.All, TransactionOutcomeIncomeFilter.All),
                new EnumItem<TransactionOutcomeIncomeFilter>(Resources.Outcome, TransactionOutcomeIncomeFilter.Outcome),
                new EnumItem<TransactionOutcomeIncomeFilter>(Resources.Income, TransactionOutcomeIncomeFilter.Income) });
            // The constructor does not await this. A failure in the load only surfaces where _task
            // is awaited.
            _task = LoadCategories();
        }

        /// <summary>
        /// Clears SubCategories, then adds an "All" item with only a Title, then the category's own
        /// items, and selects "All". For a category with 3 items the list has 4 entries and "All"
        /// is first. A null category leaves the list empty.
        /// </summary>
        private void OnCategoryChanged()
        {
            SubCategories.Clear();

            if (SelectedCategory is null)
            {
                return;
            }

            SubCategories.Add(new PaymentTransactionCategoryItemDto()
            {
                Title = Resources.All
            });

            SubCategories.AddRange(SelectedCategory.PaymentTransactionCategoryItems);
            SelectedSubCategory = SubCategories.FirstOrDefault();
            OnPropertyChanged(nameof(SelectedSubCategory));
        }

        protected override void BuildModelBeforeConfirm(TransactionFilterViewModel model)
        {
            // The null-coalescing covers a cleared selection by writing 0.
            model.AccountId = SelectedAccount?.Id ?? 0;
            model.CategoryId = SelectedCategory?.Id ?? 0;
            model.SubcategoryId = SelectedSubCategory?.Id ?? 0;
            model.Comment = Comment;
            // SelectedCommentFilter and SelectedTransactionOutcomeIncomeFilter are set by
            // InitializeFilter; until it has finished, the model's own values are kept.
            model.HasOrNotFilter = SelectedCommentFilter?.Type ?? model.HasOrNotFilter;
            model.TransactionOutcomeIncomeFilter = SelectedTransactionOutcomeIncomeFilter?.Type ?? model.TransactionOutcomeIncomeFilter;
            model.IncludeClosingWorkerShiftTransaction = _includeClosingWorkerShiftTransaction;
            base.BuildModelBeforeConfirm(model);
        }

        /// <summary>
        /// Because this is async void, the caller regains control at the first await. The
        /// selections and base.InitializeFilter run only after the load task completes.
        /// </summary>
        protected override async void InitializeFilter(TransactionFilterViewModel model)
        {
            await _task;
            // Falls back to the first category, which is the "All" entry added by LoadCategories.
            // First() needs a non-empty list, and the loaded "All" entry provides that.
            SelectedCategory = Categories.FirstOrDefault(t => t.Id == model.CategoryId) ?? Categories.First();
            // This searches the category's own items, not SubCategories. An unmatched
            // SubcategoryId therefore gives null instead of the "All" entry that OnCategoryChanged
            // selected.
            SelectedSubCategory = _selectedCategory.PaymentTransactionCategoryItems.FirstOrDefault(t => t.Id == model.SubcategoryId);
            SelectedCommentFilter = CommentFilters.FirstOrDefault(t => t.Type == model.HasOrNotFilter) ?? CommentFilters.FirstOrDefault();
            SelectedTransactionOutcomeIncomeFilter = TransactionOutcomeIncomeFilters.FirstOrDefault(t => t.Type == model.TransactionOutcomeIncomeFilter) ?? TransactionOutcomeIncomeFilters.FirstOrDefault();
            SelectedAccount = Accounts.FirstOrDefault(t => t.Id == model.AccountId) ?? Accounts.FirstOrDefault();
            Comment = model.Comment;
            DisableWorkerShift = model.DisableWorkerShift;
            _includeClosingWorkerShiftTransaction = model.IncludeClosingWorkerShiftTransaction;
            // These properties do not notify on assignment, so each is announced here.
            // SelectedCategory and DisableWorkerShift already notify through SetProperty.
            OnPropertyChanged(nameof(SelectedAccount));
            OnPropertyChanged(nameof(SelectedSubCategory));
            OnPropertyChanged(nameof(SelectedCommentFilter));
            OnPropertyChanged(nameof(Comment));
            OnPropertyChanged(nameof(SelectedTransactionOutcomeIncomeFilter));
            base.InitializeFilter(model);
        }

        /// <summary>
        /// Fetches accounts and then categories, one after the other. The bound collections are
        /// changed inside Dispatcher.InvokeAsync so that the additions run on the UI thread.
        /// </summary>
        private async Task LoadCategories()
        {
            var accounts = await _apiClient.GetAllAccounts();
            var categories = await _paymentTransactionCategoryApiService.GetAllCategories();

            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // The "All" category gets an empty item list, so InitializeFilter can search
                // PaymentTransactionCategoryItems when "All" is selected.
                Categories.Add(new PaymentTransactionCategoryDto()
                {
                    Title = Resources.All,
                    PaymentTransactionCategoryItems = new List<PaymentTransactionCategoryItemDto>()
                });
                Categories.AddRange(categories);
                Accounts.Add(new AccountDto()
                {
                    Title = Resources.All
                });
                Accounts.AddRange(accounts);
            });
        }
    }


    /// <summary>
    /// Carries the filter values between the modal and its caller. BuildModelBeforeConfirm writes 0
    /// to AccountId, CategoryId and SubcategoryId when nothing is selected.
    /// </summary>
    public class TransactionFilterViewModel : ReportFilterBase
    {
        public bool DisableWorkerShift { get; set; }

        public bool IncludeClosingWorkerShiftTransaction { get; set; }
        public int AccountId { get; set; }

        public int CategoryId { get; set; }

        public int SubcategoryId { get; set; }

        public string Comment { get; set; }

        public HasOrNotFilter HasOrNotFilter { get; set; }

        public TransactionOutcomeIncomeFilter TransactionOutcomeIncomeFilter { get; set; }
    }
}
