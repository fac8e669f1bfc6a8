namespace MIBImport_WPFUI
{
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Security.Principal;
    using System.Windows;
    using System.Windows.Data;
    using DataProvider;

    /// <summary>
    /// The program's start: points the MIB parser at the repository, and finds whether the
    /// management database is there.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The Windows group whose members may change traps, as DataProvider's WindowsGroups names it.
        /// </summary>
        private const string OmeAdministrators = "OmeAdministrators";

        public static readonly string ProductName = MIBImport.Resources.MibImport.PRODUCT_NAME;

        /// <summary>
        /// True when the management database that DataProvider connects to could be opened at start.
        /// </summary>
        public static bool IsOMEssentials { get; private set; }

        /// <summary>
        /// The log that LogsView shows.
        /// </summary>
        public static ObservableCollection<LogItem> Log
        {
            get { return Utility.LogEntries; }
        }

        /// <summary>
        /// True when the user is an administrator or belongs to the OmeAdministrators group.
        /// </summary>
        public static bool IsUserOMEAdmin()
        {
            WindowsPrincipal objPrincipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return objPrincipal.IsInRole(WindowsBuiltInRole.Administrator) || objPrincipal.IsInRole(OmeAdministrators);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Workers log too; they lock the collection, as the binding then does.
            BindingOperations.EnableCollectionSynchronization(Log, Log);

            string strRepository = Path.Combine(Directory.GetCurrentDirectory(), "reference_mibs");
            Directory.CreateDirectory(strRepository);
            NativeInterface.SetReferenceMIBDir(strRepository);
            NativeInterface.InitializeNetSNMPRelatedData();

            try
            {
                ConnectionPool.Load();
                IsOMEssentials = true;
            }
            catch (System.Exception ex)
            {
                Utility.LogException(ex);
                IsOMEssentials = false;
            }

            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (ConnectionPool.IsLoaded)
            {
                ConnectionPool.Dispose();
            }
            base.OnExit(e);
        }
    }
}
