using CefSharp;

namespace WpfSnapClient {
    /// <summary>
    /// Sends navigations the user started to the host's link handling
    /// </summary>
    public class RequestHandler : IRequestHandler {
        private readonly Api _api;

        public RequestHandler(Api api) {
            _api = api;
        }

        public bool OnBeforeBrowse(IWebBrowser browserControl, IRequest request, bool userGesture) {
            return userGesture && _api.HandleLinkClick(request.Url, false);
        }
    }
}
