// Example for the libraries, and how the registry and the database are made ready for the service:
//   Example.exe <database file> <log folder> <duplicate limit> <manage queue 0|1> <printer>...
//   Example.exe start|stop      starts or stops the service
using System;
using System.Data;
using System.IO;
using GarleNor;
using PELDEVIODataAccess;
using SyviTra;

namespace Example
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 1 && args[0] == "start")
            {
                NetServiceController.StartServices();
                return 0;
            }
            if (args.Length == 1 && args[0] == "stop")
            {
                NetServiceController.StopServices();
                return 0;
            }
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: Example.exe <database file> <log folder> <duplicate limit> <manage queue 0|1> <printer>...");
                Console.Error.WriteLine("       Example.exe start|stop");
                return 2;
            }

            // The data classes read both values when they are made, so they are written first.
            WriteRegistry wr = new WriteRegistry();
            wr.WriteToReg("Database", "Data Source=" + Path.GetFullPath(args[0]));
            wr.WriteToReg("LogFile", Directory.CreateDirectory(args[1]).FullName);

            Printers p = new Printers();
            for (int i = 4; i < args.Length; i++) p.AddPrinter(args[i], 1);

            ApplicationSettings s = new ApplicationSettings();
            s.CHANGE_SETTINGS(int.Parse(args[2]), s.GetPaperCosts(), args[3] == "1");

            Console.WriteLine("Printers:");
            foreach (DataRow r in p.GetPrintersForApp().Rows)
                Console.WriteLine("  " + r["f_PrinterName"] + (r["f_PrinterActive"].ToString() == "1" ? " (active)" : " (inactive)"));
            DataRow settings = s.GET_SETTINGS().Tables["tbSettings"].Rows[0];
            Console.WriteLine("Duplicate limit: " + settings["f_DuplicateLimit"] + " s");
            Console.WriteLine("Manage queue: " + settings["f_EnableManageQueue"]);
            Console.WriteLine("Duplicates: " + s.GetDuplicatesTotal());
            Console.WriteLine("Duplicate pages today: " + s.Run_Report(DateTime.Today, DateTime.Today.AddDays(1)));
            Console.WriteLine("Paper cost: " + s.GetPaperCosts());
            Console.WriteLine("Monitor status: " + s.AppStatus());
            return 0;
        }
    }
}
