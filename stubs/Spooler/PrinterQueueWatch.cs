// Stand-in for the PrinterQueueWatch client library of the Windows print spooler: the jobs now in
// a printer's folder of the spool folder of Spool.cs.
using System;
using System.Collections.Generic;
using System.IO;
using SpoolerStandIn;

namespace PrinterQueueWatch
{
    public class PrinterMonitorComponent : System.ComponentModel.Component
    {
        public string DeviceName { get; set; }

        public List<PrintJob> PrintJobs
        {
            get
            {
                List<PrintJob> jobs = new List<PrintJob>();
                foreach (int id in Spool.JobIds(DeviceName)) jobs.Add(new PrintJob(DeviceName, id));
                return jobs;
            }
        }
    }

    public class PrintJob
    {
        private string printer;

        public PrintJob(string printer, int id)
        {
            this.printer = printer;
            JobId = id;
        }

        public int JobId { get; private set; }

        // A job is put in place by a rename, so it is never seen half spooled.
        public bool Spooling
        {
            get { return false; }
        }

        public int TotalPages
        {
            get { return Spool.Number(printer, JobId, "pages"); }
        }

        public int JobSize
        {
            get { return Spool.Number(printer, JobId, "size"); }
        }

        public bool Paused
        {
            get { return File.Exists(Spool.File(printer, JobId, ".paused")); }
        }

        // Local time, as the spooler gives it.
        public DateTime Submitted
        {
            get { return File.GetLastWriteTime(Spool.File(printer, JobId, ".job")); }
        }

        public void Delete()
        {
            Spool.Delete(printer, JobId);
        }
    }
}
