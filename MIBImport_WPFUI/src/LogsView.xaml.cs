/*
 * Shows the application's shared log collection in a list and offers a help page and a log export.
 * The help button opens a localized help file in the default browser; if that fails, the error is
 * shown in a message box and logged. A successful export is reported through the UpdateStatusBar
 * event, which a hosting view can subscribe to. Loading the control runs InitializeControls.
 */
namespace MIBImport_WPFUI
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics;
    using System.Globalization;

    using System.IO;
    using MIBImport.Resources;

    public partial class LogsView : UserControl
    {
        /// <summary>
        /// The handler receives the message text and a status level; callers here pass a Status
        /// enum value cast to int.
        /// </summary>
        public delegate void UpdateStatusBarEventHandler(string message, int StatusLevel);
        public event UpdateStatusBarEventHandler UpdateStatusBar;

        /// <summary>
        /// This path is resolved against the working directory current when the control is
        /// constructed, not when it is used.
        /// </summary>
        private string LogFilePath = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(),"MibImportlog.txt");

        /// <summary>
        /// Constructor
        /// </summary>
        public LogsView()
        {
            InitializeComponent();
            // The list binds directly to App.Log, and DisplayMemberPath makes each row show that
            // item's LogEntry property.
            logs.ItemsSource = App.Log;
            logs.DisplayMemberPath = "LogEntry";
        }

        #region UI methods

        /// <summary>
        /// Checks for the log file in LogsView control.
        /// </summary>
        private void InitializeControls()
        {
            try
            {
                System.IO.File.Exists(LogFilePath);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Executes when help button is clicked on LogsView control.
        /// Provides link to the logs help page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // The two-letter language of the current culture, such as "en" for English cultures,
            // selects which localized help file opens.
            string language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            try
            {
                System.Diagnostics.Process.Start(Utility.GetDefaultBrowser(), "file:///" + Utility.GetHelpFilePath(language, "logs"));
            }
            catch (Exception exc)
            {
                MessageBox.Show(MIBImport.Resources.MibImport.ERR_HELP_DISPLAY, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                Utility.LogException(exc);
            }
        }

        private void btnExportLogs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The status bar is updated only when ExportLogs returns true; a false result
                // leaves it unchanged and shows no message.
                if (Utility.ExportLogs())
                {
                    UpdateStatusbar(MibImport.UPD_LOGS_EXPORTED, (int)Status.info);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region events
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeControls();
        }

        #endregion

        #region Private methods
        private void UpdateStatusbar(string Message, int Status)
        {
            // With no subscribers the event field is null, so raising it without this check would
            // throw a NullReferenceException.
            if (UpdateStatusBar != null)
                UpdateStatusBar(Message, Status);
        }
        #endregion


    }
}
