/*
 * Lists user-defined traps (event sources whose UserDefinedEvent is 3) in a Telerik grid and
 * deletes the selected ones from the database. On load, and only when App.IsOMEssentials, the
 * severity and event-category combobox columns are filled and the grid is bound. A delete runs on
 * a BackgroundWorker that handles each trap in turn, posts progress to the UI thread through the
 * Dispatcher and runs one SQL batch per trap; on success the grid is reloaded and the button state
 * is checked again. The host receives status text through UpdateStatusBar and wait-screen on/off
 * through OperationInProgress, which must have a subscriber before a delete starts because it is
 * invoked directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data.SqlClient;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using DataProvider.ItaData.DeviceData;
using System.Collections;
using Telerik.Windows.Controls.GridView;

namespace MIBImport_WPFUI
{
    /// <summary>
    /// Interaction logic for deleteTrapView.xaml
    /// </summary>
    public partial class deleteTrapView : UserControl
    {
        /// <summary>
        /// Raised only through UpdateStatusbar and ResetStatusBar, both of which skip it when
        /// nothing is subscribed.
        /// </summary>
        public event UpdateStatusBarEventHandler UpdateStatusBar;
        /// <summary>
        /// Raised with true just before the worker starts and with false in the completion
        /// handler's finally block, so the two calls always come as a pair once the worker runs.
        /// </summary>
        public event ShowWaitScreen OperationInProgress;

        public deleteTrapView()
        {
            InitializeComponent();
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // The two-letter language code picks which localized copy of the "Delete Trap" help
            // page Utility.GetHelpFilePath returns.
            string strCulture = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            try
            {
                System.Diagnostics.Process.Start(Utility.GetDefaultBrowser(), "file:///" + Utility.GetHelpFilePath(strCulture, "Delete Trap"));
            }
            catch (Exception ex)
            {
                // A failure to launch the browser is reported and logged here and is not passed on
                // to the caller.
                System.Windows.MessageBox.Show(MIBImport.Resources.MibImport.ERR_HELP_DISPLAY, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                Utility.LogException(ex);
            }
        }

        /// <summary>
        /// Method to show Severity List in Messagetype Combobox when datagrid is AutogenerateColumn =False. This has been set programatically to build comboboxcolumns and showing severity
        /// </summary>
        private void ShowSeverity()
        {
            // Both lists are rebuilt on every call; the severity ids are strings, and the combobox
            // columns use them to show the names paired with them.
            List<Severity> lstSeverity = new List<Severity>();
            List<EventCategory> lstEventcategory = new List<EventCategory>();

            // Categories are read from the database each time, so categories added since the last
            // load appear too.
            lstEventcategory.AddRange(Event.GetAllEventCategories());

            lstSeverity.Add(new Severity("1", "Unknown"));
            lstSeverity.Add(new Severity("2", "Info"));
            lstSeverity.Add(new Severity("4", "Normal"));
            lstSeverity.Add(new Severity("8", "Warning"));
            lstSeverity.Add(new Severity("16", "Critical"));
            lstSeverity.Add(new Severity("100", "ByVal"));
            dgTraps.AutoGenerateColumns = false;
            // Columns are looked up by name; a grid without the column is skipped rather than
            // failing the cast.
            if (dgTraps.Columns["Severity"] != null)
            {
                GridViewComboBoxColumn objGridVwCBoxCol = (GridViewComboBoxColumn)dgTraps.Columns["Severity"];
                objGridVwCBoxCol.ItemsSource = lstSeverity;
            }
            dgTraps.AutoGenerateColumns = false;
            if (dgTraps.Columns["EventCategoryName"] != null)
            {
                GridViewComboBoxColumn objGridVwCBoxCol = (GridViewComboBoxColumn)dgTraps.Columns["EventCategoryName"];
                objGridVwCBoxCol.ItemsSource = lstEventcategory;
            }
        }

        #region Bottom List Code

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The grid is set up and loaded only when App.IsOMEssentials. Otherwise it stays
                // empty and CanDeleteTraps disables the delete button.
                if (App.IsOMEssentials)
                {
                    ShowSeverity();
                    LoadUserDefinedTraps();
                }
                CanDeleteTraps();
            }
            catch(Exception mainex)
            {
                // Errors from loading, such as the ERR_TABLE_NOT_FOUND message that
                // LoadUserDefinedTraps produces, end here as a message box and leave the grid
                // unbound.
                MessageBox.Show(mainex.Message,MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnUnimport_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The admin check comes before the selection check, so a non-admin gets the
                // permission error even with nothing selected.
                if (!App.IsUserOMEAdmin())
                {
                    MessageBox.Show(MIBImport.Resources.MibImport.ERR_OME_DB_PERMISSION_DENIED, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // An empty selection throws ERR_TRAP_NOT_SELECTED, and the catch at the end turns
                // it into a log entry, a cleared status bar and a message box.
                if (dgTraps.SelectedItems.Count > 0)
                {
                    MessageBoxResult mBxResult;
                    mBxResult = MessageBox.Show(MIBImport.Resources.MibImport.CNF_REMOVETRAP_CHOICE, App.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                    if (mBxResult == MessageBoxResult.Yes)
                    {
                        BackgroundWorker bWorkerIndex = new BackgroundWorker();
                        bWorkerIndex.DoWork += new DoWorkEventHandler((s, args) =>
                        {
                            // This is the grid's SelectedItems collection passed at
                            // RunWorkerAsync; it is enumerated on the worker thread.
                            var selectedTraps = (System.Collections.IList)args.Argument;
                            foreach (EventSource item in selectedTraps)
                            {
                                logProgress(string.Format("{0} : {1}", item, MIBImport.Resources.MibImport.LOG_DELETE_TRAP_START));
                                // The trap is read again from the database by the selected row's
                                // id, so the ids come from current data and a trap that shares
                                // another's name is still the one deleted.
                                EventSource objTrap = EventSource.GetAllEventSources().Where(x => x.EventSourceId == item.EventSourceId).FirstOrDefault();
                                // Dispatcher.Invoke is synchronous, so the worker waits until the
                                // status bar has been updated on the UI thread before it starts
                                // the delete.
                                Application.Current.Dispatcher.Invoke(new UIDelegate(UpdateStatusbar), DispatcherPriority.Render, string.Format(MIBImport.Resources.MibImport.UPD_DELETE_TRAP, objTrap.EventSourceName), (int)Status.info);
                                // Each trap gets its own SQL batch. If one throws, the loop stops,
                                // later traps are not deleted, earlier ones stay deleted, and
                                // Result is never set to true.
                                DeleteTrap(objTrap.EventCategoryId, objTrap.EventSourceId, objTrap.EventSourceName);
                                logProgress(string.Format("{0} : {1}", item, MIBImport.Resources.MibImport.LOG_DELETE_TRAP_END));
                            }

                            // A true result is the only signal the completion handler uses to
                            // reload the grid.
                            args.Result = true;
                            return;
                        });
                        bWorkerIndex.RunWorkerCompleted += new RunWorkerCompletedEventHandler((csender, cargs) =>
                        {
                            try
                            {
                                // When DoWork has thrown, reading cargs.Result throws; the catch
                                // below logs and shows that error, and the grid is not reloaded.
                                if ((cargs.Result != null) && ((bool)cargs.Result))
                                {
                                    LoadUserDefinedTraps();
                                    CanDeleteTraps();
                                    UpdateStatusbar(MIBImport.Resources.MibImport.UPD_SUCC_DELETE_TRAP, (int)Status.normal);
                                }
                            }
                            catch (Exception ex)
                            {
                                Utility.LogException(ex);
                                MessageBox.Show(ex.Message, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            finally
                            {
                                // Placed in finally so the wait screen is cleared whether the
                                // reload succeeds or fails.
                                OperationInProgress(false);
                            }
                            return;
                        });
                        // The wait screen is shown before the worker starts, and the completion
                        // handler clears it.
                        OperationInProgress(true);
                        bWorkerIndex.RunWorkerAsync(this.dgTraps.SelectedItems);
                    }
                }
                else
                {
                    throw (new Exception(MIBImport.Resources.MibImport.ERR_TRAP_NOT_SELECTED));
                }
            }
            catch (Exception Genex)
            {
                logProgress(Genex.Message);
                ResetStatusBar();
                System.Windows.MessageBox.Show(Genex.Message, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        /// <summary>
        /// Reads every event source and binds a lazy filter that keeps only UserDefinedEvent == 3,
        /// then clears any grid filter and the filter box so the new rows are all visible.
        /// </summary>
        private void LoadUserDefinedTraps()
        {
            try
            {
                List<EventSource> allEventSources = EventSource.GetAllEventSources();
                IEnumerable<EventSource> UserDefinedTraps = allEventSources.Where(objUserDefined => objUserDefined.UserDefinedEvent == 3);
                dgTraps.ItemsSource = UserDefinedTraps;
                dgTraps.FilterDescriptors.Clear();
                // Clearing the text also raises txtFilterText_TextChanged, which clears the
                // descriptors again and adds one with an empty value.
                txtFilterText.Text = string.Empty;
            }
            catch (SqlException sqlEx)
            {
                // A missing EventSource table is recognized by its SQL error text and turned into
                // the localized ERR_TABLE_NOT_FOUND message; other SQL errors go back to the
                // caller.
                if (sqlEx.Message.Contains("Invalid object name 'dbo.EventSource'."))
                {
                    throw (new Exception(MIBImport.Resources.MibImport.ERR_TABLE_NOT_FOUND));
                }
                else
                {
                    throw (sqlEx);
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Only forwards to GenerateAndRunDeleteTrapQueries; exceptions reach the worker's DoWork
        /// unchanged.
        /// </summary>
        private void DeleteTrap(int CatId, int EventSourceId, string EventSourceName)
        {
            try
            {
                GenerateAndRunDeleteTrapQueries(CatId, EventSourceId, EventSourceName);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds one T-SQL batch that removes the trap's severity configuration and varbind
        /// mappings before the EventSource row itself, then, for a nonzero CatId, removes the
        /// category if no event source still uses it and it is not built in. Example: CatId 7 with
        /// this trap as its last member leaves IF NOT EXISTS true, so category 7 is deleted when
        /// IsBuiltIn=0; if another trap still has category 7, the category stays.
        /// </summary>
        private void GenerateAndRunDeleteTrapQueries(int CatId, int EventSourceId, string EventSourceName)
        {
            try
            {
                String strQuery = "";
                ArrayList arrQueries = new ArrayList();

                strQuery = "delete from SNMPEventSeverityConfiguration where EventSourceId = " + EventSourceId;
                arrQueries.Add(strQuery);

                strQuery = "delete from SNMPEventVarBindMapping where EventSourceId = " + EventSourceId;
                arrQueries.Add(strQuery);

                strQuery = "delete from EventSource where EventSourceId = " + EventSourceId;
                arrQueries.Add(strQuery);

                // A CatId of 0 leaves out the whole category clean-up block.
                if (CatId != 0)
                {
                    strQuery = "IF NOT EXISTS ( Select 1 FROM EventSource Where EventCategoryId = " + CatId + ")";
                    arrQueries.Add(strQuery);

                    strQuery = "BEGIN";
                    arrQueries.Add(strQuery);

                    strQuery = "IF EXISTS ( Select 1 FROM EventCategory Where IsBuiltIn=0 and EventCategoryId = " + CatId + ")";
                    arrQueries.Add(strQuery);

                    strQuery = "BEGIN";
                    arrQueries.Add(strQuery);

                    strQuery = "delete from EventCategory where IsBuiltIn=0 and EventCategoryId = " + CatId;
                    arrQueries.Add(strQuery);

                    strQuery = "END";
                    arrQueries.Add(strQuery);

                    strQuery = "END";
                    arrQueries.Add(strQuery);
                }               

                // The lines are joined with newlines into a single command text, so the nested
                // IF/BEGIN/END blocks are parsed together with the deletes.
                Utility.RunSQLCommand(String.Join(Environment.NewLine, (String[])arrQueries.ToArray(typeof(String))));
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region Common Functions

        /// <summary>
        /// Writes each query as one line and replaces any existing file; an empty list shows
        /// ERR_QUERIES_NOT_GENERATED and writes no file.
        /// </summary>
        protected void writeToFile(ArrayList objArrQuery, string strfileName)
        {
            try
            {
                if (objArrQuery.Count > 0)
                {
                    String[] strArr = (String[])objArrQuery.ToArray(typeof(String));
                    System.IO.File.WriteAllLines(strfileName, strArr);
                }
                else
                {
                    MessageBox.Show(MIBImport.Resources.MibImport.ERR_QUERIES_NOT_GENERATED, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Logging failures are shown in a message box and not passed on, so a logging error does
        /// not stop a delete in progress.
        /// </summary>
        protected void logProgress(string logMessage)
        {
            try
            {
                Utility.LogProgress(logMessage);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, MIBImport.Resources.MibImport.PRODUCT_NAME);
            }
        }

        /// <summary>
        /// Text that starts with a letter filters on EventSourceName, and anything else filters on
        /// SNMPEnterpriseOID, both with Contains. For example "linkDown" filters names and "1.3.6"
        /// filters OIDs. The pattern checks only the start of the text, so "a.b" still counts as a
        /// name.
        /// </summary>
        private void txtFilterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtFilterText.Text != null)
            {
                this.dgTraps.FilterDescriptors.Clear();

                if (Regex.IsMatch(txtFilterText.Text, @"^[a-zA-Z]+[a-zA-Z0-9]*"))
                {
                    // Getting name column
                    Telerik.Windows.Controls.GridViewColumn nameColumn = this.dgTraps.ColumnFromDisplayIndex(0);

                    // The column at display index 0 only decides whether filtering is allowed; the
                    // descriptor below names its member directly.
                    if (nameColumn.IsFilterable)
                    {
                        // Preparing a filter descriptor
                        FilterDescriptor nameDescriptor = new FilterDescriptor();
                        nameDescriptor.Member = "EventSourceName";
                        nameDescriptor.Operator = FilterOperator.Contains;
                        nameDescriptor.Value = txtFilterText.Text;

                        // Adding the filter descriptor to the collection
                        this.dgTraps.FilterDescriptors.Add(nameDescriptor);
                    }
                }
                else
                {
                    // Getting Enterprise OID Column
                    Telerik.Windows.Controls.GridViewColumn nameColumn = this.dgTraps.ColumnFromDisplayIndex(4);

                    // The column at display index 4 is checked only for IsFilterable; the filter
                    // itself targets SNMPEnterpriseOID by name.
                    if (nameColumn.IsFilterable)
                    {
                        // Preparing a filter descriptor
                        FilterDescriptor nameDescriptor = new FilterDescriptor();
                        nameDescriptor.Member = "SNMPEnterpriseOID";
                        nameDescriptor.Operator = FilterOperator.Contains;
                        nameDescriptor.Value = txtFilterText.Text;

                        // Adding the filter descriptor to the collection
                        this.dgTraps.FilterDescriptors.Add(nameDescriptor);
                    }
                }
            }
        }

        #endregion

        #region Delegates
        /// <summary>
        /// Define the event handler.
        /// </summary>
        public delegate void UpdateStatusBarEventHandler(string message, int StatusLevel);
        /// <summary>
        /// Has the same signature as UpdateStatusbar so the worker can pass that method to
        /// Dispatcher.Invoke.
        /// </summary>
        private delegate void UIDelegate(string message, int level);

        public delegate void ShowWaitScreen(bool b);

        #endregion

        private void UpdateStatusbar(string Message, int Status)
        {
            if (UpdateStatusBar != null)
            {
                UpdateStatusBar(Message, Status);
            }
        }

        /// <summary>
        /// Sends an empty message with Status.none to clear the host's status bar.
        /// </summary>
        private void ResetStatusBar()
        {
            if (UpdateStatusBar != null)
            {
                UpdateStatusBar("", (int)Status.none);
            }
        }

        private void CanDeleteTraps()
        {
            // Items.Count is read again after every reload, so deleting the last user-defined trap
            // disables the button.
            btnUnimport.IsEnabled = (App.IsOMEssentials && (dgTraps.Items.Count > 0));
        }

        private void lstUnImportMibs_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SelectTrapToDelete();
        }

        /// <summary>
        /// Shows a "selected" hint when rows are selected, a "select a trap" prompt when rows exist
        /// but none is selected, and nothing when the grid is empty.
        /// </summary>
        private void SelectTrapToDelete()
        {
            if (dgTraps.SelectedItems.Count > 0)
            {
                UpdateStatusbar(MIBImport.Resources.MibImport.UPD_DELETE_TRAP_SELECTED, (int)Status.info);
            }
            else
            {
                if (dgTraps.Items.Count > 0)
                {
                    UpdateStatusbar(MIBImport.Resources.MibImport.UPD_DELETE_TRAP_SELECT, (int)Status.info);
                }
            }
        }

        /// <summary>
        /// Keyboard selection changes refresh the status hint in the same way as mouse clicks.
        /// </summary>
        private void lstUnImportMibs_KeyUp(object sender, KeyEventArgs e)
        {
            SelectTrapToDelete();
        }
    }
}
