/*
 * Joins a property name and an order into one key: "Name" and "desc" give "Name_desc".
 */
namespace TelviDor.WPF.Models.Infrastructure
{
    public class SortModel
    {
        public string SortOrder { get; set; }
        public string PropertyName { get; set; }

        public string Sort => PropertyName + "_" + SortOrder;

    }
}
