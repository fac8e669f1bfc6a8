/*
 * Holds three values for one event: an integer EventID, a ModuleName string and an integer TypeID.
 * Each is read and written directly through its property, with no checks.
 */
namespace MIBImport_WPFUI
{
    public class EventData
    {
        private int eventID;
        private string strMibModuleName;
        private int typeID;
        public int EventID
        {
            get { return eventID; }
            set { eventID = value; }
        }
        public string ModuleName
        {
            get { return strMibModuleName; }
            set { strMibModuleName = value; }
        }
        public int TypeID
        {
            get { return typeID; }
            set { typeID = value; }
        }
    }
}
