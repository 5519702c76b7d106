/*
 * Editable wrapper around one SMS template. Example shows a preview of the text, with each known
 * placeholder replaced by a fixed sample value. The preview is refreshed whenever Template
 * changes.
 */
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using System;

namespace TelviDor.WPF.ViewModels
{
    public class SmsTemplateEditViewModel : ViewModelBase
    {
        public int Id { get; set; }

        private string _template;
        public string Template
        {
            get => _template;
            // Example has no setter, so it is raised here to refresh the preview each time the
            // text changes.
            set => SetProperty(ref _template, value, () => OnPropertyChanged(nameof(Example)));
        }

        public SmsTemplateType Type { get; set; }

        public bool IsActive { get; set; }

        public string Example
        {
            get
            {
                // A null or empty template gives an empty preview. Only the five placeholders
                // listed, in exactly that form, are replaced; any other braces stay as typed.
                if (string.IsNullOrEmpty(Template)) return "";
                return Template
                    .Replace("{OrderNumber}", "55")
                    .Replace("{CourierName}", "Axmed")
                    .Replace("{CarTitle}", "Nexia")
                    .Replace("{CarPlateNumber}", "30ABC123")
                    .Replace("{Total}", "550000");
            }
        }

        public SmsTemplateEditViewModel(SmsTemplateDto dto)
        {
            Id = dto.Id;
            Template = dto.Template;
            Type = dto.Type;
            IsActive = dto.IsActive;
        }
    }
}
