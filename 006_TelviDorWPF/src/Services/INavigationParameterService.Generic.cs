// TelviDor.WPF/Services/INavigationParameterService.cs

namespace TelviDor.WPF.Services
{
    /// <summary>
    /// Navigation contract whose Navigate call takes one parameter of type TParam.
    /// </summary>
    public interface INavigationParameterService<TParam>
    {
        void Navigate(TParam param);
    }
}
