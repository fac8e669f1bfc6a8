/*
 * Tests the DataProvider library: custom device queries validated against XML metadata, the search
 * manager's column and operator lists, RSA encryption with its static keys, Windows group
 * descriptions, settings keyed by name, and loading table changes with a DataContract round trip.
 * The static constructor points DeviceSearchManager at the metadata file in the output folder, so
 * the manager and validator tests all read that one file. RSAEncryption keeps its keys in static
 * state, so its test sets the keys it relies on before each step.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.IO;
using System.Linq;
using DataProvider;
using DataProvider.Security;
using DataProvider.Security.Localization;
using DataProvider.Security.QueryValidation;
using Helpers.Extensions;
using Xunit;

namespace MIBImport.Tests
{
    public class DataProviderTests
    {
        static DataProviderTests()
        {
            // A static constructor runs before the class is first used, so the path is in place
            // before any test reaches the validator or the manager.
            DeviceSearchManager.XMLFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QueryValidation", "DeviceSearchMetaData.xml");
        }

        private static bool Valid(string query)
        {
            return CustomDeviceQueryValidator.Instance.ValidateQuery(query);
        }

        [Fact]
        public void CustomDeviceQueriesAreValidatedAgainstTheMetadata()
        {
            // A numeric In list passes, but one non-numeric item such as x fails the whole list.
            Assert.True(Valid("Device.DeviceId In (1, 2, 3)"));
            Assert.False(Valid("Device.DeviceId In (1, x)"));
            Assert.True(Valid("Device.DeviceName = 'web01'"));
            Assert.True(Valid("Device.DeviceName LIKE '%web%'"));
            // Unknown columns, > on a string column and LIKE without a % wildcard all fail.
            Assert.False(Valid("Device.Color = 'red'"));
            Assert.False(Valid("Device.DeviceName > 'a'"));
            Assert.False(Valid("Device.DeviceName LIKE 'web'"));
            // Trailing statements fail whether they follow ; or ., and a DeviceType value outside
            // the metadata's set, such as '3', fails.
            Assert.False(Valid("Device.DeviceName = 'web01' ; DELETE FROM Device"));
            Assert.False(Valid("Device.DeviceType = '3'"));
            Assert.False(Valid("Device.DeviceType = '2' ; DELETE FROM Device"));
            // A subquery passes only when it selects DeviceId from Device; another column, another
            // table or a UNION fails. IPAddress passes with or without the Device prefix.
            Assert.True(Valid("Device.DeviceId In (SELECT DeviceId FROM Device WHERE DeviceName LIKE '%web%')"));
            Assert.False(Valid("Device.DeviceId In (SELECT Secret FROM Accounts WHERE Secret LIKE '%a%')"));
            Assert.True(Valid("Device.IPAddress = '10.0.0.1'"));
            Assert.True(Valid("IPAddress = '10.0.0.1'"));
            Assert.False(Valid("Device.DeviceName = 'web01'. DELETE FROM Device"));
            Assert.False(Valid("Device.DeviceName = 'web01' AND 1=1; DELETE FROM dbo.Device"));
            Assert.False(Valid("Device.DeviceName = 1; DELETE FROM Device WHERE DeviceName = 'a'"));
            Assert.False(Valid("Device.DeviceType = '2'''; DELETE FROM Device"));
            Assert.False(Valid("Device.DeviceId In (SELECT DeviceId FROM Device WHERE DeviceName IS NOT NULL UNION SELECT Secret FROM Accounts WHERE Secret LIKE '%a%')"));
            Assert.False(Valid("Device.DeviceId In (SELECT Secret FROM Device WHERE DeviceName LIKE '%a%')"));
        }

        [Fact]
        public void AndOrChainsNeedEveryCriterionValid()
        {
            // A chain passes only when every criterion does; one invalid criterion fails it,
            // whether it comes first or last and whether joined by AND or OR.
            Assert.True(Valid("Device.DeviceName LIKE 'web%' AND Device.DeviceType = '2' OR Device.ServiceTag = 'ABC123'"));
            Assert.False(Valid("Device.DeviceName = 'a' AND Device.Color = 'x'"));
            Assert.False(Valid("Device.Color = 'x' OR Device.DeviceName = 'a'"));
        }

        [Fact]
        public void ManagerListsColumnsAndOperatorsByDisplayName()
        {
            var manager = DeviceSearchManager.Instance;
            Assert.False(manager.HasErrors);
            // The sequences must match in order, so DeviceTypes' keys come out sorted: Printer,
            // Server, Storage, Switch.
            Assert.Equal(new[] { "Device Name", "Device Type", "IP Address", "Service Tag" }, manager.Columns.Select(c => c.DisplayName));
            Assert.Equal(new[] { "Server", "Storage", "Switch", "Printer" }.OrderBy(k => k), manager.DeviceTypes.Enums.Select(e => e.Key));
            Assert.Equal(new[] { "begins with", "contains", "ends with", "is", "is not" }, manager.OperatorsString.Select(o => o.DisplayName));
            Assert.Equal(new[] { "is", "is not" }, manager.getOperatorsForColumnType(ColumnType.Enum).Select(o => o.DisplayName));
            Assert.Equal(new[] { "GreaterThan", "LessThan" }, manager.OperatorsInt.Select(o => o.SqlOperatorEnum.ToString()));
            // The first entry of OperatorsString is 'begins with', per the list above, so these
            // two asserts pin its SQL operator and suffix.
            Assert.Equal("LIKE", manager.OperatorsString.First().SqlOperator);
            Assert.Equal("%", manager.OperatorsString.First().Suffix);
            Assert.Equal(new[] { "and", "or" }, manager.Connectors.Select(c => c.DisplayName));
            // The upper-case "OR" resolves even though the connector's display name is "or".
            Assert.Equal(LogicalOperatorEnum.Or, Connector.GetConnector("OR").ConnectorEnum);
        }

        [Fact]
        public void RsaRoundTripsWithGeneratedAndHandedOverKeys()
        {
            // GenerateRSAKeys fills the static key pair that the one-argument Encrypt and Decrypt
            // use.
            RSAEncryption.GenerateRSAKeys();
            Assert.Equal("secret", RSAEncryption.Decrypt(RSAEncryption.Encrypt("secret")));

            string otherPrivate, otherPublic;
            using (var rsa = new System.Security.Cryptography.RSACryptoServiceProvider(2048))
            {
                otherPrivate = rsa.ToXmlString(true);
                otherPublic = rsa.ToXmlString(false);
            }
            string cipher = RSAEncryption.Encrypt("handed", otherPublic);
            Assert.Equal("handed", RSAEncryption.Decrypt(cipher, otherPrivate));
            // An empty plaintext gives null rather than a ciphertext.
            Assert.Null(RSAEncryption.Encrypt("", otherPublic));

            // Setting only the private key is enough for the one-argument Decrypt.
            RSAEncryption.RSAPublicKey = null;
            RSAEncryption.RSAPrivateKey = otherPrivate;
            Assert.Equal("handed", RSAEncryption.Decrypt(cipher));

            // 500 characters exceed one 2048-bit RSA block of at most 256 bytes, so this round
            // trip requires Encrypt to handle longer input using the static public key.
            RSAEncryption.RSAPrivateKey = null;
            RSAEncryption.RSAPublicKey = otherPublic;
            string longText = new string('x', 500);
            Assert.Equal(longText, RSAEncryption.Decrypt(RSAEncryption.Encrypt(longText), otherPrivate));
        }

        [Fact]
        public void WindowsGroupsHaveDescriptions()
        {
            var groups = WindowsGroupsHelper.GroupDescriptionsByName;
            // The key order is asserted, so the dictionary must enumerate in exactly this order.
            Assert.Equal(new[] { "OmeAdministrators", "OmeUsers", "OmePowerUsers" }, groups.Keys);
            Assert.All(groups.Values, d => Assert.False(string.IsNullOrEmpty(d)));
        }

        [Fact]
        public void SettingsAreKeyedByNameAndRejectDuplicates()
        {
            var settings = new[] { new GenericSetting { Name = "a" }, new GenericSetting { Name = "b" } }.ToSettingsByName();
            Assert.Equal("b", settings["b"].Name);
            // A null source yields null, not an empty dictionary, and duplicate names throw
            // ArgumentException.
            Assert.Null(((IEnumerable<GenericSetting>)null).ToSettingsByName());
            Assert.Throws<ArgumentException>(() => new[] { new GenericSetting { Name = "a" }, new GenericSetting { Name = "a" } }.ToSettingsByName());
        }

        [Fact]
        public void SecurityTablesLoadThroughTheSelectorAndSerialize()
        {
            var members = new TableChanges<SecureMember, int>();
            // The selector returns the timestamp through its ref parameter, and Load keeps it as
            // AddedOrUpdatedTimestamp.
            FuncGetLatest<IEnumerable<SecureMember>> select = (ref Binary ts) =>
            {
                ts = new Binary(new byte[] { 9 });
                return new[] { new SecureMember { Id = 1 }, new SecureMember { Id = 2, IsDeleted = true } };
            };
            // Load splits rows by the deleted predicate: member 1 goes into AddedOrUpdated as a
            // whole record, while deleted member 2 appears in Deleted only as its key.
            members.Load(select, m => m.IsDeleted, m => m.Id);
            Assert.Equal(1, members.AddedOrUpdated.Single().Id);
            Assert.Equal(new[] { 2 }, members.Deleted);

            // After the DataContract round trip the record and its timestamp bytes survive, and
            // SecureMemberToSids comes back as an empty collection rather than null.
            var back = members.ToStringViaDataContractSerializer().ToObjectByDataContract<TableChanges<SecureMember, int>>();
            Assert.Equal(1, back.AddedOrUpdated.Single().Id);
            Assert.Empty(back.AddedOrUpdated.Single().SecureMemberToSids);
            Assert.Equal(new byte[] { 9 }, back.AddedOrUpdatedTimestamp.ToArray());
        }
    }
}
