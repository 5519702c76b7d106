/*
 * Holds a pair of delegates for one synchronization step: one makes a request and reports success
 * together with the ids of synchronized entities, the other updates local entities from those ids.
 * Both methods only await their stored delegate, and any exception it throws reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.WebApi.Models;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Services.SynchronizationServer
{
    public class FunctionPresentation
    {
        private readonly Func<Task<(bool isSuccess, IEnumerable<SuccessSynchronizedEntity> successIds)>> _makeRequestFunc;
        private readonly Func<IEnumerable<SuccessSynchronizedEntity>, Task> _updateEntity;

        public FunctionPresentation(Func<Task<(bool isSuccess, IEnumerable<SuccessSynchronizedEntity> successIds)>> makeRequest, Func<IEnumerable<SuccessSynchronizedEntity>, Task> updateEntity)
        {
            _updateEntity = updateEntity;
            _makeRequestFunc = makeRequest;
        }

        public async Task<(bool isSuccess, IEnumerable<SuccessSynchronizedEntity> successIds)> MakeRequest() => await _makeRequestFunc();

        public async Task UpdateEntity(IEnumerable<SuccessSynchronizedEntity> ids) => await _updateEntity(ids);
    }
}
