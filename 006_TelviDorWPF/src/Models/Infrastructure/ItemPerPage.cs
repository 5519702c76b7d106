/*
 * Supplies the fixed page-size choices 10, 20 and 50 in that order, yielded lazily, so each
 * enumeration creates new instances.
 */
using System.Collections.Generic;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class ItemPerPage
    {
        public int ItemsCount { get; set; }
        public static IEnumerable<ItemPerPage> GetItemPerPages()
        {
            yield return new ItemPerPage() { ItemsCount = 10 };
            yield return new ItemPerPage() { ItemsCount = 20 };
            yield return new ItemPerPage() { ItemsCount = 50 };
        }
    }
}
