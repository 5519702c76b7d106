/*
 * Two comparers order synchronization records by a number from UrlStorage.Priority, with the lower
 * number sorting first and equal numbers returning 0. The first comparer looks up a record's full
 * Url. The second looks up only the text before the first "/", so "a/42/" ranks the same as "a/".
 */
using TelviDor.Domain.Entities;
using TelviDor.Synchronization.Api.Contracts.Models;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.WebApi.Comparers
{
    public class SynchronizationModelComparer : IComparer<SynchronizationChangedModel>
    {
        public int Compare(SynchronizationChangedModel x, SynchronizationChangedModel y)
        {
            // Both records' exact Url strings must be keys in UrlStorage.Priority, including any
            // Id suffix the builder appended.
            var xPriority = UrlStorage.Priority[x.Url];
            var yPriority = UrlStorage.Priority[y.Url];

            if (xPriority > yPriority)
            {
                return 1;
            }
            else if (xPriority < yPriority)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }

    public class SynchronizationModelComparerUrl : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            // For "a/42/", Split gives "a", "42" and "", and only "a" is used as the key.
            var xPriority = UrlStorage.Priority[x.Split("/").FirstOrDefault()];
            var yPriority = UrlStorage.Priority[y.Split("/").FirstOrDefault()];

            if (xPriority > yPriority)
            {
                return 1;
            }
            else if (xPriority < yPriority)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }
}
