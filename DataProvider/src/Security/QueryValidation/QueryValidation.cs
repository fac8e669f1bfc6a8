/*
 * Loads device-search metadata from an XML file and uses it to check device query text typed by
 * users. DeviceSearchManager parses the file once, on first use of its Instance, and builds
 * Column, Enum, Operator and Connector objects from it. The Column, Operator and Connector
 * constructors also register each new object in a static dictionary, and the key lookups read
 * those dictionaries. CustomDeviceQueryValidator splits a query at AND and OR connectors that sit
 * outside quotes. It checks each criterion against the registered columns and their enum values,
 * and accepts only an = or LIKE comparison on one quoted value.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Resources;
using Torritix.ManagementEssentials.Logging;

namespace DataProvider.Security.QueryValidation
{
    /// <summary>
    /// Keeps its items in ascending CompareTo order and holds at most one item of each value that
    /// compares equal.
    /// </summary>
    public class SortedObservableCollection<T> : ObservableCollection<T> 
        where T : IComparable
    {
        public SortedObservableCollection()
            : base()
        {}

        /// <summary>
        /// The base class takes these items as given, without passing them through InsertItem, so
        /// they are neither sorted nor checked for duplicates.
        /// </summary>
        public SortedObservableCollection(IEnumerable<T> data)
            :base(data)
        {}

        /// <summary>
        /// Ignores the requested index and walks the list to find the first item greater than the
        /// new one, then inserts before it. ObservableCollection.Add calls InsertItem with Count,
        /// so Add also places items in sorted order. Example with 1, 3, 5: inserting 4 passes 1 and
        /// 3, meets 5 and goes in at index 2. Inserting 3 meets an equal item and is dropped
        /// without any error.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            for (int tmpInd = 0; tmpInd < Count; tmpInd++)
            {
                // Math.Sign reduces any CompareTo result to -1, 0 or 1, so these three cases cover
                // every outcome.
                switch (Math.Sign(this[tmpInd].CompareTo(item)))
                {   
                    case (-1):                        
                        break;
                    // An item equal to one already held is dropped, so Add leaves Count unchanged.
                    case (0):                        
                        return;                        
                    case (1):                    
                        base.InsertItem(tmpInd, item);  // index = tmpInd
                        return;
                }
            }

            // Reached when every held item is smaller than the new one, or when the collection is
            // empty.
            base.InsertItem(Count, item);           
        }
    }
    
    #region Column class
    /// <summary>
    /// One searchable column of a metadata table. It is ordered by display name and, for enum
    /// columns, carries the allowed values.
    /// </summary>
    public class Column : IComparable
    {
        private static LocalizedStrings locale = new LocalizedStrings();
        /// <summary>
        /// Maps "Table.Column" to the instance; every constructed Column adds itself here, and
        /// GetColumn reads it.
        /// </summary>
        private static Dictionary<string, Column> S_columnRepository = new Dictionary<string, Column>();

        private string _columnName;
        private string _tableName;
        private string _displayName;
        private ColumnEnum _enum;
        private ColumnType _columnType;
        /// <summary>
        /// Holds the allowed values, sorted by Key; two values with the same Key keep only the
        /// first.
        /// </summary>
        private SortedObservableCollection<Enum> _enums = new SortedObservableCollection<Enum>();

        /// <summary>
        /// Dictionary.Add throws ArgumentException when a Column was already built for the same
        /// table and column name. During loading, DeviceSearchManager.init catches that exception
        /// and stops parsing.
        /// </summary>
        public Column(string columnName, string tableName,
            string columnType, ColumnEnum cenum)
        {
            _columnName = columnName;
            _tableName = tableName;            
            _enum = cenum;
            // May be null when the resources hold no entry for the name; the DisplayName getter
            // then falls back to the column name.
            _displayName = locale.GetString(_columnName);

            // The match is exact and case-sensitive: "Enum" or "String" would give
            // ColumnType.Unknown.
            switch (columnType)
            {
                case ("enum"):
                    _columnType = ColumnType.Enum;
                    break;
                case ("string"):
                    _columnType = ColumnType.String;
                    break;
                default:
                    _columnType = ColumnType.Unknown;
                    break;              
            }

              S_columnRepository.Add(_tableName + "." + _columnName, this);
        }

        /// <summary>
        /// Returns null for an unknown key. Keys compare case-sensitively, so "Device.name" does
        /// not find "Device.Name".
        /// </summary>
        public static Column GetColumn(string key)
        {
              Column column;
              S_columnRepository.TryGetValue(key, out column);
            return column;
        }

        public ColumnEnum ColumnNameEnum
        {
            get 
            {
                return _enum;
            }
        }

        public string ColumnName
        {
            get
            {
                return _columnName;
            }
            set 
            {
            }
        }

        public ColumnType ColumnType
        {
            get
            {
                return _columnType;
            }
        }

        public string TableName
        {
            get
            {
                return _tableName;
            }            
            set 
            { 
            
            }
        }

        public string DisplayName
        {
            get
            {
                if (_displayName == null)
                    return _columnName;
                return _displayName;
            }          
            set 
            { 
            
            }
        }

        public override string ToString()
        {
            return ColumnName;
        }

        public SortedObservableCollection<Enum> Enums
        {
            get
            {
                return _enums;
            }
        }

        /// <summary>
        /// Linear, case-sensitive search by Value that returns the first match, or null when no
        /// allowed value matches.
        /// </summary>
        public Enum getEnumForValue(string value)
        {
            foreach (Enum cenum in _enums)
            {
                if (cenum.Value.Equals(value))
                {
                    return cenum;
                }
            }
            return null;
        }

        #region IComparable Members

        /// <summary>
        /// Sorting by display name means that, of two columns with the same display name, _columns
        /// in DeviceSearchManager keeps only the first. Both columns stay in the repository.
        /// </summary>
        public int CompareTo(object target)
        {
            Column other = target as Column;
            return this.DisplayName.CompareTo(other.DisplayName);
        }
        #endregion
    }

    #endregion Column class

    #region Operator class

    /// <summary>
    /// One comparison operator read from the metadata. Its Value string holds the SQL operator,
    /// prefix, suffix and opcode, separated by commas.
    /// </summary>
    public class Operator : IComparable
    {
        /// <summary>
        /// Keyed by Name; every instance built by the five-argument constructor registers here,
        /// whether or not it is in use.
        /// </summary>
        private static Dictionary<string, Operator> S_operators =
            new Dictionary<string, Operator>();

        public Operator()
        {
        }

        /// <summary>
        /// Throws when Value has fewer than four comma-separated parts or a non-numeric fourth
        /// part, or when Name is already registered. The parse in localInit runs before
        /// registration, so a malformed operator is never registered.
        /// </summary>
        public Operator(string name, string value,
            string operatorType, string use, OperatorEnum cenum)
        {
            _name = name;
            _value = value;
            _displayName = locale.GetString(name);
            _operatorType = operatorType;
            _use = use;
            _enum = cenum;
            
            localInit();

            S_operators.Add(_name, this);
        }

        /// <summary>
        /// Derives every parsed field from the raw strings. clone depends on this to rebuild its
        /// own copies after it copies the raw fields.
        /// </summary>
        protected void localInit()
        {
            processValue();
            processUse();
            processOperatorType();
        }

        /// <summary>
        /// The copy is built through the parameterless constructor, so it is not registered in
        /// S_operators. It gets its own _supportedOpTypes list, which localInit refills, and its
        /// own InUse value.
        /// </summary>
        public Operator clone()
        {
            Operator cloneOp = new Operator();
            cloneOp._name = _name;
            cloneOp._value = _value;
            cloneOp._displayName = _displayName;
            cloneOp._operatorType = _operatorType;
            cloneOp._use = _use;
            cloneOp._enum = _enum;
            cloneOp.localInit();
            return cloneOp;
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a name that was never registered.
        /// </summary>
        public static Operator GetOperator(string name)
        {
            return S_operators[name];
        }

        /// <summary>
        /// Example: the Value "x,y,z,7" gives SqlOperator x, Prefix y, Suffix z and OpCode 7. Empty
        /// parts are allowed, so "=,,,1" leaves Prefix and Suffix empty. Any parts after the fourth
        /// are ignored.
        /// </summary>
        private void processValue()
        {
            string[] values = _value.Split(',');
            _sqlOperator = values[0];
            _prefix = values[1];
            _suffix = values[2];
            _opcode = int.Parse(values[3]);
        }

        /// <summary>
        /// Only "false", in any case and with surrounding spaces, turns the operator off. Any other
        /// text, including an empty string, leaves it in use.
        /// </summary>
        private void processUse()
        {
            if (_use.ToLower().Trim().Equals("false"))
            {
                InUse = false;
                return;
            }

            InUse = true;
        }

        /// <summary>
        /// Tokens are trimmed and matched case-sensitively, and unknown tokens are skipped. A token
        /// that is repeated is added twice.
        /// </summary>
        private void processOperatorType()
        {
            string[] opTypes = _operatorType.Split(',');
            foreach (string ot in opTypes)
            {
                switch (ot.Trim())
                {
                    case ("string"):
                        _supportedOpTypes.Add(OperatorType.OpString);
                        break;
                    case ("int"):
                        _supportedOpTypes.Add(OperatorType.OpInt);
                        break;
                    case ("enumString"):
                        _supportedOpTypes.Add(OperatorType.OpEnumString);
                        break;
                    case ("enumInt"):
                        _supportedOpTypes.Add(OperatorType.OpEnumInt);
                        break;
                    default:
                        break;
                }
            }
        }

        public OperatorEnum SqlOperatorEnum
        {
            get
            {
                return _enum;
            }
        }

        public Collection<OperatorType> OperatorTypes
        {
            get
            {
                return _supportedOpTypes;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string DisplayName
        {
            get
            {
                if (_displayName == null)
                    return _name;
                return _displayName;
            }          
        }

        public string Value
        {
            get
            {
                return _value;
            }
        }

        public int OpCode
        {
            get
            {
                return _opcode;
            }
        }

        public string SqlOperator
        {
            get
            {
                return _sqlOperator;
            }
        }

        public string Prefix
        {
            get
            {
                return _prefix;
            }
        }

        public string Suffix
        {
            get
            {
                return _suffix;
            }
        }

        /// <summary>
        /// Set by processUse; parseOperator reads it to decide whether the operator goes into any
        /// list.
        /// </summary>
        public bool InUse { get; set; }

        public override string ToString()
        {
            return SqlOperator;
        }
        #region IComparable Members

        /// <summary>
        /// Orders by display name. Two operators with the same display name count as equal, so a
        /// sorted list keeps only one of them.
        /// </summary>
        public int CompareTo(object target)
        {
            Operator other = target as Operator;
            return this.DisplayName.CompareTo(other.DisplayName);
        }
        #endregion

        /// <summary>
        /// Raw strings copied from the metadata attributes.
        /// </summary>
        private string _name;
        private string _value;
        private string _displayName;
        private string _operatorType;
        private string _use;
        private OperatorEnum _enum;

        /// <summary>
        /// Filled by processValue from _value.
        /// </summary>
        private string _sqlOperator;
        private string _prefix;
        private string _suffix;
        private int _opcode;
        private Collection<OperatorType> _supportedOpTypes = new Collection<OperatorType>();

        private static LocalizedStrings locale = new LocalizedStrings();
    }

    #endregion Operator class

    #region Connector class

    /// <summary>
    /// One logical connector between criteria. It carries a display name and a numeric opcode.
    /// </summary>
    public class Connector : IComparable
    {
        private static LocalizedStrings locale = new LocalizedStrings();
        /// <summary>
        /// Keyed by Value, not by Name, and GetConnector expects that same Value.
        /// </summary>
        private static Dictionary<string, Connector> S_connectors =
            new Dictionary<string, Connector>();

        private string _name;
        private string _value;
        private int _opCode;
        private string _displayName;
        private LogicalOperatorEnum _enum;

        /// <summary>
        /// Leaves Value null and does not register the instance.
        /// </summary>
        public Connector()
        {
            _name = string.Empty;
            _displayName = string.Empty;
        }

        /// <summary>
        /// The opcode is trimmed and then parsed, so " 2 " gives 2. A non-numeric opcode, or a
        /// Value that is already registered, throws.
        /// </summary>
        public Connector(string name, string value, string opcode,
            LogicalOperatorEnum cenum)
        {
            _name = name;
            _value = value;
            _enum = cenum;
            _opCode = int.Parse(opcode.Trim());
            _displayName = locale.GetString(name);
            // Connectors fall back to their value when the resources hold no display name, unlike
            // Column and Operator, which fall back on every read of DisplayName.
            if (_displayName == null)
            {
                _displayName = _value;
            }
            S_connectors.Add(value, this);
        }

        public LogicalOperatorEnum ConnectorEnum
        {
            get
            {
                return _enum;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }
        }

        public int OpCode
        {
            get
            {
                return _opCode;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unregistered value.
        /// </summary>
        public static Connector GetConnector(string key)
        {
            return S_connectors[key];
        }
        public override string ToString()
        {
            return DisplayName;
        }
        #region IComparable Members

        public int CompareTo(object target)
        {
            Connector other = target as Connector;
            return this.DisplayName.CompareTo(other.DisplayName);
        }
        #endregion
    }
    #endregion Connector class

    #region Enum class

    /// <summary>
    /// One allowed value of an enum column, with an optional custom query text that stands for a
    /// whole criterion.
    /// </summary>
    public class Enum : IComparable
    {
        private static LocalizedStrings locale = new LocalizedStrings();        

        private string _key;
        private string _value;
        private string _displayName;
        private bool _use = true;

        /// <summary>
        /// Only the exact, case-sensitive text "false" disables the value. "False" keeps it in use,
        /// unlike Operator, which ignores case here.
        /// </summary>
        public Enum(string key, string value,
            string use)
        {
            _key = key;
            _value = value;
            if (use.Equals("false"))
            {
                _use = false;
            }
            // The display name stays null when the resources hold no entry, and ToString then
            // returns null.
            _displayName = locale.GetString(key);
        }
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
        }
        public string Key
        {
            get
            {
                return _key;
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }
        }

        public CustomQueryData CustomQuery
        {
            get;
            set;
        }

        public bool HasCustomQuery
        {
            get { return CustomQuery != null; }
        }

        public bool Use
        {
            get
            {
                return _use;
            }
        }

        public override string ToString()
        {
            return _displayName;
        }
        #region IComparable Members

        /// <summary>
        /// Orders and deduplicates by Key, not by display name or Value.
        /// </summary>
        public int CompareTo(object target)
        {
            Enum other = target as Enum;
            return this.Key.CompareTo(other.Key);
        }
        #endregion
    }

    #endregion Enum class

    #region DeviceSearchManager class

    #region CustomQueryData

    public static class CustomQueryDataExtensions
    {
        /// <summary>
        /// Case-insensitive prefix test that treats a null CustomQueryData as not matching.
        /// </summary>
        public static bool StartsWith(this CustomQueryData d, string query)
        {
            return d == null ? false : d.QueryString.StartsWith(query, System.StringComparison.InvariantCultureIgnoreCase);
        }
    }

    /// <summary>
    /// Ties a custom query text to the column and enum value it was declared on.
    /// </summary>
    public class CustomQueryData
    {
        private string _customQuery;
        private Column _column;
        private Enum _searchEnum;

        public CustomQueryData(string customQuery, Column column, Enum searchEnum)
        {
            _customQuery = customQuery;
            _column = column;
            _searchEnum = searchEnum;
        }

        public string QueryString { get { return _customQuery; } }

        public Column Column { get { return _column; } }

        public Enum SearchEnum { get { return _searchEnum; } }

        public override string ToString()
        {
            return QueryString;
        }
    }
    #endregion

    /// <summary>
    /// Process-wide holder of the parsed metadata. Columns and the four operator lists are sorted
    /// by display name, and the connectors are sorted as well.
    /// </summary>
    public class DeviceSearchManager
    {
        /// <summary>
        /// A relative path. It is read only by the first Instance access, so XMLFile must be set
        /// before that access.
        /// </summary>
        private static string _xmlFile = "QueryValidation/DeviceSearchMetaData.xml";

        private static DeviceSearchManager _manager;
        private bool _hasErrors;

        private SortedObservableCollection<Column> _columns = new SortedObservableCollection<Column>();
        private SortedObservableCollection<Operator> _operatorsEnumString = new SortedObservableCollection<Operator>();
        private SortedObservableCollection<Operator> _operatorsEnumInt = new SortedObservableCollection<Operator>();
        private SortedObservableCollection<Operator> _operatorsString = new SortedObservableCollection<Operator>();
        private SortedObservableCollection<Operator> _operatorsInt = new SortedObservableCollection<Operator>();
        private SortedObservableCollection<Connector> _connectors = new SortedObservableCollection<Connector>();
        /// <summary>
        /// Enum values that are in use and carry a CustomQuery attribute, kept in file order.
        /// GetIndexForCustomQuery tests them in this order.
        /// </summary>
        private ObservableCollection<Enum> _enumsWithCustomQueries = new ObservableCollection<Enum>();

        /// <summary>
        /// The column named exactly "DeviceType", or null when the metadata has none.
        /// </summary>
        private Column _deviceTypes;

        private DeviceSearchManager()
        { 
            init();
        }

        /// <summary>
        /// Parses tables, then operators, then connectors. An exception at any point stops the
        /// parse, so later sections are not loaded, though items already parsed stay in place.
        /// </summary>
        private void init()
        {
            try
            {
                XDocument convertMetaData = XDocument.Load(_xmlFile);
                foreach (XElement table in convertMetaData.Element("DeviceSearchMetaData").Element("Tables").Elements("Table"))
                {
                    parseColumn(table);
                }
                foreach (XElement table in convertMetaData.Element("DeviceSearchMetaData").Element("Operators").Elements("Operator"))
                {
                    parseOperator(table);
                }
                foreach (XElement table in convertMetaData.Element("DeviceSearchMetaData").Element("Connectors").Elements("Connector"))
                {
                    parseConnector(table);
                }

            }
            catch (Exception ex)
            {
                Log.WriteError("DeviceSearchManager.init()", ex);
                // Failures are logged and then recorded here rather than thrown, so callers must
                // check HasErrors.
                _hasErrors = true;
            }

        }
        /// <summary>
        /// Changing this after the singleton is built has no effect, because init runs only once.
        /// </summary>
        public static string XMLFile
        {
            get
            {
                return _xmlFile;
            }
            set
            {
                _xmlFile = value;
            }
        }
        public bool HasErrors
        {
            get
            {
                return _hasErrors;
            }
        }

        public Column DeviceTypes
        {
            get 
            {
                return _deviceTypes;
            }
        }

        /// <summary>
        /// Returns the length of the first custom query text that prefixes sqlString, ignoring
        /// case, which is the index just past that prefix; otherwise it returns -1. The first match
        /// in file order wins, not the longest. Example: a custom query of 12 characters that
        /// starts sqlString returns 12 and outputs its Enum. With no match, the output is null.
        /// </summary>
        public int GetIndexForCustomQuery(string sqlString, out Enum enumInstance)
        {
            int index = -1;
            foreach (var e in _enumsWithCustomQueries)
            {
                if (sqlString.StartsWith(e.CustomQuery.QueryString, StringComparison.InvariantCultureIgnoreCase))
                {
                    enumInstance = e;
                    index = e.CustomQuery.QueryString.Length;
                    return index;
                }
            }
            enumInstance = null;
            return index;
        }

        /// <summary>
        /// Same search as the overload above, without returning the matching Enum.
        /// </summary>
        public int GetIndexForCustomQuery(string sqlString)
        {
            int index = -1;
            foreach (var e in _enumsWithCustomQueries)
            {
                if (sqlString.StartsWith(e.CustomQuery.QueryString, StringComparison.InvariantCultureIgnoreCase))
                {
                    index = e.CustomQuery.QueryString.Length;
                    return index;
                }
            }
            return index;
        }

        /// <summary>
        /// Requires the Name attribute on each table and the Name, Type and Enum attributes on each
        /// column, and Key, Value and Use on each enum. A missing attribute makes First throw, and
        /// init catches that.
        /// </summary>
        private void parseColumn(XElement tableElement)
        {
            var tableName = tableElement.Attributes("Name").First().Value;
            foreach (XElement column in tableElement.Elements("Column"))
            {
                var columnName = column.Attributes("Name").First().Value;
                var columnType = column.Attributes("Type").First().Value;
                var tmpEnm = int.Parse(column.Attributes("Enum").First().Value);
                // Qualified as System.Enum because the Enum class in this namespace hides it.
                // ToObject does not check that the number is a defined member.
                var tmpColEnm = (ColumnEnum)System.Enum.ToObject(typeof(ColumnEnum), tmpEnm);
                var tmpColumn = new Column(columnName, tableName, columnType, tmpColEnm);

                if (columnType.Equals("enum"))
                {
                    foreach (XElement enm in column.Elements("Enum"))
                    {
                        var enumAttr = enm.Attributes("CustomQuery");
                        var tmpEnumEnm = new Enum(enm.Attributes("Key").First().Value,
                            enm.Attributes("Value").First().Value,
                            enm.Attributes("Use").First().Value);                        
                        // Values marked as not in use are dropped entirely and never take part in
                        // custom-query matching.
                        if (tmpEnumEnm.Use) // Add only enums that we are really using.
                        {
                            if (enumAttr.Count() > 0)
                            {
                                string customQuery = enumAttr.First().Value;
                                tmpEnumEnm.CustomQuery = new CustomQueryData(customQuery, tmpColumn, tmpEnumEnm);
                                _enumsWithCustomQueries.Add(tmpEnumEnm);
                            }
                            tmpColumn.Enums.Add(tmpEnumEnm);
                        }                        
                    }
                }

                // The column is added even when it is not an enum, but it is dropped if another
                // column has the same display name.
                _columns.Add( tmpColumn);

                if (columnName.Equals("DeviceType"))
                {
                    _deviceTypes = tmpColumn;
                }
            }
        }

        /// <summary>
        /// Every operator is constructed, and so registered for GetOperator, but only operators in
        /// use are added to the lists.
        /// </summary>
        private void parseOperator(XElement operatorElement)
        {
            string name = operatorElement.Attributes("Name").First().Value;
            string value = operatorElement.Attributes("Value").First().Value;
            string oppType = operatorElement.Attributes("OperatorType").First().Value;
            string use = operatorElement.Attributes("Use").First().Value;
            int tmpEnm = int.Parse(operatorElement.Attributes("Enum").First().Value);
            OperatorEnum opEnm = (OperatorEnum)System.Enum.ToObject(typeof(OperatorEnum), tmpEnm);

            var op = new Operator(name, value, oppType, use, opEnm);

            if (op.InUse)
            {
                addOperator(op);                
            }
        }

        /// <summary>
        /// Each supported type gets its own clone, so an operator listed as both "string" and "int"
        /// becomes two separate instances in two lists. A type repeated in the metadata adds a
        /// second clone, which the sorted list then drops as equal.
        /// </summary>
        private void addOperator(Operator op)
        {
            foreach (OperatorType otype in op.OperatorTypes)
            {
                OperatorType tmpOp = otype;
                switch (tmpOp)
                {
                    case (OperatorType.OpEnumInt):
                        _operatorsEnumInt.Add(op.clone());
                        break;
                    case (OperatorType.OpEnumString):
                        _operatorsEnumString.Add(op.clone());
                        break;
                    case (OperatorType.OpInt):
                        _operatorsInt.Add(op.clone());
                        break;
                    case (OperatorType.OpString):
                        _operatorsString.Add(op.clone());
                        break;
                }
            }
        }

        /// <summary>
        /// Requires the Name, Value, OpCode and Enum attributes. The connector is registered by its
        /// constructor and then added to the sorted list.
        /// </summary>
        private void parseConnector(XElement connectorElement)
        {
            string name = connectorElement.Attributes("Name").First().Value;
            string value = connectorElement.Attributes("Value").First().Value;
            string opcode = connectorElement.Attributes("OpCode").First().Value;
            int tmpEnm = int.Parse(connectorElement.Attributes("Enum").First().Value);
            LogicalOperatorEnum opEnm = (LogicalOperatorEnum)System.Enum.ToObject(
                typeof(LogicalOperatorEnum), tmpEnm);

            var conn = new Connector(name, value, opcode, opEnm);

            _connectors.Add(conn);
        }

        private static object LOCK = new object();

        /// <summary>
        /// Every access takes LOCK, so the first caller builds and loads the manager while any
        /// concurrent callers wait.
        /// </summary>
        public static DeviceSearchManager Instance 
        {
            get
            {
                lock (LOCK)
                {
                    if (_manager == null)
                    {
                        _manager = new DeviceSearchManager();
                    }

                    return _manager;
                }
            }
        }

        public ObservableCollection<Column> Columns
        {
            get
            {
                return _columns;
            }
        }
        /// <summary>
        /// Enum columns get the enumString operators. ColumnType.Unknown and any other type return
        /// null.
        /// </summary>
        public ObservableCollection<Operator> getOperatorsForColumnType(ColumnType ctype)
        {
            switch (ctype)
            {
                case (ColumnType.String):
                    return OperatorsString;
                case (ColumnType.Enum):
                    return OperatorsEnumString;
                default:
                    return null;
            }
        }

        public ObservableCollection<Operator> OperatorsEnumString
        {
            get
            {
                return _operatorsEnumString;
            }
        }

        public ObservableCollection<Operator> OperatorsEnumInt
        {
            get
            {
                return _operatorsEnumInt;
            }
        }

        public ObservableCollection<Operator> OperatorsString
        {
            get
            {
                return _operatorsString;
            }
        }

        public ObservableCollection<Operator> OperatorsInt
        {
            get
            {
                return _operatorsInt;
            }
        }

        public ObservableCollection<Connector> Connectors
        {
            get 
            {
                return _connectors;
            }
        }
    }

    #endregion DeviceSearchManager class

    #region CustomQueryParser

    /// <summary>
    /// Process-wide checker that decides whether a device query string is made only of accepted
    /// criteria.
    /// </summary>
    public class CustomDeviceQueryValidator
    {
        private static CustomDeviceQueryValidator _instance;
        private string _queryString;
        /// <summary>
        /// The patterns are held in lower case and compared with lowered query text, so the match
        /// ignores case. Their lengths are then used to cut the original text.
        /// </summary>
        private string _deviceIdInWithTablePattern = "Device.DeviceId In".ToLower();
        private string _deviceIdInPattern = "DeviceId In".ToLower();
        private static object InstanceLOCK = new object();
        private CustomDeviceQueryValidator()
        { 
        
        }

        public static CustomDeviceQueryValidator Instance
        {
            get
            {
                lock(InstanceLOCK)
                {
                    if (_instance == null)
                    {
                        _instance = new CustomDeviceQueryValidator();
                    }
                    return _instance;
                }
            }
        }

        public bool ValidateQuery(string query)
        {
            // The one instance is shared, so a query is validated to its end before the next one
            // takes _queryString.
            lock (InstanceLOCK)
            {
                _queryString = query;
                return parseQueryString();
            }
        }

        /// <summary>
        /// Accepts a plain list of device ids. Example: "DeviceId In (1, 2,3)" leaves " (1, 2,3)",
        /// which splits into " (1", " 2" and "3)"; the brackets are stripped and 1, 2 and 3 all
        /// parse as long, so the result is true. Any piece that is not a number, such as "2) and
        /// x", or an empty list such as "()", makes the result false.
        /// </summary>
        private bool IsSimpleQuery(string query)
        {
            string pattern = null;

            if (query.ToLower().StartsWith(_deviceIdInWithTablePattern))
            {
                pattern = _deviceIdInWithTablePattern;
            }

            if (query.ToLower().StartsWith(_deviceIdInPattern))
            {
                pattern = _deviceIdInPattern;
            }

            if (string.IsNullOrEmpty(pattern))
                return false;

            string criteria = query.ToLower().Substring(pattern.Length);
            var numbers = criteria.Split(',');

            foreach (var number in numbers)
            {
                string idText;
                if (number.Trim().StartsWith("("))
                    idText = number.Trim().Substring(1).Trim();
                else
                    idText = number.Trim();
                if (idText.EndsWith(")"))
                    idText = idText.Substring(0, idText.Length - 1);
                long deviceId;
                if (!long.TryParse(idText, out deviceId))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Splits the query into criteria at the earliest AND or OR and checks each one in turn,
        /// stopping at the first criterion that fails. Example: "A = '1' AND B LIKE '%x'" finds "
        /// AND " at 7 and so splits at 8. It checks "A = '1' ", then continues with " B LIKE '%x'",
        /// which has no connector and is checked as the last criterion.
        /// </summary>
        private bool parseQueryString()
        {
            string tmpQuery = _queryString == null ? "" : _queryString;
            string query = null;

            // DeviceIds query by pass
            if (IsSimpleQuery(tmpQuery))
                return true;
            
            int index = -1;
            int opIndex = 0;
            int indexAND = 0;
            int indexOR = 0;
            int len = 0;
            string opString = null;

            // opIndex starts at 0 so the loop runs at least once; the only ways out are the break
            // or a failed criterion.
            while (opIndex >= 0)
            {
                // When the remaining text starts with a custom query, the search for connectors
                // begins past it, so an AND or OR inside the custom query text is not taken as a
                // split point.
                index = DeviceSearchManager.Instance.GetIndexForCustomQuery(tmpQuery.Trim());
                if (index >= 0)
                {
                    indexAND = IndexOfConnector(tmpQuery.Substring(index), "AND");
                    indexOR = IndexOfConnector(tmpQuery.Substring(index), "OR");
                    opString = computeLogicalOperator(indexAND, indexOR, out opIndex);
                    if (opIndex != -1)
                    {
                        opIndex += index;
                    }
                }
                else
                {
                    indexAND = IndexOfConnector(tmpQuery, "AND");
                    indexOR = IndexOfConnector(tmpQuery, "OR");
                    opString = computeLogicalOperator(indexAND, indexOR, out opIndex);
                }
                if (opIndex > -1)
                {
                    // The removed part starts at the connector word itself; the space that follows
                    // it stays on the rest and is trimmed later.
                    len = opString.Length;

                    query = tmpQuery.Substring(0, opIndex);
                    tmpQuery = tmpQuery.Substring(opIndex + len);
                    if (!parseQueryCriterion(query))
                    {
                        return false;
                    }
                }
                else // no AND - OR found
                {
                    // The last criterion, or the whole query when it has no connector.
                    if (!parseQueryCriterion(tmpQuery))
                    {
                        return false;
                    }
                    break;
                }                
            }
            return true;
        }

        /// <summary>
        /// Returns true for an empty criterion, a criterion that is exactly one custom query, a
        /// DeviceId In subquery on a registered column, or a column comparison that
        /// parseWhereClause accepts. Any exception returns false.
        /// </summary>
        private bool parseQueryCriterion(string query)
        {
            try
            {
                query = query.Trim();
                bool retVal = false;

                // An empty piece passes, such as the text after a trailing connector.
                if (query == null || query.Length == 0)
                    return true;

                string criterionSubString = null;

                Enum customEnum = null;
                int customIndex = DeviceSearchManager.Instance.GetIndexForCustomQuery(query, out customEnum);
                // The criterion must be nothing more than the custom query; any text after the
                // prefix falls through to the other checks.
                if (customIndex > 0 && customEnum != null
                    && query.Substring(customIndex).Trim().Length == 0)
                    return true;

                // catch all query
                // these are the formats that we accept.
                // 1. Device.DeviceId In ( x,y,..)
                // 2. DeviceId In (x,y,..)
                if (query.ToLower().StartsWith(_deviceIdInWithTablePattern))
                {
                    criterionSubString = query.Substring(_deviceIdInWithTablePattern.Length);
                }

                if (query.ToLower().StartsWith(_deviceIdInPattern))
                {
                    criterionSubString = query.Substring(_deviceIdInPattern.Length);
                }

                // Example: "DeviceId In (SELECT DeviceId FROM T WHERE C LIKE '%x%')" gives the
                // words "(SELECT", "DeviceId", "FROM", "T", "WHERE", "C", "LIKE" and "'%x%')".
                // That makes the table T and the column C. The text after the column, once its
                // closing parenthesis is stripped, is " LIKE '%x%'".
                if (criterionSubString != null)
                {
                    string[] words = criterionSubString.Trim().Split(' ');
                    int offset = 0;
                    // When "(" stands alone as the first word, every later word moves one place,
                    // so offset shifts the positions read below. Repeated spaces produce empty
                    // words, which move the positions as well.
                    if (words[0].Trim().Length == 1 && words[0].Trim().Equals("("))
                    {
                        offset = 1;
                    }
                    string colName = words[5 + offset];
                    string tableName = words[3 + offset];
                    // The subquery reads: (SELECT DeviceId FROM table WHERE column operator 'value')
                    string select = string.Join(" ", words, 0, 5 + offset).Replace("( ", "(");
                    Column targetColumn = Column.GetColumn(tableName + "." + colName);
                    string where = string.Empty;
                    if (words != null)
                    {
                        for (int i = 6 + offset; i < words.Length; i++)
                        {
                            where = where + ' ' + words[i];
                        }
                        // The subquery's closing parenthesis follows its quoted value.
                        if (where.EndsWith(")"))
                            where = where.Substring(0, where.Length - 1);
                        // When this check fails, the criterion is not rejected here; it goes on to
                        // the general column check below.
                        if (targetColumn != null && parseWhereClause(where)
                            && select.Equals("(SELECT DeviceId FROM " + tableName + " WHERE", StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }


                string tableOfColumn = null;
                string criterion = null;
                // A dot inside the quoted value doesn't part a table from its column.
                var tableAndCriterion = query.Split(new[] { '.' }, 2);
                // Example: "Device.Name = 'a.b'" splits into Device and "Name = 'a.b'". For "Name
                // = 'a.b'", the first part "Name = 'a" holds a quote, so the table defaults to
                // Device.
                if (tableAndCriterion.Count() > 1 && !tableAndCriterion[0].Contains('\''))
                {
                    tableOfColumn = tableAndCriterion[0].Trim();
                    criterion = tableAndCriterion[1].Trim();
                }
                else
                {
                    tableOfColumn = "Device";
                    criterion = query;
                }          

                int operatorIndex = -1;
                string columnName = null;
                string whereClause = null;

                // Takes the first '=' if there is one, otherwise the first '>', otherwise the
                // first '<'.
                if ((operatorIndex = criterion.IndexOf('=')) == -1)
                {
                    if ((operatorIndex = criterion.IndexOf('>')) == -1)
                    {
                        if ((operatorIndex = criterion.IndexOf('<')) == -1)
                        {
                            if ((operatorIndex = criterion.IndexOf("<=")) == -1)
                            {
                                if ((operatorIndex = criterion.IndexOf(">=")) == -1)
                                {
                                    operatorIndex = -1;
                                }
                            }
                        }
                    }
                }

                // A position of 0 means there is no column name before the operator, and the
                // criterion goes on to the space-separated form below.
                if (operatorIndex > 0)
                {
                    columnName = criterion.Substring(0, operatorIndex).Trim();
                    Column column = Column.GetColumn(tableOfColumn + "." + columnName);
                    if (column == null)
                    {
                        return false;
                    }
                    // Example: "Status = 'On'" gives the value On, which must be the Value of one
                    // of the column's in-use enums. parseWhereClause then checks "= 'On'". A
                    // criterion with no quotes throws here, and the exception makes it fail.
                    if (column.ColumnType == ColumnType.Enum)
                    {
                       string enumString = criterion.Substring(operatorIndex);
                                      string[] quoteParts = enumString.Split('\'');
                                      string enumVal = quoteParts[1];

                        Enum cEnum = column.getEnumForValue(enumVal);

                        // The value must be one of the column's enums, quoted as parseWhereClause reads it.
                        return cEnum != null && parseWhereClause(enumString);
                    }

                    // parseWhereClause accepts only = and LIKE, so a criterion found through '>'
                    // or '<' fails there.
                    whereClause = criterion.Substring(operatorIndex).Trim();
                                    
                    return parseWhereClause(whereClause);
                }
                
                // Handles forms such as "Name LIKE '%a'", where the first space ends the column
                // name.
                operatorIndex = criterion.IndexOf(" ");
                if (operatorIndex > -1)
                {
                    columnName = criterion.Substring(0, operatorIndex);
                    Column column = Column.GetColumn(tableOfColumn + "." + columnName);
                    if (column == null)
                    {                        
                        return false;
                    }

                    whereClause = criterion.Substring(operatorIndex).Trim();
                    return parseWhereClause(whereClause);
                }

                // Reached when the criterion has neither an operator character nor a space.
                return retVal;
            }
            catch (Exception )
            {
                // This covers out-of-range word positions in a short subquery and a missing quoted
                // value, among other failures.
                return false;
            }
        }

        /// <summary>
        /// Needs exactly one operator and one quoted value, with nothing after the closing quote. A
        /// value that contains a quote therefore splits into more than three parts and fails.
        /// Examples: "= 'abc'" and "LIKE '%a'" pass, "LIKE 'abc'" fails because it has no wildcard,
        /// and "&gt; '1'" fails.
        /// </summary>
        private bool parseWhereClause(string whereClause)
        {
            string[] quoteParts = null;

            quoteParts = whereClause.Split('\'');
            // One operator, then one quoted value with nothing after its closing quote.
            string op = quoteParts[0].Trim();
            if (quoteParts.Length != 3 || quoteParts[2].Trim().Length != 0 || (op != "=" && !op.Equals("LIKE", StringComparison.OrdinalIgnoreCase)))
                return false;
            string value = quoteParts[1];
            bool retVal = false;
            // Together these three branches accept any value that starts or ends with %.
            if (value.StartsWith("%") && value.EndsWith("%"))
            {
                retVal = true;
            }
            else if (value.StartsWith("%") && (!value.EndsWith("%")))
            {
                retVal = true;
            }
            else if ((!value.StartsWith("%")) && value.EndsWith("%"))
            {
                retVal = true;
            }
            // A value with no wildcard at either end passes only with =.
            if (!retVal)
            {
                if (quoteParts[0].Trim().StartsWith("="))
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// The index of the connector as a word of its own outside quoted values, or -1.
        /// </summary>
        private static int IndexOfConnector(string query, string connector)
        {
            // The match is ordinal, so it is case-sensitive: " and " does not count. Each quote
            // flips the quoted state, so a doubled quote leaves that state as it was. The returned
            // index is one past the leading space, which means it points at the connector word.
            bool isQuoted = false;
            for (int i = 0; i < query.Length; i++)
            {
                if (query[i] == '\'')
                    isQuoted = !isQuoted;
                else if (!isQuoted && string.CompareOrdinal(query, i, " " + connector + " ", 0, connector.Length + 2) == 0)
                    return i + 1;
            }
            return -1;
        }

        /// <summary>
        /// Picks whichever connector comes first and outputs its index. IndexOfConnector never
        /// returns 0, so a value greater than 0 means "found". When neither is found, the method
        /// returns null and outputs -1.
        /// </summary>
        private string computeLogicalOperator(int indexAND, int indexOR, out int index)
        {
            if (indexAND > 0 && indexOR > 0)
            {
                index = indexAND < indexOR ? indexAND : indexOR;
                if (indexAND >= indexOR)
                {
                    return "OR";
                }
                return "AND";
            }
            else if (indexAND > 0 && indexOR < 0)
            {
                index = indexAND;
                return "AND";
            }
            else if (indexAND < 0 && indexOR > 0)
            {
                index = indexOR;
                return "OR";
            }

            index = -1;
            return null;
        }
    }
    #endregion CustomQueryParser

    #region LocalizedStrings
    public class LocalizedStrings
    {
        /// <summary>
        /// Shared by every LocalizedStrings instance and reads the DisplayNames resources embedded
        /// in this assembly.
        /// </summary>
        private static readonly ResourceManager _resources = new ResourceManager("DataProvider.Security.QueryValidation.DisplayNames", typeof(LocalizedStrings).Assembly);

        /// <summary>
        /// The display name for a metadata key, or null where it has none.
        /// </summary>
        public string GetString(string key)
        {
            return _resources.GetString(key);
        }
    }
    #endregion
}
