/*
 * Declares factory delegates that build a view model, with or without one parameter.
 */
namespace TelviDor.WPF.ViewModels.Common
{
    public delegate TViewModel CreateViewModel<TViewModel>() where TViewModel : ViewModelBase;
    public delegate TViewModel CreateViewModel<TParameter, TViewModel>(TParameter parameter) where TViewModel : ViewModelBase;
}
