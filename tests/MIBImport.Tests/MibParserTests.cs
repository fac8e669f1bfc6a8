/*
 * Drives the native MIB parser over a test module and its edited copies, checking the trap and
 * notification data it returns, generic trap detection, and the messages for syntax errors and
 * missing imports. Each test builds a fresh parser that points at the reference modules. Edited
 * copies go to new temporary folders, so the shipped test file stays untouched. The collection
 * attribute keeps these tests, and any others in the same collection, from running in parallel.
 */
using System;
using System.IO;
using System.Linq;
using MIBImport_WPFUI;
using Xunit;

namespace MIBImport.Tests
{
    /// <summary>
    /// The native parser keeps one state for the process, so its tests run one at a time.
    /// </summary>
    [CollectionDefinition("MIB parser", DisableParallelization = true)]
    public class MibParserCollection
    {
    }

    [Collection("MIB parser")]
    public class MibParserTests
    {
        /// <summary>
        /// Test data lies beside the test assembly: the test module under Mibs and the standard
        /// modules under reference_mibs.
        /// </summary>
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string TestMib = Path.Combine(Folder, "Mibs", "TEST-MIB.mib");

        /// <summary>
        /// A parser pointed, as the program's start points it, at the standard modules.
        /// </summary>
        internal static MIBImportUsingNetSNMPLibrary Parser()
        {
            var parser = new MIBImportUsingNetSNMPLibrary();
            parser.SetPathData(Path.Combine(Folder, "reference_mibs"));
            parser.InitializeDataStructure();
            return parser;
        }

        /// <summary>
        /// Writes a copy of the test MIB, renamed to module and changed by the replacement, to a temporary folder.
        /// </summary>
        public static string VariantOfTestMib(string module, string oldText, string newText)
        {
            string folder = Path.Combine(Path.GetTempPath(), "mibtests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, module + ".mib");
            // Every "TEST-MIB" is renamed before the replacement runs, so an oldText that mentions
            // the module must use the new name.
            File.WriteAllText(path, File.ReadAllText(TestMib).Replace("TEST-MIB", module).Replace(oldText, newText));
            return path;
        }

        [Fact]
        public void TrapsAndNotificationsBecomeMibData()
        {
            // The value 12 becomes each item's EventCategoryId, and the native side then reports
            // the reference folder that Parser set.
            var mibs = Parser().readMIBXMLWithLinq(TestMib, 12, null);
            Assert.Equal(Path.Combine(Folder, "reference_mibs"), NativeInterface.GetReferenceMIBDir());

            // Items come in the module's order, with the trap first.
            Assert.Equal(new[] { "testTrap", "testNotification" }, mibs.Select(m => m.Name));
            MibData trap = mibs[0], notification = mibs[1];
            Assert.Equal("TrapType", trap.NodeType);
            Assert.Equal("1.3.6.1.4.1.99999", trap.EnterpriseOID);
            Assert.Equal(7, trap.SpecificTrapID);
            // GenericTrapID is text and SpecificTrapID is a number; generic 6 goes with an
            // enterprise-specific number, here 7.
            Assert.Equal("6", trap.GenericTrapID);
            // The description keeps the doubled apostrophe from the source, and TrapQueries passes
            // it on import with a single apostrophe.
            Assert.Equal("The device''s state changed", trap.Description);
            Assert.Equal("testName: $1, testState: $2", trap.FormatString);
            Assert.Equal("TEST-MIB", trap.EventCategoryName);
            Assert.Equal(12, trap.EventCategoryId);
            // A freshly parsed item has an empty EventPackageID.
            Assert.Equal("", trap.EventPackageID);
            Assert.Equal("MINOR", trap.NMSSeverity);
            Assert.Equal("State of %s is %d", trap.NMSFormatString);
            Assert.Equal(new[] { "0", "1" }, trap.Annotations);
            // The trap has one varbind list, for testState, whose values 1 and 2 are named up and
            // down and all point at $2 in the format string.
            var trapValues = trap.ValueBasedDataActual.Single();
            Assert.Equal(new[] { "1:up", "2:down" }, trapValues.Select(v => v.IDMIB + ":" + v.NameMIB));
            Assert.All(trapValues, v => Assert.Equal("$2 (testState)", v.VarName));

            Assert.Equal("NotificationType", notification.NodeType);
            Assert.Equal("1.3.6.1.4.1.99999.2", notification.EnterpriseOID);
            Assert.Equal(3, notification.SpecificTrapID);
            Assert.Equal("testState: $1, testLevel: $2", notification.FormatString);
            // The notification has one list per varbind, each labelled with its position and name.
            Assert.Equal(new[] { "$1 (testState)", "$2 (testLevel)" }, notification.ValueBasedDataActual.Select(l => l.First().VarName));
            Assert.Equal("MAJOR", notification.NMSSeverity);
            Assert.Equal(new[] { "1" }, notification.Annotations);
        }

        [Fact]
        public void StandardTrapsAreGeneric()
        {
            // linkDown from the standard interfaces module is generic trap 2 with specific number
            // 0.
            var linkDown = Parser().readMIBXMLWithLinq(Path.Combine(Folder, "reference_mibs", "IF-MIB.mib"), 0, null).Single(m => m.Name == "linkDown");
            Assert.Equal(new object[] { "2", 0 }, new object[] { linkDown.GenericTrapID, linkDown.SpecificTrapID });

            // Moves the test trap under the snmp enterprise, imports snmp so that it resolves, and
            // renumbers it 4; the parser then reports generic 4, specific 0 and the snmp OID as
            // the enterprise.
            string path = VariantOfTestMib("V1-MIB", "ENTERPRISE testMib", "ENTERPRISE snmp");
            File.WriteAllText(path, File.ReadAllText(path).Replace("FROM RFC-1215", "FROM RFC-1215 snmp FROM RFC1213-MIB").Replace("::= 7", "::= 4"));
            var authenticationFailure = Parser().readMIBXMLWithLinq(path, 0, null)[0];
            Assert.Equal(new object[] { "1.3.6.1.2.1.11", "4", 0 }, new object[] { authenticationFailure.EnterpriseOID, authenticationFailure.GenericTrapID, authenticationFailure.SpecificTrapID });
        }

        [Fact]
        public void SyntaxErrorNamesFileAndLine()
        {
            // Unquoted description text makes the module a syntax error.
            string path = VariantOfTestMib("BAD-MIB", "DESCRIPTION \"State\"", "DESCRIPTION State");
            var ex = Assert.Throws<Exception>(() => Parser().readMIBXMLWithLinq(path, 1, "1"));
            Assert.Equal(string.Format(MIBImport.Resources.MibImport.ERR_VALIDATING_MIB, path.Substring(1), 25), ex.Message);
            Assert.Throws<Exception>(() => Parser().ValidateMIB(path));
        }

        [Fact]
        public void MissingImportIsNamed()
        {
            // The module now imports from a module that is not among the reference modules, and
            // the error names that module.
            string path = VariantOfTestMib("MISS-MIB", "FROM SNMPv2-TC;", "FROM VENDOR-TC-MIB;");
            var ex = Assert.Throws<Exception>(() => Parser().ValidateMIB(path));
            Assert.Equal(string.Format(MIBImport.Resources.MibImport.ERR_REFER_FILES_REQUIRED, "VENDOR-TC-MIB"), ex.Message);
        }

        [Fact]
        public void GoodFileValidatesAndNamesItsModule()
        {
            Assert.True(Parser().ValidateMIB(TestMib));
            Assert.Equal("TEST-MIB", NativeInterface.GetModuleName(TestMib));
            // A file that holds no MIB module throws InvalidDataException.
            Assert.Throws<InvalidDataException>(() => NativeInterface.GetModuleName(Path.Combine(Folder, "xunit.runner.json")));
        }
    }
}
