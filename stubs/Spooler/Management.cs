// Stand-in for WMI's Win32_Printer through System.Management, which Mono does not implement: one
// printer for each folder of the spool folder of Spool.cs, with PAUSE and RESUME of its queue.
using System.Collections.Generic;
using System.IO;
using SpoolerStandIn;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        // Only SELECT * FROM Win32_Printer is asked for.
        public ManagementObjectSearcher(string queryString)
        {
        }

        public List<ManagementObject> Get()
        {
            List<ManagementObject> printers = new List<ManagementObject>();
            foreach (string folder in Directory.GetDirectories(Spool.Printer("")))
                printers.Add(new ManagementObject(Path.GetFileName(folder)));
            return printers;
        }
    }

    public class PropertyData
    {
        public object Value { get; set; }
    }

    public class ManagementObject
    {
        private string name;

        public ManagementObject(string name)
        {
            this.name = name;
            Properties = new Dictionary<string, PropertyData>();
            Properties["Name"] = new PropertyData { Value = name };
        }

        public Dictionary<string, PropertyData> Properties { get; private set; }

        /// <summary>
        /// PAUSE holds the queue; RESUME frees it and prints the jobs that are not paused.
        /// </summary>
        public object InvokeMethod(string methodName, object[] args)
        {
            if (methodName == "PAUSE")
            {
                File.WriteAllText(Spool.QueuePaused(name), "");
            }
            else if (methodName == "RESUME")
            {
                File.Delete(Spool.QueuePaused(name));
                foreach (int id in Spool.JobIds(name)) Spool.Print(name, id);
            }
            return 0;
        }
    }
}
