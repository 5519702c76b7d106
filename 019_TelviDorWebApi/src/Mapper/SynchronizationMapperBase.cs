/*
 * Base for mappers that holds the database context and a model creator. The creator is not set by
 * the constructor and must be supplied through SetSynchronizationModelCreator before derived code
 * uses it.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.WebApi.Services;

namespace TelviDor.WebApi.Mapper
{
    public abstract class SynchronizationMapperBase
    {
        protected readonly TelviDorDbContext _dbContext;
        protected ISynchronizationModelCreator _synchronizationModelCreator;

        public SynchronizationMapperBase(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }
        public void SetSynchronizationModelCreator(ISynchronizationModelCreator synchronizationModelCreator)
        {
            _synchronizationModelCreator = synchronizationModelCreator;
        }
    }
}
