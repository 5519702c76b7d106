/*
 * Declares a holder whose content is a settable ApplicationSettingLayoutViewModel.
 */
namespace TelviDor.WPF.ViewModels.Common
{
    public interface IHaveContentViewModel
    {
        ApplicationSettingLayoutViewModel ViewModel { get; set; }
    }
}
