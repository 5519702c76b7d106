/*
 * Holds a single CashbackAndToken value in one settable property.
 */
using TelviDor.Shared.Models;

namespace TelviDor.WPF.Models
{
    public class CashbackArgs
    {
        public CashbackAndToken CashbackToken { get; set; }
    }
}
