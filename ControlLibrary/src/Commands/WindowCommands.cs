using System.Windows.Input;

namespace ControlLibrary.Commands
{
    /// <summary>
    /// Window Commands to support closing, minimizing and maximizing a window
    /// </summary>
    public static class WindowCommands
    {
        /// <summary>
        /// Close window command
        /// </summary>
        public static readonly RoutedCommand CloseCommand = new RoutedCommand();

        /// <summary>
        /// Minimize window command
        /// </summary>
        public static readonly RoutedCommand MinimizeCommand = new RoutedCommand();

        /// <summary>
        /// Maximize window command
        /// </summary>
        public static readonly RoutedCommand MaximizeCommand = new RoutedCommand();
    }
}
