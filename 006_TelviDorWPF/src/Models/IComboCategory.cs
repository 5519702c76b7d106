/*
 * Combo category contract: an id, a name and its combo products.
 */
using System.Collections.Generic;

namespace TelviDor.WPF.Models
{
    public interface IComboCategory
    {
        int Id { get; set; }
        string Name { get; set; }
        IEnumerable<IComboProduct> Products { get; set; }
    }
}
