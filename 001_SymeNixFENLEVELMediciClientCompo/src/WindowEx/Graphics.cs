using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

 namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.WindowEx
{
    /// <summary>
    /// Helpers for the glass frame and for the monitor work area size in device-independent units.
    /// </summary>
    public static class Graphics
    {        
        /// <summary>
        /// This inizialize Aero effect.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <param name="captionHeight">Height of the caption.</param>
        /// <returns></returns>
        public static bool InicializeAero(Window window, int captionHeight)
        {
            //Inicialize method result
            Boolean result = false;

            //Test if Aero is active on OS (since Windows Vista)
            if (Environment.OSVersion.Version.Major >= 6)
            {
                //if Aero not enabled, dwmapi.dll is not present
                //so wee need to check 
                try
                {
                    // If dwmapi.dll is absent, this throws DllNotFoundException, which is caught
                    // below. If composition is off, result stays false.
                    VistaApi.DwmIsCompositionEnabled(ref result); // HERE YOU WILL GENERATE AN EXCEPTION IF YOU CALL ON WINDOWS XP !
                    if (result)
                    {
                        // If the window has no handle yet, mainWindowSrc is null and neither the
                        // background nor the frame is changed.
                        IntPtr mainWindowPtr = new WindowInteropHelper(window).Handle;
                        HwndSource mainWindowSrc = HwndSource.FromHwnd(mainWindowPtr);

                        // A fully transparent background lets the extended glass frame show
                        // through the client area.
                        if (mainWindowSrc != null && mainWindowSrc.CompositionTarget != null)
                        {
                            //Background of form
                            mainWindowSrc.CompositionTarget.BackgroundColor = Color.FromArgb(0, 0, 0, 0);
                        }

                        //Form is drawn to be as tall as size of caption
                        //The rest of form will be as usual
                        VistaApi.Margins margins = new VistaApi.Margins();
                        // The argument order is left, right, top, bottom. Only the top is
                        // extended: for example, a captionHeight of 30 gives 30 pixels of glass.
                        margins.Set(0,0,captionHeight,0);
                        
                        //Apply formating
                        if (mainWindowSrc != null) VistaApi.DwmExtendFrameIntoClientArea(mainWindowSrc.Handle, ref margins);
                    }
                }
                catch (DllNotFoundException) {
                    // The catch resets result, so the method reports false when the DLL cannot be
                    // loaded.
                    result = false;
                }
            }
            return result; //Return if Aero is applied or not
        }

        /// <summary>
        /// Gets the monitor size.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <returns></returns>
        public static Point GetMonitorSize(Window window)
        {
            WindowInteropHelper helper = new WindowInteropHelper(window);

            // MONITOR_DEFAULTTONEAREST still returns a monitor when the window is off-screen.
            IntPtr monitor = WinApi.MonitorFromWindow(helper.Handle, WinApi.MONITOR_DEFAULTTONEAREST);
            WinApi.MonitorInfoEx monitorInfo = new WinApi.MonitorInfoEx();
            // Win32 requires cbSize to be set before GetMonitorInfo fills the structure.
            monitorInfo.cbSize = Marshal.SizeOf(monitorInfo);
            WinApi.GetMonitorInfo(new HandleRef(window, monitor), monitorInfo);

            HwndSource src = (HwndSource)HwndSource.FromHwnd(helper.Handle);
            // Returns (0,0) when the window has no HwndSource or composition target.
            if(src == null)return new Point();
            if( src.CompositionTarget == null) return new Point();
            // This converts device pixels to WPF units. Example: a 1920x1040 work area at 150%
            // scaling becomes 1280x693.33.
            Matrix matrix = src.CompositionTarget.TransformFromDevice;
            WinApi.Rect workingArea = monitorInfo.rcWork;
            // rcWork is the working area, which excludes the taskbar.
            Point result = matrix.Transform(new Point(workingArea.Right - workingArea.Left,workingArea.Bottom - workingArea.Top));

            return result;
        }
    }

    internal class VistaApi
    {

        /// <summary>
        /// Margins.
        /// </summary>
        public struct Margins
        {
            /// <summary>
            /// The field order and int sizes must match the native MARGINS layout used by
            /// DwmExtendFrameIntoClientArea.
            /// </summary>
            private int left;
            private int right;
            private int top;
            private int bottom;

            #region Public methods
            /// <summary>
            /// Sets the specified margins.
            /// </summary>
            /// <param name="leftS">The left.</param>
            /// <param name="rightS">The right.</param>
            /// <param name="topS">The top.</param>
            /// <param name="bottomS">The bottom.</param>
            public void Set(int leftS, int rightS, int topS, int bottomS)
            {
                left = leftS;
                right = rightS;
                top = topS;
                bottom = bottomS;
            }
            #endregion
        }

        #region DLLImports
        [DllImport("dwmapi.dll", EntryPoint = "DwmIsCompositionEnabled")]
        internal static extern void DwmIsCompositionEnabled(ref bool pfEnabled);

        [DllImport("dwmapi.dll", EntryPoint = "DwmExtendFrameIntoClientArea")]
        internal static extern Int32 DwmExtendFrameIntoClientArea(IntPtr hWnd, ref Margins pMargins);
        #endregion
    }
}
