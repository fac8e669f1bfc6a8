/*
 * Defines two record types, each a set of string properties backed by private fields with no
 * checks. NewGridData carries its default choices as a list of Severity objects in DEFAULT_MIB,
 * and adds Severity, SeverityText and EventName strings. NewGridDataForMIBData keeps a single
 * default as a separate name string and id string instead of a list. Both share VARIABLE_NUMBER,
 * NAME_MIB and ID_MIB, and every property returns null until set.
 */
using System.Collections.Generic;

namespace MIBImport_WPFUI
{
    public class NewGridData
    {        
        private List<Severity> defaultMIB; 
        private string variableNumber;
        private string nameMIB;
        private string idMIB;
        private string variableName;
        private string severity;
        private string severityText;
        private string strEventName;

        public string Severity
        {
            get { return severity; }
            set { severity = value; }
        }

        public string SeverityText
        {
            get { return severityText; }
            set { severityText = value; }
        }
        public string EventName
        {
            get { return strEventName; }
            set { strEventName = value; }
          }
       
        /// <summary>
        /// The list is stored by reference, so changes made through the returned list affect this
        /// object; it is null until assigned.
        /// </summary>
        public List<Severity> DEFAULT_MIB
        {
            get { return defaultMIB; }
            set { defaultMIB = value; }
        }
        /// <summary>
        /// Kept as a string, so no numeric parsing or range check happens here.
        /// </summary>
        public string VARIABLE_NUMBER
        {
            get { return variableNumber; }
            set { variableNumber = value; }
        }
        public string NAME_MIB
        {
            get { return nameMIB; }
            set { nameMIB = value; }
        }
        public string ID_MIB
        {
            get { return idMIB; }
            set { idMIB = value; }
        }
        public string VARIABLE_NAME
        {
            get { return variableName; }
            set { variableName = value; }
        }
    }
    public class NewGridDataForMIBData
    { 
        private string defaultMIBName;
        private string defaultMIBId;      
        private string variableNumber;
        private string nameMIB;
        private string idMIB;
        private string severity;

        public string DEFAULT_MIB_NAME
        {
            get { return defaultMIBName; }
            set { defaultMIBName = value; }
        }
        public string DEFAULT_MIB_ID
        {
            get { return defaultMIBId; }
            set { defaultMIBId = value; }
        }
        public string VARIABLE_NUMBER
        {
            get { return variableNumber; }
            set { variableNumber = value; }
        }
        public string NAME_MIB
        {
            get { return nameMIB; }
            set { nameMIB = value; }
        }
        public string ID_MIB
        {
            get { return idMIB; }
            set { idMIB = value; }
        }
        
    }
   
}
