// Stand-in for CefSharp, the embedded Chromium browser engine, which no registry serves here.
// A renderer is not rebuilt: these are the members the client calls, enough for its code to run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace CefSharp {
    public class CefCustomScheme {
        public string SchemeName { get; set; }

        public ISchemeHandlerFactory SchemeHandlerFactory { get; set; }
    }

    public class CefSettings {
        public CefSettings() {
            CefCommandLineArgs = new Dictionary<string, string>();
        }

        public int RemoteDebuggingPort { get; set; }

        public IDictionary<string, string> CefCommandLineArgs { get; private set; }

        public void RegisterScheme(CefCustomScheme scheme) {
        }

        public void SetOffScreenRenderingBestPerformanceArgs() {
        }
    }

    public static class Cef {
        public static bool Initialize(CefSettings settings) {
            return true;
        }
    }

    public interface IWebBrowser {
        event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;
        event EventHandler<StatusMessageEventArgs> StatusMessage;
        event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        bool IsBrowserInitialized { get; }

        void Load(string url);

        void ExecuteScriptAsync(string script);

        Task<double> GetZoomLevelAsync();

        void SetZoomLevel(double zoomLevel);

        void ShowDevTools();
    }

    public class ConsoleMessageEventArgs : EventArgs {
        public string Message { get; set; }
    }

    public class StatusMessageEventArgs : EventArgs {
        public string Value { get; set; }
    }

    public class FrameLoadEndEventArgs : EventArgs {
    }

    public interface IJavascriptCallback {
        Task ExecuteAsync(params object[] parameters);
    }

    public interface IBrowser {
    }

    public interface IFrame {
    }

    public interface IRequest {
        string Url { get; }
    }

    public interface ICallback {
        void Continue();
    }

    public interface IResourceHandler {
        bool ProcessRequestAsync(IRequest request, ICallback callback);
    }

    public interface ISchemeHandlerFactory {
        IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request);
    }

    public class ResourceHandler : IResourceHandler {
        public bool AutoDisposeStream { get; set; }

        public Stream Stream { get; set; }

        public virtual bool ProcessRequestAsync(IRequest request, ICallback callback) {
            callback.Continue();
            return true;
        }
    }

    /// <summary>
    /// Asked before a navigation; true cancels it.
    /// </summary>
    public interface IRequestHandler {
        bool OnBeforeBrowse(IWebBrowser browserControl, IRequest request, bool userGesture);
    }

    /// <summary>
    /// Asked before a popup opens; true cancels it.
    /// </summary>
    public interface ILifeSpanHandler {
        bool OnBeforePopup(IWebBrowser browserControl, string targetUrl);
    }
}
