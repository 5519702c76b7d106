/*
 * Edits one terminal's settings in a modal dialog. On open it works on model.Clone() and records
 * the KDS flag as it was. Confirm sends the title, the notification flags and IsKDS to the API. A
 * failed update leaves the dialog open; a successful one closes it, returning the edited terminal.
 * If the KDS flag changed on this machine's own terminal, it shows a message and ends the process
 * instead.
 */
using TelviDor.API;
using TelviDor.Domain.Entities;
using TelviDor.Shared.Licensing;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.Stores;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    public class TerminalConfigurationViewModel : ItemDialogViewModelBase<TerminalViewModel>
    {
        /// <summary>
        /// IsKDS at dialog open, compared with the edited value on confirm.
        /// </summary>
        private bool _oldKdsValue;
        private readonly IApiClient _apiClient;

        private TerminalViewModel _terminal;
        public TerminalViewModel Terminal { 
            get => _terminal;
            set => SetProperty(ref _terminal, value);
        }
        public bool PreOrderEnabled { get; set; }

        public TerminalConfigurationViewModel(ModalNavigationStore storeBase,
            GlobalApplicationSettingStore globalApplicationSettingStore,
            IApiClient apiClient) 
            : base(storeBase)
        {

            _apiClient = apiClient;

            // The reservation feature flag is read once, when the view model is created.
            PreOrderEnabled = globalApplicationSettingStore.FeautreEnabled(Feature.Reservation);
        }

        public override async Task ExecuteConfirmCommand()
        {
            var response = await _apiClient.UpdateTerminal(new() 
            {
                Id = Terminal.Id,
                Title = Terminal.Title,
                AcceptPreOrderNotification = Terminal.AcceptPreOrderNotification,
                AcceptQuavonoPaymentNotification = Terminal.AcceptQuavonoPaymentNotification,
                AcceptDeliveryAggregatorNotification = Terminal.AcceptDeliveryAggregatorNotification,
                IsKDS = Terminal.IsKDS
            });

            if (response.IsSuccess)
            {
                // Applies only when IsKDS changed and IsMyTerminal is true. Exit(0) ends the
                // process, so CloseDialogOnSuccess below is never reached in that case.
                if (_oldKdsValue != Terminal.IsKDS && Terminal.IsMyTerminal)
                {
                    MessageBox.Show("Программа закроется,пожалуйста перезайдите");
                    System.Environment.Exit(0);
                }

                CloseDialogOnSuccess(Terminal);
            }
        }

        public override void OnDialogOpen(TerminalViewModel model)
        {
            // Edits go to the clone; that edited Terminal is what CloseDialogOnSuccess passes
            // back.
            Terminal = model.Clone();
            _oldKdsValue = Terminal.IsKDS;
            OnPropertyChanged(nameof(Terminal));
        }
    }
}
