using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Threading;
using Helpers.Extensions;
using Helpers.VisualStudio;
using Microsoft.Win32;
using Xunit;

namespace MIBImport.Tests
{
    public class HelpersTests
    {
        [DataContract]
        public class Row
        {
            [DataMember] public int Id { get; set; }
            [DataMember] public string Name { get; set; }
        }

        [Fact]
        public void StringsParseAndCut()
        {
            Assert.Equal("899122244", "899-1222-44a".ToNumeric());
            Assert.Equal(15, "1.5".ToInt());
            Assert.Null("abc".ToInt());
            Assert.Equal("b", "a[b]c".Substring("[", "]"));
            Assert.Equal(new List<string> { "ab", "cd", "e" }, "abcde".ToList(2));
            Assert.True("mail@example.org".IsEmailAddress());
            Assert.False("mail@".IsEmailAddress());
            Assert.True("yes".ToBoolean() ?? false);
        }

        [Fact]
        public void NumbersSortByIntegerThenFraction()
        {
            var sorted = new List<string> { "10.2", "9.15", "1.5", "1.15" }.SortNumerically();
            Assert.Equal(new[] { "1.15", "1.5", "9.15", "10.2" }, sorted);
            Assert.Equal(5.25m, "5.25".ToDecimal());
            Assert.Equal(0m, "x".ToDecimalOrZero());
        }

        [Fact]
        public void CollectionsAddUniqueAndTop()
        {
            var list = new List<string> { "1" };
            Assert.False(list.AddUnique("1"));
            Assert.True(list.AddUnique("2"));
            Assert.Equal(new[] { "1" }, list.Top(1));
            Assert.Equal("1,2", list.ToString(","));
            Assert.True(((IEnumerable<int>)null).IsNullOrEmpty());
        }

        [Fact]
        public void DictionariesPullAndCreate()
        {
            var map = new Dictionary<string, List<int>>();
            map.GetNewOrExisting("a").Add(1);
            Assert.Single(map.GetNewOrExisting("a"));
            Assert.Single(map.Pull("a"));
            Assert.Empty(map);
            Assert.Null(map.Pull("missing"));
        }

        [Fact]
        public void ObjectsRoundTripThroughDataContract()
        {
            string xml = new Row { Id = 3, Name = "x" }.ToStringViaDataContractSerializer();
            var back = xml.ToObjectByDataContract<Row>();
            Assert.Equal(3, back.Id);
            Assert.Equal("x", back.Name);
            Assert.Equal(7, " 7 ".CastAsInt());
            Assert.True(1.CastAsBool());
        }

        [Fact]
        public void TableChangesMoveSoftDeletedRowsToDeleted()
        {
            var changes = new TableChanges<Row, int>();
            FuncGetLatest<IEnumerable<Row>> select = (ref Binary ts) =>
            {
                ts = new Binary(new byte[] { 1 });
                return new[] { new Row { Id = 1, Name = "keep" }, new Row { Id = 2, Name = null } };
            };
            changes.Load(select, r => r.Name == null, r => r.Id);
            Assert.Equal(1, changes.AddedOrUpdated.Single().Id);
            Assert.Equal(new[] { 2 }, changes.Deleted);
            Assert.Equal(new byte[] { 1 }, changes.AddedOrUpdatedTimestamp.ToArray());
            Assert.True(changes.HasChanges);
        }

        [Fact]
        public void DpapiRoundTripNeedsTheSameKey()
        {
            byte[] secret = "p@ss".EncryptWithDpapi("entropy");
            Assert.Equal("p@ss", secret.DecryptWithDpapi("entropy"));
            Assert.Equal("p@ss", new Binary(secret).DecryptWithDpapi("entropy"));
            Assert.ThrowsAny<CryptographicException>(() => secret.DecryptWithDpapi("other"));
        }

        [Fact]
        public void RegistryValuesWrittenAreReadBack()
        {
            string path = @"Software\MIBImportTests\" + Guid.NewGuid().ToString("N");
            try
            {
                Registry.CurrentUser.SetValueAsText(path, "Name", "value");
                Registry.CurrentUser.SetValueAsInt32(path, "Count", 5);
                Assert.Equal("value", Registry.CurrentUser.GetValueAsText(path, "Name"));
                Assert.Equal(5, RegistryHelper.GetValueAsInt32(RegistryHive.CurrentUser, RegistrySearch.Default, path, "Count"));
                Assert.Null(Registry.CurrentUser.GetValueAsText(path, "Missing"));
                Assert.Throws<ArgumentNullOrEmptyException>(() => Registry.CurrentUser.GetValueAsText(path, ""));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(path, false);
            }
        }

        [Fact]
        public void ProcessStartReportsReturnCodeAndErrors()
        {
            var run = new ProcessStart();
            run.Run("/bin/sh", "-c \"echo oops >&2; exit 3\"", Path.GetTempPath(), 10);
            Assert.Equal(3, run.ReturnCode);
            Assert.Equal(ProcessErrorType.ErrorMessageReturned, run.ErrorType);
            Assert.Equal("oops", run.ErrorMessage);

            run.Run("", null, Path.GetTempPath(), 10);
            Assert.Equal(ProcessErrorType.FileNotFound, run.ErrorType);
            run.Run("/no/such/program", null, Path.GetTempPath(), 10);
            Assert.Equal(ProcessErrorType.ExceptionThrown, run.ErrorType);
        }

        [Fact]
        public void StringMemoryPassesAMessageWithinOneProcess()
        {
            string name = "mibtests" + Guid.NewGuid().ToString("N");
            using (var reader = new StringMemory(name, 100))
            using (var writer = new StringMemory(name, 100))
            using (var received = new ManualResetEventSlim())
            {
                string text = null;
                reader.ReadAsync((message, memory) => { text = message; received.Set(); });
                writer.Write("hello", TimeSpan.FromSeconds(5));
                Assert.True(received.Wait(TimeSpan.FromSeconds(5)));
                Assert.Equal("hello", text);
            }
            Assert.Throws<ArgumentOutOfRangeException>(() => new StringMemory("x", 1));
        }

        [Fact]
        public void VisualStudioWebProjectKeepsReleasePlatforms()
        {
            string project = "<Project><PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Release|x86' \"><OutputPath> bin\\x86 </OutputPath></PropertyGroup>"
                + "<ProjectExtensions><WebProjectProperties><UseIIS>True</UseIIS><IISUrl>http://localhost/app</IISUrl></WebProjectProperties></ProjectExtensions></Project>";
            var web = WebProject.Create("app", "/src/app/app.csproj", project);
            Assert.Equal("/app", web.ToString());
            Assert.True(web.ReleaseX86.IsX86);
            Assert.Equal(@"bin\x86", web.ReleaseX86.OutputPath);
            Assert.Null(web.ReleaseAnyCpu);
            Assert.Null(WebProject.Create("app", "/src/app/app.csproj", project.Replace("True", "False")));
        }

        [Fact]
        public void ExceptionsAreClassifiedByCode()
        {
            Assert.True(new Win32Exception(1326).IsLogOnFailure());
            Assert.False(new Win32Exception(5).IsLogOnFailure());
            Assert.False(new InvalidOperationException().IsLogOnFailure());
            Assert.False(new InvalidOperationException().IsSqlServerInaccessible());
        }
    }
}
