// Stand-in for the Pelrenor UX WPF Toolkit (UxtWindow): written from this project's callers.
namespace Pelrenor.UX.WPF.Toolkit
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Interop;

    /// <summary>
    /// A window whose close box (also the system menu's Close and Alt+F4) goes through
    /// <see cref="OnClose"/>, and whose minimize box follows <see cref="CanMinimize"/>.
    /// </summary>
    public class UxtWindow : Window
    {
        private const int GWL_STYLE = -16;
        private const int WS_MINIMIZEBOX = 0x20000;
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_CLOSE = 0xF060;

        public static readonly DependencyProperty CanMinimizeProperty = DependencyProperty.Register(
            "CanMinimize", typeof(bool), typeof(UxtWindow),
            new PropertyMetadata(true, (d, e) => ((UxtWindow)d).ApplyMinimizeBox()));

        public bool CanMinimize
        {
            get { return (bool)GetValue(CanMinimizeProperty); }
            set { SetValue(CanMinimizeProperty, value); }
        }

        /// <summary>
        /// Handles the window's close box; closes the window.
        /// </summary>
        protected virtual void OnClose(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
            ApplyMinimizeBox();
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The close box, the system menu and Alt+F4 all ask to close through SC_CLOSE.
            if (msg == WM_SYSCOMMAND && (wParam.ToInt64() & 0xFFF0) == SC_CLOSE)
            {
                handled = true;
                OnClose(this, new RoutedEventArgs());
            }
            return IntPtr.Zero;
        }

        private void ApplyMinimizeBox()
        {
            IntPtr handle = new WindowInteropHelper(this).Handle;
            if (handle == IntPtr.Zero)
                return; // applied again once the window has its handle
            int style = GetWindowLong(handle, GWL_STYLE);
            style = CanMinimize ? style | WS_MINIMIZEBOX : style & ~WS_MINIMIZEBOX;
            SetWindowLong(handle, GWL_STYLE, style);
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    }
}
