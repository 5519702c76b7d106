/*
 * Lets a worker build a numbered list of products with counts and submit it to the warehouse API
 * as ready products made from ingredients. Items come either one at a time from the base class's
 * editable fields, or in bulk from a multiple-product dialog whose close callback appends products
 * that are not yet listed. Submitting shows a waiting dialog and sends each item's product id and
 * count with the current account's id. On success it notifies the user and returns to
 * FromNavigateViewModel, so that property must be set before submit or cancel. The product list
 * used for suggestions is loaded in the background when the object is constructed.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.Request;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Services;
using TelviDor.WPF.Services.Notification;
using TelviDor.WPF.Stores;
using TelviDor.WPF.State.Accounts;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
	public class CreateReadyProductFromIngredientsViewModel : CreateUpdateProductItemViewModelBase<ReadyProductItemViewModel>
	{
		private readonly IAccountStore _accountStore;
		private readonly IDialogNavigationService _dialogNavigationService;
		private readonly INotificationService _notificationService;
		private readonly IWarehouseApiService _warehouseApiService;

		public WarehouseStateViewModel FromNavigateViewModel { get; set; }

		public int CallCenterId { get; set; } = 1;

		public string Comment { get; set; }

		public DelegateCommand CreateReadyProductCommand { get; set; }
		public DelegateCommand SelectMultpipleProductCommand { get; set; }
		public DelegateCommand CancelCommand { get; set; }

		/// <summary>
		/// A zero count or price still passes; only a missing product or a negative value blocks
		/// adding.
		/// </summary>
		public override bool CanCreateItem
		{
			get
			{
				if (SelectedProduct is null) return false;
				if (EditableCount < 0) return false;
				if (EditablePrice < 0) return false;
				return true;
			}
		}

		public CreateReadyProductFromIngredientsViewModel(IAccountStore accountStore,
			IDialogNavigationService dialogNavigationService,
			INotificationService notificationService,
			IWarehouseApiService warehouseApiService,
			IProductApiService productApiService)
		{
			_accountStore = accountStore;
			_dialogNavigationService = dialogNavigationService;
			_notificationService = notificationService;
			_warehouseApiService = warehouseApiService;

			SelectMultpipleProductCommand = new DelegateCommand(ExecuteSelectMultpipleProductCommand);
			CancelCommand = new DelegateCommand(ExecuteCancelCommand);
			CreateReadyProductCommand = new DelegateCommand(async () => await ExecuteCreateReadyProductCommand());

			// The task is not awaited, so the constructor returns before AllProducts is filled.
			Task.Run(async () =>
			{
				var products = await productApiService.GetAllProducts();
				AllProducts = products;
			});
		}

		private async Task ExecuteCreateReadyProductCommand()
		{
			_dialogNavigationService.ShowDialog<WaitingViewModel>();

			try
			{
				// A false result skips the notification and navigation, but the finally block
				// still closes the waiting dialog.
				bool result = await CreateReadyProductsInner();
				if (!result)
				{
					return;
				}
				_notificationService.ShowNotificationWhenCallCenterCreateMovement();
				ExecuteCancelCommand();
			}
			catch (Exception ex)
			{
				// Any exception from the request is shown as a message box instead of propagating
				// out of the command.
				MessageBox.Show(ex.Message);
			}
			finally
			{
				_dialogNavigationService.CloseDialog<ModalNavigationStore>();
			}

		}

		private async Task<bool> CreateReadyProductsInner()
		{
			// Each item's Count is cast to decimal and sent as Remainder; Select is deferred, so
			// the projection runs when the request is consumed.
			var products = Items.Select(x => new ReadyProductWarehouse { ProductId = x.Entity.ProductId, Remainder = (decimal)x.Entity.Count });
			return await _warehouseApiService.CreateOrUpdateReadyProducts(new CreateReadyProductFromIngredientRequest
			{
				WorkerId = _accountStore.CurrentAccount.Id,
				ReadyProductWarehouses = products
			});

		}

		private void ExecuteCancelCommand()
		{
			// Returns to the previous screen by putting the stored view model back into its
			// parent's ContentViewModel.
			FromNavigateViewModel.ViewModel.ContentViewModel = FromNavigateViewModel;
		}

		private void ExecuteSelectMultpipleProductCommand()
		{
			// The dialog starts with no preselected products; OnDialogClosed handles its result.
			_dialogNavigationService.ShowDialog<SelectMultipleProductsListViewModel, IEnumerable<Product>>(
					Enumerable.Empty<Product>(),
					OnDialogClosed);
		}

		private void OnDialogClosed(ModelDialogParameter<IEnumerable<Product>> parameter)
		{
			if (parameter.IsSuccess)
			{
				foreach (var product in parameter.Value)
				{
					var model = new ReadyProductItemViewModel()
					{
						ProductTitle = product.Title,
						ProductId = product.Id
					};
					// A product already in Items is skipped, including a repeat within the same
					// dialog result. A new one is numbered Items.Count + 1, so with 2 items it
					// gets 3.
					var check = Items.FirstOrDefault(x => x.Entity.ProductId == product.Id);
					if (check is null)
					{
						Items.Add(new NumerationModel<ReadyProductItemViewModel>()
						{
							Number = Items.Count + 1,
							Entity = model
						});
					}
				}
			}
		}

		protected override void ExecuteCreateOrUpdateItemCommand()
		{
			var model = new ReadyProductItemViewModel()
			{
				Count = EditableCount,
				ProductTitle = SelectedProduct.Title,
				ProductId = SelectedProduct.Id
			};

			// Adding a listed product merges counts: an existing 5 plus EditableCount 3 gives 8.
			var itemModel = Items.FirstOrDefault(x => x.Entity.ProductId == SelectedProduct.Id);
			if (itemModel is null)
			{
				var numModel = NumerationModel<ReadyProductItemViewModel>.Create(model, Items.Count + 1);
				Items.Add(numModel);
			}
			else
			{
				itemModel.Entity.Count += EditableCount;
			}
			ResetValues();
		}

		protected override void ExecuteDeleteCommand(NumerationModel<ReadyProductItemViewModel> model)
		{
			Items.Remove(model);
			// Raised so bound controls re-read CanCreateItem.
			OnPropertyChanged(nameof(CanCreateItem));
		}

		protected override void ExecuteUpdateCommand(NumerationModel<ReadyProductItemViewModel> model)
		{
		}

		private void ResetValues()
		{
			// Clearing SelectedProduct makes CanCreateItem false until another product is picked.
			AutoSuggestedTextBoxText = string.Empty;
			SelectedProduct = null;
			EditableCount = 0;
			EditableItemGuidId = null;
			OnPropertyChanged(nameof(CanCreateItem));
		}
	}
}
