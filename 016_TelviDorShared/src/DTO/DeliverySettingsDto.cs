/*
 * Two aggregator settings types, each holding only a list of payment-method strings.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO;

public class NoorSettings
{
    public List<string> PaymentMethods { get; set; }
}

public class YumioSettings
{
    public List<string> PaymentMethods { get; set; }
}
