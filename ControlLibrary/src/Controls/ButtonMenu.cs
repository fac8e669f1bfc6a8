/*
 * A ComboBox used as a menu with a Title. Each choice raises SelectionChanged, and then the
 * selection is cleared.
 */
using System.Windows;
using System.Windows.Controls;

namespace ControlLibrary.Controls
{
    public class ButtonMenu : ComboBox
    {
        static ButtonMenu()
        {
            TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ButtonMenu), new PropertyMetadata("myButtonMenu"));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonMenu), new FrameworkPropertyMetadata(typeof(ButtonMenu)));
        }
        public static readonly DependencyProperty TitleProperty;

        /// <summary>
        /// Takes a string from the XAML resources to display the title of the ButtonMenu object
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // Clearing the selection lets the same item fire again. Example: picking index 2
            // raises the event, this sets -1, which raises a removal-only event, and setting -1
            // again changes nothing.
            SelectedIndex = -1;
        }
    }
}
