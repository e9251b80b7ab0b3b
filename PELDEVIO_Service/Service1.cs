/*
 * Reads the printer list from the database when the Windows service starts, gives the first three
 * names to one shared PrinterStart, logs each step and starts monitoring; the same PrinterStart
 * instance is stopped when the service stops.
 */
using PELDEVIOPrinterManagement;
using System.Data;
using System.ServiceProcess;

namespace PELDEVIO_Service
{
    public partial class Service1 : ServiceBase
    {
        private PrinterStart ps = new PrinterStart();
        private PELDEVIODataAccess.Printers p = new PELDEVIODataAccess.Printers();
        private PrinterLogging.Logging l = new PrinterLogging.Logging();

        public Service1()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            DataTable dt = p.GetPrinters();
            int count = dt.Rows.Count;

            l.WriteLog("Service started, printers in database: " + count.ToString());

            string[] printer = new string[count];

            for (int j = 0; j < count; j++)
            {
                DataRow r = dt.Rows[j];
                // Only the first column of each row is used as the printer name.
                printer[j] = r[0].ToString();
            }

            try
            {
                // If there are fewer rows than this slot, the index throws and the empty catch
                // skips the assignment and its log; with two rows, Printer3 is left unset.
                ps.Printer1 = printer[0];
                l.WriteLog("Printer 1 name: " + ps.Printer1);
            }
            catch { }

            try
            {
                ps.Printer2 = printer[1];
                l.WriteLog("Printer 2 name: " + ps.Printer2);
            }
            catch { }

            try
            {
                ps.Printer3 = printer[2];
                l.WriteLog("Printer 3 name: " + ps.Printer3);
            }
            catch { }
            l.WriteLog("Starting PELDEVIOPrinterManagement.PrinterStart.StartMonitor()");
            // Monitoring starts even when no printers were found.
            ps.StartMonitor();
        }

        protected override void OnStop()
        {
            l.WriteLog("Stopping service, calling PELDEVIOPrinterManagement.PrinterStart.StopMonitor()");
            ps.StopMonitor();
        }
    }
}
