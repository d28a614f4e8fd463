// Example: reads a networked meter through msoneproxy. The device list comes from the
// msoneproxy.dll.config beside this program; start the meter stand-in first (see README.md).
using System;
using msoneproxy;

namespace MsOneProxyExample
{
    public static class Program
    {
        public static void Main()
        {
            ProxyConnector connector = ProxyConnector.Instance;
            string meter = connector.getDefaultDevice();
            connector.open(meter);
            // All calls after open run inside try, so the meter is closed even when one of them
            // throws.
            try
            {
                // Each manager is built from the meter name alone and is used only between open
                // and close.
                FundsManager funds = new FundsManager(meter);
                Console.WriteLine("Funds used:      " + funds.getMeterFunds_FundsUsed(new getMeterFunds_FundsUsedINPara()).FundsUsed);
                Console.WriteLine("Funds available: " + funds.getMeterFunds_FundsAvailable(new getMeterFunds_FundsAvailableINPara()).FundsAvailable);

                JobManager jobs = new JobManager(meter);
                string[] names = jobs.getJobNameList(new getJobNameListINPara()).jobNameList;
                // The last job in the list is selected; an empty list makes this index -1 and
                // throws.
                string job = names[names.Length - 1];
                jobs.setSelectedJob(new setSelectedJobINPara { jobName = job });
                // Postage is read after setSelectedJob, so it belongs to the job just chosen.
                Console.WriteLine("Postage of " + job + ": " + jobs.getJobPostage(new getJobPostageINPara()).postage);

                Scheduler scheduler = new Scheduler(meter);
                scheduler.scheduleTask(new scheduleTaskINPara { taskname = "nightly upload" });
                // The task list is read after scheduling, so it can include "nightly upload".
                foreach (taskitem task in scheduler.getTaskList(new getTaskListINPara()).taskitemlist)
                {
                    Console.WriteLine("Task " + task.id + ": " + task.name);
                }
            }
            finally
            {
                connector.close(meter);
            }
        }
    }
}
