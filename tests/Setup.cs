using System;
using System.IO;
using System.Threading;
using GarleNor;
using Microsoft.Win32;
using Mono.Data.Sqlite;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Gives each test a new database made from the shipped schema and a log folder, both named in
    /// a registry of the tests' own. One spool folder serves the run; each test names its own
    /// printers, since the monitors of earlier tests go on watching theirs.
    /// </summary>
    static class Setup
    {
        public static string Folder;

        static Setup()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", NewFolder());
            Environment.SetEnvironmentVariable("SPOOL_DIR", NewFolder());
        }

        static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        public static string Log
        {
            get { return Path.Combine(Folder, "ActionLog.txt"); }
        }

        public static void Fresh()
        {
            Folder = NewFolder();
            Sql(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")));
            WriteRegistry wr = new WriteRegistry();
            wr.WriteToReg("Database", "Data Source=" + Path.Combine(Folder, "print.db"));
            wr.WriteToReg("LogFile", Folder);
            // Mono writes the registry out later by itself; a service started now reads it at once.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Valbeno Limited\Valbeno Print ManagementV31").Flush();
        }

        public static object Sql(string sql)
        {
            using (SqliteConnection con = new SqliteConnection("Data Source=" + Path.Combine(Folder, "print.db")))
            {
                con.Open();
                SqliteCommand cmd = con.CreateCommand();
                cmd.CommandText = sql;
                return cmd.ExecuteScalar();
            }
        }

        public static string Printer(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("SPOOL_DIR"), name)).FullName;
        }

        /// <summary>
        /// Puts a job into a printer's folder by a rename, as the spooler does.
        /// </summary>
        public static string Job(string printer, int id)
        {
            string file = Path.Combine(Printer(printer), id + ".job");
            File.WriteAllText(file + ".tmp", "document=Report.docx\nowner=alice\nmachine=PC1\npages=3\nsize=2048\n");
            File.Move(file + ".tmp", file);
            return file;
        }

        public static bool WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 150 && !done(); i++) Thread.Sleep(100);
            return done();
        }
    }
}
