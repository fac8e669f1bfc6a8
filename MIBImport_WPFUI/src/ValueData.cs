/*
 * Describes one value with text fields for name, description, descriptor, hint, Modid and a low
 * and high range, plus a list of Severity values. All of these are exposed as plain get/set
 * properties.
 */
using System.Collections.Generic;

namespace MIBImport_WPFUI
{
    public class ValueData
    {
        private string strName;
        private string strDescription;
        private string strDescriptor;
        private string strHint;
        private string strModid;
        private string strRangeHigh;
        private string strRangeLow;
        private List<Severity> lstSeverity;

        public string Name
        {
            get { return strName; }
            set { strName = value; }
        }

        public string Description
        {
            get { return strDescription; }
            set { strDescription = value; }
        }

        public string Descriptor
        {
            get { return strDescriptor; }
            set { strDescriptor = value; }
        }

        public string Hint
        {
            get { return strHint; }
            set { strHint = value; }
        }

        public string Modid
        {
            get { return strModid; }
            set { strModid = value; }
        }

        /// <summary>
        /// Range bounds are stored as strings exactly as assigned; nothing here parses them or
        /// checks that RangeLow does not exceed RangeHigh.
        /// </summary>
        public string RangeHigh
        {
            get { return strRangeHigh; }
            set { strRangeHigh = value; }
        }

        public string RangeLow
        {
            get { return strRangeLow; }
            set { strRangeLow = value; }
        }

        /// <summary>
        /// Returns the stored list itself, or null if none was assigned.
        /// </summary>
        public List<Severity> SeverityValues
        {
            get { return lstSeverity; }
            set { lstSeverity = value; }
        }
    }
}
