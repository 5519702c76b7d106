/*
 * Backs a dialog for entering a phone number in a text box and returns the entered string when
 * confirmed. Key and text-input events from the box are routed through string extension methods
 * that return the new text. The key handler also yields a HandleTotal flag, which the next
 * text-input call receives. Enter confirms, the backspace command trims one to three characters
 * depending on the ending, and OnDialogOpen seeds the starting value.
 */
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Stores;
using Prism.Commands;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelviDor.WPF.ViewModels
{
    public class PhoneNumberViewModel : ItemDialogViewModelBase<string>
    {
        /// <summary>
        /// Set by the key handler and handed to the text-input handler that follows it.
        /// </summary>
        public bool HandleTotal { get; set; }
        /// <summary>
        /// Starts as "0" until OnDialogOpen replaces it.
        /// </summary>
        private string _phoneNumber = "0";
        public string PhoneNumber { get => _phoneNumber; set => SetProperty(ref _phoneNumber, value); }
        public DelegateCommand<string> SelectNumberCommand { get; set; }
        public DelegateCommand<TextBox> BackspaceCommand { get; set; }
        public DelegateCommand<TextCompositionEventArgs> TotalTextBoxPreviewTextInput { get; set; }
        public DelegateCommand<KeyEventArgs> TotalTextBoxPreviewKeyDown { get; set; }
        public DelegateCommand<string> TextBoxGotFocus { get; set; }
        public PhoneNumberViewModel(CalcNavigationStore calcNavigationStore) : base(calcNavigationStore)
        {
            SelectNumberCommand = new DelegateCommand<string>(ExecuteSelectNumberCommand);
            BackspaceCommand = new DelegateCommand<TextBox>(ExecuteBackspaceCommand);
            TotalTextBoxPreviewKeyDown = new DelegateCommand<KeyEventArgs>(ExecuteTotalTextBoxPreviewKeyDown);
            TotalTextBoxPreviewTextInput = new DelegateCommand<TextCompositionEventArgs>(ExecuteTotalTextBoxPreviewTextInput);
        }
        public override Task ExecuteConfirmCommand()
        {
            try
            {
                var cultureInfo = CultureInfo.InvariantCulture;
                // Plain digits or "1,234.5" select en-US, "1.234,5" selects de-DE, and any other
                // text keeps the invariant culture.
                if (Regex.IsMatch(PhoneNumber, @"^(:?[\d,]+\.)*\d+$"))
                {
                    cultureInfo = new CultureInfo("en-US");
                }
                else if (Regex.IsMatch(PhoneNumber, @"^(:?[\d.]+,)*\d+$"))
                {
                    cultureInfo = new CultureInfo("de-DE");
                }
                decimal.TryParse(PhoneNumber?.Replace(" ", ""), NumberStyles.Number, cultureInfo, out var _);
                // The dialog closes with PhoneNumber as typed, spaces included; the catch cancels
                // the dialog if any step above throws.
                CloseDialogOnSuccess(PhoneNumber);
            }
            catch (Exception)
            {
                CloseDialogOnCancel();
            }
            return Task.CompletedTask;
        }
        private void ExecuteBackspaceCommand(TextBox textBox)
        {
            if (string.IsNullOrEmpty(PhoneNumber))
            {
                return;
            }
            // Trims 1 character normally, 2 after a trailing "-" and 3 after a trailing space,
            // e.g. "12-" becomes "1".
            var commandLength = 1;
            if(PhoneNumber.EndsWith("-"))
            {
                commandLength = 2;
            }
            if(PhoneNumber.EndsWith(" "))
            {
                commandLength = 3;
            }
            // Capping at the length keeps Substring valid for short text such as a lone space.
            commandLength = Math.Min(commandLength, PhoneNumber.Length);
            PhoneNumber = PhoneNumber.Substring(0, PhoneNumber.Length - commandLength);
        }
        private void ExecuteSelectNumberCommand(string numberStr)
        {
        }
        private void ExecuteTotalTextBoxPreviewKeyDown(KeyEventArgs e)
        {
            if(e.Key == Key.Enter)
            {
                // Enter confirms the dialog instead of reaching the key-handling extension.
                ExecuteConfirmCommand();
                return;
            }
            (HandleTotal, PhoneNumber) = PhoneNumber.TextBox_PreviewKeyDown(e.Key);
            // Raised explicitly so the view refreshes even when the returned text is unchanged, a
            // case in which SetProperty alone stays silent.
            OnPropertyChanged(nameof(PhoneNumber));
        }
        private void ExecuteTotalTextBoxPreviewTextInput(TextCompositionEventArgs e)
        {
            PhoneNumber = PhoneNumber.TextBox_PreviewTextInput(e, HandleTotal);
            OnPropertyChanged(nameof(PhoneNumber));
        }

        public override void OnDialogOpen(string phoneNumber)
        {
            // Replaces the default "0" with the value the caller passes when opening the dialog.
            PhoneNumber = phoneNumber;
        }
    }
}
