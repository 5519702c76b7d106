/*
 * Holds an SMS template's id, text, type and active flag.
 */
using TelviDor.Domain.Enumerations;
using System;

namespace TelviDor.Shared.DTO
{
    public class SmsTemplateDto
    {
        /// <summary>
        /// Assigns each argument to its property; there is no parameterless constructor.
        /// </summary>
        public SmsTemplateDto(
            int id,
            string template,
            SmsTemplateType type,
            bool isActive)
        {
            Id = id;
            Template = template;
            Type = type;
            IsActive = isActive;
        }

        public int Id { get; set; }
        public string Template { get; set; }
        public SmsTemplateType Type { get; set; }
        public bool IsActive { get; set; }
    }
}
