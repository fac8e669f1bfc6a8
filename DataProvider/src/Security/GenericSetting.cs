namespace DataProvider.Security
{
    /// <summary>
    /// A named setting of the management database; GenericSettingsHelper keys them by Name.
    /// </summary>
    public class GenericSetting
    {
        public string Name { get; set; }
    }
}
