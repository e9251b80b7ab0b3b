/*
 * Drives the Printers, ApplicationSettings and Jobs classes through their public methods, each
 * test calling Setup.Fresh first. Results are read back two ways: through the classes' own
 * queries, and through raw SQL via Setup.Sql. Each test therefore checks both what a method
 * returns and what it left in the tables. The Jobs tests pin down the duplicate rule: a job that
 * matches every field of the last accepted job within the limit returns -1 and is recorded with
 * f_Vet set to Duplicate.
 */
using System;
using System.Data;
using System.Linq;
using PELDEVIODataAccess;
using Xunit;

namespace Tests
{
    public class DataTests
    {
        /// <summary>
        /// Flattens a printer table to its f_PrinterName values in row order, so a whole listing
        /// can be compared with one array.
        /// </summary>
        static string[] Names(DataTable printers)
        {
            return printers.Rows.Cast<DataRow>().Select(r => r["f_PrinterName"].ToString()).ToArray();
        }

        /// <summary>
        /// Joins every job's f_Vet with spaces through SQLite group_concat, so four jobs give one
        /// string such as "OK Duplicate OK OK" and all verdicts are checked at once.
        /// </summary>
        static string Vets()
        {
            return Setup.Sql("SELECT group_concat(f_Vet, ' ') FROM tbJobs").ToString();
        }

        [Fact]
        public void PrintersAreAddedListedAndSwitched()
        {
            Setup.Fresh();
            Printers p = new Printers();
            p.AddPrinter("A", 1);
            p.AddPrinter("B", 1);
            // C is unknown until this call; afterwards GetPrintersForApp lists it but GetPrinters
            // does not.
            p.CheckForPrinterStatus("C");
            Assert.Equal(new[] { "A", "B" }, Names(p.GetPrinters()));
            Assert.Equal(new[] { "A", "B", "C" }, Names(p.GetPrintersForApp()));

            // After UpdateAllPrinters and then UpdatePrinter("C"), GetPrinters lists C alone,
            // where it listed A and B before.
            p.UpdateAllPrinters();
            p.UpdatePrinter("C");
            Assert.Equal(new[] { "C" }, Names(p.GetPrinters()));
        }

        [Fact]
        public void AddPrinterUpdatesAKnownPrinterAndCheckLeavesItAsItIs()
        {
            Setup.Fresh();
            Printers p = new Printers();
            p.AddPrinter("A", 1);
            // Adding a known name again changes its f_PrinterActive to 0 instead of adding a
            // second row, and the later check keeps that 0.
            p.AddPrinter("A", 0);
            p.CheckForPrinterStatus("A");
            DataTable all = p.GetPrintersForApp();
            Assert.Single(all.Rows);
            Assert.Equal("0", all.Rows[0]["f_PrinterActive"].ToString());
        }

        [Fact]
        public void SettingsAreChangedAndReadBack()
        {
            Setup.Fresh();
            ApplicationSettings s = new ApplicationSettings();
            s.CHANGE_SETTINGS(60, 5, true);
            // The true flag is stored and read back as 1, and QueueStatusReturn reports it the
            // same way.
            DataRow row = s.GET_SETTINGS().Tables["tbSettings"].Rows[0];
            Assert.Equal("60 5 1", row["f_DuplicateLimit"] + " " + row["f_PrintCost"] + " " + row["f_EnableManageQueue"]);
            Assert.Equal(1, s.QueueStatusReturn());
            s.CHANGE_SETTINGS(60, 5, false);
            Assert.Equal(0, s.QueueStatusReturn());

            // AppStatus(2) returns 0, and the parameterless overload then returns the 2 it stored.
            Assert.Equal(0, s.AppStatus(2));
            Assert.Equal(2, s.AppStatus());
        }

        [Fact]
        public void ReportsCountTheDuplicatesInsideTheRange()
        {
            Setup.Fresh();
            Setup.Sql("UPDATE tbSettings SET f_PrintCost = 7");
            Jobs j = new Jobs();
            for (int i = 0; i < 3; i++) j.NewJob("P", "Doc", "alice", "PC1", 3, 100);
            // Moving job 3 two days back keeps the all-time duplicate total at 2, while it falls
            // outside a range that starts today.
            Setup.Sql("UPDATE tbJobs SET f_TimeSubmitted = datetime('now', 'localtime', '-2 days') WHERE f_JobID = 3");
            ApplicationSettings s = new ApplicationSettings();
            Assert.Equal(2, s.GetDuplicatesTotal());
            Assert.Equal(7, s.GetPaperCosts());
            Assert.Equal(3, s.Run_Report(DateTime.Today, DateTime.Today.AddDays(1)));
            Assert.Equal(0, s.Run_Report(DateTime.Today.AddDays(1), DateTime.Today.AddDays(2)));
        }

        [Fact]
        public void NewJobFindsADuplicateOnlyWhenEveryFieldIsTheSame()
        {
            Setup.Fresh();
            Jobs j = new Jobs();
            Assert.Equal(1, j.NewJob("P", "Doc", "alice", "PC1", 3, 100));
            // A second identical job is refused with -1; changing only the owner or only the size
            // gives an accepted job.
            Assert.Equal(-1, j.NewJob("P", "Doc", "alice", "PC1", 3, 100));
            Assert.Equal(1, j.NewJob("P", "Doc", "bob", "PC1", 3, 100));
            Assert.Equal(1, j.NewJob("P", "Doc", "alice", "PC1", 3, 101));
            Assert.Equal("OK Duplicate OK OK", Vets());
        }

        [Fact]
        public void NewJobMeasuresTheLimitFromTheLastAcceptedJob()
        {
            Setup.Fresh();
            Jobs j = new Jobs();
            j.NewJob("P", "Doc", "alice", "PC1", 3, 100);
            j.NewJob("P", "Doc", "alice", "PC1", 3, 100);
            // The accepted job is now past the 300 second limit; the duplicate after it is not.
            Setup.Sql("UPDATE tbJobs SET f_TimeSubmitted = datetime('now', 'localtime', '-301 seconds') WHERE f_JobID = 1");
            // Job 2 was recorded as a Duplicate, so its recent time is ignored and this identical
            // job is accepted.
            Assert.Equal(1, j.NewJob("P", "Doc", "alice", "PC1", 3, 100));
            Assert.Equal("OK Duplicate OK", Vets());
        }

        [Fact]
        public void NewJobThatCannotBeRecordedIsRefusedAndLeavesTheOthersAsTheyAre()
        {
            Setup.Fresh();
            Jobs j = new Jobs();
            j.NewJob("P", "Doc", "alice", "PC1", 3, 100);
            j.NewJob("P", "Doc", "alice", "PC1", 3, 100);
            // The trigger aborts every insert, so NewJob returns -1 and the two earlier rows keep
            // their verdicts with no third row added.
            Setup.Sql("CREATE TRIGGER refuse BEFORE INSERT ON tbJobs BEGIN SELECT RAISE(ABORT, 'refused'); END");
            Assert.Equal(-1, j.NewJob("P", "Other", "alice", "PC1", 3, 100));
            Assert.Equal("OK Duplicate", Vets());
        }

        [Fact]
        public void NewJobStoresNoPagesAsOneAndCutsALongName()
        {
            Setup.Fresh();
            new Jobs().NewJob("P", new string('x', 300), "alice", "PC1", 0, 100);
            // A page count of 0 is stored as 1, and the 300-character name is stored as 255
            // characters.
            Assert.Equal("255 1", Setup.Sql("SELECT length(f_DocName) || ' ' || f_TotalPages FROM tbJobs"));
        }
    }
}
