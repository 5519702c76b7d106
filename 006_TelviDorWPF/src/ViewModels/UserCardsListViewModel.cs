/*
 * Shows the list of cards and drives their create, update and delete flows. Create and update open
 * modal dialogs through the dialog navigation service with ReloadIfSuccess as the callback. Delete
 * asks for confirmation, calls the API and reloads through Initialize on success. Initialize
 * replaces the whole Collection rather than editing it in place.
 */
using System;
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Dialog;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels;

public class UserCardsListViewModel : ItemsListViewModelBase2<UserCardDto>
{
    private readonly IDialogNavigationService _dialogNavigationService;
    private readonly IUserCardApiService _userCardApiService;

    public UserCardsListViewModel(IDialogNavigationService dialogNavigationService, IUserCardApiService userCardApiService)
    {
        _dialogNavigationService = dialogNavigationService;
        _userCardApiService = userCardApiService;

        // The returned task is not awaited, so the constructor returns before the list is filled.
        Initialize();
    }



    public override void ExecuteCreateCommand() =>
        _dialogNavigationService.ShowDialog<CreateUserCardViewModel, UserCardDto>(ReloadIfSuccess);

    public override async Task ExecuteDeleteCommand(UserCardDto model)
    {
        // With YesNo buttons, any answer other than No means Yes and continues to the deletion.
        if (MessageBox.Show("Удалить", "Удаление", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.No) return;
        try
        {
            // A false result leaves the list as it is with no message. Exceptions from the delete
            // or the reload are shown as their message text.
            if (await _userCardApiService.DeleteUserCard(model.Id))
            {
                await Initialize();
            }
        }

        catch (Exception e)
        {
            MessageBox.Show(e.Message);
        }
    }


    public override void ExecuteUpdateCommand(UserCardDto model) =>
        _dialogNavigationService.ShowDialog<UpdateUserCardViewModel, UserCardDto>(model, ReloadIfSuccess);

    public override async Task Initialize()
    {
        // When the service returns null, the early return keeps the previous Collection in place.
        IEnumerable<UserCardDto>? items = await _userCardApiService.GetUserCardList();

        if (items is null)
        {
            return;
        }

        // Dispatcher.Invoke makes the bound collection get replaced on the UI thread, whichever
        // thread the await resumed on.
        Application.Current.Dispatcher.Invoke(() =>
        {
            Collection = new ObservableCollection<UserCardDto>(items);
        });
    }
}
