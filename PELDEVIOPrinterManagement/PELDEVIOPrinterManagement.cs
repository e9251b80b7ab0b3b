/*
 * Watches up to three named printers, records each job that appears in their queues through a data
 * layer, and then deletes or resumes that job based on what the data layer returns. PrinterStart
 * reads a queue status setting and builds one Monitoring per named printer. Each Monitoring starts
 * a monitor component whose JobAdded event drives the per-job path: Spooling waits for the job to
 * finish spooling and records it, the job is deleted on -1 or resumed otherwise, and Cleanup then
 * deletes paused jobs older than a minute. With status 1 the whole queue is paused through WMI at
 * start and each accepted job is let through by briefly resuming the queue; StopMonitor resumes
 * every watched queue.
 */
using System;
using System.Management;

using PrinterMonitor;

namespace PELDEVIOPrinterManagement
{
    /// <summary>
    /// Records each new job after it has finished spooling and returns what the data layer gives
    /// back: -1 for a duplicate or a job that cannot be recorded, 1 otherwise.
    /// </summary>
    class Spooling
    {
        /// <summary>
        /// Data layer whose NewJob result decides, in Monitoring.JobAdded, whether the job is
        /// deleted or resumed.
        /// </summary>
        PELDEVIODataAccess.Jobs j = new PELDEVIODataAccess.Jobs();
        PrinterLogging.Logging l = new PrinterLogging.Logging();

        /// <summary>
        /// Finds the job by id in a fresh view of the printer's queue, waits for it to finish
        /// spooling, then records it. If no queued job has the id, TotalPages and JobSize stay 0
        /// and the job is still recorded with those zeros.
        /// </summary>
        public int WaitForSpooling(string PrinterName, int jobid, string UserName, string mac, string DocumentName)
        {
            l.WriteLog("Entering WaitForSpooling() with params " + PrinterName + ", " + jobid.ToString() + ", " +
                UserName + ", " + mac + ", " + DocumentName);

            int TotalPages = 0;
            int JobSize = 0;

            // A separate queue component from the one raising JobAdded, used only to read job
            // details and disposed before the job is recorded.
            PrinterQueueWatch.PrinterMonitorComponent printerQueue = new PrinterQueueWatch.PrinterMonitorComponent();
            printerQueue.DeviceName = PrinterName;


            l.WriteLog("Entering WaitForSpooling FOREACH with params " + PrinterName + ", " + jobid.ToString() + ", " +
                UserName + ", " + mac + ", " + DocumentName);
            foreach (PrinterQueueWatch.PrintJob job in printerQueue.PrintJobs)
            {
                if (job.JobId == jobid)
                {
                    l.WriteLog("Found job with params " + PrinterName + ", " + jobid.ToString() + ", " +
                        UserName + ", " + mac + ", " + DocumentName);
                    // The deadline is set once, when the job is found. For example, a job found at
                    // 10:00:00 stops being polled by 10:01:00 at the latest, about 240 polls of
                    // 250 ms.
                    DateTime giveUp = DateTime.Now.AddMinutes(1);
                    do
                    {
                        // Polls every 250 ms until the job has finished spooling, so the page
                        // count and size read next are final. After a minute it takes them as they
                        // stand, so a job that never finishes spooling does not hold up the
                        // printer's later jobs.
                        System.Threading.Thread.Sleep(250);
                    }
                    while (job.Spooling && DateTime.Now < giveUp);

                    // Read after the wait ends, whether spooling finished or the minute ran out;
                    // if more than one queue entry matched the id, the last one's values are kept.
                    TotalPages = job.TotalPages;
                    JobSize = job.JobSize;

                }
            }
            printerQueue.Dispose();
            l.WriteLog("Writing database values: " + PrinterName + ", " + jobid.ToString() + ", " +
                UserName + ", " + mac + ", " + DocumentName + ", " + TotalPages.ToString() + ", " + JobSize.ToString() );

            // The result goes unchanged to JobAdded, where -1 deletes the job from the queue.
            return j.NewJob(PrinterName, DocumentName, UserName, mac, TotalPages, JobSize);
        }
    }

    /// <summary>
    /// One instance per printer; it holds the monitor component that raises JobAdded and is later
    /// used to delete or resume the reported job.
    /// </summary>
    class Monitoring
    {
        PrinterMonitor.PrinterMonitorComponent m_printerMonitor;
        Cleanup c = new Cleanup();
        PrinterLogging.Logging l = new PrinterLogging.Logging();

        //queue status - 0 = submit for pausing, 1 = from management queue.
        int iQueueStatus = 0;
        string strPrinterName = null;

        /// <summary>
        /// Only stores the printer name and mode; nothing connects to the printer until
        /// StartMonitor is called.
        /// </summary>
        public Monitoring(string PrinterName, int Status)
        {
            l.WriteLog("PELDEVIOPrinterManagement.Monitoring.Constructor - Printer = " + PrinterName + ", status = " + Status.ToString());

            strPrinterName = PrinterName;
            iQueueStatus = Status;         
        }

        /// <summary>
        /// Returns 0 once the monitor has started and -1 if opening the printer throws
        /// PrinterMonitorPrinterOpenExc; other exceptions are not caught here. Both branches attach
        /// JobAdded before Start.
        /// </summary>
        public int StartMonitor()
        {
            //manage queue == 1
            if (iQueueStatus == 1)
            {
                m_printerMonitor = new PrinterMonitor.PrinterMonitorComponent(strPrinterName);
                m_printerMonitor.JobAdded += new PrinterMonitorEvent(JobAdded);

                try
                {
                    m_printerMonitor.Start();
                    l.WriteLog("Connected to printer " + strPrinterName);
                    l.WriteLog("Pausing print queue on printer " + strPrinterName);

                    // Pausing happens only after Start succeeded, so a printer that cannot be
                    // opened is left unpaused. Names are compared as exact, case-sensitive
                    // strings, and PAUSE is invoked on every matching WMI printer.
                    ManagementObjectSearcher serList = new ManagementObjectSearcher("SELECT * FROM Win32_Printer");

                    foreach (ManagementObject printer in serList.Get())
                    {
                        if (printer.Properties["Name"].Value.ToString() == strPrinterName)
                        {
                            printer.InvokeMethod("PAUSE", null);
                        }
                    }
                    // Returns 0 even when no WMI printer matched the name and nothing was paused.
                    return 0;
                }
                catch (PrinterMonitorPrinterOpenExc)
                {
                    l.WriteLog("Couldnt connect to printer " + strPrinterName);
                    return -1;
                }
            }
            else
            {
                m_printerMonitor = new PrinterMonitor.PrinterMonitorComponent(strPrinterName);
                m_printerMonitor.JobAdded += new PrinterMonitorEvent(JobAdded);

                try
                {
                    m_printerMonitor.Start();
                    l.WriteLog("Connected to printer " + strPrinterName);

                    return 0;
                }
                catch (PrinterMonitorPrinterOpenExc)
                {
                    l.WriteLog("Couldnt connect to printer " + strPrinterName);
                    return -1;
                }
            }
        }

        //handle incoming job
        void JobAdded(PrinterJob job)
        {
            // Runs for each job the monitor reports and blocks inside WaitForSpooling for up to
            // about a minute per job.
            string id = job.Id.ToString();
            string printer = job.PrinterName;
            string user = job.UserName;
            string document = job.DocumentName;
            string mac = job.MachineName;

            // A new Spooling per job, so each call gets its own data-layer and logger objects.
            Spooling s = new Spooling();

            l.WriteLog("Job detected - Printer: " + printer);
            l.WriteLog("Calling PELDEVIOPrinterManagement.Spooling.WaitForSpooling()");

            //if queue management is on, we have to wait for printer to finish spooling
            //before pausing the print queue
            int iJob = s.WaitForSpooling(printer, job.Id, user, mac, document);

            // Only -1 from the data layer removes the job; any other value resumes it.
            if (iJob == -1)
            {
                m_printerMonitor.DeleteJob(job.Id);
                l.WriteLog("Job deleted - Printer: " + printer + ", ID = " + id + ", Document = " + document);
            }
            else
            {

                m_printerMonitor.ResumeJob(job.Id);
                l.WriteLog("Job resumed - Printer: " + printer + ", ID = " + id + ", Document = " + document);
                
                //at this point we need to stop logging until the job has been 
                //confirmed, otherwise we will skip jobs as the print queue pauses.
                if (iQueueStatus == 1) ManagementResumeJob(job.Id);
            }

            // Runs after either outcome and sweeps this printer's whole queue, not just the
            // current job.
            c.RemoveOutstandingJobs(printer);
        }

        /// <summary>
        /// With the queue paused by StartMonitor, resumes the queue, resumes this job, then pauses
        /// the queue again. The final PAUSE leaves the queue in the paused state it started in, so
        /// later jobs still wait for their own JobAdded call.
        /// </summary>
        void ManagementResumeJob(int id)
        {
            ManagementObjectSearcher serList = new ManagementObjectSearcher("SELECT * FROM Win32_Printer");

            foreach (ManagementObject printer in serList.Get())
            {
                if (printer.Properties["Name"].Value.ToString() == strPrinterName)
                {
                    l.WriteLog("Resuming " + strPrinterName + " print queue");
                    printer.InvokeMethod("RESUME", null);

                    l.WriteLog("Resuming Job id " + id);
                    m_printerMonitor.ResumeJob(id);

                    printer.InvokeMethod("PAUSE", null);
                    l.WriteLog("Pausing " + strPrinterName + " print queue");
                }
            }       
        }

    }


    /// <summary>
    /// Public entry point: set Printer1 to Printer3 before calling StartMonitor; a name left null
    /// is skipped.
    /// </summary>
    public class PrinterStart
    {
        PrinterLogging.Logging l = new PrinterLogging.Logging();
        PELDEVIODataAccess.ApplicationSettings asettings = new PELDEVIODataAccess.ApplicationSettings();
        PELDEVIODataAccess.Jobs j = new PELDEVIODataAccess.Jobs();

        string printer1 = null;
        string printer2 = null;
        string printer3 = null;

        /// <summary>
        /// Filled from the settings when StartMonitor runs, and applied to all three printers
        /// alike.
        /// </summary>
        int iQueueStatus = 0;

        public string Printer1
        {
            get { return printer1; }
            set { printer1 = value; }
        }

        public string Printer2
        {
            get { return printer2; }
            set { printer2 = value; }
        }

        public string Printer3
        {
            get { return printer3; }
            set { printer3 = value; }
        }

        public void StartMonitor()
        {
            // Only a value of 1 turns on queue management; any other value starts the monitors
            // with status 0.
            iQueueStatus = asettings.QueueStatusReturn();
            l.WriteLog("Startup - Printer queue status: " + iQueueStatus.ToString());

            //queue status 1 = management
            if (iQueueStatus == 1)
            {
                if (printer1 != null)
                {
                    l.WriteLog("Startup - Attempt logging on printer 1 (manage queue true): " + printer1);
                    // The Monitoring object lives only in this block. A failed connection is only
                    // logged, and the remaining printers are still tried.
                    Monitoring m = new Monitoring(printer1, 1);

                    int x = m.StartMonitor();
                    if (x == -1) l.WriteLog("Startup - Failed to connect to printer " + printer1);                    
                }
                if (printer2 != null)
                {
                    l.WriteLog("Startup - Attempt logging on printer 2 (manage queue true): " + printer2);
                    Monitoring m = new Monitoring(printer2, 1);

                    int x = m.StartMonitor();
                    if (x == -1) l.WriteLog("Startup - Failed to connect to printer " + printer2);
                }
                if (printer3 != null)
                {
                    l.WriteLog("Startup - Attempt logging on printer 3 (manage queue true): " + printer3);
                    Monitoring m = new Monitoring(printer3, 1);

                    int x = m.StartMonitor();
                    if (x == -1) l.WriteLog("Startup - Failed to connect to printer " + printer3);
                }
            }
            else
            {
                if (printer1 != null)
                {
                    l.WriteLog("Startup - Attempt logging on printer 1 (manage queue false): " + printer1);
                    Monitoring m = new Monitoring(printer1, 0);

                    int x = m.StartMonitor();
                    if (x == -1) l.WriteLog("Startup - Failed to connect to printer " + printer1);
                }
                if (printer2 != null)
                {
                    l.WriteLog("Startup - Attempt logging on printer 2: (manage queue false) " + printer2);
                    Monitoring m = new Monitoring(printer2, 0);

                    int x = m.StartMonitor();
                    if (x == -1) l.WriteLog("Startup - Failed to connect to printer " + printer2);
                }
                if (printer3 != null)
                {
                    l.WriteLog("Startup - Attempt logging on printer 3: (manage queue false)" + printer3);
                    Monitoring m = new Monitoring(printer3, 0);

                    int x = m.StartMonitor();
                    if (x == -1) l.WriteLog("Startup - Failed to connect to printer " + printer3);
                }
            }
        }

        /// <summary>
        /// Resumes the WMI queue of each printer whose name matches one of the three, whatever the
        /// mode was; the monitor components are not stopped here.
        /// </summary>
        public void StopMonitor()
        {
            l.WriteLog("Shutdown - Stop request detected");

            ManagementObjectSearcher serList = new ManagementObjectSearcher("SELECT * FROM Win32_Printer");

            foreach (ManagementObject printer in serList.Get())
            {
                string name = printer.Properties["Name"].Value.ToString();
                // A null printer field never equals a WMI name string, so unset slots match
                // nothing.
                if (name == printer1 || name == printer2 || name == printer3)
                {
                    printer.InvokeMethod("RESUME", null);                   
                }
            }

            l.WriteLog("Shutdown - Resumed print queue for all detected printers");
        }

    }

    //class to remove old items from the queue to stop it stalling
    class Cleanup
    {
        /// <summary>
        /// Deletes paused jobs submitted more than one minute ago. For example, at 10:05:00 the
        /// cutoff is 10:04:00: a job submitted at 10:03:59 is deleted, and one submitted at exactly
        /// 10:04:00 is kept because the comparison is strict.
        /// </summary>
        public void RemoveOutstandingJobs(string PrinterName)
        {
            PrinterQueueWatch.PrinterMonitorComponent printerQueue = new PrinterQueueWatch.PrinterMonitorComponent();
            printerQueue.DeviceName = PrinterName;
            foreach (PrinterQueueWatch.PrintJob job in printerQueue.PrintJobs)
            {
                if (job.Paused)
                {
                    // The arguments are days, hours, minutes, seconds and milliseconds, so this is
                    // exactly one minute.
                    TimeSpan oneMinute = new TimeSpan(0, 0, 1, 0, 0);

                    DateTime now = DateTime.Now;
                    DateTime thisTime = now.Subtract(oneMinute);

                    if (job.Submitted < thisTime)
                        job.Delete();

                }
            }
            // Releases the queue component after the sweep; a new one is created on every call.
            printerQueue.Dispose();
        }
    }
}
