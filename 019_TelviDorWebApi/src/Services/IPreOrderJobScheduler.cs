/*
 * Contract for scheduling pre-order jobs at a date, namely a notification and an auto-accept with
 * an optional worker. It also removes one job or all jobs of a pre-order.
 */
using System;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
    public interface IPreOrderJobScheduler
    {
        Task RegisterPreOrderNotification(int preOrderId, DateTime date);

        Task RegisterPreOrderAutoAccept(int preOrderId, DateTime date, int? workerId = null);

        Task UnRegisterPreOrderJob(int preOrderId);

        Task UnRegisterAllJob(int preOrderId);
    }
}
