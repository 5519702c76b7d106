/*
 * Backs a dialog that records an ingredient write-off: it loads every ingredient once in the
 * background, filters them by typed text for an auto-suggest box, lets the user pick one, and
 * posts the write-off with the signed-in worker's id. The full list lives in _ingredients, while
 * Ingredients holds only the current matches and is refilled on each text change. Confirming needs
 * a chosen ingredient and a non-negative count, and the dialog closes only when the service
 * reports success.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.State.Accounts;
using TelviDor.WPF.Stores;
using ModernWpf.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class CreateIngredientWriteoffViewModel : ItemDialogViewModelBase<bool>
    {
        /// <summary>
        /// Full list from the service; it starts empty, so filtering before the load finishes
        /// simply finds nothing.
        /// </summary>
        private List<IngredientDto> _ingredients;
        private readonly IIngredientApiSerivce _ingredientApiSerivce;
        private readonly IIngredientWriteoffApiService _ingredientWriteoffApiService;
        private readonly IAccountStore _accountStore;
        private IngredientDto _ingredient;

        public ObservableCollection<IngredientDto> Ingredients { get; set; }
        public IngredientDto Ingredient
        {
            get => _ingredient;
            set => SetProperty(ref _ingredient, value);
        }
        public string Comment { get; set; }
        public decimal WriteoffCount { get; set; }
        public CreateIngredientWriteoffViewModel(ModalNavigationStore storeBase, IIngredientApiSerivce ingredientApiSerivce, IIngredientWriteoffApiService ingredientWriteoffApiService, IAccountStore accountStore) : base(storeBase)
        {
            _ingredientApiSerivce = ingredientApiSerivce;
            _ingredientWriteoffApiService = ingredientWriteoffApiService;
            _accountStore = accountStore;
            _ingredients = new List<IngredientDto>();
            Ingredients = new ObservableCollection<IngredientDto>();

            // Runs on the thread pool and is not awaited, so the dialog opens before the
            // ingredients arrive.
            Task.Run(LoadIngredients);
        }

        public override async Task ExecuteConfirmCommand()
        {
            // Zero passes this check; only negative counts are rejected, and without any message.
            if (WriteoffCount < 0)
            {
                return;
            }
            if (Ingredient is null)
            {
                return;
            }
            var isSuccess = await _ingredientWriteoffApiService.Create(new IngredientWriteoffDto 
            { 
                Comment = Comment, 
                WorkerId = _accountStore.CurrentAccount.Id, 
                Ingredient = Ingredient, 
                WriteoffCount = WriteoffCount 
            });

            // On failure the dialog stays open with its input, so the user can try again.
            if (isSuccess)
            {
                CloseDialogOnSuccess(isSuccess);
            }
        }

        public void ExecuteSuggestionChosenCommand(AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            // A selected item that is not an IngredientDto leaves Ingredient null, which blocks
            // confirmation.
            Ingredient = args.SelectedItem as IngredientDto;
        }

        public void ExecuteTextChangedCommand(string text)
        {
            Ingredients.Clear();
            
            // Case-insensitive substring match on Title; for example, the text "sug" matches
            // "Brown Sugar". Blank text leaves the suggestion list empty, and ingredients with a
            // blank title never appear.
            if (!string.IsNullOrWhiteSpace(text))
            {
                var filtered = _ingredients
                    .Where(x => !string.IsNullOrWhiteSpace(x.Title))
                    .Where(x => x.Title.ToLower().Contains(text.ToLower()));

                Ingredients.AddRange(filtered);
            }
        }
        public async Task LoadIngredients()
        {

            var ingredients = await _ingredientApiSerivce.GetAllIngredients();
            // Replaces the cached list; Ingredients itself is filled only by the next text change.
            _ingredients = new List<IngredientDto>(ingredients);

            OnPropertyChanged(nameof(Ingredients));
        }
    }
}
