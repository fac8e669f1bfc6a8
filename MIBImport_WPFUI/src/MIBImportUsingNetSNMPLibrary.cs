/*
 * Wraps a native MIB parser DLL through P/Invoke and turns its XML output into MibData records for
 * traps and notification types. readMIBXMLWithLinq validates the file through
 * NativeInterface.ValidateMIBFile and reads the RESULT children of the returned XML. On success it
 * asks the native side for trap XML and maps each NotificationType and TrapType element to a
 * MibData with default severity "4" and per-enum ValueBasedSeverity lists. Error results become
 * exceptions whose text comes from resource format strings. VarNum and varVal are instance state
 * that GetNewVarValue advances while those queries run, so one instance should not parse two files
 * at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;

namespace MIBImport_WPFUI
{
    class MIBImportUsingNetSNMPLibrary
    {
        /// <summary>
        /// Stream released when Dispose runs with disposing true, and set to null in either case.
        /// </summary>
        private System.IO.Stream _resource;
        // Track whether Dispose has been called.
        private bool _disposed;
        /// <summary>
        /// Counter behind the "$n" variable placeholders. It is reset to 0 before each element
        /// list, and again for each Variables element inside the severity queries.
        /// </summary>
        public int VarNum = 0;
        #region IMPORT NET-SNMP MIB Parser / Internal Function

        // C Functions
        // The functions whose mangled names return "PEB_W" or "PEBD" return a const string that
        // the parser owns: it comes back as an IntPtr that Marshal.PtrToStringUni or
        // PtrToStringAnsi copies, so the marshaler never frees it.
        [DllImport("MIBParser.dll", EntryPoint = "?ValidateImports@@YAPEB_WPEBD@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr ValidateImports([In, MarshalAs(UnmanagedType.LPStr)] string strFilePath);
        [DllImport("MIBParser.dll", EntryPoint = "?ValidateMIBFileContents@@YAPEB_WPEBD@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr ValidateMIBFileContents([In, MarshalAs(UnmanagedType.LPStr)] string strFilePath);
        /// <summary>
        /// Has no EntryPoint, so the exported name must match the method name as written. Unlike
        /// the IntPtr imports, a string return is converted and then freed by the marshaler with
        /// CoTaskMemFree, so the native side must allocate it that way.
        /// </summary>
        [DllImport("MIBParser.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        public static extern string CParseMIBFileToXML([In, MarshalAs(UnmanagedType.LPStr)] string strFilePath);
        [DllImport("MIBParser.dll", EntryPoint = "?AddReferenceMIBDir@@YAXPEBD@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void AddReferenceMIBDir([In, MarshalAs(UnmanagedType.LPStr)] string MibDirPath);

        /// <summary>
        /// Its XML holds NotificationTypes and TrapTypes elements. readMIBXMLWithLinq reads the
        /// pointer with PtrToStringUni.
        /// </summary>
        [DllImport("MIBParser.dll", EntryPoint = "?ExtractV1andV2TypeTrapsFromMIBFileToXML@@YAPEB_WPEBD@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr ExtractV1andV2TypeTrapsFromMIBFileToXML([In, MarshalAs(UnmanagedType.LPStr)] string MibFilePath);

        /// <summary>
        /// Returns the parse result as a UTF-16 pointer; read it with Marshal.PtrToStringUni.
        /// </summary>
        [DllImport("MIBParser.dll", EntryPoint = "?ParseMIBFileToXML@@YAPEB_WPEBD@Z", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern IntPtr ParseMIBFileToXML([In, MarshalAs(UnmanagedType.LPStr)] string strFilePath);

        [DllImport("MIBParser.dll", EntryPoint = "?RestartMIBParser@@YAXXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern bool RestartMIBParser();
        [DllImport("MIBParser.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]

        [return: MarshalAs(UnmanagedType.LPStr)]
        public static extern string CExtractTrapsFromMIBFileToXML([In, MarshalAs(UnmanagedType.LPStr)] string strFilePath);
        [DllImport("MIBParser.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern bool CAddReferenceMIBDir([In, MarshalAs(UnmanagedType.LPStr)] string MibDirPath);
        [DllImport("MIBParser.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]

        [return: MarshalAs(UnmanagedType.LPStr)]
        public static extern string CExtractNotificationTypesFromMIBFileToXML(
            [In, MarshalAs(UnmanagedType.LPStr)] string MibFilePath);

        /// <summary>
        /// Replaces the directory the parser searches for referenced MIB modules, where
        /// AddReferenceMIBDir adds one.
        /// </summary>
        [DllImport("MIBParser.dll", EntryPoint = "?SetReferenceMIBDir@@YAXPEBD@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void SetReferenceMIBDir([In, MarshalAs(UnmanagedType.LPStr)] string MibFilePath);
        /// <summary>
        /// Returns an ANSI pointer readable with Marshal.PtrToStringAnsi; the callers in this class
        /// discard it.
        /// </summary>
        [DllImport("MIBParser.dll", EntryPoint = "?GetReferenceMIBDir@@YAPEBDXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern IntPtr GetReferenceMIBDir();

        [DllImport("MIBParser.dll", EntryPoint = "?InitializeNetSNMPRelatedData@@YAXXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern bool InitializeNetSNMPRelatedData();

        /// <summary>
        /// Reads the current reference directory, discarding it, then points the parser at
        /// strSetPath. The bare throw rethrows with the original stack trace.
        /// </summary>
        public void SetPathData(string strSetPath)
        {
            try
            {
                GetReferenceMIBDir();
                SetReferenceMIBDir(strSetPath);
            }

            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// Calls the native initialisation and ignores its return value; exceptions propagate
        /// unchanged.
        /// </summary>
        public void InitializeDataStructure()
        {
            try
            {
                InitializeNetSNMPRelatedData();

            }

            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns traps followed by notification types. It throws with a formatted message on
        /// parse errors or missing modules, and returns null when the single RESULT value matches
        /// neither. The attribute lets corrupted-state exceptions such as AccessViolationException
        /// from the native calls reach this method's catch blocks on .NET Framework.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions] // This Tag is used to catch Memory Exceptions in .NET
        public List<MibData> readMIBXMLWithLinq(string strFileName, int intCategoryID, string strPackageID)
        {
            string strResult = "";
            string strMIBFilename = "";
            List<MibData> objTraps = new List<MibData>();
            List<MibData> objNotifications = new List<MibData>();
            List<MibData> objMibs = new List<MibData>();
            try
            {
                GetReferenceMIBDir();
                strMIBFilename = strFileName;
                // The validation string must be well-formed XML, or XElement.Parse throws; its
                // root's RESULT children decide which branch runs.
                strResult = NativeInterface.ValidateMIBFile(strMIBFilename);

                XElement resultElem = XElement.Parse(strResult);

                IEnumerable<string> valElems = resultElem.Elements("RESULT")
                    .Select(c => c.Value);

                // This test looks for an exact match among all RESULT values, while the later
                // branches call Single, which throws when there is no RESULT or more than one.
                if (valElems.Contains("SUCCESS_PARSE_MIB_FILE"))
                {
                    // Here will Extract the Traps from the Parsed MIB/ Notification Type from Parsed MIB - Start

                    string strTrapsXml = Marshal.PtrToStringUni(ExtractV1andV2TypeTrapsFromMIBFileToXML(strMIBFilename));
                    XElement trapElements = XElement.Parse(strTrapsXml);
                    // Resets numbering so placeholders start at "$1" for this list.
                    VarNum = 0;
                    // ToList runs the query at once, so GetNewVarValue advances VarNum in document
                    // order before the trap list is built.
                    objNotifications = trapElements.Elements("NotificationTypes").Elements("NotificationType")
                        .Select(c =>
                            {
                                MibData itemData = new MibData();

                                itemData.EventCategoryId = intCategoryID;
                                // A null package id is stored as an empty string.
                                itemData.EventPackageID = strPackageID == null ? "" : strPackageID;
                                itemData.Name = c.Attribute("name") == null ? "" : c.Attribute("name").Value;
                                itemData.NodeType = "NotificationType";
                                itemData.Severity = "4";
                                itemData.EventCategoryName = NativeInterface.GetModuleName(strFileName);
                                itemData.EnterpriseOID = c.Element("EnterpriseOID") == null ? "" : c.Element("EnterpriseOID").Value;
                                // A SpecificTrapID that is not an integer makes Int32.Parse throw
                                // FormatException, which leaves the method.
                                itemData.SpecificTrapID = c.Element("SpecificTrapID") == null ? 0 : Int32.Parse(c.Element("SpecificTrapID").Value);
                                itemData.GenericTrapID = c.Element("GenericTrapID") == null ? "" : c.Element("GenericTrapID").Value;
                                // Doubling single quotes is the escaping used inside SQL string
                                // literals.
                                itemData.Description = c.Element("Description") == null ? "" : c.Element("Description").Value.Replace("'", "''");
                                // Example: Variable names ifIndex and ifDescr give "ifIndex: $1,
                                // ifDescr: $2". With no variables, the quote-escaped Description
                                // is used instead. Each NotificationType is assumed to have
                                // Variables and Description children.
                                itemData.FormatString = JoinStringList(c.Element("Variables").Elements("Variable").Elements("Name").Select(a => a.Value).ToList()) == "" ? c.Element("Description").Value.Replace("'", "''") : JoinStringList(c.Element("Variables").Elements("Variable").Elements("Name").Select(a => a.Value).ToList());

                                // For every Variables descendant, the Where assigns VarNum = 0 and
                                // so restarts numbering. Every Variable then takes the next "$n",
                                // even one without an EnumList, so numbers line up with
                                // FormatString. Only variables with EnumList children survive the
                                // Count filter. Each Enum becomes a ValueBasedSeverity. Example: a
                                // second variable ifOperStatus with Enum Value 1 and Label up
                                // gives IDMIB "1", NameMIB "up", VarName "$2 (ifOperStatus)",
                                // mapped to "4"/"Normal". The result holds one inner list per
                                // enumerated variable. A Variable without a Name child makes
                                // ElementAt(0) throw.
                                itemData.ValueBasedDataActual = c.Descendants("Variables").Where(aa => aa != null && (VarNum = 0) == 0).Select(aa => new { desVariable = aa.Elements("Variable") })
                                                    .Where(a => a.desVariable != null).Select(a => new { desVariable = a.desVariable }).SelectMany(a => a.desVariable, (a, v) => new { v })
                                                    .Where(a => a.v != null).Select(a => new { a, VariableName = a.v.Elements("Name").ElementAt(0).Value }).Select(a => new { a, varValue = GetNewVarValue() }).Select(a => new { a, desEnumType = a.a.a.v.Elements("EnumList") })
                                                                .Where(a => a.desEnumType != null && a.desEnumType.Count() > 0)
                                                                .Select(a => new { a, desEnum = a.desEnumType.Elements("Enum") })
                                                                .Where(a => a.desEnum != null)
                                                                .Select(a => a.desEnum.Select(s => new ValueBasedSeverity
                                                                {
                                                                    IDMIB = s.Element("Value").Value,
                                                                    NameMIB = s.Element("Label").Value,
                                                                    VarName = a.a.a.varValue + " (" + a.a.a.a.VariableName + ")",
                                                                    Var = a.a.a.varValue,
                                                                    IDMapped = "4",
                                                                    NameMapped = "Normal"
                                                                }).ToList()).ToList();

                                // SingleOrDefault yields null when there is no non-empty
                                // Annotations element and throws when there are several. A
                                // non-empty Annotations without SEVERITY gives "".
                                itemData.NMSSeverity = c.Elements("Annotations").Where(nmsSev => nmsSev != null && !nmsSev.IsEmpty).Select(nmsSev => nmsSev.Element("SEVERITY") == null ? "" : nmsSev.Element("SEVERITY").Value).SingleOrDefault();
                                itemData.NMSFormatString = c.Elements("Annotations").Where(nmsFormat => nmsFormat != null && !nmsFormat.IsEmpty).Select(nmsFormat => nmsFormat.Element("SUMMARY") == null ? "" : nmsFormat.Element("SUMMARY").Value).SingleOrDefault();
                                // Requires an Annotations child. Its ARGUMENTS/ARGUMENT values are
                                // kept in document order.
                                itemData.Annotations = c.Element("Annotations").Elements("ARGUMENTS").Elements("ARGUMENT").Select(nmsFormat => nmsFormat.Value).ToList();

                                return itemData;
                            })
                        .ToList();
                    //================End Notification Types

                    VarNum = 0;

                    // Traps are mapped like notification types, except that the name attribute is
                    // required here: a TrapType without one makes Attribute("name") return null,
                    // and reading its Value throws.
                    objTraps = trapElements.Elements("TrapTypes").Elements("TrapType")
                        .Select(c =>
                            {
                                MibData itemData = new MibData();

                                itemData.EventCategoryId = intCategoryID;
                                itemData.EventPackageID = strPackageID == null ? "" : strPackageID;
                                itemData.Name = c.Attribute("name").Value;
                                itemData.NodeType = "TrapType";
                                itemData.Severity = "4";
                                itemData.EventCategoryName = NativeInterface.GetModuleName(strFileName);
                                itemData.EnterpriseOID = c.Element("EnterpriseOID") == null ? "" : c.Element("EnterpriseOID").Value;
                                itemData.SpecificTrapID = c.Element("SpecificTrapID") == null ? 0 : Int32.Parse(c.Element("SpecificTrapID").Value);
                                itemData.GenericTrapID = c.Element("GenericTrapID") == null ? "" : c.Element("GenericTrapID").Value;
                                itemData.Description = c.Element("Description") == null ? "" : c.Element("Description").Value.Replace("'", "''");
                                itemData.FormatString = JoinStringList(c.Element("Variables").Elements("Variable").Elements("Name").Select(b => b.Value).ToList()) == "" ? c.Element("Description").Value.Replace("'", "''") : JoinStringList(c.Element("Variables").Elements("Variable").Elements("Name").Select(b => b.Value).ToList());

                                                // Same per-variable numbering and enum mapping as
                                                // the notification branch, reset per Variables
                                                // element.
                                                itemData.ValueBasedDataActual = c.Descendants("Variables").Where(aa => aa != null && (VarNum = 0) == 0).Select(aa => new { desVariable = aa.Elements("Variable") })
                                                    .Where(a => a.desVariable != null).Select(a => new { desVariable = a.desVariable }).SelectMany(a => a.desVariable, (a, v) => new { v })
                                                    .Where(a => a.v != null).Select(a => new { a, VariableName = a.v.Elements("Name").ElementAt(0).Value }).Select(a => new { a, varValue = GetNewVarValue() }).Select(a => new { a, desEnumType = a.a.a.v.Elements("EnumList") })
                                                                .Where(a => a.desEnumType != null && a.desEnumType.Count() > 0)
                                                                .Select(a => new { a, desEnum = a.desEnumType.Elements("Enum") })
                                                                .Where(a => a.desEnum != null)
                                                                .Select(a => a.desEnum.Select(s => new ValueBasedSeverity
                                                    {
                                                        IDMIB = s.Element("Value").Value,
                                                        NameMIB = s.Element("Label").Value,
                                                        VarName = a.a.a.varValue + " (" + a.a.a.a.VariableName + ")",
                                                        Var = a.a.a.varValue,
                                                        IDMapped = "4",
                                                        NameMapped = "Normal"
                                                    }).ToList()).ToList();
                                
                                itemData.NMSSeverity = c.Elements("Annotations").Where(nmsSev => nmsSev != null && !nmsSev.IsEmpty).Select(nmsSev => nmsSev.Element("SEVERITY") == null ? "" : nmsSev.Element("SEVERITY").Value).SingleOrDefault();
                                itemData.NMSFormatString = c.Elements("Annotations").Where(nmsFormat => nmsFormat != null && !nmsFormat.IsEmpty).Select(nmsFormat => nmsFormat.Element("SUMMARY") == null ? "" : nmsFormat.Element("SUMMARY").Value).SingleOrDefault();
                                itemData.Annotations = c.Element("Annotations").Elements("ARGUMENTS").Elements("ARGUMENT").Select(nmsFormat => nmsFormat.Value).ToList();
                                return itemData;
                            })
                        .ToList();

                    // DefaultIfEmpty inserts one null for an empty list so the concatenation
                    // always has input. Example: 0 traps and 2 notifications give [null, n1, n2],
                    // which becomes [n1, n2] after RemoveAll.
                    var Combodata = from s in objTraps.DefaultIfEmpty().Concat(objNotifications.DefaultIfEmpty())
                                    select s;
                    objMibs = Combodata.ToList();
                    objMibs.RemoveAll(item => item == null);
                        
                    // objMibs is a separate list built by ToList, so the finally block's Clear on
                    // objTraps and objNotifications leaves the returned items intact.
                    return objMibs;
                    //Here will Extract the Traps from the Parsed MIB/ Notification Type from Parsed MIB - End
                }
                else if (valElems.Single().ToString().Contains("ERROR_PARSE_MIB_FILE"))
                {
                    strResult = string.Empty;

                    // Requires errorLineNumber and errorFileIsSame elements; First throws when
                    // either is absent.
                    IEnumerable<string> valErrorIndex = resultElem.Elements("errorLineNumber")
                    .Select(c => c.Value);

                    String varData = valErrorIndex.First();

                    IEnumerable<string> valErrorcheckMIB = resultElem.Elements("errorFileIsSame")
                       .Select(c => c.Value);

                    String debugCheckData = valErrorcheckMIB.First();

                    IEnumerable<string> valErrorcheckMIBpath = resultElem.Elements("errorFilePath")
                        .Select(c => c.Value);

                    // FirstOrDefault yields null without an errorFilePath element, and the
                    // Contains call below then throws.
                    String errormibfilename = valErrorcheckMIBpath.FirstOrDefault();

                    if (errormibfilename.Contains("/"))
                    {
                        // Keeps the text after the first slash only. Example: "mibs/IF-MIB.txt"
                        // becomes "IF-MIB.txt", and "a/b/c.txt" becomes "b/c.txt".
                        errormibfilename = errormibfilename.Substring((errormibfilename.IndexOf("/") + 1));
                        strResult = string.Format(MIBImport.Resources.MibImport.ERR_VALIDATING_MIB, errormibfilename, varData);
                    }
                    else
                    {
                        // Paths without a slash go through Path.GetFileName, which strips
                        // directories separated by backslashes.
                        strResult = string.Format(MIBImport.Resources.MibImport.ERR_VALIDATING_MIB, Path.GetFileName(errormibfilename), varData);
                    }

                    IEnumerable<string> valElemsError = resultElem.Elements("errorString")
                        .Select(c => c.Value);

                    String varError = valErrorIndex.First();

                    // The formatted message passes through the generic catch below unchanged.
                    throw new Exception(strResult);
                }
                else if (valElems.Single().ToString().Contains("MODULE_DEFINITION_NOT_FOUND"))
                {
                    // Collects every missing module name reported by the parser.
                    IEnumerable<string> valElemsError = resultElem.Elements("MODULE_NAME")
                        .Select(c => c.Value);
                    string refmodules = "";
                    foreach (string str in valElemsError)
                        refmodules += str + ", ";

                    // Substring drops the trailing ", ". Example: "SNMPv2-SMI, RFC1213-MIB, "
                    // becomes "SNMPv2-SMI, RFC1213-MIB". At least one MODULE_NAME is needed, since
                    // an empty string would give a negative length and throw.
                    throw new Exception(string.Format(MIBImport.Resources.MibImport.ERR_REFER_FILES_REQUIRED, refmodules.Substring(0, refmodules.Length - 2)));
                }

            }
            catch (AccessViolationException)
            {
                // Bare throw keeps the original stack trace.
                throw;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs on return and on every throw, emptying the intermediate lists.
                strResult = string.Empty;
                strMIBFilename = string.Empty;
                objTraps.Clear();
                objNotifications.Clear();
            }

            // Reached only when the single RESULT value matches none of the three cases.
            return null;
        }
        /// <summary>
        /// Holds the most recent placeholder handed out by GetNewVarValue.
        /// </summary>
        public string varVal = "";
        /// <summary>
        /// Pre-increments VarNum, so a counter at 0 yields "$1" and leaves VarNum at 1. Calls must
        /// happen in variable order for numbers to match JoinStringList.
        /// </summary>
        private string GetNewVarValue()
        {
            VarNum = VarNum + 1;
            varVal = "$" + VarNum.ToString();
            return varVal;
        }
        /// <summary>
        /// Returns true for SUCCESS_PARSE_MIB_FILE, throws on parse errors or missing modules, and
        /// returns false only when the single RESULT value matches none of them. Message building
        /// mirrors readMIBXMLWithLinq.
        /// </summary>
        public bool ValidateMIB(string MibFile)
        {
            try
            {
                bool bValidParseStatus = false;
                string strResult = NativeInterface.ValidateMIBFile(MibFile);

                XElement resultElem = XElement.Parse(strResult);

                IEnumerable<string> valElems = resultElem.Elements("RESULT")
                    .Select(c => c.Value);

                if (valElems.Contains("SUCCESS_PARSE_MIB_FILE"))
                    bValidParseStatus = true;
                else if (valElems.Single().ToString().Contains("ERROR_PARSE_MIB_FILE"))
                {
                    strResult = string.Empty;

                    IEnumerable<string> valErrorIndex = resultElem.Elements("errorLineNumber")
                    .Select(c => c.Value);

                    String varData = valErrorIndex.First();

                    IEnumerable<string> valErrorcheckMIB = resultElem.Elements("errorFileIsSame")
                       .Select(c => c.Value);

                    IEnumerable<string> valErrorcheckMIBpath = resultElem.Elements("errorFilePath")
                    .Select(c => c.Value);

                    String errormibfilename = valErrorcheckMIBpath.FirstOrDefault();

                    String debugCheckData =  valErrorcheckMIB.First();

                    // The same first-slash trimming as in readMIBXMLWithLinq; for example,
                    // "mibs/IF-MIB.txt" becomes "IF-MIB.txt".
                    if (errormibfilename.Contains("/"))
                    {
                        errormibfilename = errormibfilename.Substring((errormibfilename.IndexOf("/") + 1));
                        strResult = string.Format(MIBImport.Resources.MibImport.ERR_VALIDATING_MIB, errormibfilename, varData);
                    }
                    else
                    {
                        strResult = string.Format(MIBImport.Resources.MibImport.ERR_VALIDATING_MIB, Path.GetFileName(errormibfilename), varData);
                    }

                    IEnumerable<string> valElemsError = resultElem.Elements("errorString")
                        .Select(c => c.Value);

                    String varError = valErrorIndex.First();

                    throw new Exception(strResult);
                }
                else if (valElems.Single().ToString().Contains("MODULE_DEFINITION_NOT_FOUND"))
                {
                    IEnumerable<string> valElemsError = resultElem.Elements("MODULE_NAME")
                        .Select(c => c.Value);
                    string refmodules = "";
                    foreach (string mod in valElemsError)
                        refmodules += mod + ", ";

                    // The same trailing ", " removal as readMIBXMLWithLinq, with the same need for
                    // at least one MODULE_NAME.
                    throw new Exception(string.Format(MIBImport.Resources.MibImport.ERR_REFER_FILES_REQUIRED, refmodules.Substring(0, refmodules.Length - 2)));
                }

                return bValidParseStatus;
            }
            catch (Exception ex)
            {
                // throw ex restarts the exception's stack trace at this line, unlike the bare
                // throw used elsewhere in this class.
                throw ex;

            }
         }

        /// <summary>
        /// Numbers names by position starting at 1 and puts ", " between items but not after the
        /// last. Example: ["a","b","c"] gives "a: $1, b: $2, c: $3"; an empty list gives "", which
        /// callers test to fall back to the description.
        /// </summary>
        protected string JoinStringList(List<string> objLstString)
        {
            int i = 1;
            string strJoined = "";

            foreach (string strName in objLstString)
            {
                strJoined = strJoined + strName + ": $" + i;
                if (objLstString.Count != i)
                    strJoined = strJoined + ", ";
                i = i + 1;
            }

            return strJoined;
        }
        #endregion

        /// <summary>
        /// Runs cleanup with disposing true and tells the garbage collector not to run a finalizer
        /// for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed flag makes repeated calls do nothing. The stream is disposed only when
        /// disposing is true, but the reference is cleared either way.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_resource != null) _resource.Dispose();
                    Console.WriteLine("Object disposed.");
                }

                _resource = null;
                _disposed = true;
            }
        }

    }
}
