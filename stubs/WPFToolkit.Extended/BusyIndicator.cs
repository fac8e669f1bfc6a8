// Stand-in for WPFToolkit.Extended's BusyIndicator, which no package registry here serves:
// only IsBusy, which MIBImport's MainWindow sets.
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// Shows its content, greyed out and not accepting input while IsBusy.
    /// </summary>
    public class BusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            "IsBusy", typeof(bool), typeof(BusyIndicator), new FrameworkPropertyMetadata(false, OnIsBusyChanged));

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        private static void OnIsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (BusyIndicator)d;
            bool busy = (bool)e.NewValue;
            indicator.IsHitTestVisible = !busy;
            indicator.Opacity = busy ? 0.5 : 1.0;
        }
    }
}
