using System.Collections.Generic;
using System.Linq;
using DataProvider;
using DataProvider.ItaData.DeviceData;
using MIBImport_WPFUI;

namespace MIBImport_BLL
{
    /// <summary>
    /// The SQL that imports, unimports, adds and edits traps in the management database's trap
    /// tables.
    /// </summary>
    public static class TrapQueries
    {
        /// <summary>
        /// UserDefinedEvent of a trap that was imported or added here; Delete Trap lists these.
        /// </summary>
        public const int UserDefinedEvent = 3;

        /// <summary>
        /// UserDefinedEvent of an edited built-in trap; Revert Trap lists and reverts these.
        /// </summary>
        public const int EditedBuiltInEvent = 4;

        /// <summary>
        /// The trap severity "By Varbind Value": the severity comes from the value of a variable.
        /// </summary>
        public const string ByVarbindValue = "100";

        private const string TrapsQuery = @"select convert(varchar,EventSourceId) as EventPackageID,EventCategoryId,EventSourceName as Name,
                                EventSourceDescription as Description,convert(varchar,Severity) as Severity,FormatString,SNMPEnterpriseOID as EnterpriseOID,
                                convert(varchar,SNMPGenericTrapID) as GenericTrapID,isnull(SNMPSpecificTrapID,0) as SpecificTrapID from dbo.EventSource";

        private const string ValueBasedSeveritiesQuery = @"select m.VarBindOID as Var,m.VarBindOID as VarName,convert(varchar,m.VarBindValue) as IDMIB,m.MappedText as NameMIB,
                                convert(varchar,isnull(c.Severity,4)) as IDMapped from dbo.SNMPEventVarBindMapping m left join dbo.SNMPEventSeverityConfiguration c
                                on c.EventSourceId=m.EventSourceId and c.VarBindOID=m.VarBindOID and c.VarBindValue=m.VarBindValue where m.EventSourceId={0}";

        /// <summary>
        /// The severities a trap or a variable value can have, as the views list them; a trap may
        /// also take its severity By Varbind Value.
        /// </summary>
        public static List<Severity> Severities(bool boolByVarbindValue)
        {
            List<Severity> lstSeverity = new List<Severity>();
            lstSeverity.Add(new Severity("1", "Unknown"));
            lstSeverity.Add(new Severity("2", "Info"));
            lstSeverity.Add(new Severity("4", "Normal"));
            lstSeverity.Add(new Severity("8", "Warning"));
            lstSeverity.Add(new Severity("16", "Critical"));
            if (boolByVarbindValue)
            {
                lstSeverity.Add(new Severity(ByVarbindValue, "By Varbind Value"));
            }
            return lstSeverity;
        }

        /// <summary>
        /// The parser doubles single quotes in descriptions and format strings; a value is bound once, as written in the MIB.
        /// </summary>
        private static string FromParser(string strText)
        {
            return strText == null ? null : strText.Replace("''", "'");
        }

        /// <summary>
        /// A new event category named by the MIB's module, with an event source per trap. Run, the
        /// category and each trap are sent as commands of their own, so that none passes SQL
        /// Server's limit of 2,100 parameters.
        /// </summary>
        public static SqlBatch ImportMIB(string strModuleName, IEnumerable<MibData> objTraps)
        {
            SqlBatch objBatch = new SqlBatch("@EventCategoryId", "@EventSourceId");
            objBatch.Add("INSERT INTO dbo.EventCategory (EventCategoryName, IsBuiltIn) VALUES ({0}, 0);", strModuleName);
            objBatch.Add("SET @EventCategoryId = SCOPE_IDENTITY();");
            foreach (MibData objTrap in objTraps)
            {
                objBatch.NextCommand();
                AddEventSource(objBatch, objTrap, objTrap.ValueBasedDataActual == null ? null : objTrap.ValueBasedDataActual.SelectMany(v => v));
            }
            return objBatch;
        }

        /// <summary>
        /// One trap, entered by the user or taken from an unknown trap, in its chosen category.
        /// </summary>
        public static SqlBatch AddTrap(MibData objTrap)
        {
            SqlBatch objBatch = new SqlBatch("@EventCategoryId", "@EventSourceId");
            objBatch.Add("SET @EventCategoryId = {0};", objTrap.EventCategoryId);
            AddEventSource(objBatch, objTrap, null);
            return objBatch;
        }

        private static void AddEventSource(SqlBatch objBatch, MibData objTrap, IEnumerable<ValueBasedSeverity> objValues)
        {
            int intGenericTrapID;
            objBatch.Add(@"INSERT INTO dbo.EventSource (EventCategoryId, EventSourceName, EventSourceDescription, Severity, FormatString, SNMPEnterpriseOID, SNMPGenericTrapID, SNMPSpecificTrapID, UserDefinedEvent)
    VALUES (@EventCategoryId, {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7});",
                objTrap.Name, FromParser(objTrap.Description), int.Parse(objTrap.Severity), FromParser(objTrap.FormatString), objTrap.EnterpriseOID,
                int.TryParse(objTrap.GenericTrapID, out intGenericTrapID) ? (object)intGenericTrapID : null, objTrap.SpecificTrapID, UserDefinedEvent);
            objBatch.Add("SET @EventSourceId = SCOPE_IDENTITY();");
            foreach (ValueBasedSeverity objValue in objValues ?? Enumerable.Empty<ValueBasedSeverity>())
            {
                objBatch.Add("INSERT INTO dbo.SNMPEventVarBindMapping (EventSourceId, VarBindOID, VarBindValue, MappedText, IsBuiltIn) VALUES (@EventSourceId, {0}, {1}, {2}, 0);",
                    objValue.Var, objValue.IDMIB, objValue.NameMIB);
            }
            AddValueBasedSeverities(objBatch, "@EventSourceId", objTrap.Severity, objValues);
        }

        /// <summary>
        /// A trap whose severity is By Varbind Value gets a severity per variable value.
        /// </summary>
        private static void AddValueBasedSeverities(SqlBatch objBatch, string strEventSourceId, string strSeverity, IEnumerable<ValueBasedSeverity> objValues)
        {
            if (strSeverity != ByVarbindValue || objValues == null)
            {
                return;
            }
            foreach (ValueBasedSeverity objValue in objValues)
            {
                objBatch.Add("INSERT INTO dbo.SNMPEventSeverityConfiguration (EventSourceId, VarBindOID, VarBindValue, Severity, IsBuiltIn) VALUES (" + strEventSourceId + ", {0}, {1}, {2}, 0);",
                    objValue.Var, objValue.IDMIB, int.Parse(objValue.IDMapped));
            }
        }

        /// <summary>
        /// Saves a trap's severity, category, format string and value-based severities. A built-in
        /// trap becomes an edited one (UserDefinedEvent 4), which Revert Trap can restore.
        /// </summary>
        public static SqlBatch EditTrap(MibData objTrap)
        {
            SqlBatch objBatch = new SqlBatch();
            int intEventSourceId = int.Parse(objTrap.EventPackageID);
            objBatch.Add(@"UPDATE dbo.EventSource SET Severity = {1}, EventCategoryId = {2}, FormatString = {3},
    UserDefinedEvent = CASE WHEN UserDefinedEvent = {4} THEN {4} ELSE {5} END WHERE EventSourceId = {0};",
                intEventSourceId, int.Parse(objTrap.Severity), objTrap.EventCategoryId, objTrap.FormatString, UserDefinedEvent, EditedBuiltInEvent);
            objBatch.Add("DELETE FROM dbo.SNMPEventSeverityConfiguration WHERE EventSourceId = {0};", intEventSourceId);
            AddValueBasedSeverities(objBatch, intEventSourceId.ToString(System.Globalization.CultureInfo.InvariantCulture), objTrap.Severity, objTrap.ValueBasedSeverityList);
            return objBatch;
        }

        /// <summary>
        /// Removes an imported MIB: the traps it added to the category, their mappings and
        /// severities, and the category once it is empty and not built in.
        /// </summary>
        public static SqlBatch UnimportMIB(int intEventCategoryId)
        {
            SqlBatch objBatch = new SqlBatch();
            objBatch.Add("DELETE FROM dbo.SNMPEventSeverityConfiguration WHERE EventSourceId IN (SELECT EventSourceId FROM dbo.EventSource WHERE EventCategoryId = {0} AND UserDefinedEvent = {1});", intEventCategoryId, UserDefinedEvent);
            objBatch.Add("DELETE FROM dbo.SNMPEventVarBindMapping WHERE EventSourceId IN (SELECT EventSourceId FROM dbo.EventSource WHERE EventCategoryId = {0} AND UserDefinedEvent = {1});", intEventCategoryId, UserDefinedEvent);
            objBatch.Add("DELETE FROM dbo.EventSource WHERE EventCategoryId = {0} AND UserDefinedEvent = {1};", intEventCategoryId, UserDefinedEvent);
            objBatch.Add("DELETE FROM dbo.EventCategory WHERE EventCategoryId = {0} AND IsBuiltIn = 0 AND NOT EXISTS (SELECT 1 FROM dbo.EventSource WHERE EventCategoryId = {0});", intEventCategoryId);
            return objBatch;
        }

        /// <summary>
        /// Every trap of the management database, as Edit Trap lists them.
        /// </summary>
        public static List<MibData> GetTraps()
        {
            using (DeviceDataContext objContext = new DeviceDataContext(ConnectionPool.Checkout()))
            {
                return objContext.ExecuteQuery<MibData>(TrapsQuery).ToList();
            }
        }

        /// <summary>
        /// The mapped values of a trap's variables with the severity each has.
        /// </summary>
        public static List<ValueBasedSeverity> GetValueBasedSeverities(int intEventSourceId)
        {
            using (DeviceDataContext objContext = new DeviceDataContext(ConnectionPool.Checkout()))
            {
                return objContext.ExecuteQuery<ValueBasedSeverity>(ValueBasedSeveritiesQuery, intEventSourceId).ToList();
            }
        }
    }
}
