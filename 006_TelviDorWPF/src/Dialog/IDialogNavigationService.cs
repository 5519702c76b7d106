/*
 * Contract for opening modal dialogs chosen by view-model type and for closing them per navigation
 * store. Overloads differ in whether a model is passed in, whether a callback receives a
 * ModelDialogParameter<TModel>, and whether a NavigationStoreBase type names the store. Every
 * overload that takes a model or a callback requires the view model to implement IModal<TModel>.
 */
using System;
using TelviDor.WPF.Services;
using TelviDor.WPF.Stores;
using TelviDor.WPF.ViewModels;

namespace TelviDor.WPF.Dialog
{
    public interface IDialogNavigationService
    {
        void ShowDialog<TViewModel>() where TViewModel : ViewModelBase;

        void ShowDialog<TViewModel, TModel>(Action<ModelDialogParameter<TModel>> callback)
                where TViewModel : ViewModelBase, IModal<TModel>;

        void ShowDialog<TViewModel, TModel>(TModel model) where TViewModel : ViewModelBase, IModal<TModel>;

        void ShowDialog<TViewModel, TModel>(TModel model, Action<ModelDialogParameter<TModel>> callback)
                    where TViewModel : ViewModelBase, IModal<TModel>;

        void ShowDialog<TViewModel, TStore, TModel>(Action<ModelDialogParameter<TModel>> callback)
            where TViewModel : ViewModelBase, IModal<TModel>
            where TStore : NavigationStoreBase;

        void ShowDialog<TViewModel, TStore, TModel>(TModel model)
            where TViewModel : ViewModelBase, IModal<TModel>
            where TStore : NavigationStoreBase;

        void ShowDialog<TViewModel, TStore, TModel>(TModel model, Action<ModelDialogParameter<TModel>> callback)
            where TViewModel : ViewModelBase, IModal<TModel>
            where TStore : NavigationStoreBase;

        /// <summary>
        /// Closing takes only a store type, not a view-model type.
        /// </summary>
        void CloseDialog<TStore>() where TStore : NavigationStoreBase;
    }
}
