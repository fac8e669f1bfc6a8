/*
 * Loading fills the severity and category combo columns and the trap grid from the management
 * database, but only when that database could be opened at start. Selecting a trap fetches its
 * value-based severities the first time and keeps them on the trap object. Each cell edit marks
 * the selected trap in objEditedTraps. Save commits pending grid edits, runs one EditTrap batch
 * per marked trap, each in its own transaction, and then reloads. Messages go out through
 * UpdateStatusBar, and OperationInProgress shows the wait screen for the length of the save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DataProvider.ItaData.DeviceData;
using MIBImport_BLL;

namespace MIBImport_WPFUI
{
    /// <summary>
    /// Lists the traps and saves the changes made to their severity, category, format string and
    /// value-based severities.
    /// </summary>
    public partial class EditTrapView : UserControl
    {
        /// <summary>
        /// Handlers get the message and a Status value cast to int, as the calls below pass
        /// (int)Status.error or (int)Status.normal.
        /// </summary>
        public delegate void UpdateStatusBarEventHandler(string message, int StatusLevel);
        public delegate void ShowWaitScreen(bool b);

        public event UpdateStatusBarEventHandler UpdateStatusBar;
        public event ShowWaitScreen OperationInProgress;

        /// <summary>
        /// The traps changed since the last save.
        /// </summary>
        private readonly HashSet<MibData> objEditedTraps = new HashSet<MibData>();

        public EditTrapView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadTraps();
        }

        private void LoadTraps()
        {
            try
            {
                // The marks are cleared before reloading because GetTraps returns new trap
                // objects, so marks on the old ones would save rows no longer shown.
                objEditedTraps.Clear();
                // The trap column offers "By Varbind Value" (Severities(true)), while a single
                // variable value can only take a plain severity. Without the database no query
                // runs and the grid keeps what it held.
                if (App.IsOMEssentials)
                {
                    ((Telerik.Windows.Controls.GridViewComboBoxColumn)dgValues.Columns["IDMapped"]).ItemsSource = TrapQueries.Severities(false);
                    ((Telerik.Windows.Controls.GridViewComboBoxColumn)dgTraps.Columns["Severity"]).ItemsSource = TrapQueries.Severities(true);
                    ((Telerik.Windows.Controls.GridViewComboBoxColumn)dgTraps.Columns["EventCategoryName"]).ItemsSource = Event.GetAllEventCategories();
                    dgTraps.ItemsSource = TrapQueries.GetTraps();
                }
                // Save needs both the database and at least one listed trap.
                btnSaveChanges.IsEnabled = App.IsOMEssentials && dgTraps.Items.Count > 0;
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
                UpdateStatusbar(ex.Message, (int)Status.error);
            }
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Utility.LaunchHelp("Edit Trap");
            }
            catch (Exception ex)
            {
                MessageBox.Show(MIBImport.Resources.MibImport.ERR_HELP_DISPLAY, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                Utility.LogException(ex);
            }
        }

        /// <summary>
        /// Loads the selected trap's mapped values, once, and shows them.
        /// </summary>
        private void dgTraps_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                MibData objTrap = dgTraps.SelectedItem as MibData;
                // A null list means the values were never loaded; once loaded, the list stays on
                // the trap, so edits made in dgValues survive selecting another trap and are what
                // EditTrap later writes.
                if (objTrap != null && objTrap.ValueBasedSeverityList == null)
                {
                    // EventPackageID is EventSourceId converted to varchar by the traps query, so
                    // it parses back to the row's id.
                    objTrap.ValueBasedSeverityList = TrapQueries.GetValueBasedSeverities(int.Parse(objTrap.EventPackageID));
                }
                dgValues.ItemsSource = objTrap == null ? null : objTrap.ValueBasedSeverityList;
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
                UpdateStatusbar(ex.Message, (int)Status.error);
            }
        }

        private void dgTraps_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            MibData objTrap = dgTraps.SelectedItem as MibData;
            if (objTrap != null)
            {
                // The set holds each trap once however many cells are edited, and the trap marked
                // is the selected row.
                objEditedTraps.Add(objTrap);
            }
        }

        private void btnSaveChanges_Click(object sender, RoutedEventArgs e)
        {
            // Only administrators or members of the OmeAdministrators group get past this check.
            if (!App.IsUserOMEAdmin())
            {
                MessageBox.Show(MIBImport.Resources.MibImport.ERR_OME_DB_PERMISSION_DENIED, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Committing first pushes a value still being typed into its trap before the marks are
            // counted and saved.
            dgTraps.CommitEdit();
            dgValues.CommitEdit();
            if (objEditedTraps.Count == 0)
            {
                MessageBox.Show(MIBImport.Resources.MibImport.ERR_TRAP_NOT_SELECTED, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            OperationInProgress(true);
            try
            {
                // The set is copied because the loop removes from it. If one trap fails, the traps
                // saved before it are already unmarked and committed, and it and the rest stay
                // marked for a retry.
                foreach (MibData objTrap in objEditedTraps.ToList())
                {
                    TrapQueries.EditTrap(objTrap).Execute();
                    objEditedTraps.Remove(objTrap);
                    Utility.LogProgress(string.Format("Trap {0} saved.", objTrap.Name));
                }
                UpdateStatusbar("The changed traps were saved.", (int)Status.normal);
                // Reloading shows the rows as stored and clears the marks.
                LoadTraps();
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
                UpdateStatusbar(ex.Message, (int)Status.error);
                MessageBox.Show(ex.Message, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // The wait screen is hidden even when a save throws.
                OperationInProgress(false);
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
