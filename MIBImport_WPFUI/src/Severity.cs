/*
 * Defines two string-only records. Severity pairs an ID with a Name, and ValueBasedSeverity ties
 * one variable, by number and name, to an IDMIB/NameMIB pair and an IDMapped/NameMapped pair. Each
 * class has a parameterless constructor that leaves every field null and a constructor that fills
 * every field at once.
 */
namespace MIBImport_WPFUI
{
    public class Severity
    {
        private string id;
        private string name;
        public Severity()
	    {
	    }
        public Severity(string ID,string Name)
        {
            id=ID ;
            name=Name ;
        }
        public string ID
        {
            get { return id; }
            set { id = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
    public class ValueBasedSeverity
    {
        private string idMIB;
        private string nameMIB;
        private string idMapped;
        private string nameMapped;
        private string varNumber;
        private string varName;
        public ValueBasedSeverity()
        {
        }
        /// <summary>
        /// Argument order differs from field order: the first argument becomes Var and the second
        /// becomes VarName, so swapping them silently stores the variable number as its name.
        /// </summary>
        public ValueBasedSeverity(string Var,string strvarName,string IDMIB, string NameMIB, string IDMapped, string NameMapped)
        {
            varName=strvarName;
            varNumber = Var;
            idMIB = IDMIB;
            nameMIB = NameMIB;
            idMapped = IDMapped;
            nameMapped = NameMapped;
        }
        public string VarName
        {
            get { return varName; }
            set { varName = value; }
        }
        public string Var
        {
            get { return varNumber; }
            set { varNumber = value; }
        }
        public string IDMIB
        {
            get { return idMIB; }
            set { idMIB = value; }
        }
        public string NameMIB
        {
            get { return nameMIB; }
            set { nameMIB = value; }
        }
        public string IDMapped
        {
            get { return idMapped; }
            set { idMapped = value; }
        }
        public string NameMapped
        {
            get { return nameMapped; }
            set { nameMapped = value; }
        }
    }
}
