using System;
using WpfSnapClient.Settings;

namespace WpfSnapClient {
    /// <summary>
    /// The object the page calls as snapApi
    /// </summary>
    public class JavaScriptBridge {
        private readonly SettingsManager _settingsManager = new SettingsManager();

        public event EventHandler<CommandEventArgs> CommandReceived;

        public object DoCommand(string command, string args, object callback) {
            var eventArgs = new CommandEventArgs(command, args, callback);
            CommandReceived?.Invoke(this, eventArgs);
            return eventArgs.Result;
        }

        /// <summary>
        /// The value kept under the key, or null when none is kept
        /// </summary>
        public string GetPersistentSetting(string key) {
            return _settingsManager.GetSetting(key) as string;
        }

        public void SetPersistentSetting(string key, object value) {
            _settingsManager.SetSetting(key, Convert.ToString(value));
        }
    }
}
