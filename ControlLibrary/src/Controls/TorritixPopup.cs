#region NameSpace

using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;

#endregion NameSpace

namespace ControlLibrary.Controls
{
    /// <summary>
    /// Popup that takes its look from a style keyed to its own type, so the theme must define a
    /// style for TorritixPopup.
    /// </summary>
    public class TorritixPopup : Popup
    {
        #region Constructors

        /// <summary>
        /// Runs once per type, before the first instance is created, and points the default style
        /// lookup at TorritixPopup instead of Popup.
        /// </summary>
        static TorritixPopup()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(TorritixPopup), new FrameworkPropertyMetadata(typeof(TorritixPopup)));
        }

        #endregion Constructors

        #region Protected Methods

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
        }

        #endregion Protected Methods

        #region Public Properties

        [DllImport("user32", EntryPoint = "SetWindowPos")]
        private static extern int SetWindowPos(IntPtr hwnd, int hwndInsertAfter, int x, int y, int cx, int cy, int wFlags);

        public int X
        {
            get { return _x; }
            set { _x = value; }
        }

        public int Y
        {
            get { return _y; }
            set { _y = value; }
        }

        #endregion Public Properties

        #region Private Fields

        private int _x;
        private int _y;

        #endregion Private Fields
    }
}
