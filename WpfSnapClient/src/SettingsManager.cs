using Microsoft.Win32;

namespace WpfSnapClient.Settings {
    /// <summary>
    /// The client's settings, kept in the registry under HKEY_CURRENT_USER\Software\{ApplicationName}
    /// </summary>
    public class SettingsManager : ISettingsManager {
        private const string KeyPath = @"Software\" + Resources.ApplicationName;

        public object GetSetting(string name) {
            using(var key = Registry.CurrentUser.OpenSubKey(KeyPath)) {
                return key == null ? null : key.GetValue(name);
            }
        }

        public void SetSetting(string name, string value) {
            using(var key = Registry.CurrentUser.CreateSubKey(KeyPath)) {
                key.SetValue(name, value);
            }
        }
    }
}
