/*
 * Holds a service URL, login and password, plus a flag to skip label validation.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class TasnifSetting : BaseEntity
    {
        public string Url { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public bool IgnoreLabelValidation { get; set; }
    }
}
