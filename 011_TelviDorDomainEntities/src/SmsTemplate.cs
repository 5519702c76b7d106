/*
 * Stores one SMS template text with its type and an active flag.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;

namespace TelviDor.Domain.Entities
{
    public class SmsTemplate : BaseEntity
    {
        public string Template { get; set; }
        public SmsTemplateType Type { get; set; }
        public bool IsActive { get; set; }
    }
}
