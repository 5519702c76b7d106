using TelviDor.WebApi.Mapper.V2;

namespace TelviDor.WebApi.Mapper
{
    /// <summary>
    /// Maps without looking anything up: local ids are sent as they are.
    /// </summary>
    public interface IOfflineSynchronizationMapperV2 : ISynchronizationMapperV2
    {
    }

    /// <summary>
    /// Replaces local worker and product ids with their server (articul) ids.
    /// </summary>
    public interface IOnlineSynchronizationMapperV2 : ISynchronizationMapperV2
    {
    }
}
