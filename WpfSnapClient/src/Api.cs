/*
 * Bridges a native host and a WPF browser window. Create builds a hidden MainWindow with request
 * and life-span handlers, and the host then drives it through Navigate, SetPos, Show, Hide,
 * SendXml and Destroy, mostly by delegating to the window's view model. Before navigation,
 * PrepareContent copies helper scripts and per-mode files from the Library folder into the asset's
 * folder, rewrites default.htm for screen savers, and gathers XML descriptors and assetdata.js
 * into AssetInfo. Link clicks are routed through HandleLinkClick, which asks the command callback
 * whether to block, forward or open a URL externally. Closing is cancelled unless a bordered
 * window was requested or the view model is destroying, and a permitted close notifies the native
 * callback.
 */
using CefSharp;
using CefSharp.Wpf;

using Microsoft.Win32;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

using Path = System.IO.Path;

namespace WpfSnapClient
{
    public class Api
    {
        private IApiCallback _nativeCallback;
        /// <summary>
        /// Replaced with a fresh object by each PrepareContent call that gets past its empty and
        /// "res:" checks; AssetInfo returns whichever object is current at the time.
        /// </summary>
        private dynamic assetInfo = new JObject();
        private MainWindow _window;
        /// <summary>
        /// Read by HandleWindowClosing. Create sets it true for bordered windows and false for
        /// borderless ones, and the Destroying handler forces it true so the final Close goes
        /// through.
        /// </summary>
        private bool _closeAllowed;
        /// <summary>
        /// Set by Navigate and passed to Display in Create, so it is null unless Navigate ran
        /// before Create.
        /// </summary>
        private string _initialUrl;
        private WindowViewModel _windowViewModel;
        private IApiCommandCallback _commandCallback;
        /// <summary>
        /// Starts false, so a first SetIsDocked(false) makes no app-bar call.
        /// </summary>
        private bool _isDocked;
        private Window _dummyWindow;

        public object AssetInfo
        {
            get { return assetInfo; }
        }

        public string DefaultResourcesPath
        {
            get { return Resources.DefaultResourcesPath; }
        }

        /// <summary>
        /// If this runs before Create, _windowViewModel is null and only the file preparation
        /// happens. Dispatcher.Invoke is synchronous, so Address is set on the UI thread before
        /// this method continues.
        /// </summary>
        public void Navigate(string url, int assetType)
        {
            _initialUrl = url;

            PrepareContent(url, assetType);

            if (this._windowViewModel != null)
            {
                this._window.Dispatcher.Invoke(() =>
                {
                    this._windowViewModel.Address = url;
                });

                // Only screen savers navigate at once; other modes just record the address.
                if ((WindowViewModel.WindowMode)assetType == WindowViewModel.WindowMode.ScreenSaver)
                {
                    this._windowViewModel.NavigateCommand.Execute();
                }

            }
        }

        /// <summary>
        /// Returns true when the browser must not handle the URL itself. The order of checks
        /// matters: "chrome" URLs return false before the callback is consulted, so they are never
        /// offered for blocking.
        /// </summary>
        public bool HandleLinkClick(string url, bool isPopup)
        {

            if (url.StartsWith("chrome"))
            {
                return false;
            }

            if (this._commandCallback != null)
            {
                var shouldBlock = this._commandCallback.Callback(WindowViewModel.GlobalCallbackFunctionName.shouldBlockUrl.ToString(), url);

                // Any answer other than "true" in any letter case lets the URL fall through to the
                // scheme checks below.
                if (shouldBlock.Equals("true", StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            // This prefix test is case-sensitive, unlike the lowercase tests that follow.
            if (url.StartsWith("snapclient"))
            {
                _commandCallback.Callback(WindowViewModel.GlobalCallbackFunctionName.OpenLink.ToString(), url);
                return true;
            }

            if (url.ToLower().StartsWith("file") && url.ToLower().EndsWith(".ics"))
            {
                Uri fileUri;
                if (Uri.TryCreate(url, UriKind.Absolute, out fileUri) && fileUri.IsFile && !fileUri.IsUnc
                    && string.Equals(Path.GetExtension(fileUri.LocalPath), ".ics", StringComparison.OrdinalIgnoreCase))
                {
                    Process.Start(fileUri.LocalPath);
                }
                return true;
            }

            // These are prefix tests, so "https" matches "http".
            if (url.ToLower().StartsWith("http") || url.ToLower().StartsWith("mailto") || url.ToLower().StartsWith("ftp"))
            {
                _commandCallback.Callback(WindowViewModel.GlobalCallbackFunctionName.openExternalURL.ToString(), url);
                return true;
            }

            // False lets the browser navigate normally.
            return false;
        }

        public Rect TransformRect(Rect displayRect)
        {
            // Before Create, or after destroy clears _window, one hidden zero-size window, made on
            // first use and kept, supplies the coordinate context.
            return new CoordinateTransformer(_window ?? (_dummyWindow ?? (_dummyWindow = GetDummyWindow()))).TransformRect(displayRect);
        }

        /// <summary>
        /// Showing the window once creates its native window, which a never-shown WPF window lacks;
        /// hiding it right away keeps it off screen.
        /// </summary>
        private Window GetDummyWindow()
        {
            var window = new Window
            {
                WindowStyle = WindowStyle.None,
                Width = 0,
                Height = 0,
            };
            window.Show();
            window.Hide();
            return window;
        }

        /// <summary>
        /// PrepareContent calls this when the URL is empty or when the Library folder is missing.
        /// </summary>
        public void SetupResources()
        {
            Resources.EnsureAvailable();
        }

        /// <summary>
        /// Must run before SetPos, Show, Hide, ExecuteAsyncA, SendXml and the notification-icon
        /// methods, all of which use _window or _windowViewModel directly.
        /// </summary>
        public void Create(IApiCallback nativeCallback, IApiCommandCallback commandCallback, bool showBorder)
        {
            this._nativeCallback = nativeCallback;
            this._commandCallback = commandCallback;

            this._window = new MainWindow();
            this._windowViewModel = this._window.ViewModel;
            this._windowViewModel.BrowserCommandCallback = this._commandCallback;


            // Lets Destroy close the real window through HandleWindowViewModelDestroying.
            this._windowViewModel.Destroying += HandleWindowViewModelDestroying;

            this._window.Closing += HandleWindowClosing;

            this._window.Browser.RequestHandler = new RequestHandler(this);
            this._window.Browser.LifeSpanHandler = new LifeSpanHandler(this);

            // WPF requires WindowStyle.None whenever AllowsTransparency is true. Each branch
            // therefore orders its two assignments so that pairing is never broken: transparency
            // is cleared before a border is set, and the style becomes None before transparency is
            // turned on.
            if (showBorder)
            {
                this._window.AllowsTransparency = false;
                this._window.WindowStyle = WindowStyle.SingleBorderWindow;
                this._closeAllowed = true;
            }
            else
            {
                this._window.WindowStyle = WindowStyle.None;
                this._window.AllowsTransparency = true;
                this._closeAllowed = false;
            }
                        
            Rect posRect = new Rect();
            posRect.X = 0;
            posRect.Y = 0;
            posRect.Width = 0;
            posRect.Height = 0;

            // Starts with a zero-size rectangle and no minimum size; SetPos supplies the real
            // bounds later.
            this._windowViewModel.Display(posRect, this._initialUrl, 0, 0);
            // Show followed by Hide creates the native handle that WindowHandle and app-bar
            // docking need, without leaving the window visible.
            this._window.Show();
            this._window.Hide();
        }

        /// <summary>
        /// _closeAllowed must be set before Close, or HandleWindowClosing would cancel the close
        /// and skip the native callback. Once _window is null, TransformRect falls back to the
        /// hidden dummy window.
        /// </summary>
        private void HandleWindowViewModelDestroying(object sender, EventArgs e)
        {
            this._closeAllowed = true;

            this._window.Close();
            this._window = null;
        }

        public int WindowHandle()
        {
            // Explicitly converting an IntPtr to int throws OverflowException if the handle value
            // does not fit in 32 bits.
            return (int)new System.Windows.Interop.WindowInteropHelper(this._window).Handle;
        }

        public void SetPos(System.Windows.Rect displayRect, bool topMost, bool canResize, bool alwaysTopMost, int minWidth, int minHeight)
        {
            // An empty URL is passed here, unlike the initial Display call in Create.
            this._windowViewModel.Display(displayRect, "", minWidth, minHeight);
            this._window.Topmost = topMost;
            // SetAlwaysTopmost is called only when both flags are true; topMost alone just sets
            // the window property.
            if(topMost && alwaysTopMost)
            {
                this._windowViewModel.SetAlwaysTopmost();
            }
        }

        public void Show(bool bringToFront, bool activate, ScreenSaverExitBehaviour exitMode)
        {
            this._windowViewModel.Show(bringToFront, activate, exitMode);
        }

        public void ExecuteAsyncA(string code)
        {
            this._windowViewModel.ExecuteScriptAsync(code);
        }

        /// <summary>
        /// Afterwards Navigate skips its address update, because it checks _windowViewModel for
        /// null.
        /// </summary>
        public void Destroy()
        {
            this._windowViewModel.Destroy();
            this._windowViewModel = null;
        }

        public void Hide()
        {

            this._windowViewModel.HideWindow();

        }

        /// <summary>
        /// Clearing the target's attributes first lets a read-only copy be overwritten. If the
        /// source is missing, the target keeps its contents but still loses those attributes.
        /// </summary>
        private void ReplaceFile(string fileName, string from, string to)
        {
            var sourceFile = System.IO.Path.Combine(from, fileName);
            var targetFile = System.IO.Path.Combine(to, fileName);

            if (File.Exists(targetFile))
            {
                File.SetAttributes(targetFile, FileAttributes.Normal);
            }

            if (File.Exists(sourceFile))
            {
                File.Copy(sourceFile, targetFile, true);
            }

        }

        public void PrepareContent(string url, int assetType)
        {
            // An empty URL only makes sure the resources exist, and "res:" URLs need no
            // preparation.
            if (string.IsNullOrEmpty(url))
            {
                SetupResources();
                return;
            }

            if (url.StartsWith("res:"))
            {
                return;
            }
                        
            url = url.Replace("file://", "");
            var directory = System.IO.Path.GetDirectoryName(url) + @"\";
            var resources = System.IO.Path.Combine(Resources.DefaultResourcesPath, @"Library");
            if (!Directory.Exists(resources))
            {
                SetupResources();
            }

            // Replace files
            ReplaceFile("popup.js", resources, directory);
            ReplaceFile("fixclose.js", resources, directory);
            ReplaceFile("global.js", resources, directory);
            ReplaceFile("resizegrip.png", resources, directory);
            ReplaceFile("snapvideo.js", resources, directory);

            // Modes not listed here receive only the five common files.
            switch ((WindowViewModel.WindowMode)assetType)
            {
                case WindowViewModel.WindowMode.ScreenSaver:
                    {
                        ReplaceFile("legacyss.js", resources, directory);

                        // Only the screen-saver page is rewritten, and its window.external calls
                        // are redirected to the ScreenSaverAPI object.
                        InjectJS(directory, "default.htm", "legacyss.js", "global.ScreenSaverAPI.");
                        break;
                    }
                case WindowViewModel.WindowMode.Ticker:
                    {
                        ReplaceFile("ticker.js", resources, directory);
                        break;
                    }
                case WindowViewModel.WindowMode.Flipper:
                    {
                        // The ticker files come from "...\Library\ticker".
                        var tickerFolder = Path.Combine(resources, "ticker");
                        ReplaceFile("dsdesc.xml", tickerFolder, directory);
                        ReplaceFile("temdesc.xml", tickerFolder, directory);
                        ReplaceFile("ticker_default.css", tickerFolder, directory);
                        ReplaceFile("ticker_custom.css", tickerFolder, directory);
                        ReplaceFile("ticker_skin.js", tickerFolder, directory);
                        ReplaceFile("1-close-bd.png", tickerFolder, directory);
                        ReplaceFile("1-close-rd.png", tickerFolder, directory);
                        ReplaceFile("image0001.png", tickerFolder, directory);
                        ReplaceFile("ticker_new.htm", tickerFolder, directory);
                        ReplaceFile("snapRSS.js", tickerFolder, directory);

                        ReplaceFile("jquery.js", tickerFolder, directory);
                        ReplaceFile("jquery.cycle2.js", tickerFolder, directory);
                        ReplaceFile("jquery.pause.js", tickerFolder, directory);
                        ReplaceFile("jquery.easing.1.3.js", tickerFolder, directory);
                        ReplaceFile("jquery.cycle2.carousel.js", tickerFolder, directory);
                        ReplaceFile("jquery.cycle2.scrollVert.js", tickerFolder, directory);
                        ReplaceFile("tickerv2.js", tickerFolder, directory);
                        ReplaceFile("tickerdata.js", tickerFolder, directory);

                        // Both loops run from 1 to 3, giving nine names, ticker-x1-y1.jpg through
                        // ticker-x3-y3.jpg.
                        for (int j = 1; j < 4; j++)
                        {
                            for (int k = 1; k < 4; k++)
                            {
                                string file = $"ticker-x{j}-y{k}.jpg";
                                ReplaceFile(file, tickerFolder, directory);
                            }

                        }

                        break;
                    }
            }

            // A descriptor file that is missing adds no property, so a consumer may find any of
            // these four keys absent.
            assetInfo = new JObject();
            LoadAssetInformation(assetInfo, directory, "temdesc.xml", "template", "TemplateInfo");
            LoadAssetInformation(assetInfo, directory, "alert_fields.xml", "ASSET", "AssetFields");
            LoadAssetInformation(assetInfo, directory, "popup_fields.xml", "ASSET", "PopupFields");
            LoadAssetInformation(assetInfo, directory, "dsdesc.xml", "schema", "TemplateSchema");

            var dataFile = directory + "assetdata.js";
            if (File.Exists(dataFile))
            {
                // Stripping the variable prefix leaves the object literal, which is then parsed as
                // JSON.
                var json = File.ReadAllText(dataFile).Replace("var assetdata = ", string.Empty);
                JObject data = JObject.Parse(json);

                JProperty template = null;
                // Recursive descent finds the AssetData token. FirstOrDefault takes its first
                // child, which must be a property, and that property's own AssetData member is
                // copied. When no match or no child exists, the string "{ }" is stored instead of
                // an object, and with no assetdata.js the key stays absent.
                var tmpl = data.SelectToken("$..AssetData")?.FirstOrDefault();
                if (tmpl != null)
                {
                    template = tmpl.Value<JProperty>();
                    assetInfo["AssetData"] = template.Value["AssetData"];
                }
                else
                {
                    assetInfo["AssetData"] = "{ }";
                }
            }
        }

        /// <summary>
        /// SerializeXmlNode makes the root element a top-level JSON property, so sourcePropertyName
        /// is the root element's name; for example a &lt;template&gt; root in temdesc.xml ends up
        /// under TemplateInfo. If the names differ, the destination gets a null value.
        /// </summary>
        private static void LoadAssetInformation(JObject assetInformation, string folder, string file, string sourcePropertyName, string destinationPropertyName)
        {
            var assetdataFile = Path.Combine(folder, file);
            if (File.Exists(assetdataFile))
            {
                var content = File.ReadAllText(assetdataFile);
                                
                var xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(content);
                JObject obj = JObject.Parse(JsonConvert.SerializeXmlNode(xmlDocument));

                assetInformation[destinationPropertyName] = obj[sourcePropertyName];
            }
        }

        private void InjectJS(string folder, string destinationFile, string jsFile, string externalReplacement)
        {
            var sourceFile = Path.Combine(folder, destinationFile);
            if (!File.Exists(sourceFile))
            {
                return;
            }

            var content = File.ReadAllText(sourceFile);

            // Skipping files that already mention jsFile keeps repeated calls from injecting the
            // script twice or replacing the prefix again. The match for "<head>" is exact and
            // lowercase, and every occurrence is rewritten.
            if (content.IndexOf(jsFile) < 0)
            {
                content = content.Replace("<head>", "<head>\n<!-- Injected start -->\n<script src='" + jsFile + "' language='javascript' type='text/javascript'></script>\n<!-- Injected end -->\n");

                if(!string.IsNullOrEmpty(externalReplacement))
                {
                    content = content.Replace("window.external.", externalReplacement);
                }
            }

            // The file is written back even when nothing changed, after its attributes are
            // cleared.
            File.SetAttributes(sourceFile, FileAttributes.Normal);
            File.WriteAllText(sourceFile, content);
        }

        private void HandleWindowClosing(object sender, System.ComponentModel.CancelEventArgs eventArgs)
        {
            // A message-history window is hidden on any close attempt, whether or not the close is
            // then cancelled.
            if(this._window.ViewModel.IsMessageHistoryWindow)
            {
                this._window.Hide();
            }

            if (this._closeAllowed)
            {
                if (this._nativeCallback != null)
                {
                    this._nativeCallback.Callback();
                }
            }
            else
            {
                // Cancelling keeps a borderless window alive when the user tries to close it,
                // until the view model's Destroying event allows it.
                eventArgs.Cancel = true;
            }
        }

        private void FixEncoding(XmlDocument doc, string xpath)
        {
            foreach (XmlNode node in doc.SelectNodes(xpath))
            {
               // Escaping happens before the text is stored as InnerText, which the XML writer
               // escapes again. For example, the title "Q&A\r\n" becomes the text "Q&amp;A", which
               // OuterXml writes as "Q&amp;amp;A".
               node.InnerText = System.Security.SecurityElement.Escape(node.InnerText).Replace("\r", string.Empty).Replace("\n", string.Empty);
            }
        }

        public void SendXml(string xml)
        {
            var d = new XmlDocument();
            d.LoadXml(xml);

            FixEncoding(d, "/ItemList/Item/ItemData/Title");
            FixEncoding(d, "/ItemList/Item/ContentData/TickerAttributes/Title");
            FixEncoding(d, "/ItemList/Item/FallbackText");
            FixEncoding(d, "/ItemList/Item/CampaignName");

            xml = d.OuterXml;

            // Comparing the normalised XML means a repeated identical feed triggers no refresh.
            // DataXml is set on the calling thread, and UpdateContent runs synchronously on the UI
            // thread.
            if (!xml.Equals(_window.ViewModel.DataXml))
            {
                _window.ViewModel.DataXml = xml;

                _window.Dispatcher.Invoke(() =>
                    this._window.ViewModel.UpdateContent()
                );
            }
        }

        /// <summary>
        /// Each notification-icon call is sent synchronously to the window's dispatcher.
        /// </summary>
        public void AddNotificationIcon()
        {
            _window.Dispatcher.Invoke(() =>
                this._window.ViewModel.AddNotificationIcon()
            );
        }

        public void RemoveNotificationIcon()
        {
            _window.Dispatcher.Invoke(() =>
                this._window.ViewModel.RemoveNotificationIcon()
            );
        }

        public void UpdateNotificationIcon(bool isUpdatingContent)
        {
            _window.Dispatcher.Invoke(() =>
                this._windowViewModel.UpdateNotificationIcon(isUpdatingContent)
            );
        }

        /// <summary>
        /// Brings the window forward and activates it, with no screen-saver exit behaviour.
        /// </summary>
        private void HandleNotificationIconClick(object sender, System.EventArgs eventArgs)
        {
            this.Show(true, true, ScreenSaverExitBehaviour.None);
        }

        public void SetIsDocked(bool isDocked)
        {
            // The app-bar call is made only when the state changes; docking always uses the bottom
            // edge, and undocking passes ABEdge.None.
            if(this._isDocked != isDocked)
            {
                this._isDocked = isDocked;
                WpfAppBar.AppBarFunctions.SetAppBar(this._window, isDocked ? WpfAppBar.ABEdge.Bottom : WpfAppBar.ABEdge.None, null, true);
            }
        }
    }
}
