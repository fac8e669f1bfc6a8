/*
 * Wraps a list of Severity objects exposed through Name; the list stays null until a caller
 * assigns one.
 */
using System.Collections.Generic;

namespace MIBImport_WPFUI
{
    public class SeverityList
    {
        private List<Severity> objListSev;

        public List<Severity> Name
        {
            get { return objListSev; }
            set { objListSev = value;
            }
        }
        public SeverityList()
        {
        }

    }
}
