/*
 * Runs PELDEVIO_Service.Service1 through a subclass that calls its start and stop handlers
 * directly. Start resets state, sets the queue mode, registers each printer as active and creates
 * its folder, then starts the service. Tests drop job files through Setup.Job and poll with
 * Setup.WaitFor until the service prints, deletes or records them. They then check log text,
 * marker files in the printer folders and the rows in tbJobs.
 */
using System;
using System.IO;
using PELDEVIODataAccess;
using SyviTra;
using Xunit;

namespace Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Exists so that tests can call OnStart and OnStop on the service directly.
        /// </summary>
        class Service : PELDEVIO_Service.Service1
        {
            public void RunOnStart()
            {
                OnStart(new string[0]);
            }

            public void RunOnStop()
            {
                OnStop();
            }
        }

        /// <summary>
        /// Printers are added and their folders created before RunOnStart, because the connection
        /// lines in the log are checked straight after it returns.
        /// </summary>
        static Service Start(int queueMode, params string[] printers)
        {
            Setup.Fresh();
            Setup.Sql("UPDATE tbSettings SET f_EnableManageQueue = " + queueMode);
            Printers p = new Printers();
            foreach (string printer in printers)
            {
                p.AddPrinter(printer, 1);
                Setup.Printer(printer);
            }
            Service s = new Service();
            s.RunOnStart();
            return s;
        }

        [Fact]
        public void JobIsRecordedAndPrintedAndItsDuplicateDeleted()
        {
            Start(1, "P1", "P2");
            string log = File.ReadAllText(Setup.Log);
            Assert.Contains("Connected to printer P1", log);
            Assert.Contains("Connected to printer P2", log);
            // With queue management on, starting leaves a paused marker in each configured
            // printer's folder.
            Assert.True(File.Exists(Path.Combine(Setup.Printer("P2"), "paused")));

            Setup.Job("P1", 1);
            Assert.True(Setup.WaitFor(() => File.Exists(Path.Combine(Setup.Printer("P1"), "printed", "1.job"))));
            Assert.Equal("P1 Report.docx alice PC1 3 2048 OK", Setup.Sql(
                "SELECT f_Printer || ' ' || f_DocName || ' ' || f_DocOwner || ' ' || f_MachineName || ' ' || f_TotalPages || ' ' || f_JobSize || ' ' || f_Vet FROM tbJobs"));

            // An identical second job has its file removed without being printed and is recorded
            // as Duplicate.
            string duplicate = Setup.Job("P1", 2);
            Assert.True(Setup.WaitFor(() => !File.Exists(duplicate)));
            Assert.False(File.Exists(Path.Combine(Setup.Printer("P1"), "printed", "2.job")));
            Assert.Equal("Duplicate", Setup.Sql("SELECT f_Vet FROM tbJobs WHERE f_JobID = 2"));
        }

        [Fact]
        public void PausedJobsOlderThanAMinuteAreRemovedAfterANewJob()
        {
            string old = Setup.Job("C1", 1), newer = Setup.Job("C1", 2);
            File.WriteAllText(Path.ChangeExtension(old, ".paused"), "");
            File.WriteAllText(Path.ChangeExtension(newer, ".paused"), "");
            // Only the first job file is back-dated, to two minutes ago, so the new job removes it
            // and leaves the one-minute-old one.
            File.SetLastWriteTime(old, DateTime.Now.AddMinutes(-2));
            Start(0, "C1");

            Setup.Job("C1", 3);
            Assert.True(Setup.WaitFor(() => !File.Exists(old)));
            Assert.True(File.Exists(Path.Combine(Setup.Printer("C1"), "printed", "3.job")));
            Assert.True(File.Exists(newer));
        }

        [Fact]
        public void StopResumesTheQueueOfEveryConfiguredPrinter()
        {
            Service s = Start(1, "S1");
            // S2 was never configured, so OnStop leaves its paused marker; only S1's marker is
            // removed.
            string other = Path.Combine(Setup.Printer("S2"), "paused");
            File.WriteAllText(other, "");
            s.RunOnStop();
            Assert.False(File.Exists(Path.Combine(Setup.Printer("S1"), "paused")));
            Assert.True(File.Exists(other));
        }

        [Fact]
        public void NetServiceControllerStartsAndStopsTheService()
        {
            Setup.Fresh();
            new Printers().AddPrinter("N1", 1);
            Setup.Printer("N1");
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
            // Puts the stubs folder ahead of the existing PATH, with a colon separator, so any
            // command looked up on PATH is found there first.
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));

            NetServiceController.StartServices();
            // Start is confirmed by polling the log for the connection line instead of checking it
            // once.
            Assert.True(Setup.WaitFor(() => File.ReadAllText(Setup.Log).Contains("Connected to printer N1")));
            NetServiceController.StopServices();
            Assert.Contains("Stopping service", File.ReadAllText(Setup.Log));
        }
    }
}
