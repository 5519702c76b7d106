/*
 * Declares contracts for modal dialogs, navigation targets and navigation callbacks; results
 * travel back as ModelDialogParameter<T> through events.
 */
using TelviDor.WPF.Services;
using System;

namespace TelviDor.WPF.ViewModels
{
    public interface IModal<T> : IModal
    {
        event Action<ModelDialogParameter<T>> DialogClosed;
        void OnDialogOpen(T model);
    }

    public interface INavigationTarget<T>
    {
        void OnNavigatedTo(T model);
    }
    public interface INavigationCallback<T>
    {
        event Action<ModelDialogParameter<T>> OnNavigatedFromEvent;
    }
}
