/*
 * Checks the registry wrapper and the log writer. A value written by WriteRegistry must read back
 * through ReadRegistry. Logging.WriteLog must append one line per call to the file at Setup.Log,
 * made of a timestamp, an arrow separator and the message.
 */
using System;
using System.IO;
using GarleNor;
using PrinterLogging;
using Xunit;

namespace Tests
{
    public class LibraryTests
    {
        [Fact]
        public void RegistryValueIsWrittenAndReadBack()
        {
            Setup.Fresh();
            new WriteRegistry().WriteToReg("TestValue", "42");
            Assert.Equal("42", new ReadRegistry().ReadRegValue("TestValue"));
        }

        [Fact]
        public void WriteLogAppendsATimeStampedLine()
        {
            Setup.Fresh();
            Logging l = new Logging();
            l.WriteLog("first");
            l.WriteLog("second");
            string[] lines = File.ReadAllLines(Setup.Log);
            Assert.Equal(2, lines.Length);
            // Splitting on the separator must leave the timestamp before it and the message after
            // it, and the timestamp must parse as a DateTime.
            string[] parts = lines[1].Split(new[] { " --------------->>> " }, StringSplitOptions.None);
            Assert.Equal("second", parts[1]);
            DateTime stamp;
            Assert.True(DateTime.TryParse(parts[0], out stamp));
        }

        [Fact]
        public void WriteLogDeletesTheFileOncePastAMillionBytes()
        {
            Setup.Fresh();
            // The seed is 999990 bytes, so one more timestamped line passes a million bytes and
            // the file is expected to be gone.
            File.WriteAllText(Setup.Log, new string('x', 999990));
            new Logging().WriteLog("over the limit");
            Assert.False(File.Exists(Setup.Log));
        }
    }
}
