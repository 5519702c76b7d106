/*
 * Edits an ingredient in a modal dialog and saves it to the server through the ingredient API
 * service. OnDialogOpen has to run before confirm, because it sets the Ingredient that Validate
 * and ExecuteConfirmCommand read. On confirm, the Id decides between update and create. Success
 * closes the dialog with the edited ingredient; failure shows the result's message.
 */
using TelviDor.Domain.Entities;
using TelviDor.WPF.Stores;
using Prism.Events;
using System.Threading.Tasks;
using TelviDor.API.Interfaces;
using TelviDor.Shared.Responses;
using System.Windows.Forms;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class CreateUpdateIngredientForServerViewModel : ItemDialogViewModelBase<Ingredient>
    {
        private Ingredient _ingredient;
        private readonly IIngredientApiSerivce _ingredientApiSerivce;

        public Ingredient Ingredient
        {
            get { return _ingredient; }
            set { SetProperty(ref _ingredient, value); }
        }

        public CreateUpdateIngredientForServerViewModel(ModalNavigationStore storeBase, IIngredientApiSerivce ingredientApiSerivce) : base(storeBase)
        {
            _ingredientApiSerivce = ingredientApiSerivce;
        }

        public override async Task ExecuteConfirmCommand()
        {
            // A blank or whitespace-only Title makes confirm a silent no-op: no server call and no
            // message.
            if (!Validate())
            {
                return;
            }
            Result<Ingredient> result;
            // A positive Id means the ingredient already exists and goes to update. Id 0, or
            // anything not above 0, goes to create.
            if (Ingredient.Id > 0)
            {
                result = await _ingredientApiSerivce.UpdateForServerThenLocally(Ingredient);
            }
            else
            {
                result = await _ingredientApiSerivce.CreateForServerThenLocally(Ingredient);
            }
            if (result.IsSuccess)
            {
                CloseDialogOnSuccess(Ingredient);
            }
            else
            {
                // The dialog stays open after a failure, so the user can correct the data and
                // confirm again.
                System.Windows.Forms.MessageBox.Show(result.Message);
            }
        }
        public override void OnDialogOpen(Ingredient model)
        {
            Title = "Создание ингридиента";
            // With a null model, a new Ingredient is created, since Validate
            // needs it to be non-null.
            if (model!=null)
            {
                Title = "Изменение ингридиента";
                // Edits are made on the Clone result rather than on the model passed in.
                Ingredient = model.Clone() as Ingredient;
            }
            else
            {
                Ingredient = new Ingredient();
            }
        }
        public bool Validate()
        {
            if (string.IsNullOrWhiteSpace(Ingredient.Title))
            {
                return false;
            }
            return true;
        }
    }
}
