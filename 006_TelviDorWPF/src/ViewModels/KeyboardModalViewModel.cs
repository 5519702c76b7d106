/*
 * A modal on-screen keyboard that edits one text value. It is opened with a parameter carrying a
 * header and the starting text. It closes with a new parameter holding the edited Content on
 * confirm or the Return key, and cancels on Escape. Its size is taken from HeigthWidthStore when
 * it is constructed.
 */
using TelviDor.WPF.Stores;
using Prism.Commands;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TelviDor.WPF.ViewModels
{
    public class KeyboardModalViewModel : ItemDialogViewModelBase<KeyboardModalViewModelParam>
    {
        #region Fields

        private string _content;


        #endregion

        #region Properties

        public string Content
        {
            get { return _content; }
            set { SetProperty(ref _content, value); }
        }

        #endregion

        #region Ctor

        public KeyboardModalViewModel(ModalNavigationStore modalNavigation, HeigthWidthStore heightWidthStore) : base(modalNavigation)
        {
            Height = heightWidthStore.LayoutContentHeigth;
            // The dialog is 100 units narrower than the store's ActualWidth.
            Width = heightWidthStore.ActualWidth - 100;

            PreviewKeyDown = new DelegateCommand<KeyEventArgs>(PreviewKeyDownHandler);
        }
        public double Height { get; set; }
        public double Width { get; set; }

        public ICommand PreviewKeyDown { get; set; }

        private void PreviewKeyDownHandler(KeyEventArgs keyEventArgs)
        {
            // The returned parameter carries only Content and no Header; keys other than Return
            // and Escape are ignored.
            if (keyEventArgs.Key == Key.Return)
                CloseDialogOnSuccess(new KeyboardModalViewModelParam { Content = Content });
            else if (keyEventArgs.Key == Key.Escape)
                CloseDialogOnCancel();
        }

        #endregion

        #region Methods

        public override Task ExecuteConfirmCommand()
        {
            CloseDialogOnSuccess(new KeyboardModalViewModelParam { Content = Content });

            // The base confirm logic runs after the dialog has been closed with the result.
            return base.ExecuteConfirmCommand();
        }


        /// <summary>
        /// Calls when  Dialog is Opened. and Ctor is triggered before this method
        /// </summary>

        public override void OnDialogOpen(KeyboardModalViewModelParam param)
        {
            // With a null parameter, both the title and the content become null.
            Title = param?.Header;
            Content = param?.Content;
        }
        #endregion
    }

    /// <summary>
    /// Used both to open the keyboard with initial text and to return the edited text.
    /// </summary>
    public class KeyboardModalViewModelParam
    {
        public string Header { get; set; }
        public string Content { get; set; }
    }
}
