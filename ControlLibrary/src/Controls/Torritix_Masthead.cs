/*
 * A ContentControl with its own default style. A double-click anywhere on it runs MaximizeCommand
 * against the application's main window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ControlLibrary.Controls
{
    public class Torritix_Masthead : ContentControl
    {
        static Torritix_Masthead()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Torritix_Masthead), new FrameworkPropertyMetadata(typeof(Torritix_Masthead)));
        }

        public Torritix_Masthead()
        {
            MouseDoubleClick += Torritix_Masthead_MouseDoubleClick;
        }

        private void Torritix_Masthead_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Commands.WindowCommands.MaximizeCommand.Execute(null, Application.Current.MainWindow);
        }
    }
}
