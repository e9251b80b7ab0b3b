// Stand-in for the PrinterMonitor client library of the Windows print spooler, over the spool
// folder of Spool.cs: it pauses each job that appears in a printer's folder, then raises JobAdded.
using System.Collections.Generic;
using System.IO;
using System.Threading;
using SpoolerStandIn;

namespace PrinterMonitor
{
    public delegate void PrinterMonitorEvent(PrinterJob job);

    public class PrinterMonitorPrinterOpenExc : System.Exception
    {
        public PrinterMonitorPrinterOpenExc(string printerName) : base("Cannot open printer " + printerName)
        {
        }
    }

    public class PrinterJob
    {
        public int Id;
        public string PrinterName;
        public string UserName;
        public string DocumentName;
        public string MachineName;
    }

    public class PrinterMonitorComponent
    {
        private string printerName;

        public event PrinterMonitorEvent JobAdded;

        public PrinterMonitorComponent(string printerName)
        {
            this.printerName = printerName;
        }

        /// <summary>
        /// Watches the printer's folder on a thread of its own until the process ends; the jobs
        /// already there are not reported.
        /// </summary>
        public void Start()
        {
            if (!Directory.Exists(Spool.Printer(printerName))) throw new PrinterMonitorPrinterOpenExc(printerName);
            List<int> seen = Spool.JobIds(printerName);
            Thread watcher = new Thread(() =>
            {
                while (true)
                {
                    List<int> now = Spool.JobIds(printerName);
                    foreach (int id in now)
                    {
                        if (!seen.Contains(id)) Report(id);
                    }
                    seen = now;
                    Thread.Sleep(200);
                }
            });
            watcher.IsBackground = true;
            watcher.Start();
        }

        private void Report(int id)
        {
            Spool.Pause(printerName, id);
            PrinterJob job = new PrinterJob();
            job.Id = id;
            job.PrinterName = printerName;
            job.UserName = Spool.Field(printerName, id, "owner");
            job.DocumentName = Spool.Field(printerName, id, "document");
            job.MachineName = Spool.Field(printerName, id, "machine");
            if (JobAdded != null) JobAdded(job);
        }

        /// <summary>
        /// Unpauses the job and prints it unless the queue is paused; a job no longer there is
        /// left alone.
        /// </summary>
        public void ResumeJob(int id)
        {
            File.Delete(Spool.File(printerName, id, ".paused"));
            Spool.Print(printerName, id);
        }

        public void DeleteJob(int id)
        {
            Spool.Delete(printerName, id);
        }
    }
}
