namespace WpfSnapClient {
    /// <summary>
    /// The host's command callback: link routing and the page's commands, answered as text
    /// </summary>
    public interface IApiCommandCallback {
        string Callback(string command, string args);
    }
}
