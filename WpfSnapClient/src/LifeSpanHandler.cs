using CefSharp;

namespace WpfSnapClient {
    /// <summary>
    /// Sends popups to the host's link handling
    /// </summary>
    public class LifeSpanHandler : ILifeSpanHandler {
        private readonly Api _api;

        public LifeSpanHandler(Api api) {
            _api = api;
        }

        public bool OnBeforePopup(IWebBrowser browserControl, string targetUrl) {
            return _api.HandleLinkClick(targetUrl, true);
        }
    }
}
