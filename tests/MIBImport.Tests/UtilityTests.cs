/*
 * Tests two helpers: logging, which must reach both the in-memory entry list and a log file in the
 * current directory, and the help-file path, which must come back URI-escaped. The help test
 * copies the program's files into a folder whose name has a space and runs the lookup in a
 * separate AppDomain rooted there.
 */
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

            // Expects the progress line second-to-last and the exception line last.
            string[] lines = File.ReadAllLines(Path.Combine(Directory.GetCurrentDirectory(), "MibImportlog.txt"));
            Assert.EndsWith(" : import started", lines[lines.Length - 2]);
            Assert.EndsWith(" : Error: bad MIB", lines.Last());
            Assert.Equal(lines.Last(), Utility.LogEntries.Last().LogEntry);
        }

        [Fact]
        public void HelpPathOfAProgramInAFolderWithASpaceHasNoBareSpace()
        {
            string folder = Path.Combine(Path.GetTempPath(), "MIB Import " + Guid.NewGuid().ToString("N"));
            // Copies each file under MibParserTests.Folder, keeping its relative path.
            foreach (string file in Directory.GetFiles(MibParserTests.Folder, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(folder, file.Substring(MibParserTests.Folder.Length).TrimStart(Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            // The new domain's ApplicationBase points at the copied folder.
            AppDomain domain = AppDomain.CreateDomain("help", null, new AppDomainSetup { ApplicationBase = folder });
            try
            {
                domain.DoCallBack(FindDeleteTrapHelp);
                // DoCallBack returns nothing, so the result comes back through domain data.
                string path = (string)domain.GetData("help");

                Assert.DoesNotContain(" ", path);
                // Unescaping turns %20 back into a space, so the path compares with the folder.
                string page = Uri.UnescapeDataString(path);
                Assert.StartsWith(folder.Replace('\\', '/'), page);
                Assert.True(File.Exists(page));
            }
            finally
            {
                // Unload first, so files the domain loaded from the copy can be deleted.
                AppDomain.Unload(domain);
                Directory.Delete(folder, true);
            }
        }

        private static void FindDeleteTrapHelp()
        {
            AppDomain.CurrentDomain.SetData("help", Utility.GetHelpFilePath("xx", "Delete Trap"));
        }
    }
}
