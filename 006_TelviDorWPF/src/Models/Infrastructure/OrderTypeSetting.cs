/*
 * Editable view model for one order-numbering setting: a number range, group number, printer view
 * and two flags. The constructor assigns through the property setters. BuildOut copies the current
 * values into a new OrderNumberProvider. AlwaysOnCheckBoxEnable has no field of its own and simply
 * returns SendTax.
 */
using TelviDor.Domain.Entities;
using TelviDor.WPF.ViewModels;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class OrderTypeSetting : ViewModelBase
    {
        public OrderTypeSetting(int id, int startNumber, int endNumber, bool sendTax, bool alwaysOn, string groupNumber, PrinterView printerView)
        {
            StartNumber = startNumber;
            EndNumber = endNumber;
            SendTax = sendTax;
            AlwaysOn = alwaysOn;
            PrinterView = printerView;
            GroupNumber = groupNumber;
            Id = id;
        }

        public int Id { get; set; }
        public int StartNumber { get; set; }
        public int EndNumber { get; set; }
        public string GroupNumber { get; set; }
        public bool SendTax
        {
            get
            {
                return _sendTax;
            }
            set
            {
                SetProperty(ref _sendTax, value);
                // Needed because AlwaysOnCheckBoxEnable is computed from SendTax. Without this
                // line, a control bound to it would not follow changes of SendTax.
                OnPropertyChanged(nameof(AlwaysOnCheckBoxEnable));
            }
        }
        public bool AlwaysOn
        {
            get
            {
                return _alwaysOn;
            }
            set
            {
                SetProperty(ref _alwaysOn, value);
            }
        }
        public bool AlwaysOnCheckBoxEnable
        {
            get
            {
                return SendTax;
            }
        }
        public PrinterView PrinterView { get; set; }
        private bool _sendTax;
        private bool _alwaysOn;

        /// <summary>
        /// Values are copied as they are. Turning SendTax off does not clear AlwaysOn, so the
        /// provider can carry AlwaysOn true with SendTax false.
        /// </summary>
        public OrderNumberProvider BuildOut() => new OrderNumberProvider
        {
            AlwaysOn = AlwaysOn,
            EndNumber = EndNumber,
            Id = Id,
            PrinterView = PrinterView,
            SendTax = SendTax,
            StartNumber = StartNumber,
            GroupNumber = GroupNumber
        };

    }
}
