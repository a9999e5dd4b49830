using System;

namespace WpfSnapClient {
    /// <summary>
    /// What ends a screensaver window
    /// </summary>
    [Flags]
    public enum ScreenSaverExitBehaviour {
        None = 0,
        MouseMove = 1,
        KeyPress = 2
    }
}
