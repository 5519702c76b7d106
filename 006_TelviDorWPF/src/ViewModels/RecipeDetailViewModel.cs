/*
 * Shows a recipe and its numbered ingredient rows in a modal dialog sized from the shared
 * HeigthWidthStore. OnDialogOpen uses only the Id of the model it receives. It fetches the full
 * recipe with its ingredients in the background. It then builds one view model per recipe item,
 * wraps them with numbering, and publishes them as Items on the UI thread.
 */
using TelviDor.API.Interfaces;
using TelviDor.API.Parameters;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Stores;
using Microsoft.Extensions.Logging;
using Prism.Events;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Collections.ObjectModel;
using TelviDor.WPF.Models.Infrastructure;

namespace TelviDor.WPF.ViewModels
{
    public class RecipeDetailViewModel : ItemDialogViewModelBase<RecipeDto>
    {
        private readonly IRecipeApiService _recipeApiService;
        private RecipeDto _reicpe;

        public RecipeDto Recipe
        {
            get { return _reicpe; }
            set { SetProperty(ref _reicpe, value); }
        }
        private ObservableCollection<NumerationModel<RecipeItemViewModel>> _items;

        public ObservableCollection<NumerationModel<RecipeItemViewModel>> Items
        {
            get { return _items; }
            set { SetProperty(ref _items, value); }
        }
        public double Width { get; set; } = 600d;
        public double Height { get; set; } = 600d;
        public RecipeDetailViewModel(ModalNavigationStore storeBase,
            HeigthWidthStore heigthWidthStore,
            IRecipeApiService recipeApiService) : base(storeBase)
        {
            // The width is the full width less half of OneSeventhOfHalfWidth. For example,
            // ActualWidth 1400 and OneSeventhOfHalfWidth 100 give 1400 − 50 = 1350.
            Width = (heigthWidthStore.ActualWidth - heigthWidthStore.OneSeventhOfHalfWidth / 2d);
            Height = heigthWidthStore.LayoutContentHeigth;
            _recipeApiService = recipeApiService;
        }

        public override void OnDialogOpen(RecipeDto model)
        {
            Task.Run(async () =>
            {
                return await _recipeApiService.GetRecipeWithIngredients(model.Id);
            }).ContinueWith(t =>
            {
                Recipe = t.Result;
                var recipeItemvms = RecipeItemViewModel.BuildIn(Recipe.RecipeItems,null);
                var numeration = NumerationModel<RecipeItemViewModel>.Build(recipeItemvms);
                // The continuation runs on a thread-pool thread, so the collection bound to the
                // view is created and assigned through the dispatcher.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Items = new ObservableCollection<NumerationModel<RecipeItemViewModel>>(numeration);
                });
            }, TaskContinuationOptions.OnlyOnRanToCompletion);     
        }      
    }
}
