/*
 * MIB files the user picks are parsed into traps and kept per module name, and the trap grid shows
 * the traps of every module flattened into one list. Import runs one ImportMIB batch per module,
 * each in its own transaction, and drops a module from the dictionary once its batch commits, so
 * after a failure only modules not yet imported remain listed. Generate SQL turns the same batches
 * into script text without touching the database or the dictionary. Status goes out through
 * UpdateStatusBar, and OperationInProgress brackets reading and importing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MIBImport_BLL;

namespace MIBImport_WPFUI
{
    /// <summary>
    /// Reads MIB files into traps, lets the user set their severities, and imports them into the
    /// management database or writes the statements to a .sql file.
    /// </summary>
    public partial class ImportMIBView : UserControl
    {
        /// <summary>
        /// Handlers get the message and a Status value cast to int, as (int)Status.normal or
        /// (int)Status.error.
        /// </summary>
        public delegate void UpdateStatusBarEventHandler(string message, int StatusLevel);
        public delegate void ShowWaitScreen(bool b);

        public event UpdateStatusBarEventHandler UpdateStatusBar;
        public event ShowWaitScreen OperationInProgress;

        /// <summary>
        /// The traps read from each picked MIB, by its module name; a module picked again is read anew.
        /// </summary>
        private readonly Dictionary<string, List<MibData>> objTrapsByModule = new Dictionary<string, List<MibData>>();

        public ImportMIBView()
        {
            InitializeComponent();
            // The severity lists need no database, so they are set at construction, whereas
            // EditTrapView fills them only when the database is there.
            ShowSeverity();
        }

        private void ShowSeverity()
        {
            ((Telerik.Windows.Controls.GridViewComboBoxColumn)dgValues.Columns["IDMapped"]).ItemsSource = TrapQueries.Severities(false);
            ((Telerik.Windows.Controls.GridViewComboBoxColumn)dgTraps.Columns["Severity"]).ItemsSource = TrapQueries.Severities(true);
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Utility.LaunchHelp("Import MIB");
            }
            catch (Exception ex)
            {
                MessageBox.Show(MIBImport.Resources.MibImport.ERR_HELP_DISPLAY, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                Utility.LogException(ex);
            }
        }

        private void btnSelectMIB_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            // Several MIBs can be picked at once; each becomes its own module entry.
            dlg.Multiselect = true;
            dlg.Filter = "MIB files (*.mib;*.my;*.txt)|*.mib;*.my;*.txt|All files (*.*)|*.*";
            // ShowDialog returns bool?, so cancelling or closing the dialog gives false or null
            // and nothing is read.
            if (dlg.ShowDialog() != true)
            {
                return;
            }
            OperationInProgress(true);
            try
            {
                foreach (string strFile in dlg.FileNames)
                {
                    // Each file has its own try, so one that fails to parse is logged and reported
                    // while the others are still read; a module read earlier keeps its traps.
                    try
                    {
                        Utility.LogProgress(string.Format("Reading {0} mib file.", strFile));
                        MIBImportUsingNetSNMPLibrary objParser = new MIBImportUsingNetSNMPLibrary();
                        List<MibData> objTraps = objParser.readMIBXMLWithLinq(strFile, 0, null);
                        // The key is the module name the native parser reports, not the file name,
                        // so picking a module again replaces its traps. The key later becomes the
                        // new event category's name.
                        objTrapsByModule[NativeInterface.GetModuleName(strFile)] = objTraps;
                        Utility.LogProgress(string.Format("{0} traps read from {1} mib file.", objTraps.Count, strFile));
                        UpdateStatusbar(string.Format("{0} traps read from {1}.", objTraps.Count, Path.GetFileName(strFile)), (int)Status.normal);
                    }
                    catch (Exception ex)
                    {
                        // ERR_VALIDATING_MIB and ERR_REFER_FILES_REQUIRED come from the parser wrapper.
                        Utility.LogException(ex);
                        UpdateStatusbar(ex.Message, (int)Status.error);
                    }
                }
                // The grid is refreshed after the loop even if every file failed.
                ShowTraps();
            }
            finally
            {
                OperationInProgress(false);
            }
        }

        /// <summary>
        /// Lists the traps not yet imported; Import is enabled while there are any.
        /// </summary>
        private void ShowTraps()
        {
            // A new flattened list is built each time, but it holds the same MibData objects as
            // the dictionary, so severities changed in the grid reach the traps that are imported
            // or scripted.
            dgTraps.ItemsSource = objTrapsByModule.Values.SelectMany(t => t).ToList();
            // Import needs the database and at least one trap.
            btnImport.IsEnabled = App.IsOMEssentials && dgTraps.Items.Count > 0;
        }

        private void dgTraps_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MibData objTrap = dgTraps.SelectedItem as MibData;
            // ValueBasedDataActual is a sequence of groups, flattened here the same way ImportMIB
            // flattens it for the mapping and severity rows.
            dgValues.ItemsSource = objTrap == null || objTrap.ValueBasedDataActual == null ? null : objTrap.ValueBasedDataActual.SelectMany(v => v).ToList();
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            // Only administrators or members of the OmeAdministrators group may import.
            if (!App.IsUserOMEAdmin())
            {
                MessageBox.Show(MIBImport.Resources.MibImport.ERR_OME_DB_PERMISSION_DENIED, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            OperationInProgress(true);
            try
            {
                // The pairs are copied because the loop removes modules as they are imported.
                foreach (KeyValuePair<string, List<MibData>> objModule in objTrapsByModule.ToList())
                {
                    Utility.LogProgress(string.Format("Importing {0}.", objModule.Key));
                    // The batch inserts the category, then sends a command per trap, all in one
                    // transaction, so a failing module leaves none of its rows.
                    TrapQueries.ImportMIB(objModule.Key, objModule.Value).Execute();
                    // A module is removed only after its batch commits; an exception stops the
                    // loop, leaving the failing module and any later ones in the dictionary.
                    objTrapsByModule.Remove(objModule.Key);
                    Utility.LogProgress(string.Format("{0} traps of {1} imported.", objModule.Value.Count, objModule.Key));
                    UpdateStatusbar(string.Format("{0} traps of {1} imported.", objModule.Value.Count, objModule.Key), (int)Status.normal);
                }
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
                UpdateStatusbar(ex.Message, (int)Status.error);
                MessageBox.Show(ex.Message, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Running in finally keeps the grid and Import button matched to what remains,
                // whether or not a module failed.
                ShowTraps();
                OperationInProgress(false);
            }
        }

        /// <summary>
        /// Writes the import's statements to a .sql file, one batch per MIB.
        /// </summary>
        private void btnGenerateSQLFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing has been read, so there is nothing to write.
                if (objTrapsByModule.Count == 0)
                {
                    MessageBox.Show(MIBImport.Resources.MibImport.ERR_QUERIES_NOT_GENERATED, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.Filter = "SQL files (*.sql)|*.sql";
                // The default name joins the module names; modules A and B give "A_B.sql".
                dlg.FileName = string.Join("_", objTrapsByModule.Keys.ToArray()) + ".sql";
                if (dlg.ShowDialog() != true)
                {
                    return;
                }
                // GO ends each module's batch in sqlcmd and SQL Server Management Studio, so each
                // script's DECLARE of @EventCategoryId and @EventSourceId starts in a fresh batch
                // instead of declaring the same variables twice. The dictionary is left as is, so
                // the same traps can still be imported.
                File.WriteAllText(dlg.FileName, string.Join(Environment.NewLine + "GO" + Environment.NewLine,
                    objTrapsByModule.Select(m => TrapQueries.ImportMIB(m.Key, m.Value).ToScript()).ToArray()));
                Utility.LogProgress(string.Format("SQL file {0} written.", dlg.FileName));
                UpdateStatusbar(string.Format("SQL file {0} written.", Path.GetFileName(dlg.FileName)), (int)Status.normal);
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
                MessageBox.Show(ex.Message, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Sends nothing when no handler is subscribed.
        /// </summary>
        private void UpdateStatusbar(string Message, int Status)
        {
            if (UpdateStatusBar != null)
            {
                UpdateStatusBar(Message, Status);
            }
        }
    }
}
