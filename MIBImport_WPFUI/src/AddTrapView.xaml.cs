/*
 * Lets the user enter a trap, optionally filled from a picked unknown trap, and saves it as a
 * MibData through TrapQueries.AddTrap. Loading fills the category list and enables Save and search
 * only when App.IsOMEssentials is set. Save checks that the user is an OME admin, validates the
 * fields, and shows the wait screen through OperationInProgress around the database call. Results
 * and errors go to the host through UpdateStatusBar, which may have no subscriber.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using DataProvider.ItaData.DeviceData;
using MIBImport_BLL;
using Telerik.Windows.Controls;

namespace MIBImport_WPFUI
{
    /// <summary>
    /// Adds one trap, entered by the user or taken from the unknown traps that the console
    /// received, as a user-defined event source.
    /// </summary>
    public partial class AddTrapView : UserControl
    {
        public delegate void UpdateStatusBarEventHandler(string message, int StatusLevel);
        public delegate void ShowWaitScreen(bool b);

        public event UpdateStatusBarEventHandler UpdateStatusBar;
        public event ShowWaitScreen OperationInProgress;

        public AddTrapView()
        {
            InitializeComponent();
            cmbSeverity.ItemsSource = TrapQueries.Severities(false);
            // Severity values are strings; Save casts SelectedValue to string, so this preset must
            // stay a string.
            cmbSeverity.SelectedValue = "4";
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // With IsOMEssentials false the category list stays empty, and Save and search
                // stay disabled.
                if (App.IsOMEssentials)
                {
                    cmbCategory.ItemsSource = Event.GetAllEventCategories();
                }
                btnSave.IsEnabled = App.IsOMEssentials;
                btnSearchUnknownTrap.IsEnabled = App.IsOMEssentials;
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
                Utility.LaunchHelp("Add Trap");
            }
            catch (Exception ex)
            {
                MessageBox.Show(MIBImport.Resources.MibImport.ERR_HELP_DISPLAY, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                Utility.LogException(ex);
            }
        }

        /// <summary>
        /// Shows the unknown traps in a RadWindow and fills the form from the one picked.
        /// </summary>
        private void btnSearchUnknownTrap_Click(object sender, RoutedEventArgs e)
        {
            SearchUnknowTrapPopup objPopup = new SearchUnknowTrapPopup();
            RadWindow objWindow = new RadWindow();
            objWindow.Title = "Unknown Traps";
            objWindow.Content = objPopup;
            objWindow.Owner = Window.GetWindow(this);
            objWindow.Width = 700;
            objWindow.Height = 450;
            objWindow.ShowDialog();
            // ShowDialog blocks until the popup closes; the form changes only when the popup
            // reports a positive result and a chosen trap.
            if (objPopup.boolDialogResult && objPopup.objSelectedUnknownTrap != null)
            {
                MibData objTrap = objPopup.objSelectedUnknownTrap;
                txtName.Text = objTrap.Name;
                txtEnterpriseOID.Text = objTrap.EnterpriseOID;
                txtGenericTrapID.Text = objTrap.GenericTrapID;
                txtSpecificTrapID.Text = objTrap.SpecificTrapID.ToString(CultureInfo.InvariantCulture);
                txtFormatString.Text = objTrap.FormatString;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The permission check comes first, so a user without admin rights sees no
                // validation errors.
                if (!App.IsUserOMEAdmin())
                {
                    MessageBox.Show(MIBImport.Resources.MibImport.ERR_OME_DB_PERMISSION_DENIED, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                int intGenericTrapID, intSpecificTrapID;
                // int.TryParse accepts surrounding spaces and a sign, so " 06 " passes as 6 while
                // "6a" fails.
                if (txtName.Text.Trim().Length == 0 || cmbCategory.SelectedValue == null || txtEnterpriseOID.Text.Trim().Length == 0
                    || !int.TryParse(txtGenericTrapID.Text, out intGenericTrapID) || !int.TryParse(txtSpecificTrapID.Text, out intSpecificTrapID))
                {
                    // A validation failure is thrown so it takes the same catch path as database
                    // errors: logged, shown in the status bar and in a message box.
                    throw new Exception("Enter the trap's name, category, enterprise OID, and its generic and specific ids as numbers.");
                }
                MibData objTrap = new MibData();
                objTrap.Name = txtName.Text.Trim();
                // The unboxing cast needs SelectedValue to be a boxed int; anything else throws
                // InvalidCastException into the catch below.
                objTrap.EventCategoryId = (int)cmbCategory.SelectedValue;
                objTrap.EnterpriseOID = txtEnterpriseOID.Text.Trim();
                // Formatting the parsed number normalizes the text, so " 06 " is stored as "6".
                objTrap.GenericTrapID = intGenericTrapID.ToString(CultureInfo.InvariantCulture);
                objTrap.SpecificTrapID = intSpecificTrapID;
                objTrap.Severity = (string)cmbSeverity.SelectedValue;
                objTrap.FormatString = txtFormatString.Text;
                objTrap.Description = "";

                // OperationInProgress is invoked without a subscriber check, so the host must
                // subscribe before Save is used; the finally clears the wait screen whether
                // AddTrap succeeds or throws.
                OperationInProgress(true);
                try
                {
                    TrapQueries.AddTrap(objTrap).Execute();
                }
                finally
                {
                    OperationInProgress(false);
                }
                // Reached only when AddTrap returned, so the log and status line never report a
                // failed save as added.
                Utility.LogProgress(string.Format("Trap {0} added.", objTrap.Name));
                UpdateStatusbar(string.Format("Trap {0} added.", objTrap.Name), (int)Status.normal);
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
                UpdateStatusbar(ex.Message, (int)Status.error);
                MessageBox.Show(ex.Message, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void UpdateStatusbar(string Message, int Status)
        {
            // Having no subscriber is allowed; the message is then dropped.
            if (UpdateStatusBar != null)
            {
                UpdateStatusBar(Message, Status);
            }
        }
    }
}
