/*
 * Hands every request a new SnapSchemeHandler, without looking at the browser, frame or request.
 */
using CefSharp;

namespace WpfSnapClient {
    public class SnapSchemeHandlerFactory : ISchemeHandlerFactory {
        public const string SchemeName = "res";
        public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request) {
            return new SnapSchemeHandler();
        }
    }
}
