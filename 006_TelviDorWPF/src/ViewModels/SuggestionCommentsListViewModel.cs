/*
 * Shows the suggestion comments fetched from the API and reloads the whole list after each
 * successful create, update or delete. Create and update open the same dialog view model; update
 * passes the selected comment into it. Each dialog callback triggers a reload only when it reports
 * success.
 */
using TelviDor.API;
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Properties;
using TelviDor.WPF.Services;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class SuggestionCommentsListViewModel : ItemsListViewModelBase2<SuggestionComment>, ISettingNavigationViewModel
    {
        private readonly IApiClient _apiClient;
        private readonly IDialogNavigationService _dialogNavigationService;
        public SuggestionCommentsListViewModel(IApiClient apiClient,
            IDialogNavigationService dialogNavigationService)
        {
            _apiClient = apiClient;
            _dialogNavigationService = dialogNavigationService;

            // Not awaited, so the collection is filled whenever the API call completes.
            Initialize();
        }
        public override void ExecuteCreateCommand()
        {
            _dialogNavigationService.ShowDialog<CreateUpdateSuggestionCommentViewModel, SuggestionComment>(callback =>
            {
                if (callback.IsSuccess)
                    Initialize();
            });
        }

        public override async Task ExecuteDeleteCommand(SuggestionComment model)
        {
            // Reloads only when the API reports the delete succeeded; false leaves the list as it
            // was.
            bool response = await _apiClient.DeleteSuggestionComment(model.Id);

            if (response)
                Initialize();
        }

        public override void ExecuteUpdateCommand(SuggestionComment model)
        {
            _dialogNavigationService.ShowDialog<CreateUpdateSuggestionCommentViewModel, SuggestionComment>(model, callback =>
            {
                if (callback.IsSuccess)
                    Initialize();
            });
        }

        public override async Task Initialize()
        {
            var response = await _apiClient.GetAllSuggestionComments();

            // A null response keeps the current collection instead of clearing it.
            if (response == null)
                return;

            // Each load replaces the whole collection with a new one built from the response.
            Collection = new(response);
        }

        public string PageTitle => Resources.Comments;

        public string PageId { get; } = "43F77948-BC5F-4907-ACA7-A35AF937452B";
    }
}
