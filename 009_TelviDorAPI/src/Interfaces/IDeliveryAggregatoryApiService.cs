using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    /// <summary>
    /// Settings for each delivery aggregator are read and saved one by one.
    /// </summary>
    public interface IDeliveryAggregatoryApiService
    {
        /// <summary>
        /// Update delivery aggregator current setting
        /// </summary>
        Task<Result> UpdateDeliveryAggregatorSetting(DeliveryAggregatorSetting deliveryAggregator);

        /// <summary>
        /// Get all available aggregators and saved settings to edit them
        /// </summary>
        Task<IEnumerable<DeliveryAggregatorSetting>> GetDeliveryAggregatorsSetting();
    }
}
