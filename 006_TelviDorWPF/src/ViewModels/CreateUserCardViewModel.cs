/*
 * Collects a new card in a modal dialog, checks the lengths of the card number and expiry text
 * locally, then asks the API service to create the card. The dialog closes with the card only when
 * that call reports success.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Stores;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels;

public class CreateUserCardViewModel : ItemDialogViewModelBase<UserCardDto>
{
    public UserCardDto UserCard { get; set; }
    private readonly IUserCardApiService _userCardApiService;

    public CreateUserCardViewModel(ModalNavigationStore storeBase, IUserCardApiService userCardApiService) : base(storeBase)
    {
        _userCardApiService = userCardApiService;
        UserCard = new UserCardDto();
    }

    public override async Task ExecuteConfirmCommand()
    {
        // Only the length is checked, so any 16 characters pass, including spaces or letters.
        if (UserCard.CardNumber.Length != 16)
        {
            MessageBox.Show("Номер карты введено неправильно");

            return;
        }

        // Expiry text must be exactly 5 characters long, and its content is not checked.
        if (UserCard.ExpiredAt.Length != 5) 
        {
            MessageBox.Show("'Cрока действия' введено неправильно");

            return;
        }

        // Each failed check above returns early, so the API is called only when both lengths
        // match.
        if (await _userCardApiService.CreateUserCard(UserCard))
        {
            CloseDialogOnSuccess(UserCard);
        }
        else
        {
            MessageBox.Show("Что то пошло не так");
        }
    }
}
