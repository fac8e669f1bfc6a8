/*
 * Manages a folder of reference MIB files named "reference_mibs" under the current directory and
 * shows the module names it holds. A single file is picked through a dialog, while a whole folder
 * is imported on a BackgroundWorker. Either way, each file goes through UpdateMIBRepository, which
 * validates it and copies it in, asking on the UI thread before it overwrites a file of the same
 * name. Results reach the host through the UpdateStatusBar event, and the OperationInProgress
 * event raises and clears a wait screen around a folder import. A folder import first saves the
 * native reference directory in MIBRefDir, and the worker's finally block restores it.
 */
namespace MIBImport_WPFUI
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using System.Collections.Generic;
    using System.ComponentModel;
    using MIBImport.Resources;
    using Microsoft.Win32;
    using System.Linq;

    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
        /// <summary>
        /// Raised with true when a folder import starts and with false when it ends or is
        /// cancelled.
        /// </summary>
        public delegate void ShowWaitScreen(bool b);
        /// <summary>
        /// Matches UpdateUI so the worker can hand it to Dispatcher.Invoke along with the two
        /// counts.
        /// </summary>
        private delegate void ProgressDelegate(int count, int TotalCount);

        /// <summary>
        /// Selected MIB File Location Path from open file dialog
        /// </summary>
        private string SelectedMIBPath;

        #region UpdateStatusBarEvent

        /// <summary>
        /// StatusLevel carries a Status enum value cast to int, such as Status.normal, warning,
        /// error or none.
        /// </summary>
        public delegate void UpdateStatusBarEventHandler(string message, int StatusLevel);

        public event UpdateStatusBarEventHandler UpdateStatusBar;
        public event ShowWaitScreen OperationInProgress;
        #endregion

        //Folder in which all MIB files are stored
        private string MIBREPOSITORYPATH = Path.Combine(Directory.GetCurrentDirectory(), "reference_mibs");
        /// <summary>
        /// Holds the native reference MIB directory read just before a folder import, so the
        /// worker's finally block can put it back.
        /// </summary>
        private string MIBRefDir = "";
        public SettingsView()
        {
            InitializeComponent();
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // The two-letter language code, for example "en", chooses which localized help file is
            // opened.
            string lang = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            try
            {
                Process proc = Process.Start(Utility.GetDefaultBrowser(), "file:///" + Utility.GetHelpFilePath(lang, "MIBrepository"));
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(MIBImport.Resources.MibImport.ERR_HELP_DISPLAY, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                Utility.LogException(ex);
                return;
            }
        }

        #region Click Events

        /// <summary>
        /// Adds one file on the UI thread. On success the native data is rebuilt and the list
        /// refreshed; when nothing is copied, a warning is shown instead.
        /// </summary>
        private void btnAddMIBFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlg = new System.Windows.Forms.OpenFileDialog();
                // The dialog reopens in the folder of the last chosen file, or in the current
                // directory on first use.
                if (string.IsNullOrEmpty(SelectedMIBPath))
                {
                    dlg.InitialDirectory = Directory.GetCurrentDirectory();
                }
                else
                {
                    dlg.InitialDirectory = SelectedMIBPath;
                }
                dlg.Filter = "Mib Files (*.mib,*.txt,*.my)|*.mib;*.txt;*.my";
                
                if ((dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK))
                {
                    SelectedMIBPath = Path.GetDirectoryName(dlg.FileName);

                    Utility.LogProgress(string.Format("Selected {0} mib file to add in repository.",dlg.FileName));
                    // Any exception rethrown by UpdateMIBRepository falls to the catch below and
                    // is shown both in the status bar and in a message box.
                    if (UpdateMIBRepository(dlg.FileName))
                    {
                        // The native data is reinitialized before InitializeControls re-reads
                        // module names from the repository folder.
                        MIBImportUsingNetSNMPLibrary mibimporter = new MIBImportUsingNetSNMPLibrary();
                        mibimporter.InitializeDataStructure();
                        InitializeControls();
                        UpdateStatusbar(string.Format(MIBImport.Resources.MibImport.UPD_ADDED_TO_REPOSITORY, Path.GetFileName(dlg.FileName)), (int)Status.normal);
                    }
                    else
                    {
                        UpdateStatusbar(string.Format(MIBImport.Resources.MibImport.UPD_SKIP_MIB_IN_REPOSITORY, Path.GetFileName(dlg.FileName)), (int)Status.warning);
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
                UpdateStatusbar(ex.Message, (int)Status.error);
                System.Windows.MessageBox.Show(ex.Message, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        /// <summary>
        /// Folder import. The native reference directory is saved and the selected folder is added
        /// to it. Native data is reinitialized before any file is validated, and the per-file work
        /// then moves to a background worker.
        /// </summary>
        private void btnAddMIBFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlg = new System.Windows.Forms.FolderBrowserDialog();
                if ((dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK))
                {
                    MIBRefDir = NativeInterface.GetReferenceMIBDir();
                    NativeInterface.AddReferenceMIBDir(dlg.SelectedPath);
                    NativeInterface.InitializeNetSNMPRelatedData();
                    BackgroundWorker bgWorker = new BackgroundWorker();
                    bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork);
                    // The wait screen goes up before the worker starts. It is cleared by UpdateUI,
                    // by UpdateUIwithError, or by the No branch of the error prompt.
                    OperationInProgress(true);
                    bgWorker.RunWorkerAsync(dlg.SelectedPath);
                }
            }
            catch (Exception ex)
            {
                UpdateStatusbar(ex.Message, (int)Status.error);
                System.Windows.MessageBox.Show(ex.Message, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        /// <summary>
        /// Runs off the UI thread with e.Argument set to the folder path. Any UI update is
        /// marshalled through the dispatcher.
        /// </summary>
        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                int count = 0;
                int TotalFiles = 0;
                // Only the top level of the folder is searched, and only names ending in .mib or
                // .txt, in any case, are kept.
                var files = Directory.GetFiles(e.Argument.ToString(), "*.*").Where(a => a.EndsWith(".mib", StringComparison.OrdinalIgnoreCase) || a.EndsWith(".txt", StringComparison.OrdinalIgnoreCase)).ToArray();

                foreach (var file in files)
                {
                    Utility.LogProgress(string.Format("Selected {0} mib file to add in repository.", file));
                    try
                    {
                        // TotalFiles counts every file attempted, including ones that throw,
                        // declined overwrites and failed validations, while count only rises when
                        // a file is copied. For example, five files with three copied gives count
                        // 3 and TotalFiles 5.
                        TotalFiles++;
                        if (UpdateMIBRepository(file))
                        {
                            count++;
                        }
                    }
                    catch (Exception ex)
                    {
                        //move next mib file
                        bool isCancelled = false;
                        // The worker runs off the UI thread, so the prompt is marshalled to the
                        // dispatcher; Invoke blocks until the user answers, so isCancelled is set
                        // before it is read below.
                        Application.Current.Dispatcher.Invoke((System.Action)delegate
                        {
                            if (System.Windows.MessageBox.Show(string.Format("Following error occurred while parsing - {0}." + Environment.NewLine + "\"{1}\"" +
                                Environment.NewLine + Environment.NewLine + "Do you want to continue importing remaining files? Click Yes to continue and No to cancel operation.", Path.GetFileName(file), ex.Message, Environment.NewLine), App.ProductName, System.Windows.MessageBoxButton.YesNo
                            , System.Windows.MessageBoxImage.Error) == MessageBoxResult.No)
                            {
                                UpdateStatusbar(string.Format("{0}: {1}", Path.GetFileName(file), ex.Message), (int)Status.error);
                                OperationInProgress(false);
                                // Files copied before the error are listed, as after a whole run.
                                new MIBImportUsingNetSNMPLibrary().InitializeDataStructure();
                                InitializeControls();
                                isCancelled = true;
                            }
                        });
                        if (isCancelled)
                        {
                            return;
                        }
                    }
                }
                // Render priority lets the status bar and list refresh ahead of normal-priority
                // work. Reached only when the user never chose No; on No, the wait screen is
                // cleared and the list refreshed in the prompt callback instead.
                Application.Current.Dispatcher.Invoke(new ProgressDelegate(UpdateUI), DispatcherPriority.Render, new object[] { count, TotalFiles });
                
            }
            catch (Exception ex)
            {
                Utility.LogException(ex);
                // The wait screen shown for the folder import is taken down here too.
                Application.Current.Dispatcher.Invoke((System.Action)(() => UpdateUIwithError(ex.Message, (int)Status.error)));
                System.Windows.MessageBox.Show(ex.Message, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // The finally block also runs on the cancel return above, so the saved reference
                // directory is restored in every case where it was read as non-empty.
                if (!string.IsNullOrEmpty(MIBRefDir))
                {
                    NativeInterface.SetReferenceMIBDir(MIBRefDir);
                }
            }
        }

        /// <summary>
        /// Chooses the status level from the counts. If count is 3 and totalFiles is 5, a
        /// partial-import warning is shown. If count is 0, including an empty folder, a warning is
        /// shown. Otherwise, such as 5 of 5, the message is normal. The list is then rebuilt.
        /// </summary>
        private void UpdateUI(int count, int totalFiles)
        {
            OperationInProgress(false);

            if (totalFiles > count && count > 0)
            {
                UpdateStatusbar(string.Format(MIBImport.Resources.MibImport.UPD_MIBFOLDER_IN_REPOSITORY_PAETIALLY, count, totalFiles), (int)Status.warning);
            }
            else if (count == 0)
            {
                UpdateStatusbar(string.Format(MIBImport.Resources.MibImport.UPD_MIB_IN_REPOSITORY, count), (int)Status.warning);
            }
            else
            {
                UpdateStatusbar(string.Format(MIBImport.Resources.MibImport.UPD_MIB_IN_REPOSITORY, count), (int)Status.normal);
            }

            MIBImportUsingNetSNMPLibrary mibimporter = new MIBImportUsingNetSNMPLibrary();
            mibimporter.InitializeDataStructure();
            InitializeControls();

        }

        /// <summary>
        /// The error path of the worker, which shows the message and takes down the wait screen in
        /// one dispatcher call.
        /// </summary>
        private void UpdateUIwithError(string errorMessage, int ErrorLevel)
        {
            UpdateStatusbar(errorMessage, ErrorLevel);
            OperationInProgress(false);
        }

        /// <summary>
        /// If writing the log throws, the failure is shown in a message box rather than passed on.
        /// </summary>
        protected void logProgress(string logMessage)
        {
            try
            {
                Utility.LogProgress(logMessage);
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, MIBImport.Resources.MibImport.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns true only when a file is copied, or when the chosen path already is the
        /// repository copy of an existing file. It returns false when the user declines to
        /// overwrite or when validation fails. Exceptions are passed on to the caller.
        /// </summary>
        private bool UpdateMIBRepository(string file)
        {
            bool isUpdated = false;
            try
            {
                MIBImportUsingNetSNMPLibrary mibimporter = new MIBImportUsingNetSNMPLibrary();
                if (File.Exists(Path.Combine(MIBREPOSITORYPATH, Path.GetFileName(file))))
                {
                    bool Confirm = false;

                    // This may run on the worker thread, so the overwrite prompt goes through the
                    // dispatcher. Invoke blocks until the user answers, so Confirm is set before
                    // it is read.
                    Application.Current.Dispatcher.Invoke((System.Action)delegate
                    {
                        if (System.Windows.MessageBox.Show(string.Format(MIBImport.Resources.MibImport.CNF_OVERRIDE_MIBFILE, Path.GetFileName(file),
                        Environment.NewLine), App.ProductName, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            Confirm = true;
                        }
                    });
                   
                    if (Confirm)
                    {
                        Utility.LogProgress(string.Format("Validating {0} mib file", file));
                        if (mibimporter.ValidateMIB(file))
                        {
                            Utility.LogProgress(string.Format("Validation done with success for {0} mib file", file));
                            // If the file already sits in the repository, no copy is made and true
                            // is returned without copying the file onto itself.
                            if (!String.Equals(file, MIBREPOSITORYPATH + @"\" + Path.GetFileName(file), StringComparison.OrdinalIgnoreCase))
                            {
                                // The overwrite flag is true because a file of the same name is
                                // known to exist here.
                                FileEx.Copy(file, MIBREPOSITORYPATH + @"\" + Path.GetFileName(file), true, FileAttributes.Normal);
                                isUpdated = true;
                                Utility.LogProgress(string.Format("{0} mib file copied in repository.", file));
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    Utility.LogProgress(string.Format("Validating {0} mib file", file));
                    if (mibimporter.ValidateMIB(file))
                    {
                        Utility.LogProgress(string.Format("Validation done with success for {0} mib file", file));
                        // Copy mib file from local folder to repository.
                        File.Copy(file, MIBREPOSITORYPATH + @"\" + Path.GetFileName(file));
                        Utility.LogProgress(string.Format("{0} mib file copied in repository.", file));
                        isUpdated = true;
                    }
                }
                return isUpdated;
            }
            catch (UnauthorizedAccessException exUA)
            {
                throw exUA;
            }
            catch (IOException exIO)
            {
                throw exIO;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        /// <summary>
        /// Lists module names rather than file names. Each repository file is passed to
        /// NativeInterface.GetModuleName, a name already in the list is skipped, and the list is
        /// sorted. A file that throws is left out with no message.
        /// </summary>
        private void InitializeControls()
        {
            try
            {
                // If the repository folder is missing, ItemsSource is left as it was, and the
                // count label shows whatever the list already holds.
                if (Directory.Exists(MIBREPOSITORYPATH))
                {
                    string[] files = Directory.GetFiles(MIBREPOSITORYPATH, "*.*").Where(a => a.EndsWith(".mib", StringComparison.OrdinalIgnoreCase) || a.EndsWith(".txt", StringComparison.OrdinalIgnoreCase)).ToArray();
                    List<string> fileList = new List<string>();
                    foreach (var file in files)
                    {
                        try
                        {
                            var name = NativeInterface.GetModuleName(file);
                            if (!fileList.Contains(name))
                            {
                                fileList.Add(name);
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                    fileList.Sort();
                    lstRepositoryMibs.ItemsSource = fileList;
                }

                // The label counts distinct module names, so two files that declare the same
                // module count once.
                this.lblSelectedListMibs.Content = string.Format(MIBImport.Resources.MibImport.UPD_REF_MIB_COUNT, lstRepositoryMibs.Items.Count.ToString());

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        #region Status bar logic

        /// <summary>
        /// The Status parameter is a Status enum value cast to int. With no subscriber, the message
        /// is dropped.
        /// </summary>
        private void UpdateStatusbar(string Message, int Status)
        {
            //
            // - Pass along the event to whomever might be subscribed.
            // - Null check is required.
            //
            if (UpdateStatusBar != null)
            {
                this.UpdateStatusBar(Message, Status);
            }
        }

        /// <summary>
        /// Clears the status bar by sending an empty message with Status.none.
        /// </summary>
        private void ResetStatusBar()
        {
            if (UpdateStatusBar != null)
            {
                this.UpdateStatusBar("", (int)Status.none);
            }
        }

        #endregion

        /// <summary>
        /// Fills the list when the control loads. Any exception is swallowed, so a failed read
        /// leaves the list as it was.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                InitializeControls();
            }
            catch (System.Exception)
            {
            }
        }
    }
}
