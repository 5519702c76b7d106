/*
 * Fills a dialog that lists the recipes containing a given ingredient. The caller passes an
 * IngredientInRecipesParam with the ingredient's id and display title. When the dialog opens, the
 * matching entries are loaded through the ingredient API service and wrapped as numbered models.
 * The title is then set to include how many entries were found.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Properties;
using TelviDor.WPF.Shared;
using TelviDor.WPF.Stores;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TelviDor.WPF.ViewModels
{
    public class IngredientInRecipesViewModel : ItemDialogViewModelBase<IngredientInRecipesParam>
    {
        private readonly IIngredientApiSerivce _ingredientApiSerivce;

        private string _ingredient;
        public string Ingredient
        {
            get
            {
                return _ingredient;
            }
            set
            {
                SetProperty(ref _ingredient, value);
            }
        }

        public ObservableCollection<NumerationModel<IngredientInRecipeDto>> Collection { get; set; }

        public IngredientInRecipesViewModel(ModalNavigationStore storeBase, IIngredientApiSerivce ingredientApiSerivce) 
            : base(storeBase)
        {
            _ingredientApiSerivce = ingredientApiSerivce;
            Collection = new ObservableCollection<NumerationModel<IngredientInRecipeDto>>();
        }

        public override async void OnDialogOpen(IngredientInRecipesParam ingredientInRecipesParam)
        {
            // Set before the await, so the ingredient name is shown while the list is still
            // loading.
            Ingredient = ingredientInRecipesParam.Title;
            var models = await _ingredientApiSerivce.GetIngredientInRecipes(ingredientInRecipesParam.IngredientId);
            // The list is cleared only after the fetch returns, so entries from an earlier opening
            // stay visible until then.
            Collection.Clear();
            var numerationModels = NumerationModel<IngredientInRecipeDto>.Build(models);
            Collection.AddRange(numerationModels);
            // The count comes from Collection after AddRange. For example, three models returned
            // for an ingredient give 3 in the second placeholder.
            Title = string.Format("Вхождение '{0}' в другие рецептуры ({1} шт)", ingredientInRecipesParam.Title, Collection.Count);
        }
    }

    /// <summary>
    /// The argument handed to the dialog when it opens; both values are read in OnDialogOpen.
    /// </summary>
    public class IngredientInRecipesParam
    {
        public int IngredientId { get; set; }
        public string Title { get; set; }
    }
}
