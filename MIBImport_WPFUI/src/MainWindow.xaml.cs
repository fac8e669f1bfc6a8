/*
 * Runs the main window, which builds every view once and swaps them into two frames: ContentFrame
 * holds MIB import, unimport, settings and logs, and ContentFrameTrap holds the trap add, edit,
 * delete, revert and trap-log views. Menu items, Select handlers and the trap tab's Loaded event
 * all choose a view the same way, by setting a frame's Content and writing the paired id into
 * activeViewId. Views report back through UpdateStatusBar, which ends in UpdateStatusbar, and most
 * also raise OperationInProgress to toggle the busy indicator. The window draws its own chrome: it
 * has command bindings for close, minimize and maximize, drags from the masthead, and uses a
 * manual "fake" maximize whenever WPF's maximized size is larger than the rectangle computed from
 * the native handle.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Security.Principal;
using System.Windows.Interop;
using MIBImport_BLL;
using ControlLibrary.Utils;
using System.Windows.Threading;

namespace MIBImport_WPFUI
{
    using StatusKind = Status;

    public partial class MainWindow : Window
    {
        /// <summary>
        /// True only while the window is sized by the fake maximize and WindowState is still
        /// Normal; Max_Executed and DragIt read it to choose the restore path. Being static, it is
        /// shared by every MainWindow instance.
        /// </summary>
        private static bool s_fakeMaxState = false;
        /// <summary>
        /// Holds the position and size from just before a maximize attempt; it is written in the
        /// maximize branch and read back only when a fake maximize is undone.
        /// </summary>
        private static Rect s_fakeRestoreSize = new Rect();
        public const string URL_SUPPORT = @"http://support.example/wiki/essentials.aspx";
        public const string URL_MIB = @"http://www.vendor.example/";

        /// <summary>
        /// The views are static and are created in InitializeViews, so each MainWindow construction
        /// replaces the instances and adds new event subscriptions to them.
        /// </summary>
        private static ImportMIBView importMibView;
        private static UnimportMIBView unImportMibView;
        private static SettingsView settingsView;
        private static LogsView logsView;
        private static LogsView logsViewManageTraps;
        private static AddTrapView addTrapView;
        private static deleteTrapView deleteTrapView;
        private static EditTrapView editTrapView;
        private static RevertTrapView revertTrapView;
        /// <summary>
        /// Starts with the id of the import view, matching the view that InitializeControls places
        /// in ContentFrame; every selection path writes the id that goes with the view it shows.
        /// </summary>
        String activeViewId = "12";


        #region Constructor

        public MainWindow()
        {

            System.Threading.Mutex appMutex = new System.Threading.Mutex(true, "MIBImport");

            // InitializeComponent must run first: InitializeControls and the status bar update in
            // InitializeViews use named elements that only exist after it.
            InitializeComponent();
            // Named elements must exist by this point because InitializeControls sets
            // ContentFrame.Content and hooks uiMasthead.
            InitializeControls();
            // Removes any log file with this name left in the current working directory each time
            // the window is constructed.
            deleteFile();

        }

        #endregion

        #region Method

        /// <summary>
        /// InitializeControls
        /// </summary>
        private void InitializeControls()
        {

            // Binding the commands on the window itself means any element inside it that raises
            // these routed commands reaches these handlers.
            this.CommandBindings.Add(
            new CommandBinding(ControlLibrary.Commands.WindowCommands.CloseCommand,
                new ExecutedRoutedEventHandler(this.Close_Executed),
                new CanExecuteRoutedEventHandler(this.Close_CanExecute)));

            this.CommandBindings.Add(
            new CommandBinding(ControlLibrary.Commands.WindowCommands.MinimizeCommand,
                new ExecutedRoutedEventHandler(this.Min_Executed),
                new CanExecuteRoutedEventHandler(this.Min_CanExecute)));

            this.CommandBindings.Add(
            new CommandBinding(ControlLibrary.Commands.WindowCommands.MaximizeCommand,
                new ExecutedRoutedEventHandler(this.Max_Executed),
                new CanExecuteRoutedEventHandler(this.Max_CanExecute)));

            // The views must exist before the next line, otherwise ContentFrame would be given a
            // null content.
            InitializeViews();
            ContentFrame.Content = importMibView;
            // The masthead drag is wired here in code rather than in markup; DragIt only runs
            // while the left button is held.
            this.uiMasthead.MouseMove += new MouseEventHandler(uiMasthead_MouseMove);
        }

        /// <summary>
        /// InitializeGrid
        /// </summary>

        private void InitializeGrid()
        {
        }
        /// <summary>
        /// This function initialzes different list views
        /// </summary>
        private void InitializeViews()
        {
            // Each view is built once and reused on every switch. There are two separate LogsView
            // instances because one WPF element cannot be the content of both frames at the same
            // time.
            importMibView = new ImportMIBView();
            unImportMibView = new UnimportMIBView();
            settingsView = new SettingsView();
            logsView = new LogsView();
            logsViewManageTraps = new LogsView();

            addTrapView = new AddTrapView();
            deleteTrapView = new deleteTrapView();
            editTrapView = new EditTrapView();
            revertTrapView = new RevertTrapView();

            // All views report to the same handler. The two LogsViews subscribe
            // only to UpdateStatusBar, so they never drive the busy indicator.
            importMibView.UpdateStatusBar += new ImportMIBView.UpdateStatusBarEventHandler(View_UpdateStatusBar);
            importMibView.OperationInProgress += new ImportMIBView.ShowWaitScreen(OperationInProgress);

            unImportMibView.UpdateStatusBar += new UnimportMIBView.UpdateStatusBarEventHandler(View_UpdateStatusBar);
            unImportMibView.OperationInProgress += new UnimportMIBView.ShowWaitScreen(OperationInProgress);

            settingsView.UpdateStatusBar += new SettingsView.UpdateStatusBarEventHandler(View_UpdateStatusBar);
            settingsView.OperationInProgress += new SettingsView.ShowWaitScreen(OperationInProgress);

            logsView.UpdateStatusBar += new LogsView.UpdateStatusBarEventHandler(View_UpdateStatusBar);

            logsViewManageTraps.UpdateStatusBar += new LogsView.UpdateStatusBarEventHandler(View_UpdateStatusBar);

            addTrapView.UpdateStatusBar += new AddTrapView.UpdateStatusBarEventHandler(View_UpdateStatusBar);
            addTrapView.OperationInProgress += new AddTrapView.ShowWaitScreen(OperationInProgress);

            deleteTrapView.UpdateStatusBar += new deleteTrapView.UpdateStatusBarEventHandler(View_UpdateStatusBar);
            deleteTrapView.OperationInProgress += new deleteTrapView.ShowWaitScreen(OperationInProgress);

            editTrapView.UpdateStatusBar += new EditTrapView.UpdateStatusBarEventHandler(View_UpdateStatusBar);
            editTrapView.OperationInProgress += new EditTrapView.ShowWaitScreen(OperationInProgress);

            revertTrapView.UpdateStatusBar += new RevertTrapView.UpdateStatusBarEventHandler(View_UpdateStatusBar);
            revertTrapView.OperationInProgress += new RevertTrapView.ShowWaitScreen(OperationInProgress);
            // Sets the starting status bar to the "no MIB selected" text with the info icon. This
            // is why InitializeComponent must run before InitializeViews.
            UpdateStatusbar(MIBImport.Resources.MibImport.ERR_NO_MIB_SELECTED, (int)Status.info);
        }

        /// <summary>
        /// Handles the Busy Indicator
        /// </summary>
        /// True : Display blocking UI
        /// False : hide it
        private void OperationInProgress(bool flag)
        {
            // true shows the blocking busy UI and false hides it. Views call this through their
            // OperationInProgress event.
            busyIndicator.IsBusy = flag;
        }

        /// <summary>
        /// frame must be a DispatcherFrame, or the cast throws. Clearing Continue ends the nested loop
        /// started by Dispatcher.PushFrame, so the caller resumes once the indicator is shown.
        /// </summary>
        private object ShowBusyUI(object frame)
        {
            busyIndicator.IsBusy = true;
            busyIndicator.Visibility = Visibility.Visible;
            ((DispatcherFrame)frame).Continue = false;
            return null;

        }

        /// <summary>
        /// Adapter between each view's event signature and UpdateStatusbar. StatusLevel is the int
        /// value of a Status member.
        /// </summary>
        private void View_UpdateStatusBar(string message,int StatusLevel)
        {
            UpdateStatusbar(message, StatusLevel);
        }


        /// <summary>
        /// Close raises the usual Closing and Closed events. Setting Handled stops the command from
        /// routing any further.
        /// </summary>
        private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
            e.Handled = true;
        }

        /// <summary>
        /// The three CanExecute handlers always return true, so these commands are never disabled.
        /// </summary>
        private void Close_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            //Can we actually close
            e.CanExecute = true;
        }

        private void Min_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            //Can we minimize?
            e.CanExecute = true;
        }

        private void Min_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
            e.Handled = true;
        }

        private void Max_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            //Can we maximize?
            e.CanExecute = true;
        }

        /// <summary>
        /// There are three paths. If the window is truly maximized, it returns to Normal. If it is
        /// fake-maximized, the saved bounds are restored. Otherwise the current bounds are saved, a
        /// real maximize is tried, and the result is checked against the computed rectangle.
        /// Example: if the computed rectangle is 1040 high and the maximized Height is 1056, then
        /// 1056 &gt; 1040, so the fake path runs.
        /// </summary>
        private void Max_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
            }
            else
            {
                if (s_fakeMaxState)
                {
                    //un-fake max
                    s_fakeMaxState = false;
                    // Undoes a fake maximize: puts back the saved bounds, allows resizing again,
                    // and clears the background and content margin set by the fake path.
                    Top = s_fakeRestoreSize.Top;
                    Left = s_fakeRestoreSize.Left;
                    Height = s_fakeRestoreSize.Height;
                    Width = s_fakeRestoreSize.Width;
                    ResizeMode = System.Windows.ResizeMode.CanResize;
                    Background = null;
                    ((FrameworkElement)Content).Margin = new Thickness(0);
                }
                else
                {
                    // The native handle is only valid once the window has a source, which is the
                    // case after it is shown.
                    WindowInteropHelper wih = new WindowInteropHelper(this);
                    Rect resultingWindowSizeAndPositon = WinMaximizingNativeCode.CalculateCorrectSize(wih.Handle);

                    //save fake restore size
                    s_fakeRestoreSize.X = this.Left;
                    s_fakeRestoreSize.Y = this.Top;
                    s_fakeRestoreSize.Width = this.Width;
                    s_fakeRestoreSize.Height = this.Height;

                    //attempt to max
                    WindowState = WindowState.Maximized;

                    //check for invalid max size due to WPF bug
                    if (Height > resultingWindowSizeAndPositon.Height || Width > resultingWindowSizeAndPositon.Width)
                    {
                        //reset and do a fake max
                        Top = resultingWindowSizeAndPositon.Top;
                        // Bounds set while still maximized become the bounds WPF restores to when
                        // the state returns to Normal. They are then set again once the window is
                        // in the Normal state.
                        Left = resultingWindowSizeAndPositon.Left;
                        Height = resultingWindowSizeAndPositon.Height;
                        Width = resultingWindowSizeAndPositon.Width;
                        WindowState = WindowState.Normal;

                        Top = resultingWindowSizeAndPositon.Top;
                        Left = resultingWindowSizeAndPositon.Left;
                        Height = resultingWindowSizeAndPositon.Height;
                        Width = resultingWindowSizeAndPositon.Width;
                        s_fakeMaxState = true;
                        // Turning off resizing stops the user from changing the size of the
                        // fake-maximized window. The white background and the -2 margin are undone
                        // in the restore branch. Content must be a FrameworkElement, or the cast
                        // throws.
                        ResizeMode = System.Windows.ResizeMode.NoResize;
                        Background = new SolidColorBrush(Colors.White);
                        ((FrameworkElement)Content).Margin = new Thickness(-2);
                    }
                }
            }

            // e is null when DragIt calls this method directly to leave the fake maximize.
            if (e != null)
            {
                e.Handled = true;
            }
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Runs at Loaded, when WindowInteropHelper can supply the window handle needed for the
            // size calculation.
            CalculateLocalizedInitialSize();
        }

        private void CalculateLocalizedInitialSize()
        {
            WindowInteropHelper wih = new WindowInteropHelper(this);
            Rect resultingWindowSizeAndPositon = WinMaximizingNativeCode.CalculateCorrectSize(wih.Handle);

            string localLanguage = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            // Only German UI cultures are affected. Example: with a computed width of 1366, the
            // window width becomes 1100; with 1024, or with any other language, the width set by
            // the markup stays.
            if (localLanguage.Equals("de") && resultingWindowSizeAndPositon.Width >= 1100)
            {
                this.Width = 1100;
            }
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Work around WPF bug that doesn't drag modal boxes until the owner is clicked. 
            DependencyObject fsParent = FocusManager.GetFocusScope(this);
            // Moves keyboard focus to the window within its focus scope. Handled then stops the
            // click from routing any further.
            FocusManager.SetFocusedElement(fsParent, this);
            e.Handled = true;
        }
        private void uiMasthead_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove throws InvalidOperationException unless the left mouse button is down, so
            // the drag starts only while it is pressed.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragIt();
            }
        }

        /// <summary>
        /// Leaves a real or fake maximize before dragging so the window can move. Top is set to 0
        /// so the restored window starts at the top of the screen before DragMove takes over.
        /// </summary>
        public void DragIt()
        {
            //Check for the window state and set it accordingly!!
            if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
                this.Top = 0;
            }
            else if (s_fakeMaxState)
            {
                // In the fake state WindowState is Normal, so this call takes the un-fake branch
                // and restores the saved bounds.
                Max_Executed(null, null);
                this.Top = 0;
            }

            DragMove();
        }

        #region Events
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem item = sender as MenuItem;
                if (item != null)
                {

                    // Dispatches on the menu item's Name; a name that matches no case does
                    // nothing. Each view case checks the matching radio button, shows the view,
                    // records its id and selects the tab that owns the frame.
                    switch (item.Name)
                    {

                        case "ImportMibMenuItem":
                            rbimportMIB.IsChecked = true;
                            ContentFrame.Content = importMibView;
                            activeViewId = "12";
                            tabControlDataArea.SelectedItem = tabControlDataArea.FindName("tabMibImport") as TabItem;
                            break;
                        case "UnimportMibMenuItem":
                            rbunimportMIB.IsChecked = true;
                            ContentFrame.Content = unImportMibView;
                            activeViewId = "13";
                            tabControlDataArea.SelectedItem = tabControlDataArea.FindName("tabMibImport") as TabItem;
                            break;
                        case "MibRepositoryMenuItem":
                            rbsettings.IsChecked = true;
                            ContentFrame.Content = settingsView;
                            activeViewId = "20";
                            tabControlDataArea.SelectedItem = tabControlDataArea.FindName("tabMibImport") as TabItem;
                            break;
                        case "LogsMenuItem":
                            rblogs.IsChecked = true;
                            ContentFrame.Content = logsView;
                            activeViewId = "21";
                            tabControlDataArea.SelectedItem = tabControlDataArea.FindName("tabMibImport") as TabItem;
                            break;

                        case "AddTrapMenuItem":
                            rbaddTrap.IsChecked = true;
                            // If the trap frame field is still null, a new Frame is assigned to it
                            // so that setting Content cannot throw.
                            if (ContentFrameTrap == null)
                            {
                                ContentFrameTrap = new Frame();
                            }
                            ContentFrameTrap.Content = addTrapView;
                            activeViewId = "22";
                            tabControlDataArea.SelectedItem = tabControlDataArea.FindName("tabTrap") as TabItem;
                            break;
                        case "EditTrapMenuItem":
                            rbmodifyTrap.IsChecked = true;
                            if (ContentFrameTrap == null)
                            {
                                ContentFrameTrap = new Frame();
                            }
                            ContentFrameTrap.Content = editTrapView;
                            activeViewId = "24";
                            tabControlDataArea.SelectedItem = tabControlDataArea.FindName("tabTrap") as TabItem;
                            break;
                        case "DeleteTrapMenuItem":
                            rbdeleteTrap.IsChecked = true;
                            if (ContentFrameTrap == null)
                            {
                                ContentFrameTrap = new Frame();
                            }
                            ContentFrameTrap.Content = deleteTrapView;
                            activeViewId = "23";
                            tabControlDataArea.SelectedItem = tabControlDataArea.FindName("tabTrap") as TabItem;
                            break;
                        case "RevertTrapMenuItem":
                            rbrevertTrap.IsChecked = true;
                            if (ContentFrameTrap == null)
                            {
                                ContentFrameTrap = new Frame();
                            }
                            ContentFrameTrap.Content = revertTrapView;
                            activeViewId = "25";
                            tabControlDataArea.SelectedItem = tabControlDataArea.FindName("tabTrap") as TabItem;
                            break;

                        case "ExitMenuItem":
                            // Shuts down the whole application rather than only closing this
                            // window.
                            Application.Current.Shutdown();
                            break;

                        case "ExportLogsMenuItem":
                            ExportLogs();
                            break;

                        case "AboutMenuItem":
                            ShowAboutScreen();
                            break;

                        case "HelpMenuItem":
                            LaunchOnlineHelp();
                            break;

                        case "OnlineSupportMenuItem":
                            LaunchOnlineSupport();
                            break;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            
        }

        /// <summary>
        /// Export failures are shown in a message box titled with the product name instead of being
        /// thrown to the menu handler.
        /// </summary>
        private void ExportLogs()
        {
            try
            {
                Utility.ExportLogs();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, App.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }


        /// <summary>
        /// This function will mark the unimport MIB view as selected one.
        /// </summary>
        private void SelectUnImportMIBView(object sender, RoutedEventArgs e)
        {
            ContentFrame.Content = unImportMibView;
            activeViewId = "13";
        }

        /// <summary>
        /// This function will mark the MIB import view as selected one.
        /// </summary>
        private void SelectImportMIBView(object sender, RoutedEventArgs e)
        {
            // Returns without changes while ContentFrame is null. The other Select handlers have
            // no such check and would throw in that case.
            if (ContentFrame == null) return;
            ContentFrame.Content = importMibView;
            activeViewId = "12";
        }

        /// <summary>
        /// This function will mark the settings view as selected one.
        /// </summary>
        private void SelectSettingsView(object sender, RoutedEventArgs e)
        {
            ContentFrame.Content = settingsView;
            activeViewId = "20";
        }

        /// <summary>
        /// This function will mark the log view as selected one.
        /// </summary>
        private void SelectLogView(object sender, RoutedEventArgs e)
        {
            ContentFrame.Content = logsView;
            activeViewId = "21";
        }

        /// <summary>
        /// Uses the second LogsView instance, so the trap tab's log view is separate from the one
        /// in ContentFrame.
        /// </summary>
        private void SelectLogViewManageTraps(object sender, RoutedEventArgs e)
        {
            if (ContentFrameTrap == null)
            {
                ContentFrameTrap = new Frame();
            }
            ContentFrameTrap.Content = logsViewManageTraps;
            activeViewId = "26";
        }

        /// <summary>
        /// This function will mark the Trap's view as selected one.
        /// </summary>
        private void SelectAddTrapView(object sender, RoutedEventArgs e)
        {
            if (ContentFrameTrap == null)
            {
                ContentFrameTrap = new Frame();
            }
            ContentFrameTrap.Content = addTrapView;
            activeViewId = "22";
        }

        /// <summary>
        /// This function will mark the Trap's delete view as selected one.
        /// </summary>
        private void SelectDeleteTrapView(object sender, RoutedEventArgs e)
        {

            if (ContentFrameTrap == null)
            {
                ContentFrameTrap = new Frame();
            }
            ContentFrameTrap.Content = deleteTrapView;
            activeViewId = "23";
        }

        /// <summary>
        /// This function will mark the Trap's edit view as selected one.
        /// </summary>
        private void SelectEditTrapView(object sender, RoutedEventArgs e)
        {

            if (ContentFrameTrap == null)
            {
                ContentFrameTrap = new Frame();
            }
            ContentFrameTrap.Content = editTrapView;
            activeViewId = "24";
        }
        /// <summary>
        /// This function will mark the Trap's revert view as selected one.
        /// </summary>
        private void SelectRevertTrapView(object sender, RoutedEventArgs e)
        {

            if (ContentFrameTrap == null)
            {
                ContentFrameTrap = new Frame();
            }
            ContentFrameTrap.Content = revertTrapView;
            activeViewId = "25";
        }


        /// <summary>
        /// This function will launch the about screen
        /// </summary>
        private void ShowAboutScreen()
        {
            // Setting Owner ties the dialog to this window. ShowDialog blocks until the dialog is
            // closed.
            About aboutWindow = new About() { Owner = this };
            aboutWindow.ShowDialog();
        }

        /// <summary>
        /// This function will launch the TORRITIX support website
        /// </summary>
        private void LaunchOnlineSupport()
        {
            try
            {
                // Passing the URL to Process.Start hands it to the shell to open. Any exception is
                // swallowed, so a failure to launch shows nothing.
                System.Diagnostics.Process.Start(URL_SUPPORT);
            }
            catch (Exception) { }
        }

        private void LaunchOnlineHelp()
        {
            try
            {
                // Passes an empty topic. Exceptions are swallowed here as well, and this same path
                // also serves F1.
                Utility.LaunchHelp("");
                
            }
            catch (Exception) { }
            
        }



        #endregion

        /// <summary>
        /// deleteFile
        /// </summary>
        protected void deleteFile()
        {
            // The path depends on the process's current working directory, not on the executable's
            // folder.
            string logFilePath = Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar + @"MibImportlog.txt";
            if (File.Exists(logFilePath))
                File.Delete(logFilePath);
        }

        /// <summary>
        /// Writes the message to both status text blocks and to their tooltips. Level none hides
        /// both icons and returns. For info, normal, warning or error, both icons show the matching
        /// image; for example, warning loads Alert.png. Any other value leaves the icons visible
        /// with their previous image.
        /// </summary>
        public void UpdateStatusbar(string Message, int Status)
        {
            txtCurrentOperationStatus.Text = Message;
            txtCurrentOperationStatus.ToolTip = Message;
            txtCurrentOperationStatusDS.Text = Message;
            txtCurrentOperationStatusDS.ToolTip = Message;

            if (Status == (int)StatusKind.none)
            {
                statusImage.Visibility = Visibility.Hidden;
                statusImageDS.Visibility = Visibility.Hidden;
                return;
            }
            else
            {
                statusImage.Visibility = Visibility.Visible;
                statusImageDS.Visibility = Visibility.Visible;

            }
            switch (Status)
            {
                case (int)StatusKind.info: //Info
                    // Pack URIs load images built into the application. A new BitmapImage is
                    // created for each icon on every call.
                    statusImage.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/Info.png"));
                    statusImageDS.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Info.png"));
                    break;
                case (int)StatusKind.normal: //Ok
                    statusImage.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Normal.png"));
                    statusImageDS.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Normal.png"));
                    break;
                case (int)StatusKind.warning: //Warning
                    statusImage.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Alert.png"));
                    statusImageDS.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Alert.png"));
                    break;
                case (int)StatusKind.error: //Error
                    statusImage.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Error.png"));
                    statusImageDS.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Error.png"));
                    break;


            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // F1 opens help from any view. F8 toggles the generate-SQL button, but only while the
            // import view is in ContentFrame.
            if (e.Key == Key.F1) LaunchOnlineHelp();
            if (e.Key == Key.F8 &&  ContentFrame.Content == importMibView)
            {
                if (importMibView.btnGenerateSQLFile.Visibility == Visibility.Visible)
                {
                    // Hidden keeps the button's layout space, so toggling it does not move the
                    // other controls.
                    importMibView.btnGenerateSQLFile.Visibility = Visibility.Hidden;
                }
                else
                {
                    importMibView.btnGenerateSQLFile.Visibility = Visibility.Visible;
                }
            }
        }

        private void tabTrap_Loaded(object sender, RoutedEventArgs e)
        {

            // Shows the add-trap view each time this Loaded event fires, so the trap frame is
            // never empty when the tab appears.
            SelectAddTrapView(this, e);
        }

        #endregion
    }
}
