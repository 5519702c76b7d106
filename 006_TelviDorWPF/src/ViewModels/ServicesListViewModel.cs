/*
 * Shows a paged, searchable list of services loaded from the API and lets the user create, edit
 * and delete them. Create and edit both open the CreateUpdateServiceViewModel dialog and differ
 * only in passing null or the selected service. Any successful dialog or delete calls Initialize,
 * which refetches the current page using the pagination and search state held by the base class.
 */
using TelviDor.API;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Services.Dialog;
using TelviDor.WPF.Services.ViewModel;
using Microsoft.Extensions.Hosting;
using Prism.Commands;
using System.Runtime.CompilerServices;
using TelviDor.Shared.DTO;
using System.Threading.Tasks;
using System.Windows;
using TelviDor.API.Interfaces;
using System;

namespace TelviDor.WPF.ViewModels
{
	public class ServicesListViewModel : PaginationViewModel<GetServiceDto>, ISettingNavigationViewModel
	{
		private readonly IApiClient _apiClient;
		private readonly IDialogNavigationService _dialogNavigationService;

		public System.Windows.Input.ICommand CreateCommand { get; set; }
		public System.Windows.Input.ICommand UpdateCommand { get; set; }
		public System.Windows.Input.ICommand DeleteCommand { get; set; }

		public string PageId => "595A6CB4-DB33-4E50-97A7-5B297E61BE49";

		public string PageTitle => Properties.Resources.Services;

		public ServicesListViewModel(IApiClient apiClient,
			IDialogNavigationService dialogNavigationService) : base()
		{
			_apiClient = apiClient;
			_dialogNavigationService = dialogNavigationService;
			CreateCommand = new DelegateCommand(Create);
			UpdateCommand = new DelegateCommand<GetServiceDto>(Update);
			DeleteCommand = new DelegateCommand<GetServiceDto>(Delete);

			// Starts loading the first page as soon as the view model is constructed.
			Initialize();
		}

		private async void Delete(GetServiceDto serviceDto)
		{
			// The list is reloaded only when the API reports that the delete succeeded; otherwise
			// the shown page stays as it was.
			if (await _apiClient.DeleteService(serviceDto.Id))
			{
				await Initialize();
			}
		}

		private void Update(GetServiceDto dto)
		{
			_dialogNavigationService.ShowDialog<CreateUpdateServiceViewModel, GetServiceDto>(dto, (callback) =>
			{
				if (callback.IsSuccess)
					Initialize();
			});
		}

		private void Create()
		{
			// Passing null instead of an existing dto is the only difference from Update.
			_dialogNavigationService.ShowDialog<CreateUpdateServiceViewModel, GetServiceDto>(null, (callback) =>
			{
				if (callback.IsSuccess)
					Initialize();
			});
		}

		protected override async Task Initialize()
		{
			var result = await _apiClient.GetServices(PaginationHelper.CurrentPage, this.PaginationHelper.ItemsPerPage, SearchingString);
			// A null result leaves the current list and item count untouched.
			if (result is null)
				return;
			// The assignments run through the application dispatcher, so Collection and ItemsCount
			// change on the UI thread even if the await resumed on another thread.
			System.Windows.Application.Current.Dispatcher.Invoke(() =>
			{
				Collection = new System.Collections.ObjectModel.ObservableCollection<GetServiceDto>(result.Items);
				PaginationHelper.ItemsCount = result.ItemsCount;
			});
		}
	}
}
