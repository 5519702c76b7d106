/*
 * Stores a suggestion title with an integer priority.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class SuggestionComment : BaseEntity
    {
        public string Title { get; set; }
        public int Priortiy { get; set; }
    }
}
