/*
 * Holds lookup dictionaries for the V2 mapper, keyed by integer ids and mapping them to GUIDs,
 * other ids, strings, product entries or customer entities.
 */
using System.Collections.Generic;

namespace TelviDor.WebApi.Mapper.V2;

internal class MetaData
{
    public Dictionary<int, System.Guid> Tables { get; set; }
    public Dictionary<int, System.Guid> Reasons { get; set; }
    public Dictionary<int, ProductMetaData> Products { get; set; }
    public Dictionary<int, int> Workers { get; set; }
    public Dictionary<int, int> Orders { get; set; }
    public Dictionary<int, string> Terminals { get; set; }
    public Dictionary<int, TelviDor.Domain.Entities.Customer> Customers { get; set; }
    public Dictionary<int, TelviDor.Domain.Entities.CustomerAddress> CustomerAddresses { get; set; }
}

/// <summary>
/// One product entry: an integer article id paired with its sync GUID.
/// </summary>
internal class ProductMetaData
{
    public int ArticulId { get; set; }
    public System.Guid SyncId { get; set; }
}
