namespace WpfSnapClient.Settings {
    public interface ISettingsManager {
        /// <summary>
        /// The setting's value, or null when it is absent
        /// </summary>
        object GetSetting(string name);
    }
}
