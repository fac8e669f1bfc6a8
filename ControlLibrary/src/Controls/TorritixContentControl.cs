using System.Windows;
using System.Windows.Controls;

namespace ControlLibrary.Controls
{
    /// <summary>
    /// ContentControl with two extra content slots. Where MenuContent and InformationContent appear
    /// is decided by the style keyed to this type.
    /// </summary>
    public class TorritixContentControl : ContentControl
    {
        public static readonly DependencyProperty MenuContentProperty;
        public static readonly DependencyProperty InformationContentProperty;

        static TorritixContentControl()
        {
            MenuContentProperty = DependencyProperty.Register("MenuContent", typeof(object), typeof(TorritixContentControl));
            // Both slots accept any object and have no default value, so an unset region reads
            // null.
            InformationContentProperty = DependencyProperty.Register("InformationContent", typeof(object), typeof(TorritixContentControl));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TorritixContentControl), new FrameworkPropertyMetadata(typeof(TorritixContentControl)));
        }

        /// <summary>
        /// Takes the content to place in the MenuContent region on this control
        /// </summary>
        public object MenuContent
        {
            get { return GetValue(MenuContentProperty); }
            set { SetValue(MenuContentProperty, value); }
        }

        /// <summary>
        /// Takes the content to place in the InformationContent region on this control
        /// </summary>
        public object InformationContent
        {
            get { return GetValue(InformationContentProperty); }
            set { SetValue(InformationContentProperty, value); }
        }
    }
}
