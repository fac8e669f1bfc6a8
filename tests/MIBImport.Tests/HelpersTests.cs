/*
 * Exercises the helper extensions and utility classes one behaviour per test: string and number
 * parsing, text validators, collection and dictionary helpers, serialization round trips, change
 * tracking over timestamped loads, DPAPI, registry and ODBC setup, access-rule ordering,
 * certificate approval, child processes, shared-memory messages, web project reading and exception
 * classification. Several tests touch real machine state, such as temporary files, registry keys
 * under unique names and a named mutex. They remove that state in finally blocks or using scopes.
 * Some run /bin/sh or write under the local machine hive, so they depend on the host offering
 * both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Runtime.Serialization;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Helpers.Extensions;
using Helpers.VisualStudio;
using Microsoft.Win32;
using Xunit;

namespace MIBImport.Tests
{
    public class HelpersTests
    {
        /// <summary>
        /// Row serves both as a data contract for the round-trip test and as the row type of
        /// TableChanges, keyed by its int Id; equality against an int looks only at Id.
        /// </summary>
        [DataContract]
        public class Row : IEquatable<int>
        {
            [DataMember] public int Id { get; set; }
            [DataMember] public string Name { get; set; }
            public bool Equals(int id) { return Id == id; }
        }

        /// <summary>
        /// Box holds a list of strings and a string-to-int dictionary; the binary-file test writes
        /// and reads it back and expects graphs of other types to be refused when Box is asked for.
        /// </summary>
        [Serializable]
        public class Box
        {
            public List<string> Names = new List<string> { "é" };
            public Dictionary<string, int> Counts = new Dictionary<string, int> { { "a", 1 } };
        }

        /// <summary>
        /// Runs the check on a pool thread and fails the test if it has not finished within five
        /// seconds, so a validator that runs too long on some input breaks the test instead of
        /// stalling the run; a hung check keeps running in the background.
        /// </summary>
        private static bool Within5Seconds(Func<bool> check)
        {
            var task = Task.Run(check);
            Assert.True(task.Wait(TimeSpan.FromSeconds(5)), "the check hung");
            return task.Result;
        }

        [Fact]
        public void StringsParseAndCut()
        {
            // ToNumeric keeps only digits, dropping the dashes and the trailing letter:
            // "899-1222-44a" gives "899122244".
            Assert.Equal("899122244", "899-1222-44a".ToNumeric());
            // ToInt accepts only whole numbers, signed ones included, and returns null rather than
            // throwing when the text is not one.
            Assert.Null("1.5".ToInt());
            Assert.Equal(-12, "-12".ToInt());
            Assert.Equal(-7L, "-7".ToLong());
            Assert.Null("abc".ToInt());
            Assert.Equal("b", "a[b]c".Substring("[", "]"));
            // ToList(2) cuts the text into chunks of two characters, and the last chunk is shorter
            // when the length is odd.
            Assert.Equal(new List<string> { "ab", "cd", "e" }, "abcde".ToList(2));
            Assert.True("mail@example.org".IsEmailAddress());
            Assert.False("mail@".IsEmailAddress());
            // ToBoolean returns a nullable, so the ?? false makes an unrecognised word fail the
            // assertion.
            Assert.True("yes".ToBoolean() ?? false);
        }

        [Fact]
        public void NumbersSortByIntegerThenFraction()
        {
            // Sorting is numeric, not textual: "10.2" comes after "9.15" although "1" sorts before
            // "9" as text, and "1.15" comes before "1.5", so the fraction compares as a decimal
            // (0.15 < 0.5) and not as the integer 15 against 5.
            var sorted = new List<string> { "10.2", "9.15", "1.5", "1.15" }.SortNumerically();
            Assert.Equal(new[] { "1.15", "1.5", "9.15", "10.2" }, sorted);
            Assert.Equal(5.25m, "5.25".ToDecimal());
            Assert.Equal(-5.2m, "-5.2".ToDecimal());
            // ToDecimalOrZero falls back to 0 for text that is not a number.
            Assert.Equal(0m, "x".ToDecimalOrZero());
        }

        [Fact]
        public void ValidatorsMatchTheWholeTextWithoutHanging()
        {
            // A ten-digit number passes bare or with parentheses, a space and a dash; seven digits
            // fail, and so does a valid number inside other words, so the pattern must cover the
            // whole text.
            Assert.True("1234567890".IsPhoneNumber10());
            Assert.True("(123) 456-7890".IsPhoneNumber10());
            Assert.False("555-1234".IsPhoneNumber10());
            Assert.False("call 123-456-7890 now".IsPhoneNumber10());
            // One extra character in front and one at the end make the number fail, which again
            // needs a whole-text match.
            Assert.True("123-45-6789".IsSocialSecurityNumber());
            Assert.False("x123-45-67890".IsSocialSecurityNumber());
            // ZIP codes are five digits with an optional dash and four more digits; six digits in
            // a row fail.
            Assert.True("90210-1234".IsZipCode());
            Assert.False("123456".IsZipCode());
            Assert.True("Server 01".IsValidDisplayName());
            // Forty letters followed by a character that makes the name invalid must be refused
            // within five seconds, not only refused.
            Assert.False(Within5Seconds(() => (new string('a', 40) + "-").IsValidDisplayName()));
            Assert.True("www.example.com".IsFqdnAddress());
            Assert.True("localhost".IsFqdnAddress());
            // A label that starts with a digit makes the name fail, while a single label such as
            // localhost passes.
            Assert.False("1.example.com".IsFqdnAddress());
            Assert.False(Within5Seconds(() => (new string('a', 40) + "!").IsFqdnAddress()));
        }

        [Fact]
        public void CollectionsAddUniqueAndTop()
        {
            var list = new List<string> { "1" };
            // AddUnique reports whether it added the item: it returns false for an item already
            // present and leaves the list unchanged.
            Assert.False(list.AddUnique("1"));
            Assert.True(list.AddUnique("2"));
            Assert.Equal(new[] { "1" }, list.Top(1));
            Assert.Equal("1,2", list.ToString(","));
            // IsNullOrEmpty works on a null reference and returns true instead of throwing.
            Assert.True(((IEnumerable<int>)null).IsNullOrEmpty());
            var numbers = new List<int> { 1, 1, 2 };
            // RemoveRange removes every occurrence of each given item, so both 1s go and only 2 is
            // left.
            numbers.RemoveRange(new[] { 1 });
            Assert.Equal(new[] { 2 }, numbers);
        }

        [Fact]
        public void DictionariesPullAndCreate()
        {
            var map = new Dictionary<string, List<int>>();
            // GetNewOrExisting stores a new list under a key it does not find and returns that
            // list, so the item added here is seen by the next call, which returns the same list.
            map.GetNewOrExisting("a").Add(1);
            Assert.Single(map.GetNewOrExisting("a"));
            // Pull returns the entry's value and removes the key, which leaves the map empty; a
            // key that is not there gives null.
            Assert.Single(map.Pull("a"));
            Assert.Empty(map);
            Assert.Null(map.Pull("missing"));
        }

        [Fact]
        public void ObjectsRoundTripThroughDataContract()
        {
            // The data-contract round trip must keep the non-ASCII "é" intact.
            string xml = new Row { Id = 3, Name = "é" }.ToStringViaDataContractSerializer();
            var back = xml.ToObjectByDataContract<Row>();
            Assert.Equal(3, back.Id);
            Assert.Equal("é", back.Name);
            // ToObject(Type) also reads back text written by a plain XmlSerializer, not only
            // data-contract text.
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Row));
            var writer = new StringWriter();
            serializer.Serialize(writer, new Row { Id = 4, Name = "é" });
            Assert.Equal("é", ((Row)writer.ToString().ToObject(typeof(Row))).Name);
            // CastAsInt tolerates surrounding spaces, and CastAsBool treats 1 as true.
            Assert.Equal(7, " 7 ".CastAsInt());
            Assert.True(1.CastAsBool());
        }

        [Fact]
        public void BinaryFilesReadOnlyTheRequestedType()
        {
            // Each run gets a fresh temporary file, deleted in finally so that a failed assertion
            // leaves nothing behind.
            string path = Path.GetTempFileName();
            try
            {
                new Box().WriteToBinaryFile(path);
                var box = (Box)typeof(Box).ReadFromBinaryFile(path);
                Assert.Equal("é", box.Names.Single());
                Assert.Equal(1, box.Counts["a"]);
                // Each of the next three files holds a graph whose types lie outside Box's fields
                // (a Uri, a list of object, a tuple of object); reading any of them as Box must
                // throw SerializationException instead of returning another object.
                new Uri("http://example.org/").WriteToBinaryFile(path);
                Assert.Throws<SerializationException>(() => typeof(Box).ReadFromBinaryFile(path));
                new List<object> { "é" }.WriteToBinaryFile(path);
                Assert.Throws<SerializationException>(() => typeof(Box).ReadFromBinaryFile(path));
                Tuple.Create<object>("é").WriteToBinaryFile(path);
                Assert.Throws<SerializationException>(() => typeof(Box).ReadFromBinaryFile(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void TableChangesMoveSoftDeletedRowsToDeleted()
        {
            var changes = new TableChanges<Row, int>();
            // The select delegate reports the new timestamp through its ref parameter, and Load
            // keeps it as AddedOrUpdatedTimestamp.
            FuncGetLatest<IEnumerable<Row>> select = (ref Binary ts) =>
            {
                ts = new Binary(new byte[] { 1 });
                return new[] { new Row { Id = 1, Name = "keep" }, new Row { Id = 2, Name = null } };
            };
            // The predicate marks soft-deleted rows: row 2 has a null Name, so only its key 2 goes
            // to Deleted, while row 1 goes to AddedOrUpdated.
            changes.Load(select, r => r.Name == null, r => r.Id);
            Assert.Equal(1, changes.AddedOrUpdated.Single().Id);
            Assert.Equal(new[] { 2 }, changes.Deleted);
            Assert.Equal(new byte[] { 1 }, changes.AddedOrUpdatedTimestamp.ToArray());
            Assert.True(changes.HasChanges);

            // This overload takes the deleted keys from a separate delegate; key 2 is dropped
            // because select still returns row 2, which leaves only 3.
            FuncGetLatest<IEnumerable<int>> deleted = (ref Binary ts) => new[] { 2, 3 };
            changes.Load(select, deleted, id => id);
            Assert.Equal(new[] { 3 }, changes.Deleted);

            // The same rule holds for SecureMember rows: a returned member with Id 2 removes 2
            // from the deleted keys { 2, 3 }.
            var members = new TableChanges<DataProvider.Security.SecureMember, int>();
            FuncGetLatest<IEnumerable<DataProvider.Security.SecureMember>> selectMembers = (ref Binary ts) => new[] { new DataProvider.Security.SecureMember { Id = 2 } };
            members.Load(selectMembers, deleted, id => id);
            Assert.Equal(new[] { 3 }, members.Deleted);
        }

        [Fact]
        public void DpapiRoundTripNeedsTheSameKey()
        {
            // Encryption takes an entropy string that decryption must repeat, and the Binary
            // overload decrypts the same bytes.
            byte[] secret = "p@ss".EncryptWithDpapi("entropy");
            Assert.Equal("p@ss", secret.DecryptWithDpapi("entropy"));
            Assert.Equal("p@ss", new Binary(secret).DecryptWithDpapi("entropy"));
            // ThrowsAny accepts any CryptographicException subtype when the entropy is wrong.
            Assert.ThrowsAny<CryptographicException>(() => secret.DecryptWithDpapi("other"));
        }

        [Fact]
        public void RegistryValuesWrittenAreReadBack()
        {
            // A new GUID-named key under the current user keeps runs apart; DeleteSubKeyTree with
            // false in finally does not throw if the key was never created.
            string path = @"Software\MIBImportTests\" + Guid.NewGuid().ToString("N");
            try
            {
                Registry.CurrentUser.SetValueAsText(path, "Name", "value");
                Registry.CurrentUser.SetValueAsInt32(path, "Count", 5);
                Assert.Equal("value", Registry.CurrentUser.GetValueAsText(path, "Name"));
                Assert.Equal(5, RegistryHelper.GetValueAsInt32(RegistryHive.CurrentUser, RegistrySearch.Default, path, "Count"));
                // A value that is not present gives null, but an empty value name is rejected with
                // an exception.
                Assert.Null(Registry.CurrentUser.GetValueAsText(path, "Missing"));
                Assert.Throws<ArgumentNullOrEmptyException>(() => Registry.CurrentUser.GetValueAsText(path, ""));
                // Count is first rewritten as text and then as a 32-bit integer; reading back 6
                // shows that the integer write replaces a value of another kind.
                Registry.CurrentUser.SetValueAsText(path, "Count", "not a number");
                Registry.CurrentUser.SetValueAsInt32(path, "Count", 6);
                Assert.Equal(6, RegistryHelper.GetValueAsInt32(RegistryHive.CurrentUser, RegistrySearch.Default, path, "Count"));

                // Lays out version and setup subkeys under the test key as Read expects below an
                // instance key; Read joins the instance name, SP 2 as "(SP2)" and version 10.50
                // into "SQLEXPRESS (SP2) - 10.50", and the Edition value does not appear in the
                // result.
                Registry.CurrentUser.SetValueAsText(path + @"\MSSQLServer\CurrentVersion", "CurrentVersion", "10.50");
                Registry.CurrentUser.SetValueAsText(path + @"\Setup", "Edition", "Express");
                Registry.CurrentUser.SetValueAsInt32(path + @"\Setup", "SP", 2);
                using (var instanceKey = Registry.CurrentUser.OpenSubKey(path))
                {
                    Assert.Equal("SQLEXPRESS (SP2) - 10.50", SqlServerInfo.Read(instanceKey, "SQLEXPRESS", "MSSQL10_50.SQLEXPRESS", true).ToString());
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(path, false);
            }
        }

        [Fact]
        public void OdbcDsnNeedsAnInstalledDriver()
        {
            // Uses the 64-bit registry view for both the driver key and the DSN key.
            var odbc = new OdbcManager(RegistryView.Registry64);
            string driver = "MIBImportTests " + Guid.NewGuid().ToString("N"), dsn = "dsn" + Guid.NewGuid().ToString("N");
            // With no registration for the driver under ODBCINST.INI, AddDsn throws
            // OdbcSetupException.
            Assert.Throws<OdbcSetupException>(() => odbc.AddDsn(dsn, "d", "server", driver, null, "db"));
            using (var hive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                // Confirms that the random driver name is unused, then registers it with only a
                // Driver value.
                Assert.Null(hive.OpenSubKey(@"SOFTWARE\ODBC\ODBCINST.INI\" + driver));
                hive.SetValueAsText(@"SOFTWARE\ODBC\ODBCINST.INI\" + driver, "Driver", "driver.dll");
                try
                {
                    odbc.AddDsn(dsn, "d", "server", driver, true, null);
                    Assert.True(odbc.FindDsn(dsn));
                    // A null database writes no Database value, and the DSN's Driver value is
                    // copied from the driver registration.
                    Assert.Null(hive.GetValueAsText(@"SOFTWARE\ODBC\ODBC.INI\" + dsn, "Database"));
                    Assert.Equal("driver.dll", hive.GetValueAsText(@"SOFTWARE\ODBC\ODBC.INI\" + dsn, "Driver"));
                }
                finally
                {
                    // Removes the DSN and the driver key even when an assertion fails.
                    odbc.DeleteDsn(dsn);
                    hive.DeleteSubKeyTree(@"SOFTWARE\ODBC\ODBCINST.INI\" + driver, false);
                }
            }
        }

        [Fact]
        public void CanonicalizeOrdersObjectEntriesToo()
        {
            var security = new DirectorySecurity();
            // The list starts with an allow entry, then an object allow entry, then a deny entry;
            // after Canonicalize the deny must come first, and the rules, object entries included,
            // must report canonical.
            security.SetSecurityDescriptorSddlForm("D:(A;;GA;;;WD)(OA;;CC;bf967aba-0de6-11d0-a285-00aa003049e2;;WD)(D;;GA;;;BG)");
            security.Canonicalize();
            Assert.True(security.AreAccessRulesCanonical);
            Assert.StartsWith("D:(D;;GA;;;BG)", security.GetSecurityDescriptorSddlForm(AccessControlSections.Access));
        }

        [Fact]
        public void OnlyValidServerCertificatesAreApproved()
        {
            // Approval is given only when the policy errors are None, and a chain error is
            // refused.
            Assert.True(ServicePointManagerHelper.ApproveAllServerCertificates(this, null, null, SslPolicyErrors.None));
            Assert.False(ServicePointManagerHelper.ApproveAllServerCertificates(this, null, null, SslPolicyErrors.RemoteCertificateChainErrors));
        }

        [Fact]
        public void ProcessStartReportsReturnCodeAndErrors()
        {
            var run = new ProcessStart();
            // The shell writes "oops" to standard error and exits with 3; the result keeps the
            // exit code, classes the run as having returned an error message, and gives the text
            // without the newline that echo adds.
            run.Run("/bin/sh", "-c \"echo oops >&2; exit 3\"", Path.GetTempPath(), 10);
            Assert.Equal(3, run.ReturnCode);
            Assert.Equal(ProcessErrorType.ErrorMessageReturned, run.ErrorType);
            Assert.Equal("oops", run.ErrorMessage);

            var started = DateTime.Now;
            // 300000 bytes on standard output are more than a pipe usually buffers, so the run
            // ends promptly only if the output is read while the child runs; the time check
            // catches a run that waits for its timeout instead.
            run.Run("/bin/sh", "-c \"head -c 300000 /dev/zero; exit 0\"", Path.GetTempPath(), 10);
            Assert.Equal(0, run.ReturnCode);
            Assert.True(DateTime.Now - started < TimeSpan.FromSeconds(8));

            // An empty program name and a path that does not exist are reported as different error
            // types.
            run.Run("", null, Path.GetTempPath(), 10);
            Assert.Equal(ProcessErrorType.FileNotFound, run.ErrorType);
            run.Run("/no/such/program", null, Path.GetTempPath(), 10);
            Assert.Equal(ProcessErrorType.ExceptionThrown, run.ErrorType);
        }

        [Fact]
        public void StringMemoryPassesAMessageWithinOneProcess()
        {
            // Each run uses a unique name, so its shared memory and mutex never meet those of
            // other runs.
            string name = "mibtests" + Guid.NewGuid().ToString("N");
            // Two instances opened with the same name and size act as reader and writer inside one
            // process.
            using (var reader = new StringMemory(name, 100))
            using (var writer = new StringMemory(name, 100))
            using (var received = new ManualResetEventSlim())
            {
                string text = null;
                // ReadAsync returns at once and calls back when a message arrives; the event lets
                // the test wait for that callback.
                reader.ReadAsync((message, memory) => { text = message; received.Set(); });
                writer.Write("hello", TimeSpan.FromSeconds(5));
                Assert.True(received.Wait(TimeSpan.FromSeconds(5)));
                Assert.Equal("hello", text);
            }
            // A size of 1 is refused with ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => new StringMemory("x", 1));
        }

        [Fact]
        public void StringMemoryPassesWideTextAfterAnAbandonedMutex()
        {
            string name = "mibtests" + Guid.NewGuid().ToString("N");
            // The thread takes a mutex named after the memory with a "Mutex" suffix and ends
            // without releasing it, so the mutex is abandoned before any StringMemory opens.
            var abandoning = new Thread(() => new Mutex(false, name + "Mutex").WaitOne());
            abandoning.Start();
            abandoning.Join();
            // Ten thousand non-ASCII characters, as many as the size given, must arrive whole.
            string sent = new string('€', 10000);
            using (var reader = new StringMemory(name, 10000))
            using (var writer = new StringMemory(name, 10000))
            using (var received = new ManualResetEventSlim())
            {
                string text = null;
                reader.ReadAsync((message, memory) => { text = message; received.Set(); });
                // The write runs on a task with an outer ten-second limit, so a write blocked on
                // the abandoned mutex fails the test instead of hanging it.
                Assert.True(Task.Run(() => writer.Write(sent, TimeSpan.FromSeconds(5))).Wait(TimeSpan.FromSeconds(10)));
                Assert.True(received.Wait(TimeSpan.FromSeconds(5)));
                Assert.Equal(sent, text);
            }
        }

        [Fact]
        public void VisualStudioWebProjectKeepsReleasePlatforms()
        {
            // One Release|x86 property group has a padded output path, and the project extensions
            // set UseIIS with a local URL.
            string project = "<Project><PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Release|x86' \"><OutputPath> bin\\x86 </OutputPath></PropertyGroup>"
                + "<ProjectExtensions><WebProjectProperties><UseIIS>True</UseIIS><IISUrl>http://localhost/app</IISUrl></WebProjectProperties></ProjectExtensions></Project>";
            var web = WebProject.Create("app", "/src/app/app.csproj", project);
            // ToString gives the path part of IISUrl, the x86 output path comes back trimmed, and
            // with no AnyCPU group ReleaseAnyCpu is null.
            Assert.Equal("/app", web.ToString());
            Assert.True(web.ReleaseX86.IsX86);
            Assert.Equal(@"bin\x86", web.ReleaseX86.OutputPath);
            Assert.Null(web.ReleaseAnyCpu);
            // Create returns null when UseIIS is False or absent.
            Assert.Null(WebProject.Create("app", "/src/app/app.csproj", project.Replace("True", "False")));
            Assert.Null(WebProject.Create("app", "/src/app/app.csproj", project.Replace("<UseIIS>True</UseIIS>", "")));
        }

        [Fact]
        public void ExceptionsAreClassifiedByCode()
        {
            // 1326 is the Win32 logon-failure code and 5 is access denied; only 1326 counts as a
            // logon failure, and an InvalidOperationException counts as neither a logon nor a
            // server-access failure.
            Assert.True(new Win32Exception(1326).IsLogOnFailure());
            Assert.False(new Win32Exception(5).IsLogOnFailure());
            Assert.False(new InvalidOperationException().IsLogOnFailure());
            Assert.False(new InvalidOperationException().IsSqlServerInaccessible());
        }
    }
}
