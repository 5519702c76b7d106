/*
 * Declares registering a service time-limit job for an order at an expected close date, and
 * unregistering it by order id.
 */
using System;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IOrderServiceJobScheduler
    {
        Task UnRegisterTimeLimitJob(int orderId);
        Task RegisterServiceTimeLimitJob(int orderId, DateTime exptectedClosedDate);
    }
}
