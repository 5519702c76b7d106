/*
 * Two calls that show or hide the keyboard display.
 */
namespace TelviDor.WPF.Services
{
    public interface IKeyBoardDisplayService
    {
        void ShowKeyboard();
        void HideKeyboard();
    }
}
