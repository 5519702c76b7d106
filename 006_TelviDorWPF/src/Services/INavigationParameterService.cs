/*
 * Declares navigation that carries one value of any type to its target.
 */
namespace TelviDor.WPF.Services
{
    public interface INavigationParameterService
    {
        void Navigate<T>(T value);
    }
}
