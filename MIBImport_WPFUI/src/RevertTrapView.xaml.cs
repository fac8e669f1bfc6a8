/*
 * Shows SNMP trap event sources flagged in dbo.EventSource with UserDefinedEvent=4 and lets an
 * administrator restore the selected ones to the rows kept in the [Default] schema. Loading and
 * reverting each run on a BackgroundWorker, with OperationInProgress raised true before the work
 * and false when it completes. UpdateStatusBar carries progress text to the host. On load,
 * InitializeControls fills the grid's combo columns, starts the query and sets the save button.
 * After a revert, ResetEditView clears the filter and runs that same load again. objMibData is
 * filled by the load worker and bound to the grid in its completion handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using ControlLibrary.Controls;
using System.ComponentModel;
using System.Text.RegularExpressions;
using DataProvider;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using System.Globalization;
using DataProvider.ItaData.DeviceData;
using System.IO;
using System.Security;
using System.Security.Principal;

namespace MIBImport_WPFUI
{
    /// <summary>
    /// Interaction logic for RevertTrapView.xaml
    /// </summary>
    public partial class RevertTrapView : UserControl
    {
        /// <summary>
        /// The flag is true to show the host's wait screen and false to hide it.
        /// </summary>
        public delegate void ShowWaitScreen(bool b);
        /// <summary>
        /// StatusLevel carries an ImportEventStatus value cast to int, such as Running, Successfull
        /// or None.
        /// </summary>
        public delegate void UpdateStatusBarEventHandler(string message, int StatusLevel);
        /// <summary>
        /// Matches UpdateStatusbar so the revert worker can call it on the UI thread through
        /// Dispatcher.Invoke.
        /// </summary>
        private delegate void UIDelegate(string message, int level);

        public event UpdateStatusBarEventHandler UpdateStatusBar;

        public event ShowWaitScreen OperationInProgress;

        /// <summary>
        /// Written on the load worker's thread and read in its completion handler on the UI thread;
        /// it holds null after a failed query.
        /// </summary>
        private List<MibData> objMibData;

        public RevertTrapView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeControls();
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // The two-letter language of the current culture, for example "en", selects which
            // localized help file is opened.
            string locale = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            try
            {
                // Opens the help file through a file URL in the default browser. Any failure, such
                // as a missing browser or file, is logged and reported, not rethrown.
                System.Diagnostics.Process.Start(Utility.GetDefaultBrowser(), "file:///" + Utility.GetHelpFilePath(locale, "Revert Trap"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(MIBImport.Resources.MibImport.ERR_HELP_DISPLAY, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                Utility.LogException(ex);
            }
        }

        private void InitializeControls()
        {
            try
            {
                objMibData = new List<MibData>();
                ShowSeverity();
                LoadEditedTraps();
                // The load above is asynchronous, so this first call sees the rows the grid
                // already had; the completion handler calls it again with the new count.
                AllowTrapsImportInEssentialsDB(dgTraps.Items.Count);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ResetEditView()
        {
            txtFilterText.Text = "";
            InitializeControls();
        }

        private void ShowSeverity()
        {
            // Ids are strings to match the Severity column, which the list query converts to
            // varchar.
            List<Severity> severityList = new List<Severity>();
            List<EventCategory> eventcategoryList = new List<EventCategory>();
            eventcategoryList.AddRange(Event.GetAllEventCategories());
            severityList.Add(new Severity("1", "Unknown"));
            severityList.Add(new Severity("2", "Info"));
            severityList.Add(new Severity("4", "Normal"));
            severityList.Add(new Severity("8", "Warning"));
            severityList.Add(new Severity("16", "Critical"));
            severityList.Add(new Severity("100", "By Varbind Value"));
            dgTraps.AutoGenerateColumns = false;
            // Each combo column is looked up by name and skipped if the grid does not define it.
            if (dgTraps.Columns["Severity"] != null)
                ((Telerik.Windows.Controls.GridViewComboBoxColumn)dgTraps.Columns["Severity"]).ItemsSource = severityList;
            dgTraps.AutoGenerateColumns = false;
            if (dgTraps.Columns["EventCategoryName"] != null)
                ((Telerik.Windows.Controls.GridViewComboBoxColumn)dgTraps.Columns["EventCategoryName"]).ItemsSource = eventcategoryList;
        }

        private void UpdateStatusbar(string Message, int Status)
        {
            if (UpdateStatusBar != null)
            {
                UpdateStatusBar(Message, Status);
            }
        }

        private void LoadEditedTraps()
        {
            try
            {
                // Hidden again in the finally block of the completion handler, whether binding
                // succeeded or failed.
                OperationInProgress(true);
                System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
                worker.DoWork += (s, args) =>
                {
                    objMibData = new List<MibData>();
                    // The list is replaced by the query result, or by null if the query failed.
                    objMibData = SearchEditedEventsFromDB();
                    // A failed query has shown its error and returned null; the grid is then left
                    // as it was.
                    args.Result = objMibData != null;
                };
                worker.RunWorkerCompleted += (csender, cargs) =>
                {
                    try
                    {
                        // Reading Result rethrows any exception raised in DoWork; the catch below
                        // then logs and shows it.
                        if (cargs.Result != null)
                        {
                            bool result = (bool)cargs.Result;
                            if (result)
                            {
                                // Clearing the source first makes the grid drop its old rows
                                // before the new list is bound.
                                dgTraps.ItemsSource = null;
                                dgTraps.ItemsSource = objMibData;
                                AllowTrapsImportInEssentialsDB(dgTraps.Items.Count);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Utility.LogException(ex);
                        MessageBox.Show(ex.Message, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    finally
                    {
                        OperationInProgress(false);
                    }
                };
                worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void txtFilterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtFilterText.Text != null)
            {
                // Only one filter is ever active: the previous one is removed on every keystroke.
                dgTraps.FilterDescriptors.Clear();
                // The pattern has no end anchor, so any text starting with a letter filters by
                // Name. For example "cpu" keeps names containing "cpu", while ".1.3.6" or "1.3"
                // (or empty text) falls to the EnterpriseOID branch.
                if (Regex.IsMatch(txtFilterText.Text, @"^[a-zA-Z]+[a-zA-Z0-9]*"))
                {
                    //This will search given string from anywhere in the particular Name cell.
                    Telerik.Windows.Controls.GridViewColumn viewname = dgTraps.ColumnFromDisplayIndex(0);

                    // The filterable flag is read from the column at display position 0, while the
                    // filter itself targets the Name property. Reordering the columns changes
                    // which column is checked.
                    if (viewname.IsFilterable == true)
                    {

                        FilterDescriptor filterNamePattern = new FilterDescriptor();

                        filterNamePattern.Member = "Name";

                        filterNamePattern.Operator = FilterOperator.Contains;
                        filterNamePattern.Value = txtFilterText.Text;

                        dgTraps.FilterDescriptors.Add(filterNamePattern);
                    }
                }
                else
                {
                    // This will search given string from anywhere in the particular EnterpriseOID cell.
                    Telerik.Windows.Controls.GridViewColumn enterpriseOID = dgTraps.ColumnFromDisplayIndex(4);

                    // Same check as above, on the column at display position 4, before filtering
                    // the EnterpriseOID property.
                    if (enterpriseOID.IsFilterable == true)
                    {
                        FilterDescriptor filterOIDPattern = new FilterDescriptor();

                        filterOIDPattern.Member = "EnterpriseOID";

                        filterOIDPattern.Operator = FilterOperator.Contains;
                        filterOIDPattern.Value = txtFilterText.Text;

                        dgTraps.FilterDescriptors.Add(filterOIDPattern);
                    }
                }
            }
        }

        private List<MibData> SearchEditedEventsFromDB()
        {
            try
            {
                string strQuery = "";
                // Reads the default values from [Default].EventSource, not the edited ones, for
                // every id flagged UserDefinedEvent=4 in dbo.EventSource. Aliases match the
                // MibData property names that ExecuteQuery maps to. Ids, severity and generic trap
                // id come back as strings, and a null specific trap id becomes 0.
                strQuery = @"select convert(varchar,EventSourceId) as EventPackageID,EventCategoryId,EventSourceName as Name,
                                EventSourceDescription as Description,convert(varchar,Severity) as Severity,FormatString,SNMPEnterpriseOID as EnterpriseOID,
                                convert(varchar,SNMPGenericTrapID) as GenericTrapID,case when (SNMPSpecificTrapID is null) then 0 else SNMPSpecificTrapID end as SpecificTrapID from [Default].EventSource where EventSourceId in (select EventSourceId from dbo.EventSource where UserDefinedEvent=4)";
                // The context is disposed when the using block ends, on success or failure.
                using (DeviceDataContext deviceDataContext = new DeviceDataContext(ConnectionPool.Checkout()))
                {
                    IEnumerable<MibData> result = deviceDataContext.ExecuteQuery<MibData>(strQuery);
                    return result.ToList<MibData>();
                }
            }

            catch (Exception ex)
            {
                // Runs on the load worker's thread. Returning null makes DoWork report false, so
                // the grid keeps its rows.
                MessageBox.Show(ex.Message, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        private void AllowTrapsImportInEssentialsDB(int trapsCount)
        {
            // Saving is possible only in Essentials mode and with at least one listed trap. For
            // example, zero rows always disable the button.
            if (App.IsOMEssentials && trapsCount > 0)
                this.btnSaveChanges.IsEnabled = true;
            else
                this.btnSaveChanges.IsEnabled = false;
        }

        private void btnSaveChanges_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The permission check comes before the selection check, so a non-admin is refused
                // even with nothing selected.
                if (!App.IsUserOMEAdmin())
                {
                    MessageBox.Show(MIBImport.Resources.MibImport.ERR_OME_DB_PERMISSION_DENIED, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else if (dgTraps.SelectedItems.Count > 0)
                {
                    var choice = MessageBox.Show(MIBImport.Resources.MibImport.CNF_REVERTTRAP_CHOICE, App.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (choice == MessageBoxResult.Yes)
                    {
                        BackgroundWorker worker = new BackgroundWorker();

                        worker.DoWork += (s, args) =>
                        {
                            GenerateAndRunRevertTrapQueries(args.Argument);
                            // Set only when every query was built and run. If the call throws,
                            // reading Result in the completion handler rethrows and the catch
                            // there reports it.
                            args.Result = true;
                        };
                        worker.RunWorkerCompleted += (csender, cargs) =>
                        {
                            // Hidden first, so the reload that ResetEditView starts shows and
                            // hides its own wait screen.
                            OperationInProgress(false);
                            try
                            {
                                if (cargs.Result != null)
                                {
                                    bool result = (bool)cargs.Result;
                                    if (result)
                                    {
                                        // Clears the filter and reloads, so reverted traps leave
                                        // the list.
                                        ResetEditView();
                                        UpdateStatusbar(string.Format(MIBImport.Resources.MibImport.UPD_SUCC_REVERT_TRAP, dgTraps.SelectedItems.Count.ToString()), (int)ImportEventStatus.Successfull);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Utility.LogException(ex);
                                MessageBox.Show(ex.Message, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        };
                        // Shown just before the worker starts. The completed handler always hides
                        // it again.
                        OperationInProgress(true);
                        // The grid's selected items collection itself is passed; the worker casts
                        // it to IList and reads each entry as MibData.
                        worker.RunWorkerAsync(dgTraps.SelectedItems);
                    }
                }
                else
                {
                    // An empty selection is raised as an exception so the catch below logs it,
                    // clears the status bar and shows the message.
                    throw new Exception(MIBImport.Resources.MibImport.ERR_TRAP_NOT_SELECTED);
                }
            }
            catch (Exception ex)
            {
                logProgress(ex.Message);
                ResetStatusBar();
                MessageBox.Show(ex.Message, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds one SQL batch for all selected traps and runs it with a single RunSQLCommand
        /// call. Each trap gets a guarded BEGIN…END block of seven pieces. The block deletes the
        /// trap's severity and varbind rows, copies category, format string, severity and flag back
        /// from [Default].EventSource, and re-inserts the default varbind and severity rows with
        /// IsBuiltIn set to 1.
        /// </summary>
        private void GenerateAndRunRevertTrapQueries(object paraObjMibData)
        {
            try
            {
                string strQuery = "";
                ArrayList revertqueries = new ArrayList();
                foreach (MibData obj in (IList)paraObjMibData)
                {
                    int eventSourceId;
                    // Convert.ToString turns a null id into an empty string, so rows without a
                    // numeric id are skipped with no log or status entry. Only the parsed integer
                    // is placed in the SQL text.
                    if (!int.TryParse(Convert.ToString(obj.EventPackageID), out eventSourceId))
                        continue;

                    // Log progress
                    logProgress(String.Format("{0} : {1}", obj.Name, MIBImport.Resources.MibImport.LOG_REVERT_TRAP_START));
                    // Status message
                    Application.Current.Dispatcher.Invoke(new UIDelegate(UpdateStatusbar), DispatcherPriority.Render, new object[] { string.Format(MIBImport.Resources.MibImport.UPD_REVERT_TRAP, obj.Name), (int)ImportEventStatus.Running });

                    // The guard is evaluated when the batch runs, so a trap that no longer carries
                    // flag 4 is left untouched. For id 1234 the block starts "if exists (select 1
                    // from dbo.EventSource where EventSourceId = 1234 and UserDefinedEvent=4)".
                    strQuery = @"if exists (select 1 from dbo.EventSource where EventSourceId = " + eventSourceId + @" and UserDefinedEvent=4)";
                    revertqueries.Add(strQuery);
                    strQuery = "BEGIN";
                    revertqueries.Add(strQuery);
                    // Deletes come before the inserts below, so the custom rows are replaced
                    // rather than added to.
                    strQuery = @"delete from dbo.SNMPEventSeverityConfiguration where EventSourceId = " + eventSourceId;
                    revertqueries.Add(strQuery);
                    strQuery = @"delete from dbo.SNMPEventVarBindMapping where EventSourceId = " + eventSourceId;
                    revertqueries.Add(strQuery);
                    // UserDefinedEvent takes the default row's value, so the trap drops out of the
                    // list query unless that value is also 4.
                    strQuery = @"update dbo.EventSource set EventCategoryId=DefEventSource.EventCategoryId,
                                FormatString=DefEventSource.FormatString,Severity=DefEventSource.Severity,
                                UserDefinedEvent=DefEventSource.UserDefinedEvent from dbo.EventSource as dboEventSource
                                inner join [Default].EventSource as DefEventSource on 
                                dboEventSource.EventSourceId=DefEventSource.EventSourceId where dboEventSource.EventSourceId=" + eventSourceId;
                    revertqueries.Add(strQuery);
                    strQuery = @"insert into dbo.SNMPEventVarBindMapping(EventSourceId,VarBindOID,VarBindValue,MappedText,IsBuiltIn) 
                                select EventSourceId,VarBindOID,VarBindValue,MappedText,1 from [Default].SNMPEventVarBindMapping where EventSourceId=" + eventSourceId;
                    revertqueries.Add(strQuery);
                    strQuery = @"insert into dbo.SNMPEventSeverityConfiguration(EventSourceId,VarBindOID,VarBindValue,Severity,IsBuiltIn) 
                            select EventSourceId,VarBindOID,VarBindValue,Severity,1 from [Default].SNMPEventSeverityConfiguration where EventSourceId=" + eventSourceId;
                    revertqueries.Add(strQuery);
                    strQuery = "END";
                    revertqueries.Add(strQuery);

                    // Log success
                    logProgress(String.Format("{0} : {1}", obj.Name, MIBImport.Resources.MibImport.LOG_REVERT_TRAP_END));
                }
                // The blocks are joined with newlines into one command text, for example two traps
                // give eighteen lines.
                Utility.RunSQLCommand(string.Join(Environment.NewLine, (String[])revertqueries.ToArray(typeof(string))));
            }
            catch (Exception)
            {
                // Rethrown so the error reaches the worker's completion handler through its
                // Result.
                throw;
            }
        }

        /// <summary>
        /// Writes one query per line to the given file. An empty list shows an error and creates no
        /// file.
        /// </summary>
        protected void writeToFile(ArrayList objArrQuery, string strfileName)
        {
            try
            {
                if (objArrQuery.Count > 0)
                {
                    string[] result = (String[])objArrQuery.ToArray(typeof(string));
                    File.WriteAllLines(strfileName, result);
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
        /// Also called from the revert worker's thread. A logging failure is shown as a message
        /// rather than passed to the caller.
        /// </summary>
        protected void logProgress(string logMessage)
        {
            try
            {
                Utility.LogProgress(logMessage);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, MIBImport.Resources.MibImport.PRODUCT_NAME);
            }
        }

        /// <summary>
        /// Sends empty text with status None to clear the host's status bar.
        /// </summary>
        private void ResetStatusBar()
        {
            if (UpdateStatusBar != null)
            {
                UpdateStatusBar("", (int)ImportEventStatus.None);
            }
        }
    }
}
