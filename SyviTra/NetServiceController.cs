/*
 * Starts or stops the Windows service PPMSV31 by running the net command in a hidden window,
 * waiting for it to exit.
 */
using System.Diagnostics;

namespace SyviTra
{
    public  class NetServiceController
    {
        public static void StartServices()
        {
            Process proc = new Process();
            proc.StartInfo.FileName = "NET.EXE";
            proc.StartInfo.Arguments = "START PPMSV31";
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            proc.Start();

            // Blocks until net exits, so the start attempt is over before this method returns.
            proc.WaitForExit();
            proc.Close();
        }

        public static void StopServices()
        {
            Process proc = new Process();
            proc.StartInfo.FileName = "NET.EXE";
            proc.StartInfo.Arguments = "STOP PPMSV31";
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            proc.Start();

            // Same wait as in StartServices, so the stop attempt is over on return.
            proc.WaitForExit();
            proc.Close();
        }

    }
}
