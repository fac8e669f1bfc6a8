/*
 * Checks the SQL that TrapQueries builds to import, remove and edit traps, both as a parameterized
 * batch and as a script with literals. ImportTestMib parses the test module, sets the first trap's
 * severity and maps that trap's "down" value to 16 before building the batch. The tests read
 * parameter values by position. They therefore depend on the order in which ImportMIB emits
 * statements: the category first, then for each trap its source, mappings and severities.
 */
using System.Linq;
using MIBImport_BLL;
using MIBImport_WPFUI;
using Xunit;

namespace MIBImport.Tests
{
    [Collection("MIB parser")]
    public class TrapQueriesTests
    {
        private static SqlBatch ImportTestMib(string trapSeverity)
        {
            var traps = MibParserTests.Parser().readMIBXMLWithLinq(MibParserTests.TestMib, 0, null);
            traps[0].Severity = trapSeverity;
            // Index 1 is the "down" value; its mapped ID becomes the severity written for value 2.
            traps[0].ValueBasedDataActual.Single()[1].IDMapped = "16";
            return TrapQueries.ImportMIB(NativeInterface.GetModuleName(MibParserTests.TestMib), traps);
        }

        [Fact]
        public void ImportBindsCategorySourcesMappingsAndSeverities()
        {
            SqlBatch batch = ImportTestMib(TrapQueries.ByVarbindValue);
            string[] lines = batch.Text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();

            // The category name goes in as @p0, and every imported category is marked as not built
            // in.
            Assert.Equal("INSERT INTO dbo.EventCategory (EventCategoryName, IsBuiltIn) VALUES (@p0, 0);", lines[0]);
            Assert.Equal("TEST-MIB", batch.Values[0]);
            Assert.Equal(2, lines.Count(l => l.StartsWith("INSERT INTO dbo.EventSource")));
            // The values are the name, the description with a single apostrophe, severity 100 for
            // By Varbind Value, the format string, the enterprise, generic 6, specific 7, and 3,
            // the mark of an imported trap that UnimportMIB filters on.
            Assert.Equal(new object[] { "testTrap", "The device's state changed", 100, "testName: $1, testState: $2", "1.3.6.1.4.1.99999", 6, 7, 3 }, batch.Values.Skip(1).Take(8));
            // testState's two values on the trap; testState's and testLevel's on the notification.
            Assert.Equal(6, lines.Count(l => l.StartsWith("INSERT INTO dbo.SNMPEventVarBindMapping")));
            // Mapping values come as variable, value and label, so the first mapping is $2, 1, up.
            Assert.Equal(new object[] { "$2", "1", "up" }, batch.Values.Skip(9).Take(3));
            // Only the trap whose severity is By Varbind Value gets value-based severities.
            Assert.Equal(2, lines.Count(l => l.StartsWith("INSERT INTO dbo.SNMPEventSeverityConfiguration")));
            // The second severity row holds $2, value 2 and 16 from IDMapped, now as an int.
            Assert.Equal(new object[] { "$2", "2", 16 }, batch.Values.Skip(18).Take(3));
            // Lines that use parameters carry no quoted literal.
            Assert.All(lines.Where(l => l.Contains("@p")), l => Assert.DoesNotContain("'", l));
        }

        [Fact]
        public void ImportOfManyTrapsSendsCommandsUnderTheParameterLimit()
        {
            var trap = MibParserTests.Parser().readMIBXMLWithLinq(MibParserTests.TestMib, 0, null)[0];
            trap.Severity = TrapQueries.ByVarbindValue;
            // 400 copies need more than 2100 values, above the per-command parameter limit that
            // the split must respect.
            SqlBatch batch = TrapQueries.ImportMIB("TEST-MIB", Enumerable.Repeat(trap, 400));
            var commands = batch.ToCommands(null).ToList();

            Assert.True(batch.Values.Count > 2100);
            // The batch splits into one command for the category and one for each trap, each under
            // the limit.
            Assert.Equal(401, commands.Count);
            Assert.All(commands, c => Assert.True(c.Parameters.Count < 2100));
            // The first command stores the new category id in @EventCategoryId, and every command
            // carries it as an InputOutput parameter so that later commands see it; the script
            // declares the variables instead.
            Assert.EndsWith("SET @EventCategoryId = SCOPE_IDENTITY();", commands[0].CommandText.Trim());
            Assert.All(commands, c => Assert.Equal(System.Data.ParameterDirection.InputOutput, c.Parameters["@EventCategoryId"].Direction));
            Assert.StartsWith("DECLARE @EventCategoryId int, @EventSourceId int;", batch.ToScript());
        }

        [Fact]
        public void ScriptCarriesTheValuesAsLiterals()
        {
            // Severity "4" is not By Varbind Value, so no severity configuration rows are written;
            // the script inlines N'' literals with doubled quotes and has no @p names.
            string script = ImportTestMib("4").ToScript();

            Assert.Contains("VALUES (N'TEST-MIB', 0);", script);
            Assert.Contains("VALUES (@EventCategoryId, N'testTrap', N'The device''s state changed', 4, N'testName: $1, testState: $2', N'1.3.6.1.4.1.99999', 6, 7, 3);", script);
            Assert.Contains("VALUES (@EventSourceId, N'$2', N'2', N'down', 0);", script);
            Assert.DoesNotContain("SNMPEventSeverityConfiguration", script);
            Assert.DoesNotContain("@p", script);
        }

        [Fact]
        public void UnimportRemovesOnlyTheImportedTrapsOfTheCategory()
        {
            // Each delete is limited to category 42 and to sources marked 3, and dependent rows go
            // before the sources; the category itself goes only if it is not built in and no
            // source remains in it.
            SqlBatch batch = TrapQueries.UnimportMIB(42);
            string script = batch.ToScript();

            Assert.Contains("DELETE FROM dbo.SNMPEventSeverityConfiguration WHERE EventSourceId IN (SELECT EventSourceId FROM dbo.EventSource WHERE EventCategoryId = 42 AND UserDefinedEvent = 3);", script);
            Assert.Contains("DELETE FROM dbo.SNMPEventVarBindMapping WHERE EventSourceId IN (SELECT EventSourceId FROM dbo.EventSource WHERE EventCategoryId = 42 AND UserDefinedEvent = 3);", script);
            Assert.Contains("DELETE FROM dbo.EventSource WHERE EventCategoryId = 42 AND UserDefinedEvent = 3;", script);
            Assert.Contains("DELETE FROM dbo.EventCategory WHERE EventCategoryId = 42 AND IsBuiltIn = 0 AND NOT EXISTS (SELECT 1 FROM dbo.EventSource WHERE EventCategoryId = 42);", script);
            // Every int value other than the 3 mark is the category id.
            Assert.All(batch.Values.Where(v => v is int && (int)v != 3), v => Assert.Equal(42, v));
        }

        [Fact]
        public void EditMarksBuiltInTrapsEditedAndReplacesValueSeverities()
        {
            // EventPackageID 17 is used as the EventSourceId of the edited source.
            var trap = new MibData { EventPackageID = "17", Severity = TrapQueries.ByVarbindValue, EventCategoryId = 5, FormatString = "it's $1" };
            trap.ValueBasedSeverityList = new System.Collections.Generic.List<ValueBasedSeverity> { new ValueBasedSeverity("$1", "$1 (x)", "1", "up", "8", "Warning") };
            string script = TrapQueries.EditTrap(trap).ToScript();

            Assert.Contains("SET Severity = 100, EventCategoryId = 5, FormatString = N'it''s $1'", script);
            // An imported trap (3) keeps its mark and any other trap becomes 4; value severities
            // are deleted and rewritten, and the severity text "8" becomes the number 8.
            Assert.Contains("UserDefinedEvent = CASE WHEN UserDefinedEvent = 3 THEN 3 ELSE 4 END WHERE EventSourceId = 17;", script);
            Assert.Contains("DELETE FROM dbo.SNMPEventSeverityConfiguration WHERE EventSourceId = 17;", script);
            Assert.Contains("VALUES (17, N'$1', N'1', 8, 0);", script);
        }
    }
}
