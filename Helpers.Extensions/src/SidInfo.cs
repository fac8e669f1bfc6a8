namespace Helpers.Extensions
{
    /// <summary>
    /// The security identifier of a Windows account, as its string form (S-1-5-...).
    /// </summary>
    public class SidInfo
    {
        private string _value;

        public string Value { get { return _value; } set { _value = value; } }
    }
}
