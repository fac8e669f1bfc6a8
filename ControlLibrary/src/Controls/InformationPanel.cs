/*
 * Declares a content control carrying three dependency properties (whether closing is enabled, an
 * icon label and an icon type) and points its default style at its own type.
 */
namespace ControlLibrary.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// An information panel for the application.
    /// </summary>
    public class InformationPanel : ContentControl
    {
        /// <summary>
        /// Defaults are closing disabled, an empty label rather than null, and a Warning icon,
        /// unlike DialogBox, which starts with no icon.
        /// </summary>
        public static readonly DependencyProperty EnableClosingProperty =
                             DependencyProperty.Register("EnableClosing", typeof(bool), typeof(InformationPanel), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IconLabelProperty =
                     DependencyProperty.Register("IconLabel", typeof(string), typeof(InformationPanel), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty IconTypeProperty =
            DependencyProperty.Register("IconType", typeof(IconType), typeof(InformationPanel), new FrameworkPropertyMetadata(IconType.Warning));

        public bool EnableClosing
        {
            get { return (bool)GetValue(EnableClosingProperty); }
            set { SetValue(EnableClosingProperty, value); }
        }

        public string IconLabel
        {
            get { return (string)GetValue(IconLabelProperty); }
            set { SetValue(IconLabelProperty, value); }
        }

        public IconType IconType
        {
            get { return (IconType)GetValue(IconTypeProperty); }
            set { SetValue(IconTypeProperty, value); }
        }

        /// <summary>
        /// Overriding the default style key makes WPF look up the theme style keyed by
        /// InformationPanel instead of ContentControl's, so the control's appearance comes from a
        /// style keyed by its own type.
        /// </summary>
        static InformationPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InformationPanel), new FrameworkPropertyMetadata(typeof(InformationPanel)));
        }
    }
}
