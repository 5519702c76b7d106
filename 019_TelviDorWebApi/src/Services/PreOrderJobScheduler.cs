/*
 * Schedules and cancels one-shot Quartz jobs for a preorder. Each preorder has at most two jobs,
 * named "{id}-preorder-auto-accept" and "{id}-preorder-notification", and each has a trigger named
 * after it with "-trigger" appended. Registering first deletes any job with the same key, so
 * calling again moves the fire time instead of adding a second job. The job key carries the
 * preorder id, and the auto-accept job also carries a worker id.
 */
using System;
using System.Threading.Tasks;
using TelviDor.WebApi.Job;
using Microsoft.Extensions.Logging;
using Quartz;

namespace TelviDor.WebApi.Services
{
    public class PreOrderJobScheduler : IPreOrderJobScheduler
    {
        private readonly ISchedulerFactory _schedulerFactory;
        private readonly ILogger<PreOrderJobScheduler> _logger;

        public PreOrderJobScheduler(ISchedulerFactory schedulerFactory, ILogger<PreOrderJobScheduler> logger)
        {
            _schedulerFactory = schedulerFactory;
            _logger = logger;
        }

        public async Task RegisterPreOrderAutoAccept(int preOrderId, DateTime date, int? workerId = null)
        {
            var scheduler = await _schedulerFactory.GetScheduler();

            var jobName = preOrderId + "-preorder-auto-accept";
            
            var jobKey = new JobKey(jobName);

            // Deleting the job also removes its trigger in Quartz, which frees the trigger name
            // reused below.
            bool jobExist = await scheduler.CheckExists(jobKey);
            if (jobExist)
            {
                await scheduler.DeleteJob(jobKey);
            }

            _logger.LogInformation($"Pre order auto accept {preOrderId} expectedAt:{date:dd.MM.yyyy HH:mm:ss}");

            IJobDetail job = JobBuilder.Create<PreOrderAutoAcceptJob>()
                .WithIdentity(jobKey)
                .UsingJobData("id", preOrderId)
                .UsingJobData("workerId", workerId.HasValue ? workerId.ToString() : "0")
                .Build();

            var trigger = TriggerBuilder.Create()
                .WithIdentity(jobName + "-trigger")
                .StartAt(DateBuilder.DateOf(date.Hour, date.Minute, 0, date.Day, date.Month, date.Year))
                .Build();

            await scheduler.ScheduleJob(job, trigger);
        }

        public async Task RegisterPreOrderNotification(int preOrderId, DateTime date)
        {
            var scheduler = await _schedulerFactory.GetScheduler();

            JobKey jobKey = new JobKey(preOrderId + "-preorder-notification");

            bool jobExist = await scheduler.CheckExists(jobKey);
            if (jobExist)
            {
                await scheduler.DeleteJob(jobKey);
            }

            _logger.LogInformation($"Pre order {preOrderId} expectedAt:{date:dd.MM.yyyy HH:mm:ss}");

            IJobDetail job = JobBuilder.Create<PreOrderNotificationJob>()
                .WithIdentity(jobKey)
                .UsingJobData("id", preOrderId)
                .Build();

            string name = preOrderId + "-preorder-notification";

            var trigger = TriggerBuilder.Create()
                .WithIdentity(name + "-trigger")
                .StartAt(DateBuilder.DateOf(date.Hour, date.Minute, 0, date.Day, date.Month, date.Year))
                .Build();

            await scheduler.ScheduleJob(job, trigger);
        }

        /// <summary>
        /// Cancels only the notification job; any auto-accept job for the same id stays scheduled.
        /// </summary>
        public async Task UnRegisterPreOrderJob(int id)
        {
            var name = id + "-preorder-notification";

            await UnRegister(name);
        }

        private async Task UnRegister(string jobName)
        {
            JobKey jobKey = new JobKey(jobName);
            var scheduler = await _schedulerFactory.GetScheduler();
            bool jobExist = await scheduler.CheckExists(jobKey);

            if (jobExist)
            {
                await scheduler.DeleteJob(jobKey);
            }
        }

        public async Task UnRegisterAllJob(int preOrderId)
        {
            var scheduler = await _schedulerFactory.GetScheduler();

            // No existence check is needed here because Quartz DeleteJob just returns false for a
            // missing key.
            await scheduler.DeleteJob(new JobKey(preOrderId + "-preorder-auto-accept"));
            await scheduler.DeleteJob(new JobKey(preOrderId + "-preorder-notification"));
        }
    }
}
