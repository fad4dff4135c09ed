using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace GUISDK.Helpers
{
    /// <summary>Sizes of windows as the screen allows them.</summary>
    public static class GuiSize
    {
        /// <summary>The widest a window may be: the width of the screen's work area (the taskbar left out).</summary>
        public static double GetMaxWidthForWindow()
        {
            return SystemParameters.WorkArea.Width;
        }
    }

    /// <summary>The mouse position read from the system cursor, right also while a drag is running.</summary>
    public static class MouseUtilities
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(ref Win32Point point);

        /// <summary>The cursor's position relative to the element.</summary>
        public static Point GetMousePosition(Visual relativeTo)
        {
            var point = new Win32Point();
            GetCursorPos(ref point);
            return relativeTo.PointFromScreen(new Point(point.X, point.Y));
        }
    }
}
