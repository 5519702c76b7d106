/*
 * Edits an existing card in a modal dialog. OnDialogOpen receives the card, and confirming sends
 * only its Id, Title and AutoWithdrawal to the API. The dialog then closes with the card on
 * success, or shows an error message otherwise.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Stores;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels;

public class UpdateUserCardViewModel : ItemDialogViewModelBase<UserCardDto>
{
    public UserCardDto UserCard { get; set; }
    private readonly IUserCardApiService _userCardApiService;
    public UpdateUserCardViewModel(ModalNavigationStore storeBase, IUserCardApiService userCardApiService) : base(storeBase)
    {
        _userCardApiService = userCardApiService;
    }

    public override async Task ExecuteConfirmCommand()
    {
        // Card number and expiry are not part of the update object, so this dialog cannot change
        // them.
        if (await _userCardApiService.UpdateUserCard(new UserCardUpdateDto
        {
            AutoWithdrawal = UserCard.AutoWithdrawal,
            Id = UserCard.Id,
            Title = UserCard.Title
        }))
        {
            CloseDialogOnSuccess(UserCard);
        }
        else
        {
            MessageBox.Show("Что то пошло не так");
        }
    }

    /// <summary>
    /// UserCard is replaced outright, so the change notification is needed for the bound view to
    /// pick up the new card.
    /// </summary>
    public override void OnDialogOpen(UserCardDto model)
    {
        UserCard = model;

        OnPropertyChanged(nameof(UserCard));
    }
}
