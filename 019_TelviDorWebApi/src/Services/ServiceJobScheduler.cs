/*
 * Schedules and cancels a one-shot Quartz job per order that runs OrderServiceTimeLimitJob at the
 * order's expected close time. Both methods build the same job key from the order id. For example,
 * order 42 gives job "42-order-service" and trigger "42-order-service-trigger". Because of this,
 * registering again replaces the earlier deadline, and unregistering finds the job to remove.
 */
using System;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.WebApi.Job;
using Microsoft.Extensions.Logging;
using Quartz;

namespace TelviDor.WebApi.Services
{
    public class ServiceJobScheduler : IOrderServiceJobScheduler
    {
        private readonly ISchedulerFactory _schedulerFactory;
        private readonly ILogger<ServiceJobScheduler> _logger;

        public ServiceJobScheduler(ISchedulerFactory schedulerFactory, ILogger<ServiceJobScheduler> logger)
        {
            _schedulerFactory = schedulerFactory;
            _logger = logger;
        }

        public async Task RegisterServiceTimeLimitJob(int orderId, DateTime expectedClosedDate)
        {
            var scheduler = await _schedulerFactory.GetScheduler();

            var jobName = $"{orderId}-order-service";
            var jobKey = new JobKey(jobName);
            // Quartz will not schedule a job whose key already exists, so any earlier job for this
            // order is deleted first, which also drops its trigger.
            var exists = await scheduler.CheckExists(jobKey);
            if (exists)
                 await scheduler.DeleteJob(jobKey);

            _logger.LogInformation($"Job {orderId} expectedAt:{expectedClosedDate:dd.MM.yyyy HH:mm:ss}");
            // The job receives the order id and the deadline, the deadline as a dd.MM.yyyy
            // HH:mm:ss string.
            var job = JobBuilder.Create<OrderServiceTimeLimitJob>()
                .WithIdentity(jobKey)
                .UsingJobData("id", orderId)
                .UsingJobData("date", expectedClosedDate.ToString("dd.MM.yyyy HH:mm:ss"))
                .Build();


            // Seconds are dropped from the start time, so an expected close of 14:37:45 fires at
            // 14:37:00.
            var trigger = TriggerBuilder.Create()
                .WithIdentity(jobName + "-trigger")
                .StartAt(DateBuilder.DateOf(expectedClosedDate.Hour, expectedClosedDate.Minute, 0, expectedClosedDate.Day, expectedClosedDate.Month, expectedClosedDate.Year))
                .Build();

            await scheduler.ScheduleJob(job, trigger);

        }

        public async Task UnRegisterTimeLimitJob(int orderId)
        {
            var scheduler = await _schedulerFactory.GetScheduler();

            var jobName = $"{orderId}-order-service";
            var jobKey = new JobKey(jobName);
            var exists = await scheduler.CheckExists(jobKey);
            if (exists)
                await scheduler.DeleteJob(jobKey);

        }
    }
}
