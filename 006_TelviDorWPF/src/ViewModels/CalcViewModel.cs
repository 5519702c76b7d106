/*
 * Collects a payment amount as text from a numeric keypad or a text box, and returns it as a
 * decimal through the dialog base class. OnDialogOpen must run first: it builds the CalcStyle
 * behind the three character properties and stores the original total and both discounts. The
 * keypad and keyboard handlers rewrite the Total string through string extension helpers. Confirm
 * guesses the number format from the separators and closes the dialog with a TotalModel holding
 * the parsed value.
 */
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.Enumerations;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Properties;
using TelviDor.WPF.Stores;
using TelviDor.WPF.ViewModels.Common;
using Prism.Commands;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TelviDor.WPF.ViewModels
{
    public class CalcViewModel : ItemDialogViewModelBase<TotalModel>, ICalcViewModel
    {
        /// <summary>
        /// Null until OnDialogOpen builds it, so reading FirstCharacter, SecondCharacter or
        /// ThirdCharacter before then throws.
        /// </summary>
        private CalcStyle _calcStyle;

        /// <summary>
        /// Set only in OnDialogOpen and read only by CalculateTotal.
        /// </summary>
        private decimal _originalTotal;
        private decimal _discountPercent;
        private decimal _discountAmount;
        /// <summary>
        /// Handled flag returned by the key-down helper and passed to the next text-input call,
        /// which lets a key press decide how the following character is treated.
        /// </summary>
        public bool HandleTotal { get; set; }

        private string _total = "0";
        public string Total
        {
            // The stored string stays raw and every read goes through FormatInput, so the handlers
            // below always build on the formatted text.
            get { return _total.FormatInput(); }
            set { SetProperty(ref _total, value); }
        }

        public DelegateCommand<string> SelectNumberCommand { get; set; }


        public DelegateCommand SelectCommaCommand { get; set; }

        public DelegateCommand BackspaceCommand { get; set; }

        public DelegateCommand<TextCompositionEventArgs> TotalTextBoxPreviewTextInput { get; set; }
        public DelegateCommand<KeyEventArgs> TotalTextBoxPreviewKeyDown { get; set; }
        public DelegateCommand<string> TextBoxGotFocus { get; set; }
        public DelegateCommand FastCalculateTotalCommand { get; set; }
        public DelegateCommand CalculateTotalCommand { get; set; }

        public string FirstCharacter => _calcStyle.FirstCharacter;
        public string SecondCharacter => _calcStyle.SecondCharacter;
        public string ThirdCharacter => _calcStyle.ThirdCharacter;
        public bool IsFastButtonVisible { get; set; } = true;
        public CalcViewModel(CalcNavigationStore calcNavigationStore) : base(calcNavigationStore)
        {
            SelectCommaCommand = new DelegateCommand(ExecuteSelectCommaCommand);
            SelectNumberCommand = new DelegateCommand<string>(ExecuteSelectNumberCommand);
            BackspaceCommand = new DelegateCommand(ExecuteBackspaceCommand);
            TotalTextBoxPreviewKeyDown = new DelegateCommand<KeyEventArgs>(ExecuteTotalTextBoxPreviewKeyDown);
            TotalTextBoxPreviewTextInput = new DelegateCommand<TextCompositionEventArgs>(ExecuteTotalTextBoxPreviewTextInput);
            FastCalculateTotalCommand = new DelegateCommand(ExecuteFastCalculateTotalCommand);
            CalculateTotalCommand = new DelegateCommand(ExecuteCalculateTotalCommand);
            Title = Resources.Pay;
        }

        /// <summary>
        /// Replaces the entered amount with the discounted total minus that amount. With an
        /// original total of 100, 10 percent off, a 5 discount and "50" entered: 100 - 10 - 5 = 85,
        /// and 85 - 50 shows "35".
        /// </summary>
        private void ExecuteCalculateTotalCommand()
        {
            var totalInt = ParseTotalText();
            var total = CalculateTotal();
            // decimal.ToString uses the current culture, so the separator written here is the one
            // ParseTotalText and confirm must detect later.
            Total = (total - totalInt).ToString();
        }

        private void ExecuteFastCalculateTotalCommand()
        {
            Total = "0";
            var total = CalculateTotal();
            Total = total.ToString();
        }

        /// <summary>
        /// Any exception, including one from a null Total reaching Regex.IsMatch, cancels the
        /// dialog instead of returning a value.
        /// </summary>
        public override Task ExecuteConfirmCommand()
        {
            try
            {
                var culureInfo = CultureInfo.InvariantCulture;

                // Infers the culture from the separators. "1,234.50" matches the first pattern and
                // parses as en-US; "1.234,50" fails it and matches the second as de-DE. Plain
                // digits such as "123" match the first, and anything else stays invariant.
                if (Regex.IsMatch(Total, @"^(:?[\d,]+\.)*\d+$"))
                {
                    culureInfo = new CultureInfo("en-US");
                }
                else if (Regex.IsMatch(Total, @"^(:?[\d.]+,)*\d+$"))
                {
                    culureInfo = new CultureInfo("de-DE");
                }

                var totalNumericType = 0M;
                // Spaces are removed before parsing, and a failed parse leaves 0, so unparseable
                // text closes the dialog with a total of 0 rather than cancelling.
                decimal.TryParse(Total?.Replace(" ", ""), NumberStyles.Number, culureInfo, out totalNumericType);

                var totalModel = new TotalModel
                {
                    Total = totalNumericType,
                };
                CloseDialogOnSuccess(totalModel);
            }
            catch (Exception)
            {
                CloseDialogOnCancel();
            }
            return Task.CompletedTask;
        }

        private void ExecuteBackspaceCommand()
        {
            Total = Total.BackSpaceTextBox();
        }

        private void ExecuteSelectNumberCommand(string numberStr)
        {
            Total = Total.AddValueToTextBox(numberStr);
        }

        private void ExecuteSelectCommaCommand()
        {
            // The comma key adds a decimal separator only when the style's first character is a
            // comma. Otherwise it acts as a "0" digit key.
            if (FirstCharacter == ",")
            {
                Total = Total.AddCommaIfDoesntExist();
                return;
            }
            ExecuteSelectNumberCommand("0");
        }

        private void ExecuteTotalTextBoxPreviewKeyDown(KeyEventArgs e)
        {
            // Enter confirms right away. The returned task is already complete, so not awaiting it
            // loses nothing.
            if (e.Key == Key.Return)
            {
                ExecuteConfirmCommand();
                return;
            }
            (HandleTotal, Total) = Total.TextBox_PreviewKeyDown(e.Key);
            // Raises the notification explicitly, on top of whatever the setter does, so the bound
            // text box re-reads the formatted value.
            OnPropertyChanged(nameof(Total));
        }

        private void ExecuteTotalTextBoxPreviewTextInput(TextCompositionEventArgs e)
        {
            Total = Total.TextBox_PreviewTextInput(e, HandleTotal);
            OnPropertyChanged(nameof(Total));
        }




        /// <summary>
        /// model must not be null: the title check tolerates null, but the lines after it read
        /// model directly.
        /// </summary>
        public override void OnDialogOpen(TotalModel model)
        {
            if (!string.IsNullOrWhiteSpace(model?.Title))
            {
                Title = model.Title;
            }
            _calcStyle = CalcStyle.Build(model.CalcStyleType);
            _discountPercent = model.DiscountPercent;
            _discountAmount = model.DiscountAmount;
            _originalTotal = model.Total;
            // The quick-fill button is hidden when the dialog edits a discount field.
            IsFastButtonVisible = model.SelectedTextBoxType != SelectedTextBoxType.Discount;
            // IsFastButtonVisible and the three character properties have no notifying setters, so
            // their changes are announced here by hand.
            OnPropertyChanged(nameof(IsFastButtonVisible));

            OnPropertyChanged(nameof(FirstCharacter));
            OnPropertyChanged(nameof(SecondCharacter));
            OnPropertyChanged(nameof(ThirdCharacter));
        }

        private decimal ParseTotalText()
        {
            var text = Total?.Replace(" ", "") ?? string.Empty;
            var cultureInfo = CultureInfo.InvariantCulture;
            if (Regex.IsMatch(text, @"^(:?[\d,]+\.)*\d+$"))
            {
                cultureInfo = new CultureInfo("en-US");
            }
            else if (Regex.IsMatch(text, @"^(:?[\d.]+,)*\d+$"))
            {
                cultureInfo = new CultureInfo("de-DE");
            }
            decimal.TryParse(text, NumberStyles.Number, cultureInfo, out var result);
            return result;
        }

        private decimal CalculateTotal()
        {
            // Applies the percentage to the original total first, then subtracts the fixed amount:
            // 200 with 5 percent and 10 off gives 200 - 10 - 10 = 180.
            var total = _originalTotal - _originalTotal * _discountPercent / 100M - _discountAmount;
            return total;
        }
    }
}
