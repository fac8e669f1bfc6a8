/*
 * Carries one MIB-derived record as a set of public properties, each reading and writing one
 * private field with no checks, conversion or change notification. Most values are strings, while
 * EventCategoryId and SpecificTrapID are integers. Several properties hold lists, or sequences of
 * lists, of Severity and ValueBasedSeverity objects. Four properties carry the DataAnnotations
 * Display attribute so that generators which honour it leave them out. Until assigned, every
 * string and list property returns null and each integer returns 0.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MIBImport_WPFUI
{
    public class MibData
    {
        private string MibName;
        private string strName;
        private string strNodeType;
        private string strObjectIdentifier;
        private string strEnterpriseOID;
        private string strGenericTrapID;
        /// <summary>
        /// Declared as int despite the str prefix, so SpecificTrapID reads 0 until set, unlike the
        /// string-typed GenericTrapID beside it.
        /// </summary>
        private int strSpecificTrapID;
        private string strDescription;
        private string strSeverity;
        private string strFormatString;
        /// <summary>
        /// Also an int, so EventCategoryId is numeric while the category's text is kept separately
        /// in strCategoryName.
        /// </summary>
        private int strEventCategoryID;
        private string strEventPackageID;
        private string strNotificationMIBObjects;
        private string strErrorCode;
        /// <summary>
        /// A sequence whose items are whole lists of Severity; it is stored and returned as the
        /// same object, without copying or enumerating it.
        /// </summary>
        private IEnumerable<List<Severity>> objValueData;
        private IEnumerable<List<ValueBasedSeverity>> objValueDataActual;
        private string strCategoryName;
        private List<Severity> severityList;
        private List<ValueBasedSeverity> valuebasedseverityList;
        private string strNMSSeverity;
        private string strNMSFormatString;
        private List<string> lstAnnotations;
        /// <summary>
        /// AutoGenerateField = false asks UI code that builds fields from DataAnnotations to skip
        /// this property; ObjectIdentifier, NotificationMIBObjects and ErrorCode carry the same
        /// marking.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string MIBName
        {
            get { return MibName; }
            set { MibName = value; }
        }
        public int EventCategoryId
        {
            get { return strEventCategoryID; }
            set { strEventCategoryID = value; }
        }
        public string Name
        {
            get { return strName; }
            set { strName = value; }
        }
        public string EventPackageID
        {
            get { return strEventPackageID; }
            set { strEventPackageID = value; }
        }
        public string Description
        {
            get { return strDescription; }
            set { strDescription = value; }
        }
        /// <summary>
        /// Severity here is a plain string, separate from the SeverityList property, which holds
        /// Severity objects.
        /// </summary>
        public string Severity
        {
            get { return strSeverity; }
            set { strSeverity = value; }
        }
        public string FormatString
        {
            get { return strFormatString; }
            set { strFormatString = value; }
        }
        public string EnterpriseOID
        {
            get { return strEnterpriseOID; }
            set { strEnterpriseOID = value; }
        }
        public string GenericTrapID
        {
            get { return strGenericTrapID; }
            set { strGenericTrapID = value; }
        }
        public int SpecificTrapID
        {
            get { return strSpecificTrapID; }
            set { strSpecificTrapID = value; }
        }
        public string NodeType
        {
            get { return strNodeType; }
            set { strNodeType = value; }
        }
        [Display(AutoGenerateField = false)]
        public string ObjectIdentifier
        {
            get { return strObjectIdentifier; }
            set { strObjectIdentifier = value; }
        }
        [Display(AutoGenerateField = false)]
        public string NotificationMIBObjects
        {
            get { return strNotificationMIBObjects; }
            set { strNotificationMIBObjects = value; }
        }
        [Display(AutoGenerateField = false)]
        public string ErrorCode
        {
            get { return strErrorCode; }
            set { strErrorCode = value; }
        }
        /// <summary>
        /// The setter keeps the reference it is given, so a caller that holds on to the sequence
        /// and later changes its lists changes this record too.
        /// </summary>
        public IEnumerable<List<Severity>> ValueBasedData
        {
            get { return objValueData; }
            set { objValueData = value; }
        }
        public IEnumerable<List<ValueBasedSeverity>> ValueBasedDataActual
        {
            get { return objValueDataActual; }
            set { objValueDataActual = value; }
        }
        public string EventCategoryName
        {
            get { return strCategoryName; }
            set { strCategoryName = value; }
        }
        /// <summary>
        /// Getter and setter share one List instance with the caller, so adding to the returned
        /// list changes this record without calling the setter.
        /// </summary>
        public List<Severity> SeverityList
        {
            get { return severityList; }
            set { severityList = value; }
        }
        public List<ValueBasedSeverity> ValueBasedSeverityList
        {
            get { return valuebasedseverityList; }
            set { valuebasedseverityList = value; }
        }
        public string NMSSeverity
        {
            get { return strNMSSeverity; }
            set { strNMSSeverity = value; }
        }
        public string NMSFormatString
        {
            get { return strNMSFormatString; }
            set { strNMSFormatString = value; }
        }
        /// <summary>
        /// Stays null until assigned, so calling Add on the result before then throws
        /// NullReferenceException.
        /// </summary>
        public List<string> Annotations
        {
            get { return lstAnnotations; }
            set { lstAnnotations = value; }
        }
    }
}
