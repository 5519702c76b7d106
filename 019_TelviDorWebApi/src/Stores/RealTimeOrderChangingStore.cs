/*
 * Keeps real-time order DTOs in memory in a thread-safe dictionary keyed by their string Id.
 * CreateOrUpdateOrder sets CreatedAt only for ids not yet stored and replaces any stored DTO with
 * the passed one.
 */
using System;
using System.Collections.Concurrent;
using TelviDor.Shared.DTO;

namespace TelviDor.WebApi.Stores
{
    public class RealTimeOrderChangingStore
    {
        public ConcurrentDictionary<string, RealTimeOrderChangingDto> RealTimeOrders { get; }

        public RealTimeOrderChangingStore()
        {
            RealTimeOrders = new ConcurrentDictionary<string, RealTimeOrderChangingDto>();
        }

        public RealTimeOrderChangingDto CreateOrUpdateOrder(RealTimeOrderChangingDto realTimeOrderChangingDto)
        {
            // For an id already stored, CreatedAt keeps whatever the caller set, because the
            // passed DTO replaces the stored one as a whole.
            if (!RealTimeOrders.TryGetValue(realTimeOrderChangingDto.Id, out _))
            {
                realTimeOrderChangingDto.CreatedAt = DateTime.Now;
            }

            // Returns the stored value, which is the instance that was passed in.
            return RealTimeOrders.AddOrUpdate(realTimeOrderChangingDto.Id, realTimeOrderChangingDto, (id, value) => realTimeOrderChangingDto);
        }


        public bool RemoveOrder(string id)
        {
            return RealTimeOrders.TryRemove(id, out _);
        }
    }
}
