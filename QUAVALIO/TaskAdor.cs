/*
 * Starts a Quartz scheduler and schedules a TaskEmail job under group "Ador" to run at once and
 * then every 180 seconds, with no end. ExecuteJobSendMail blocks only until the job is scheduled,
 * and the scheduler then keeps firing it. Scheduler errors are written to standard error instead
 * of being thrown to the caller.
 */
using log4net;
using Quartz;
using Quartz.Impl;
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace QUAVALIO
{
    public class TaskAdor
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(TaskAdor));
        private const Int32 filas_seleccionadas = 1;
        private static async Task RunSendEmail(string nameTask, string nameTrigger)
        {
            try
            {
                NameValueCollection props = new NameValueCollection
                {
                    { "quartz.serializer.type", "binary" }
                };

                StdSchedulerFactory factory = new StdSchedulerFactory(props);
                IScheduler sched = await factory.GetScheduler();

                await sched.Start();
                IJobDetail job = JobBuilder.Create<TaskEmail>()
                    .WithIdentity(nameTask, "Ador")
                    .Build();

                ITrigger trigger = TriggerBuilder.Create()
                          .WithIdentity(nameTrigger, "Ador")
                          .StartNow()
                          .WithSimpleSchedule(x => x.WithIntervalInSeconds(180).RepeatForever())
                          .Build();

                // A job or trigger name already scheduled in group "Ador" makes this throw a
                // SchedulerException, which the catch below only prints.
                await sched.ScheduleJob(job, trigger);
                _logger.Info("Task Delay");
            }
            catch (SchedulerException se)
            {
                Console.Error.WriteLine(se);
            }
        }
        public void ExecuteJobSendMail(string nameTask, string nameTrigger)
        {
            // Waits synchronously, so the caller gets control back only after the scheduler has
            // started and the job is registered.
            RunSendEmail(nameTask, nameTrigger).GetAwaiter().GetResult();
        }


    }
}
