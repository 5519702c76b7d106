/*
 * Describes a modifier group for export: id, title, priority number and its modifiers.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class MPExportModifierGroup
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int Priority { get; set; }
        public IEnumerable<MPExportModifier> Modifiers { get; set; }
    }
}
