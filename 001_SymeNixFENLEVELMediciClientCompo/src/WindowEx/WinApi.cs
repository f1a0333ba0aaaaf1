using System;
using System.Runtime.InteropServices;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.WindowEx
{
    /// <summary>
    /// Chiamate Win32 per conoscere l'area di lavoro del monitor e per limitare una finestra massimizzata
    /// all'area di lavoro (senza coprire la barra delle applicazioni).
    /// </summary>
    public static class WinApi
    {
        public const int MONITOR_DEFAULTTONEAREST = 0x00000002;
        private const int WM_GETMINMAXINFO = 0x0024;

        [StructLayout(LayoutKind.Sequential)]
        public struct Rect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MonitorInfoEx
        {
            public int cbSize;
            public Rect rcMonitor;
            public Rect rcWork;
            public int dwFlags;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct Point
        {
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MinMaxInfo
        {
            public Point ptReserved;
            public Point ptMaxSize;
            public Point ptMaxPosition;
            public Point ptMinTrackSize;
            public Point ptMaxTrackSize;
        }

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetMonitorInfo(HandleRef hmonitor, [In, Out] MonitorInfoEx info);

        /// <summary>
        /// Hook della finestra: alla richiesta delle dimensioni massime risponde con l'area di lavoro del monitor.
        /// </summary>
        public static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_GETMINMAXINFO)
            {
                var info = (MinMaxInfo)Marshal.PtrToStructure(lParam, typeof(MinMaxInfo));
                IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
                if (monitor != IntPtr.Zero)
                {
                    var monitorInfo = new MonitorInfoEx();
                    monitorInfo.cbSize = Marshal.SizeOf(monitorInfo);
                    GetMonitorInfo(new HandleRef(null, monitor), monitorInfo);
                    info.ptMaxPosition.X = Math.Abs(monitorInfo.rcWork.Left - monitorInfo.rcMonitor.Left);
                    info.ptMaxPosition.Y = Math.Abs(monitorInfo.rcWork.Top - monitorInfo.rcMonitor.Top);
                    info.ptMaxSize.X = Math.Abs(monitorInfo.rcWork.Right - monitorInfo.rcWork.Left);
                    info.ptMaxSize.Y = Math.Abs(monitorInfo.rcWork.Bottom - monitorInfo.rcWork.Top);
                }
                Marshal.StructureToPtr(info, lParam, true);
                handled = true;
            }
            return IntPtr.Zero;
        }
    }
}
