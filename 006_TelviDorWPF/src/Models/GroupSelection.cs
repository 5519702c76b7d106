/*
 * Holds two sequences of integer ids, one for product groups and one for products.
 */
using System.Collections.Generic;

namespace TelviDor.WPF.Models
{
    public class GroupSelection
    {
        public IEnumerable<int> ProductGroupIds { get; set; }
        public IEnumerable<int> ProductsId { get; set; }
    }
}
