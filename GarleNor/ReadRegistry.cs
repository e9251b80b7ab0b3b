using System;
using Microsoft.Win32;

namespace GarleNor
{
    public class ReadRegistry
    {
        private RegistryKey baseRegistryKey;
        private RegistryKey rkey1;

        private string key = @"SOFTWARE\Valbeno Limited\Valbeno Print ManagementV31";
        private string res = null;

        /// <summary>
        /// CreateSubKey opens the key for writing and creates it when missing, so this needs write
        /// access to the machine-wide hive.
        /// </summary>
        public ReadRegistry()
        {
            //Read in the base location to look in
            baseRegistryKey = Registry.LocalMachine;
            //Our data points should all be in the same sub location, so...
            rkey1 = baseRegistryKey.CreateSubKey(key);
        }

        /// <summary>
        /// Reads the value stored in the Registry
        /// </summary>
        /// <param name="value">String - The key we want to get the value of</param>
        public string ReadRegValue(string value)
        {
            //Read in the data from the registry to our local variable
            res = rkey1.GetValue(value).ToString();

            // A missing value makes GetValue return null, so the ToString call throws rather than
            // returning null or an empty string.
            return res;
        }
    }
}
