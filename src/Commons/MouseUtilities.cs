/*
 * Reads the cursor position through the Win32 API and turns it into coordinates relative to a
 * given WPF visual.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Forms;

namespace DRABELIO.Commons
{
    public class MouseUtilities
    {
        /// <summary>
        /// Sequential layout with two 32-bit fields matches the native POINT that GetCursorPos
        /// fills by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public Int32 X;
            public Int32 Y;
        };

        [DllImport("user32.dll", EntryPoint = "GetCursorPos")]
        private static extern bool GetCursorPos(ref Win32Point pt);

        [DllImport("user32.dll")]
        private static extern bool ScreenToClient(IntPtr hwnd, ref Win32Point pt);

        public static Point GetMousePosition(Visual relativeTo)
        {
            Win32Point mouse = new Win32Point();
            GetCursorPos(ref mouse);
            // Maps screen pixels into the visual's own space, so a cursor over its top-left corner
            // gives about (0,0).
            return relativeTo.PointFromScreen(new Point(mouse.X, mouse.Y));
        }
    }
}
