/*
 * Lets the user pick one event message from a grid and hands the choice back through public
 * fields. On construction it reads distinct source name and message pairs from Event rows whose
 * EventSourceID is -1. It then parses each message for its enterprise OID, generic trap id and
 * specific trap id before filling the grid. OK stores the selected row and sets boolDialogResult
 * to true, while Cancel sets it to false; both close the enclosing RadWindow, after which the host
 * reads these fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using MIBImport.Resources;
using Telerik.Windows.Controls;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using DataProvider;
using System.Collections;
using DataProvider.ItaData.DeviceData;

namespace MIBImport_WPFUI
{
    public partial class SearchUnknowTrapPopup : UserControl
    {
        #region class constructor
        #region "Local Variable"
        /// <summary>
        /// These are the results the host reads after the window closes; boolDialogResult is true
        /// only when OK closed it with a row selected.
        /// </summary>
        public bool boolDialogResult;
        public List<MibData> objUnknownTraps;
        public MibData objSelectedUnknownTrap;
        #endregion

        public SearchUnknowTrapPopup()
        {
            InitializeComponent();
            InitializeControls();
        }
        #endregion

        private void InitializeControls()
        {
            try
            {
                boolDialogResult = false;
                objUnknownTraps = new List<MibData>();
                objUnknownTraps = mySearchUnknowTrapsFromDB();

                int EnterpriseStartIndex;
                int GenericStartIndex;
                int SpecificStartIndex;
                int EndIndex;

                // If the query failed, it has shown its error and the list is empty.
                foreach (MibData objDisplayData in objUnknownTraps)
                {
                    EnterpriseStartIndex = -1;
                    GenericStartIndex = -1;
                    SpecificStartIndex = -1;
                    EndIndex = -1;

                    // Each marker is searched for separately, and only its presence is checked
                    // below, not the order of the markers.
                    EnterpriseStartIndex = objDisplayData.FormatString.IndexOf("Enterprise:");
                    GenericStartIndex = objDisplayData.FormatString.IndexOf("Trap Ids:Generic:");
                    SpecificStartIndex = objDisplayData.FormatString.IndexOf("Specific:");
                    EndIndex = objDisplayData.FormatString.IndexOf("; (");

                    if (EnterpriseStartIndex >= 0 && GenericStartIndex >= 0 && SpecificStartIndex >= 0 && EndIndex >= 0)
                    {
                        // The value starts one character past "Enterprise:" and stops one
                        // character before "Trap Ids:Generic:". For "Enterprise: 1.2,Trap Ids:..."
                        // it starts at index 12 with length 16 - 0 - 11 - 2 = 3, giving "1.2",
                        // without the separator.
                        objDisplayData.EnterpriseOID = objDisplayData.FormatString.Substring((EnterpriseStartIndex + "Enterprise:".Length + 1),(GenericStartIndex - EnterpriseStartIndex - "Enterprise:".Length - 2));
                        // Takes the text right after "Trap Ids:Generic:" and drops the one
                        // separator before "Specific:". For "Trap Ids:Generic:6,Specific:5; (" it
                        // starts at 17 with length 19 - 0 - 17 - 1 = 1, giving "6".
                        objDisplayData.GenericTrapID = objDisplayData.FormatString.Substring((GenericStartIndex + "Trap Ids:Generic:".Length),(SpecificStartIndex - GenericStartIndex - "Trap Ids:Generic:".Length - 1));
                        // The specific id runs from after "Specific:" up to "; (". In the same
                        // example it starts at 28 with length 29 - 19 - 9 = 1, giving 5. Text that
                        // is not a number throws, so control goes to the catch below and the grid
                        // is not filled.
                        objDisplayData.SpecificTrapID = Convert.ToInt32(objDisplayData.FormatString.Substring((SpecificStartIndex + "Specific:".Length), (EndIndex - SpecificStartIndex - "Specific:".Length)));
                    }
                    else
                    {
                        // A message without all four markers still gets a row, with placeholder
                        // values instead of parsed ids.
                        objDisplayData.EnterpriseOID = "NotFound";
                        objDisplayData.GenericTrapID = "NotFound";
                        objDisplayData.SpecificTrapID = 0;
                    }
                }

                dgUnknownTraps.ItemsSource = objUnknownTraps;
                // Cleared so that a host reading the field after Cancel finds no trap.
                this.objSelectedUnknownTrap = null ;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, MibImport.PRODUCT_NAME, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private List<MibData> mySearchUnknowTrapsFromDB()
        {
            try
            {
                #region "Local Variable"
                IEnumerable<MibData> results;
                #endregion

                using (DeviceDataContext objDatatbase = new DeviceDataContext(ConnectionPool.Checkout()))
                {
                    #region Stored procedures call

                    string strQuery = "";
                    // The columns are aliased as Name and FormatString so that each row maps onto
                    // MibData; FormatString is the text that InitializeControls parses.
                    strQuery = "select distinct SourceName as Name,Message as FormatString from Event where EventSourceID=-1";
                    results = objDatatbase.ExecuteQuery<MibData>(strQuery);

                    #endregion
                    // ToList reads every row before the using block disposes the context.
                    return results.ToList();
                }
            }
            catch (Exception Ex)
            {
                System.Windows.MessageBox.Show(Ex.Message, MibImport.PRODUCT_NAME, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                // On failure the error is shown here and an empty list is returned, so the caller
                // gets an empty grid instead of an exception.
                return new List<MibData>();
            }
        }

        private void btnCancel_Click_1(object sender, RoutedEventArgs e)
        {
            this.boolDialogResult = false;
            // Closing relies on this control being hosted inside a RadWindow ancestor.
            this.ParentOfType<RadWindow>().Close(); 
        }

        private void btnOK_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no row selected, OK only shows an error and leaves the window open.
                if (dgUnknownTraps.SelectedItem == null)
                {
                    System.Windows.MessageBox.Show(MibImport.ERR_TRAP_NOT_SELECTED, MibImport.PRODUCT_NAME, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return;
                }

                // The result fields are set before Close so that they are already filled when the
                // host reacts to the window closing.
                this.boolDialogResult = true;
                this.objSelectedUnknownTrap = (MibData)dgUnknownTraps.SelectedItem;
                this.ParentOfType<RadWindow>().Close(); 
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, MibImport.PRODUCT_NAME, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
    }
}
