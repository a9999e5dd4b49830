// Plain stand-in for WpfAppBar, which no registry serves here. Registering an app bar with the
// Windows shell is the host's: this only places the window along the bottom of the work area for
// Bottom and puts it back where it was for None.
using System.Collections.Generic;
using System.Windows;

namespace WpfAppBar {
    public enum ABEdge {
        None,
        Bottom
    }

    public static class AppBarFunctions {
        private static readonly Dictionary<Window, Rect> _undockedBounds = new Dictionary<Window, Rect>();

        public static void SetAppBar(Window window, ABEdge edge, FrameworkElement childElement, bool topMost) {
            Rect bounds;
            if(edge == ABEdge.Bottom) {
                if(!_undockedBounds.ContainsKey(window)) {
                    _undockedBounds[window] = new Rect(window.Left, window.Top, window.Width, window.Height);
                }
                var workArea = SystemParameters.WorkArea;
                window.Left = workArea.Left;
                window.Width = workArea.Width;
                window.Top = workArea.Bottom - window.Height;
            }
            else if(_undockedBounds.TryGetValue(window, out bounds)) {
                _undockedBounds.Remove(window);
                window.Left = bounds.Left;
                window.Top = bounds.Top;
                window.Width = bounds.Width;
                window.Height = bounds.Height;
            }
        }
    }
}
