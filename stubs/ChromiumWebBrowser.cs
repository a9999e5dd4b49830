// Stand-in for CefSharp.Wpf's ChromiumWebBrowser control, which no registry serves here.
// Nothing is rendered: it reports itself initialised once loaded, raises FrameLoadEnd for each Load
// and keeps the zoom level it is given; scripts and dev tools do nothing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace CefSharp.Wpf {
    public class ChromiumWebBrowser : ContentControl, IWebBrowser {
        private readonly Dictionary<string, object> _boundObjects = new Dictionary<string, object>();
        private double _zoomLevel;

        public ChromiumWebBrowser() {
            Loaded += (sender, eventArgs) => {
                if(!IsBrowserInitialized) {
                    IsBrowserInitialized = true;
                    BrowserInitialized?.Invoke(this, EventArgs.Empty);
                }
            };
        }

        public event EventHandler BrowserInitialized;
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;
        public event EventHandler<StatusMessageEventArgs> StatusMessage;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public bool IsBrowserInitialized { get; private set; }

        public IRequestHandler RequestHandler { get; set; }

        public ILifeSpanHandler LifeSpanHandler { get; set; }

        /// <summary>
        /// Makes a .NET object reachable from the page's script under the given name.
        /// </summary>
        public void BindObject(string name, object value) {
            _boundObjects[name] = value;
        }

        public void Load(string url) {
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs());
        }

        public void ExecuteScriptAsync(string script) {
        }

        public Task<double> GetZoomLevelAsync() {
            return Task.FromResult(_zoomLevel);
        }

        public void SetZoomLevel(double zoomLevel) {
            _zoomLevel = zoomLevel;
        }

        public void ShowDevTools() {
        }
    }
}
