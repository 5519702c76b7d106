/*
 * Contract for a builder whose Build maps each SynchronizationBuilderKey to a function that
 * produces its DTOs asynchronously when invoked.
 */
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Builders
{
    public interface ISynchronizationModelBuilder
    {
        Dictionary<SynchronizationBuilderKey, Func<Task<IEnumerable<IDto>>>> Build();

        void AddAll();
    }
}
