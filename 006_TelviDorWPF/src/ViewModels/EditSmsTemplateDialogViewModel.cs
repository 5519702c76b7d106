/*
 * Dialog for editing one SMS template. On open, it wraps the passed template in a
 * SmsTemplateEditViewModel. On confirm, it sends that wrapper's active flag and text to the API
 * under the template's id.
 */
using TelviDor.API;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Stores;
using System;
using System.Threading.Tasks;

namespace TelviDor.WPF.ViewModels
{
    public class EditSmsTemplateDialogViewModelParam
    {
        public SmsTemplateDto SmsTemplate { get; set; }
    }

    public class EditSmsTemplateDialogViewModel : ItemDialogViewModelBase<EditSmsTemplateDialogViewModelParam>
    {
        private readonly IApiClient _apiClient;
        public SmsTemplateEditViewModel TemplateVM { get; set; }
        public EditSmsTemplateDialogViewModel(ModalNavigationStore storeBase, IApiClient apiClient) : base(storeBase)
        {
            _apiClient = apiClient;
        }

        public override void OnDialogOpen(EditSmsTemplateDialogViewModelParam model)
        {
            // TemplateVM is a plain property, so the explicit change notification below is what
            // makes the view pick up the new wrapper.
            TemplateVM = new SmsTemplateEditViewModel(model.SmsTemplate);
            OnPropertyChanged(nameof(TemplateVM));
        }

        public override async Task ExecuteConfirmCommand()
        {
            // Empty or whitespace-only text is not sent, and the dialog simply stays open.
            if (string.IsNullOrWhiteSpace(TemplateVM.Template))
            {
                return;
            }

            var result = await _apiClient.UpdateSmsTemplate(TemplateVM.Id, new UpdateTemplateDto
            {
                IsActive = TemplateVM.IsActive,
                Template = TemplateVM.Template
            });

            // The dialog closes only on a non-null, successful result.
            if (result != null && result.IsSuccess)
            {
                CloseDialogOnSuccess();
            }
        }
    }
}
