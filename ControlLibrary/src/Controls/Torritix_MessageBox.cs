using System.Windows;
using System.Windows.Controls;

namespace ControlLibrary.Controls
{
    /// <summary>
    /// The message box dialog
    /// </summary>
    public static class Torritix_MessageBox
    {
        #region Private Fields

        /// <summary>
        /// Shared by every Show call and the button handlers. Each Show replaces both, so a Show
        /// started while another is open takes them over.
        /// </summary>
        private static DialogBox _dialogBox;
        /// <summary>
        /// Stays None when the dialog closes without one of the footer buttons being clicked.
        /// </summary>
        private static MessageBoxResult _result = MessageBoxResult.None;

        #endregion

        #region Public Properties

        /// <summary>
        /// Button captions are taken as they stand when a dialog is built. They are null until the
        /// host sets them, and a null caption leaves its button without text.
        /// </summary>
        public static string StringYes
        {
            get;
            set;
        }

        public static string StringNo
        {
            get;
            set;
        }

        public static string StringOK
        {
            get;
            set;
        }

        public static string StringCancel
        {
            get;
            set;
        }

        #endregion

        #region Public Methods and Invokeables

        /// <summary>
        /// Creates and Shows a MessageBox
        /// </summary>
        /// <param name="messageBoxText" type="string">
        ///   <para>
        /// A string that specifies the text to display.
        /// </para>
        /// </param>
        /// <returns>MessageBoxResult</returns>
        public static MessageBoxResult Show(string messageBoxText)
        {
            // No buttons argument gives a single OK button, and the icon is always Warning.
            CreateDialog(messageBoxText, null, MessageBoxImage.Warning);
            // NaN clears any fixed size, so SizeToContent.WidthAndHeight sizes the window from the
            // message text.
            _dialogBox.Width = double.NaN;
            _dialogBox.Height = double.NaN;
            _dialogBox.SizeToContent = SizeToContent.WidthAndHeight;
            // Blocks until the dialog closes. By then a button handler has set _result, or it is
            // still None.
            _dialogBox.ShowDialog();
            return _result;
        }

        /// <summary>
        /// Creates and Shows a MessageBox
        /// </summary>
        /// <param name="messageBoxText" type="string">
        ///   <para>
        /// A string that specifies the text to display.
        /// </para>
        /// </param>
        /// <param name="width" type="double">
        ///   <para>
        /// Specifies the Width.
        /// </para>
        /// </param>
        /// <param name="height" type="double">
        ///   <para>
        /// Specifies the Height.
        /// </para>
        /// </param>
        /// <param name="sizeToContent" type="SizeToContent">
        ///   <para>
        /// Specifies the SizeToContent.
        /// </para>
        /// </param>
        /// <returns>MessageBoxResult</returns>
        public static MessageBoxResult Show(string messageBoxText, double width, double height, SizeToContent sizeToContent)
        {
            // The caller's values replace the auto-sizing that CreateDialog sets up. With
            // SizeToContent.Manual, width and height apply exactly as given.
            CreateDialog(messageBoxText, null, MessageBoxImage.Warning);
            _dialogBox.Width = width;
            _dialogBox.Height = height;
            _dialogBox.SizeToContent = sizeToContent;
            _dialogBox.ShowDialog();
            return _result;
        }

        /// <summary>
        /// Creates and Shows a MessageBox
        /// </summary>
        /// <param name="messageBoxText" type="string">
        ///   <para>
        /// A string that specifies the text to display.
        /// </para>
        /// </param>
        /// <param name="caption" type="string">
        ///   <para>
        /// A string that specifies the title bar caption to display.
        /// </para>
        /// </param>
        /// <returns>MessageBoxResult</returns>
        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            CreateDialog(messageBoxText, null, MessageBoxImage.Warning);
            // Set after CreateDialog because CreateDialog leaves the title untouched.
            _dialogBox.Title = caption;
            _dialogBox.Width = double.NaN;
            _dialogBox.Height = double.NaN;
            _dialogBox.SizeToContent = SizeToContent.WidthAndHeight;
            _dialogBox.ShowDialog();
            return _result;
        }

        /// <summary>
        /// Creates and Shows a MessageBox
        /// </summary>
        /// <param name="messageBoxText" type="string">
        ///   <para>
        /// A string that specifies the text to display.
        /// </para>
        /// </param>
        /// <param name="caption" type="string">
        ///   <para>
        /// A string that specifies the title bar caption to display.
        /// </para>
        /// </param>
        /// <param name="width" type="double">
        ///   <para>
        /// Specifies the Width.
        /// </para>
        /// </param>
        /// <param name="height" type="double">
        ///   <para>
        /// Specifies the Height.
        /// </para>
        /// </param>
        /// <param name="sizeToContent" type="SizeToContent">
        ///   <para>
        /// Specifies the SizeToContent.
        /// </para>
        /// </param>
        /// <returns>MessageBoxResult</returns>
        public static MessageBoxResult Show(string messageBoxText, string caption, double width, double height, SizeToContent sizeToContent)
        {
            CreateDialog(messageBoxText, null, MessageBoxImage.Warning);
            _dialogBox.Title = caption;
            _dialogBox.Width = width;
            _dialogBox.Height = height;
            _dialogBox.SizeToContent = sizeToContent;
            _dialogBox.ShowDialog();
            return _result;
        }

        /// <summary>
        /// Creates and Shows a MessageBox
        /// </summary>
        /// <param name="messageBoxText" type="string">
        ///   <para>
        /// A string that specifies the text to display.
        /// </para>
        /// </param>
        /// <param name="caption" type="string">
        ///   <para>
        /// A string that specifies the title bar caption to display.
        /// </para>
        /// </param>
        /// <param name="buttons" type="MessageBoxButton">
        ///   <para>
        /// A MessageBoxButtons value that specifies which buttons to display on the message box.
        /// </para>
        /// </param>
        /// <returns>MessageBoxResult</returns>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton buttons)
        {
            // The buttons argument only chooses the footer set. The icon stays Warning unless an
            // overload with an Icon argument is used.
            CreateDialog(messageBoxText, buttons, MessageBoxImage.Warning);
            _dialogBox.Title = caption;
            _dialogBox.Width = double.NaN;
            _dialogBox.Height = double.NaN;
            _dialogBox.SizeToContent = SizeToContent.WidthAndHeight;
            _dialogBox.ShowDialog();
            return _result;
        }

        /// <summary>
        /// Creates and Shows a MessageBox
        /// </summary>
        /// <param name="messageBoxText" type="string">
        ///   <para>
        /// A string that specifies the text to display.
        /// </para>
        /// </param>
        /// <param name="caption" type="string">
        ///   <para>
        /// A string that specifies the title bar caption to display.
        /// </para>
        /// </param>
        /// <param name="buttons" type="MessageBoxButton">
        ///   <para>
        /// A MessageBoxButtons value that specifies which buttons to display on the message box.
        /// </para>
        /// </param>
        /// <param name="width" type="double">
        ///   <para>
        /// Specifies the Width.
        /// </para>
        /// </param>
        /// <param name="height" type="double">
        ///   <para>
        /// Specifies the Height.
        /// </para>
        /// </param>
        /// <param name="sizeToContent" type="SizeToContent">
        ///   <para>
        /// Specifies the SizeToContent.
        /// </para>
        /// </param>
        /// <returns>MessageBoxResult</returns>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton buttons, double width, double height, SizeToContent sizeToContent)
        {
            CreateDialog(messageBoxText, buttons, MessageBoxImage.Warning);
            _dialogBox.Title = caption;
            _dialogBox.Width = width;
            _dialogBox.Height = height;
            _dialogBox.SizeToContent = sizeToContent;
            _dialogBox.ShowDialog();
            return _result;
        }

        /// <summary>
        /// Creates and Shows a MessageBox
        /// </summary>
        /// <param name="messageBoxText" type="string">
        ///   <para>
        /// A string that specifies the text to display.
        /// </para>
        /// </param>
        /// <param name="caption" type="string">
        ///   <para>
        /// A string that specifies the title bar caption to display.
        /// </para>
        /// </param>
        /// <param name="buttons" type="MessageBoxButton">
        ///   <para>
        /// A MessageBoxButtons value that specifies which buttons to display on the message box.
        /// </para>
        /// </param>
        /// <param name="Icon" type="MessageBoxImage">
        ///   <para>
        /// An icon to display on the message box.
        /// </para>
        /// </param>
        /// <returns>MessageBoxResult</returns>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton buttons, MessageBoxImage Icon)
        {
            // Icon is mapped to the library's IconType in CreateDialog.
            CreateDialog(messageBoxText, buttons, Icon);
            _dialogBox.Title = caption;
            _dialogBox.Width = double.NaN;
            _dialogBox.Height = double.NaN;
            _dialogBox.SizeToContent = SizeToContent.WidthAndHeight;
            _dialogBox.ShowDialog();
            return _result;
        }

        /// <summary>
        /// Creates and Shows a MessageBox
        /// </summary>
        /// <param name="messageBoxText" type="string">
        ///   <para>
        /// A string that specifies the text to display.
        /// </para>
        /// </param>
        /// <param name="caption" type="string">
        ///   <para>
        /// A string that specifies the title bar caption to display.
        /// </para>
        /// </param>
        /// <param name="buttons" type="MessageBoxButton">
        ///   <para>
        /// A MessageBoxButtons value that specifies which buttons to display on the message box.
        /// </para>
        /// </param>
        /// <param name="Icon" type="MessageBoxImage">
        ///   <para>
        /// An icon to display on the message box.
        /// </para>
        /// </param>
        /// <param name="width" type="double">
        ///   <para>
        /// Specifies the Width.
        /// </para>
        /// </param>
        /// <param name="height" type="double">
        ///   <para>
        /// Specifies the Height.
        /// </para>
        /// </param>
        /// <param name="sizeToContent" type="SizeToContent">
        ///   <para>
        /// Specifies the SizeToContent.
        /// </para>
        /// </param>
        /// <returns>MessageBoxResult</returns>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton buttons, MessageBoxImage Icon, double width, double height, SizeToContent sizeToContent)
        {
            CreateDialog(messageBoxText, buttons, Icon);
            _dialogBox.Title = caption;
            _dialogBox.Width = width;
            _dialogBox.Height = height;
            _dialogBox.SizeToContent = sizeToContent;
            _dialogBox.ShowDialog();
            return _result;
        }

        #endregion

        #region Private Methods and Invokeables

        #region Private Methods

        /// <summary>
        /// Builds a fresh dialog with footer buttons and an icon, and resets the result so one
        /// call's choice never carries into the next. MessageBoxImage values alias each other
        /// (Asterisk equals Information, Exclamation equals Warning, Hand and Stop equal Error), so
        /// every defined value maps to an IconType.
        /// </summary>
        private static void CreateDialog(string messageBoxText,
            MessageBoxButton? buttons, MessageBoxImage? icon)
        {
            // Must be reset before the dialog is shown. The handlers set _result only on a click,
            // so closing the window any other way returns None.
            _result = MessageBoxResult.None;
            _dialogBox = new DialogBox();

            // The main window becomes the owner, so the message box stays above it. Shown before
            // any other window, the dialog is the main window itself and has no owner.
            if (Application.Current.MainWindow != _dialogBox)
                _dialogBox.Owner = Application.Current.MainWindow;
            _dialogBox.Content = messageBoxText;
            // Every Show overload overwrites this after CreateDialog returns.
            _dialogBox.SizeToContent = SizeToContent.WidthAndHeight;
            _dialogBox.VerticalContentAlignment = VerticalAlignment.Center;
            _dialogBox.HorizontalAlignment = HorizontalAlignment.Left;
            // Message boxes never offer the do-not-show-again option.
            _dialogBox.EnableDoNotShowThisAgain = false;

            #region Button Creation

            // A null value, from overloads without a buttons argument, is treated the same as OK.
            // Buttons are added to FooterContent in the order OK, Cancel, or Yes, No, Cancel.
            if (buttons == null || buttons == MessageBoxButton.OK)
            {
                var OKButton = new Button { Content = StringOK };
                // Keeps the style's top and bottom padding and sets only the left (16) and right
                // (20) padding.
                OKButton.Padding = new Thickness(16, OKButton.Padding.Top, 20, OKButton.Padding.Bottom);
                OKButton.Click += new RoutedEventHandler(OKButton_Click);
                _dialogBox.FooterContent.Add(OKButton);
            }
            else
            {
                if (buttons == MessageBoxButton.OKCancel)
                {
                    var OKButton = new Button { Content = StringOK };
                    OKButton.Padding = new Thickness(16, OKButton.Padding.Top, 20, OKButton.Padding.Bottom);
                    OKButton.Click += new RoutedEventHandler(OKButton_Click);
                    var CancelButton = new Button { Content = StringCancel };
                    CancelButton.Click += new RoutedEventHandler(CancelButton_Click);
                    _dialogBox.FooterContent.Add(OKButton);
                    _dialogBox.FooterContent.Add(CancelButton);
                }
                else
                {
                    if (buttons == MessageBoxButton.YesNo)
                    {
                        var YesButton = new Button { Content = StringYes };
                        YesButton.Padding = new Thickness(16, YesButton.Padding.Top, 20, YesButton.Padding.Bottom);
                        YesButton.Click += new RoutedEventHandler(YesButton_Click);
                        var NoButton = new Button { Content = StringNo };
                        NoButton.Padding = new Thickness(16, NoButton.Padding.Top, 20, NoButton.Padding.Bottom);
                        NoButton.Click += new RoutedEventHandler(NoButton_Click);
                        _dialogBox.FooterContent.Add(YesButton);
                        _dialogBox.FooterContent.Add(NoButton);
                    }
                    else
                    {
                        if (buttons == MessageBoxButton.YesNoCancel)
                        {
                            var YesButton = new Button { Content = StringYes };
                            YesButton.Padding = new Thickness(16, YesButton.Padding.Top, 20, YesButton.Padding.Bottom);
                            YesButton.Click += new RoutedEventHandler(YesButton_Click);
                            var NoButton = new Button { Content = StringNo };
                            NoButton.Padding = new Thickness(16, NoButton.Padding.Top, 20, NoButton.Padding.Bottom);
                            NoButton.Click += new RoutedEventHandler(NoButton_Click);
                            var CancelButton = new Button { Content = StringCancel };
                            CancelButton.Click += new RoutedEventHandler(CancelButton_Click);
                            _dialogBox.FooterContent.Add(YesButton);
                            _dialogBox.FooterContent.Add(NoButton);
                            _dialogBox.FooterContent.Add(CancelButton);
                        }
                    }
                }
            }

            #endregion Button Creation

            #region Icon Selection

            // If the Icon parameter is MessageBoxImage.Error, Hand or Stop, select Failure.
            if (icon == MessageBoxImage.Error || icon == MessageBoxImage.Hand || icon == MessageBoxImage.Stop) _dialogBox.IconType = IconType.Failure;

            // If the Icon parameter is MessageBoxImage.Information, select Information.
            else if (icon == MessageBoxImage.Information) _dialogBox.IconType = IconType.Information;

            // If the Icon parameter is MessageBoxImage.Warning or Question, select Warning.
            else if (icon == MessageBoxImage.Warning || icon == MessageBoxImage.Question) _dialogBox.IconType = IconType.Warning;

            // For MessageBoxImage.None, select None.
            else if (icon == MessageBoxImage.None) _dialogBox.IconType = IconType.None;

            #endregion Icon Selection
        }

        #region Button Event Handlers

        /// <summary>
        /// Each handler records the choice before closing, so the value is in place when ShowDialog
        /// returns inside Show.
        /// </summary>
        private static void OKButton_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageBoxResult.OK;
            _dialogBox.Close();
        }

        private static void YesButton_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageBoxResult.Yes;
            _dialogBox.Close();
        }

        /// <summary>
        /// Cancel reports Cancel in both the OKCancel and the YesNoCancel sets.
        /// </summary>
        private static void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageBoxResult.Cancel;
            _dialogBox.Close();
        }

        private static void NoButton_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageBoxResult.No;
            _dialogBox.Close();
        }

        #endregion Button Event Handlers

        #endregion Private Methods

        #endregion
    }
}
