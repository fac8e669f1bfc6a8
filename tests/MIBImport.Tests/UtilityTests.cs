using System;
using System.IO;
using System.Linq;
using MIBImport_WPFUI;
using Xunit;

namespace MIBImport.Tests
{
    [Collection("MIB parser")]
    public class UtilityTests
    {
        [Fact]
        public void LogLinesGoToTheListAndTheLogFile()
        {
            Utility.LogProgress("import started");
            Utility.LogException(new InvalidOperationException("bad MIB"));

            string[] lines = File.ReadAllLines(Path.Combine(Directory.GetCurrentDirectory(), "MibImportlog.txt"));
            Assert.EndsWith(" : import started", lines[lines.Length - 2]);
            Assert.EndsWith(" : Error: bad MIB", lines.Last());
            Assert.Equal(lines.Last(), Utility.LogEntries.Last().LogEntry);
        }
    }
}
