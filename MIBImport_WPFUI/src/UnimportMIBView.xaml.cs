/*
 * Lists event categories in a tree and deletes the selected imported MIB's category together with
 * its traps. Loading fills the tree from AllEventCategories only under OME Essentials, and enables
 * the unimport button only then and only when the tree has items. An unimport runs after three
 * checks pass: a selection, admin rights and a Yes in the confirmation. It raises
 * OperationInProgress around the database call and reloads the tree afterwards, whether the call
 * succeeded or failed. Status messages reach the host through UpdateStatusBar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MIBImport_BLL;

namespace MIBImport_WPFUI
{
    /// <summary>
    /// Shows the event categories with their traps, and removes an imported MIB's category.
    /// </summary>
    public partial class UnimportMIBView : UserControl
    {
        /// <summary>
        /// StatusLevel carries a Status value cast to int, such as 3 for error or 0 for normal.
        /// </summary>
        public delegate void UpdateStatusBarEventHandler(string message, int StatusLevel);
        public delegate void ShowWaitScreen(bool b);

        public event UpdateStatusBarEventHandler UpdateStatusBar;
        public event ShowWaitScreen OperationInProgress;

        /// <summary>
        /// One instance serves every reload; LoadCategories reinitializes it and rebinds the tree
        /// to its data source.
        /// </summary>
        private readonly AllEventCategories objCategories = new AllEventCategories();

        public UnimportMIBView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadCategories();
        }

        private void LoadCategories()
        {
            try
            {
                if (App.IsOMEssentials)
                {
                    objCategories.InitializeclassEventCategoryDataSource();
                    tvCategories.ItemsSource = objCategories.classEventCategoryDataSource;
                }
                // Outside OME Essentials, or when the reload left the tree empty, the button stays
                // disabled, so the click handler is reached only when there are categories to
                // pick.
                btnUnimport.IsEnabled = App.IsOMEssentials && tvCategories.Items.Count > 0;
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
                // A failed load goes to the log and status bar only; the button keeps whatever
                // state it had before the throw.
                UpdateStatusbar(ex.Message, (int)Status.error);
            }
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Utility.LaunchHelp("Unimport MIB");
            }
            catch (Exception ex)
            {
                MessageBox.Show(MIBImport.Resources.MibImport.ERR_HELP_DISPLAY, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                Utility.LogException(ex);
            }
        }

        private void btnUnimport_Click(object sender, RoutedEventArgs e)
        {
            // Only a classEventCategory node counts; selecting a node of another type gives null
            // and the prompt below.
            classEventCategory objCategory = tvCategories.SelectedItem as classEventCategory;
            if (objCategory == null)
            {
                MessageBox.Show("Select the category of the MIB to unimport.", App.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (!App.IsUserOMEAdmin())
            {
                MessageBox.Show(MIBImport.Resources.MibImport.ERR_OME_DB_PERMISSION_DENIED, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (MessageBox.Show(string.Format("Do you want to unimport {0} and its traps?", objCategory.EventCategoryName), App.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                return;
            }
            // Raised only after every check has passed; the finally block below always lowers it
            // again.
            OperationInProgress(true);
            try
            {
                Utility.LogProgress(string.Format("Unimporting {0}.", objCategory.EventCategoryName));
                // int.Parse throws when the ID is not numeric; the catch handles that like a
                // database error, with a log entry, a status message and a message box.
                TrapQueries.UnimportMIB(int.Parse(objCategory.EventCategoryID)).Execute();
                Utility.LogProgress(string.Format("{0} unimported.", objCategory.EventCategoryName));
                UpdateStatusbar(string.Format("{0} unimported.", objCategory.EventCategoryName), (int)Status.normal);
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
                UpdateStatusbar(ex.Message, (int)Status.error);
                MessageBox.Show(ex.Message, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Reloads on both outcomes, so the tree drops the removed category or shows the
                // unchanged data after a failure, and the button state is recomputed.
                LoadCategories();
                OperationInProgress(false);
            }
        }

        private void UpdateStatusbar(string Message, int Status)
        {
            // With no subscriber the message is dropped; any log entry already written stays.
            if (UpdateStatusBar != null)
            {
                UpdateStatusBar(Message, Status);
            }
        }
    }
}
