using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace ControlLibrary.Utils
{
    /// <summary>
    /// Finds the area a window may fill when maximized, without covering the task bar.
    /// </summary>
    public static class WinMaximizingNativeCode
    {
        private const int MONITOR_DEFAULTTONEAREST = 2;

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, int flags);

        [DllImport("user32.dll")]
        private static extern bool GetMonitorInfo(IntPtr monitor, ref MONITORINFO info);

        /// <summary>
        /// The work area of the monitor that holds most of the window, in WPF units.
        /// </summary>
        public static Rect CalculateCorrectSize(IntPtr hwnd)
        {
            var info = new MONITORINFO();
            info.cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            HwndSource source = hwnd == IntPtr.Zero ? null : HwndSource.FromHwnd(hwnd);
            if (source == null || source.CompositionTarget == null || !GetMonitorInfo(MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST), ref info))
            {
                return SystemParameters.WorkArea;
            }
            // The monitor's area is in device pixels.
            RECT work = info.rcWork;
            return Rect.Transform(new Rect(work.Left, work.Top, work.Right - work.Left, work.Bottom - work.Top), source.CompositionTarget.TransformFromDevice);
        }
    }
}
