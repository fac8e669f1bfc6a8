/*
 * Lets callers outside the assembly force database settings to reload.
 */
namespace DataProvider.Security
{
    public static class DatabaseConnection
    {
        public static void Reset()
        {
            Database.Reset();
        }
    }
}
