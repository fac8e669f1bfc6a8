/*
 * Shows a styled dialog window whose footer buttons are built from a list of strings and whose
 * client area is turned into DWM glass. Each string added to Buttons becomes a Button in
 * FooterContent, and that collection's count drives HasFooterContent. Clicking a footer button
 * stores its text in DialogResultString and closes the window. While the dialog is activated or
 * closing, it uses reflection to call a named parameterless public method on the application's
 * main window, if that method exists.
 */
namespace ControlLibrary.Controls
{
    using System;
    using System.Collections.ObjectModel;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;

    /// <summary>
    /// A themed message box for WPF applications.
    /// </summary>
    public class DialogBox : Window
    {
        public static readonly DependencyProperty IconTypeProperty = DependencyProperty.Register(
               "IconType", typeof(IconType), typeof(DialogBox), new FrameworkPropertyMetadata(IconType.None));

        /// <summary>
        /// The default collection in this metadata is one instance shared by every DialogBox, which
        /// is why the constructor assigns a fresh collection to each dialog.
        /// </summary>
        public static readonly DependencyProperty FooterContentProperty =
                    DependencyProperty.Register("FooterContent", typeof(ObservableCollection<UIElement>), typeof(DialogBox), new FrameworkPropertyMetadata(new ObservableCollection<UIElement>()));

        public static readonly DependencyProperty EnableDoNotShowThisAgainProperty = DependencyProperty.Register(
                    "EnableDoNotShowThisAgain", typeof(bool), typeof(DialogBox), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty ButtonsProperty =
            DependencyProperty.Register("Buttons", typeof(ObservableCollection<string>), typeof(DialogBox), new FrameworkPropertyMetadata(new ObservableCollection<string>()));

        /// <summary>
        /// Holds the text of the footer button that closed the dialog; it has no default value, so
        /// it stays null when the dialog is closed by Escape or the close button.
        /// </summary>
        public static readonly DependencyProperty DialogResultStringProperty = DependencyProperty.Register(
                    "DialogResultString", typeof(string), typeof(DialogBox));

        public static readonly DependencyProperty HasFooterContentProperty =
                    DependencyProperty.Register("HasFooterContent", typeof(bool), typeof(DialogBox), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsContentAStringProperty =
                    DependencyProperty.Register("IsContentAString", typeof(bool), typeof(DialogBox), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty ShowCloseButtonProperty =
                    DependencyProperty.Register("ShowCloseButton", typeof(bool), typeof(DialogBox), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty HideChromeProperty = DependencyProperty.Register(
                    "HideChrome", typeof(bool), typeof(DialogBox), new FrameworkPropertyMetadata(false));

        public DialogBox()
        {
            // FindResource throws if no resource keyed DialogBoxStyle is reachable from the window
            // or the application, so constructing the dialog requires that style to be loaded.
            Style = (Style)FindResource("DialogBoxStyle");
            SnapsToDevicePixels = true;
            UseLayoutRounding = true;

            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Per-instance collections replace the shared defaults. Buttons gets its handler right
            // after, because strings added before a handler exists would not produce footer
            // buttons.
            FooterContent = new ObservableCollection<UIElement>();
            Buttons = new ObservableCollection<string>();

            Buttons.CollectionChanged += Buttons_CollectionChanged;

            Loaded += DialogBox_Loaded;
            Activated += DialogBox_Activated;
            Closing += DialogBox_Closing;
            KeyDown += DialogBox_KeyDown;

            FooterContent.CollectionChanged += FooterContent_CollectionChanged;
        }

        /// <summary>
        /// Mirrors the native DWM margin structure: four ints in left, right, top, bottom order,
        /// with sequential layout so it can be passed by reference to DwmExtendFrameIntoClientArea.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MARGINS
        {
            public int cxLeftWidth;

            public int cxRightWidth;

            public int cyTopHeight;

            public int cyBottomHeight;
        }

        public IconType IconType 
            { 
            get { return (IconType)GetValue(IconTypeProperty); }
            set { SetValue(IconTypeProperty, value); } 
            }

        public ObservableCollection<UIElement> FooterContent { 
            get { return (ObservableCollection<UIElement>)GetValue(FooterContentProperty); }
            set { SetValue(FooterContentProperty, value); } 
        }

        public bool EnableDoNotShowThisAgain{ 
            get { return (bool)GetValue(EnableDoNotShowThisAgainProperty); }
            set { SetValue(EnableDoNotShowThisAgainProperty, value); }
        }

        public ObservableCollection<string> Buttons { 
            get { return (ObservableCollection<string>)GetValue(ButtonsProperty); }
            set { SetValue(ButtonsProperty, value); }
        }

        public string DialogResultString { 
            get { return (string)GetValue(DialogResultStringProperty); }
            set { SetValue(DialogResultStringProperty, value); } 
        }

        public bool HasFooterContent { 
            get { return (bool)GetValue(HasFooterContentProperty); }
            set { SetValue(HasFooterContentProperty, value); }
        }

        public bool IsContentAString {
            get { return (bool)GetValue(IsContentAStringProperty); }
            set { SetValue(IsContentAStringProperty, value); }
        }
     
        public bool ShowCloseButton { 
            get { return (bool)GetValue(ShowCloseButtonProperty); }
            set { SetValue(ShowCloseButtonProperty, value); }
        }

        public bool HideChrome {
            get { return (bool)GetValue(HideChromeProperty); }
            set { SetValue(HideChromeProperty, value); }
        }

        /// <summary>
        /// The int return is an HRESULT; DllNotFoundException is raised at the call if DwmApi.dll
        /// cannot be loaded, and MakeGlassWindow catches it.
        /// </summary>
        [DllImport("DwmApi.dll")]
        public static extern int DwmExtendFrameIntoClientArea(IntPtr hwnd, ref MARGINS pMarInset);

        /// <summary>
        /// Escape closes the dialog without setting DialogResultString, and marking the event
        /// handled stops it from reaching further handlers.
        /// </summary>
        private void DialogBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Looks up a public method named DarkenBkg on the main window's runtime type and invokes
        /// it with no arguments; if that type has no such method, nothing happens. Activated fires
        /// each time the dialog regains focus, so the call repeats.
        /// </summary>
        private void DialogBox_Activated(object sender, EventArgs e)
        {
            Type type = Application.Current.MainWindow.GetType();

            if (type == null)
            {
                return;
            }

            MethodInfo method = type.GetMethod("DarkenBkg");

            if (method == null)
            {
                return;
            }

            method.Invoke(Application.Current.MainWindow, null);
        }

        /// <summary>
        /// Counterpart of DialogBox_Activated, calling UnDarkenBkg once the dialog begins closing;
        /// it does not cancel the close.
        /// </summary>
        private void DialogBox_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Type type = Application.Current.MainWindow.GetType();

            if (type == null)
            {
                return;
            }

            MethodInfo method = type.GetMethod("UnDarkenBkg");

            if (method == null)
            {
                return;
            }

            method.Invoke(Application.Current.MainWindow, null);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Template parts are optional: a template without uiDragBorder simply cannot be
            // dragged, and one without uiCloseButton has no close handler.
            var dragBorder = this.Template.FindName("uiDragBorder", this) as Border;

            if (dragBorder != null)
            {
                dragBorder.MouseMove += border_MouseMove;
            }

            // Recomputed here because a collection assigned through the FooterContent setter has
            // no change handler attached, so its count would otherwise not be reflected.
            HasFooterContent = FooterContent.Count > 0;

            var closeButton = this.Template.FindName("uiCloseButton", this) as Button;

            if (closeButton != null)
            {
                closeButton.Click += CloseButton_Click;
            }
        }

        private void border_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove is only valid while the left button is held, hence the check on every mouse
            // move.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Only added items create buttons, one per new string, appended to FooterContent in
        /// arrival order. Removing or clearing strings returns early and leaves existing buttons in
        /// place.
        /// </summary>
        private void Buttons_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
            {
                return;
            }

            foreach (var item in e.NewItems)
            {
                var button = new Button();
                button.Content = item as string;
                button.Click += button_Click;
                FooterContent.Add(button);
            }
        }

        /// <summary>
        /// The clicked button's own content becomes DialogResultString, so two buttons with the
        /// same text give the same result.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in Buttons)
            {
                DialogResultString = ((Button)sender).Content.ToString();
            }

            Close();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult may only be set on a window shown with ShowDialog, otherwise WPF
            // throws. The modal check limits the false result to that case, while a modeless
            // dialog just closes.
            if (ComponentDispatcher.IsThreadModal)
            {
                DialogResult = false;
            }

            Close();
        }

        private void FooterContent_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Keeps HasFooterContent in step with each add, remove or clear; for example, Buttons
            // gaining "OK" adds one button and turns it true.
            HasFooterContent = FooterContent.Count > 0;
        }

        private void DialogBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Glass is applied on Loaded because by then the native window handle exists and
            // ActualWidth and ActualHeight have been measured.
            MakeGlassWindow();
        }

        private void MakeGlassWindow()
        {
            try
            {
                // Obtain the window handle for WPF application.
                IntPtr mainWindowPtr = new WindowInteropHelper(this).Handle;
                HwndSource mainWindowSrc = HwndSource.FromHwnd(mainWindowPtr);
                // A fully transparent composition background lets the DWM glass show through the
                // WPF content.
                mainWindowSrc.CompositionTarget.BackgroundColor = Color.FromArgb(0, 0, 0, 0);

                // Read from the window's device context because the margins are in device pixels,
                // while ActualWidth and ActualHeight are in 1/96-inch units.
                float dpiX, dpiY;
                using (var g = System.Drawing.Graphics.FromHwnd(mainWindowPtr))
                {
                    dpiX = g.DpiX;
                    dpiY = g.DpiY;
                }

                // Extend the Glass effect to whole window.
                MARGINS margins = new MARGINS();
                // Left and right are each half the width, top and bottom each half the height, in
                // device pixels, so together they span the window. Example: ActualWidth 400 at
                // 144 DPI gives 200 * 1.5 = 300. Convert.ToInt32 rounds halves to even, so 300.5
                // becomes 300.
                margins.cxLeftWidth = Convert.ToInt32(((this.ActualWidth / 2) * (dpiX / 96)));
                margins.cxRightWidth = Convert.ToInt32(((this.ActualWidth / 2) * (dpiX / 96)));
                margins.cyTopHeight = Convert.ToInt32(((this.ActualHeight / 2) * (dpiY / 96)));
                margins.cyBottomHeight = Convert.ToInt32(((this.ActualHeight / 2) * (dpiY / 96)));

                DwmExtendFrameIntoClientArea(mainWindowSrc.Handle, ref margins);
            }
            catch (DllNotFoundException)
            {
                // Reached where DwmApi.dll is absent. This paints the dialog, which glass would
                // otherwise show through.
                this.Background = Brushes.White;
            }
        }
    }
}
