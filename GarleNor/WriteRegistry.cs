using Microsoft.Win32;

namespace GarleNor
{
    public class WriteRegistry
    {
        private RegistryKey baseRegistryKey;
        private RegistryKey rkey1;

        private string key = @"SOFTWARE\Valbeno Limited\Valbeno Print ManagementV31";

        public WriteRegistry()
        {
            //Read in the base location to look in
            baseRegistryKey = Registry.LocalMachine;
            //Our data points should all be in the same sub location, so...
            rkey1 = baseRegistryKey.CreateSubKey(key);
        }

        /// <summary>
        /// Here key is the value name under rkey1; it hides the field, which stays the subkey path.
        /// </summary>
        public void WriteToReg(string key, string value)
        {
            // Stored as a string, replacing any existing value.
            rkey1.SetValue(key, value);
        }
    }
}
