/*
 * Appends timestamped lines to ActionLog.txt in a folder taken from the registry or from LogPath.
 */
using System;
using System.IO;

namespace PrinterLogging
{
    public class Logging
    {
        String AppPath;
        String FileName;

        public string LogPath
        {
            get { return FileName; }
            // Setting assigns the folder, while reading returns the full file path, which is null
            // until WriteLog first runs.
            set { AppPath = value; }
        }

        GarleNor.ReadRegistry rr = new GarleNor.ReadRegistry();
        //Constructor
        public Logging()
        {
            try
            {
                // If the read throws, AppPath stays null, and the file path becomes
                // "\ActionLog.txt".
                AppPath = rr.ReadRegValue("LogFile");
            }
            catch
            {
            }
        }//Constructor

        public void WriteLog(String Log)
        {
            FileName = AppPath + "\\ActionLog.txt";
            StreamWriter sw = File.AppendText(FileName);
            sw.WriteLine(DateTime.Now + " --------------->>> " + Log);
            sw.Flush();
            sw.Close();
            FileInfo fileInfo = new FileInfo(FileName);
            // The size check runs after writing, so the new line is deleted too once the file
            // exceeds 1,000,000 bytes.
            if (fileInfo.Length > 1000000)
            {
                fileInfo.Delete();
            }
        }
    }
}
