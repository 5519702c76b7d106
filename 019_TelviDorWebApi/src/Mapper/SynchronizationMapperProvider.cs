/*
 * Picks one mapper at construction from the application's synchronization type and forwards every
 * mapping call to it unchanged. Offline selects OfflineSynchronizationMapper; any other value
 * selects OnlineSynchronizationMapper, and both are built on the same database context. The model
 * creator must be passed through SetSynchronizationBuilder before mapping, because the online
 * mapper writes its results into that creator.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Enumerations;
using TelviDor.WebApi.Services;

namespace TelviDor.WebApi.Mapper
{
    public class SynchronizationMapperProvider : ISynchronizationMapperProvider
    {
        private readonly IApplicationStateProvider _applicationStateProvider;
        private readonly ISynchronizationMapper _synchronizationMapper;

        public SynchronizationMapperProvider(IApplicationStateProvider applicationStateProvider, TelviDorDbContext dbContext)
        {
            _applicationStateProvider = applicationStateProvider;
            // The choice is made once, so a later change of SynchronizationType does not affect an
            // existing instance.
            if (_applicationStateProvider.SynchronizationType == SynchronizationType.Offline)
            {
                _synchronizationMapper = new OfflineSynchronizationMapper(dbContext);
            }
            else
            {
                _synchronizationMapper = new OnlineSynchronizationMapper(dbContext);
            }
        }

        public async Task MapOrder(Order order)
        {
            await _synchronizationMapper.MapOrder(order);
        }

        public async Task MapOrderAndOrderItems(Order order)
        {
            await _synchronizationMapper.MapOrderAndOrderItems(order);
        }

        public async Task MapOrderDebt(OrderDebt orderDebt)
        {
            await _synchronizationMapper.MapOrderDebt(orderDebt);
        }

        public async Task MapOrderItem(OrderItem orderItem)
        {
            await _synchronizationMapper.MapOrderItem(orderItem);
        }

        /// <summary>
        /// Takes a plain OrderItem, unlike MapRemovedOrderItems, which takes RemovedOrderItem
        /// entities.
        /// </summary>
        public async Task MapRemovedOrderItem(OrderItem removedOrderItem)
        {
            await _synchronizationMapper.MapRemovedOrderItem(removedOrderItem);
        }

        public async Task MapRemovedOrderItems(IEnumerable<RemovedOrderItem> removedOrderItems)
        {
            await _synchronizationMapper.MapRemovedOrderItems(removedOrderItems);
        }

        public async Task MapOrderItems(IEnumerable<OrderItem> orderItems)
        {
            await _synchronizationMapper.MapOrderItems(orderItems);
        }

        public async Task MapShift(Shift shift)
        {
            await _synchronizationMapper.MapShift(shift);
        }

        public async Task MapShift(WorkerShift shift)
        {
            await _synchronizationMapper.MapShift(shift);
        }

        public async Task MapWorker(Worker worker)
        {
            await _synchronizationMapper.MapWorker(worker);
        }

        /// <summary>
        /// Forwards to SetSynchronizationModelCreator on the chosen mapper; calling it again passes
        /// the new creator on for later mappings.
        /// </summary>
        public void SetSynchronizationBuilder(ISynchronizationModelCreator synchronizationModelCreator)
        {
            _synchronizationMapper.SetSynchronizationModelCreator(synchronizationModelCreator);
        }

        /// <summary>
        /// Unlike the single-entity calls, the mapper receives the whole collection, so the online
        /// mapper adds it as one array.
        /// </summary>
        public async Task MapOrders(IEnumerable<Order> orders)
        {
            await _synchronizationMapper.MapOrders(orders);
        }
        
    }
}
