using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace WpfSnapClient.Notification {
    /// <summary>
    /// The tray icon; its text shows whether content is updating and how many items are unread
    /// </summary>
    public class NotificationIcon : IDisposable {
        private readonly NotifyIcon _notifyIcon;

        public NotificationIcon() {
            Icon = File.Exists(Resources.BrandingIconPath)
                ? new System.Drawing.Icon(Resources.BrandingIconPath)
                : System.Drawing.Icon.ExtractAssociatedIcon(Process.GetCurrentProcess().MainModule.FileName);
            _notifyIcon = new NotifyIcon {
                Icon = Icon,
                Text = Resources.ApplicationName,
                Visible = true
            };
            _notifyIcon.Click += (sender, eventArgs) => Click?.Invoke(this, eventArgs);
        }

        public event EventHandler Click;

        public System.Drawing.Icon Icon { get; private set; }

        public void Update(bool isUpdatingContent, int unreadCount) {
            var state = isUpdatingContent ? " - updating" : string.Empty;
            _notifyIcon.Text = unreadCount > 0
                ? string.Format("{0}{1} ({2} unread)", Resources.ApplicationName, state, unreadCount)
                : Resources.ApplicationName + state;
        }

        public void Dispose() {
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
        }
    }
}
