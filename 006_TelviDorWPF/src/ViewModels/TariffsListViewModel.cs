/*
 * Shows a paged, searchable list of tariffs from the API, with create, edit and delete actions.
 * Create and edit open the CreateUpdateTariffViewModel dialog, passing null for a new tariff. Once
 * the dialog reports success, they await a reload of the current page. Delete asks for
 * confirmation first, reloads on success and otherwise shows an error notification built from the
 * returned error code.
 */
using TelviDor.API;
using TelviDor.WPF.ViewModels;
using Microsoft.Extensions.Hosting;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Prism.Commands;
using System.Collections.ObjectModel;
using System;
using System.Windows.Controls;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Services.ViewModel;
using TelviDor.WPF.Services.Dialog;
using Microsoft.Extensions.Logging;
using TelviDor.WPF.Dialog;
using TelviDor.API.Interfaces;
using TelviDor.WPF.Services.Notification;
using TelviDor.WPF.Models;

namespace TelviDor.WPF.ViewModels

{
	public class TariffsListViewModel : PaginationViewModel<TariffDto>, ISettingNavigationViewModel
	{
		private readonly IApiClient _apiClient;
		private readonly IDialogNavigationService _dialogNavigationService;
		private readonly INotificationService _notificationManager;

		public System.Windows.Input.ICommand CreateCommand { get; set; }
		public System.Windows.Input.ICommand UpdateCommand { get; set; }
		public System.Windows.Input.ICommand DeleteCommand { get; set; }

		public string PageTitle => Properties.Resources.Tariffs;

		public string PageId => "33009839-88A5-4A1F-BCAD-D16D84CB5833";

		public TariffsListViewModel(IApiClient apiClient,
			IDialogNavigationService dialogNavigationService,
			INotificationService notificationManager) : base()
		{
			_apiClient = apiClient;
			_dialogNavigationService = dialogNavigationService;
			_notificationManager = notificationManager;
			CreateCommand = new DelegateCommand(Create);
			UpdateCommand = new DelegateCommand<TariffDto>(Update);
			DeleteCommand = new DelegateCommand<TariffDto>(Delete);

			// Starts the first page load during construction.
			Initialize();
		}

		private async void Delete(TariffDto tariffDto)
		{
			// Answering No cancels the delete; the prompt text is hard-coded, while the caption
			// comes from resources.
			if (MessageBox.Show("Удалить тариф?", Properties.Resources.Deleting, MessageBoxButton.YesNo) == MessageBoxResult.No)
				return;
			// The result carries IsSuccess plus an ErrorCode, which is used for the notification
			// in the failure branch.
			var result = await _apiClient.DeleteTariff(tariffDto.Id);
			if (result.IsSuccess)
			{
				await Initialize();
			}
			else
			{
				// ErrorContainer turns the code into a user-facing message; the value 5 is passed
				// to the notification service unchanged.
				_notificationManager.ShowNotificationWhenError(ErrorContainer.GetErrorMessage(result.ErrorCode), 5);
			}
		}

		private void Update(TariffDto dto)
		{
			// The callback awaits Initialize, so the list is refreshed only after a successful
			// save, and the reload completes inside the callback.
			_dialogNavigationService.ShowDialog<CreateUpdateTariffViewModel, TariffDto>(dto, async (callback) =>
			{
				if (callback.IsSuccess)
				{
					await Initialize();
				}
			});
		}

		private void Create()
		{
			_dialogNavigationService.ShowDialog<CreateUpdateTariffViewModel, TariffDto>(null, async (callback) =>
			{
				if (callback.IsSuccess)
				{
					await Initialize();
				}
			});
		}

		protected override async Task Initialize()
		{
			// Reads the base class's current page, page size and search text, so changing any of
			// them and calling Initialize again refetches the matching page.
			var result = await _apiClient.GetTariffs(PaginationHelper.CurrentPage, this.PaginationHelper.ItemsPerPage, SearchingString);
			if (result is null)
				return;
			// Replaces the whole collection rather than editing it in place, and the server's
			// ItemsCount is handed to the pagination helper.
			Collection = new ObservableCollection<TariffDto>(result.Items);
			PaginationHelper.ItemsCount = result.ItemsCount;
		}
	}
}
