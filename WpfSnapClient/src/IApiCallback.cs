namespace WpfSnapClient {
    /// <summary>
    /// The host's callback, told when the window has closed
    /// </summary>
    public interface IApiCallback {
        void Callback();
    }
}
