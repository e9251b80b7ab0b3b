// Stand-in for the Windows print spooler: the spool folder that PrinterMonitor, PrinterQueueWatch
// and System.Management work over. SPOOL_DIR/<printer>/ is a printer; in it, <id>.job is a job of
// key=value lines (document, owner, machine, pages, size), <id>.paused is there while that job is
// paused, paused while the queue is paused, and printed/ takes a job once it prints.
using System;
using System.Collections.Generic;
using System.IO;

namespace SpoolerStandIn
{
    internal static class Spool
    {
        public static string Printer(string printer)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("SPOOL_DIR") ?? ".", printer);
        }

        public static string File(string printer, int id, string ending)
        {
            return Path.Combine(Printer(printer), id + ending);
        }

        public static string QueuePaused(string printer)
        {
            return Path.Combine(Printer(printer), "paused");
        }

        public static List<int> JobIds(string printer)
        {
            List<int> ids = new List<int>();
            foreach (string file in Directory.GetFiles(Printer(printer), "*.job"))
            {
                int id;
                if (int.TryParse(Path.GetFileNameWithoutExtension(file), out id)) ids.Add(id);
            }
            return ids;
        }

        public static string Field(string printer, int id, string key)
        {
            foreach (string line in System.IO.File.ReadAllLines(File(printer, id, ".job")))
            {
                int i = line.IndexOf('=');
                if (i > 0 && line.Substring(0, i).Trim() == key) return line.Substring(i + 1).Trim();
            }
            return "";
        }

        public static int Number(string printer, int id, string key)
        {
            int n;
            int.TryParse(Field(printer, id, key), out n);
            return n;
        }

        public static void Pause(string printer, int id)
        {
            System.IO.File.WriteAllText(File(printer, id, ".paused"), "");
        }

        /// <summary>
        /// Prints the job when it is there and neither it nor its queue is paused.
        /// </summary>
        public static void Print(string printer, int id)
        {
            string job = File(printer, id, ".job");
            if (!System.IO.File.Exists(job) || System.IO.File.Exists(File(printer, id, ".paused")) ||
                System.IO.File.Exists(QueuePaused(printer))) return;
            string printed = Path.Combine(Printer(printer), "printed");
            Directory.CreateDirectory(printed);
            System.IO.File.Move(job, Path.Combine(printed, id + ".job"));
        }

        public static void Delete(string printer, int id)
        {
            System.IO.File.Delete(File(printer, id, ".job"));
            System.IO.File.Delete(File(printer, id, ".paused"));
        }
    }
}
