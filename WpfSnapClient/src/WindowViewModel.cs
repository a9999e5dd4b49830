/*
 * Hosts a CefSharp browser inside a WPF window. The static constructor configures and initialises
 * CEF, Display and Show place the window, and InitialiseBrowser loads Address and replays any
 * deferred actions. Scripts requested before the first frame finishes loading wait in a queue.
 * HandleBrowserFrameLoadEnd drains that queue on the UI dispatcher, after pushing DataXml to the
 * page as JSON when it is set. Page commands arrive through JavaScriptBridge and are either
 * handled here (zoom, drag, position, size, icon, content) or forwarded to BrowserCommandCallback.
 * Window bounds are persisted through the bridge and checked against the virtual screen; the view
 * must supply UIDispatcher and the window actions before the methods that invoke them run.
 */
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System;
using System.IO;
using System.Timers;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows;
using CefSharp;
using Newtonsoft.Json;
using Prism.Commands;
using MisaDex.Mvvm;
using WpfSnapClient.Notification;
using WpfSnapClient.Settings;

namespace WpfSnapClient {
	public class WindowViewModel : ViewModelBase {
		// The host's asset types
		public enum WindowMode {
			ScreenSaver = 1,
			Ticker = 2,
			Flipper = 3
		}

		// Commands sent to the host by these names
		public enum GlobalCallbackFunctionName {
			shouldBlockUrl,
			OpenLink,
			openExternalURL
		}

		public const string TopPositionKey = "client.position.top";
		public const string LeftPositionKey = "client.position.left";
		public const string BottomPositionKey = "client.position.bottom";
		public const string RightPositionKey = "client.position.right";
		private Timer _topMostGuarantee;
		private ImageSource _icon;
		private bool _isToolbarVisible;
		private double _left;
		private double _top;
		private double _minimumHeight;
		private double _minimumWidth;
		private double _width;
		private double _height;
		private WindowState _windowState;
		private Rect _defaultDisplayRect;
		private static ISettingsManager SettingsManager { get; set; }

		public NotificationIcon NotificationIcon { get; private set; }

		public ImageSource Icon {
			get { return _icon; }
			set { base.SafeSetProperty(ref _icon, value, () => this.Icon); }
		}

		public Point OldMousePosition { get; set; }

		public ScreenSaverExitBehaviour ScreenSaverMode { get; set; }

		/// <summary>
		/// Runs once, before the type is first used. The scheme and all arguments must be on the
		/// settings before Cef.Initialize. Custom arguments are added last and set through the
		/// indexer, so they replace any fixed argument with the same key.
		/// </summary>
		static WindowViewModel() {
			SettingsManager = new SettingsManager();
			var settings = new CefSettings();
			SetUpRemoteDebugging(settings);
			settings.RegisterScheme(new CefCustomScheme {
				SchemeName = SnapSchemeHandlerFactory.SchemeName,
				SchemeHandlerFactory = new SnapSchemeHandlerFactory()
			});
			settings.SetOffScreenRenderingBestPerformanceArgs();
			settings.CefCommandLineArgs.Add("disable-web-security", "disable-web-security");
			SetCustomCommandLineArguments(settings);
			Cef.Initialize(settings);
		}

		/// <summary>
		/// Splits on "--", so "--a --b=1" yields "a " and "b=1". Each piece is trimmed and split on
		/// '='. A bare flag gets itself as its value (a becomes a=a), and text after a second '='
		/// is dropped, so "b=1=2" gives b=1.
		/// </summary>
		private static void SetCustomCommandLineArguments(CefSettings settings) {
			var cefArguments = SettingsManager.GetSetting("client.cef.arguments") as string;
			// client.cef.arguments can be set to something like --enable-begin-frame-scheduling. Note the space after first --
			if(!string.IsNullOrWhiteSpace(cefArguments)) {
				var arguments = cefArguments.Split(new string[] {"--"}, StringSplitOptions.RemoveEmptyEntries);
				foreach(var argument in arguments) {
					var argumentKeyPair = argument.Trim().Split('=');
					var key = argumentKeyPair[0];
					var value = argumentKeyPair.Length == 1 ? key : argumentKeyPair[1];
					settings.CefCommandLineArgs[key] = value;
				}
			}
		}

		/// <summary>
		/// Any non-null value of the setting enables the port. A lookup that throws is swallowed
		/// and leaves debugging off.
		/// </summary>
		private static void SetUpRemoteDebugging(CefSettings settings) {
			var remoteDebuggingEnabled = false;
			try {
				remoteDebuggingEnabled = SettingsManager.GetSetting("remote.debugging") != null;
			}
			catch { }
			if(remoteDebuggingEnabled) {
				// http://localhost:8081/devtools//inspector.html
				settings.RemoteDebuggingPort = 8081;
			}
		}

		/// <summary>
		/// Stops the topmost timer first so it no longer raises the window, then raises Destroying
		/// for listeners and drops the command callback.
		/// </summary>
		public void Destroy() {
			DestroyTopMostGuaranteeTimer();
			Destroying?.Invoke(this, new EventArgs());
			this.BrowserCommandCallback = null;
		}

		/// <summary>
		/// Scripts requested before the first FrameLoadEnd; they are executed in FIFO order once
		/// the page has loaded.
		/// </summary>
		private Queue<string> _scriptQueue = new Queue<string>();

		/// <summary>
		/// Actions deferred by ExecuteOnBrowser. InitialiseBrowser invokes them without clearing
		/// the list, so each later call runs them again.
		/// </summary>
		private List<Action> _actions = new List<Action>();
		private string _address = "";
		private string _title = string.Empty;

		/// <summary>
		/// The 800 by 650 size is only a starting value that Display replaces. UpdateWindowIcon
		/// runs before any tray icon exists, so only the branding file can set the icon here.
		/// </summary>
		public WindowViewModel(ICoordinateTransformer coordinateTransformer) {
			ZoomInCommand = new DelegateCommand(() => DoZoom(true));
			ZoomOutCommand = new DelegateCommand(() => DoZoom(false));
			ResetZoomCommand = new DelegateCommand(DoResetZoom);
			ShowDevToolsCommand = new DelegateCommand(DoShowDevTools);
			ToggleToolbarCommand = new DelegateCommand(DoToggleToolbar);
			NavigateCommand = new DelegateCommand(DoNavigate);
			JavaScriptBridge = new JavaScriptBridge();
			JavaScriptBridge.CommandReceived += HandleJavaScriptBridgeCommandReceived;

			Height = 800;
			Width = 650;
			OldMousePosition = new Point(0, 0);
			UpdateWindowIcon();
		}

		public event EventHandler<EventArgs> Destroying;

		/// <summary>
		/// Set on the first InitialiseBrowser call. It guards the browser event subscription and
		/// tells ExecuteOnBrowser whether to run an action now or defer it.
		/// </summary>
		private bool IsBrowserInitialised { get; set; }

		public IWebBrowser Browser { get; set; }

		public DelegateCommand ZoomInCommand { get; private set; }

		public DelegateCommand ZoomOutCommand { get; private set; }

		public DelegateCommand ResetZoomCommand { get; private set; }

		public DelegateCommand ShowDevToolsCommand { get; private set; }

		public DelegateCommand ToggleToolbarCommand { get; private set; }

		public DelegateCommand NavigateCommand { get; private set; }

		public Dispatcher UIDispatcher { get; set; }

		public JavaScriptBridge JavaScriptBridge { get; set; }

		public Action<bool, bool> ShowWindowAction { get; set; }

		public Action BringWindowTopMostAction { get; set; }

		public Action HideWindowAction { get; set; }

		public Action DragMoveWindowAction { get; set; }

		/// <summary>
		/// XML pushed to the page as JSON after each frame load and returned by the ContentList
		/// command. While it is null, nothing is pushed on load.
		/// </summary>
		public string DataXml { get; set; }

		public bool IsToolbarVisible {
			get { return _isToolbarVisible; }
			set { base.SafeSetProperty(ref _isToolbarVisible, value, () => this.IsToolbarVisible); }
		}

		public string Address {
			get { return _address; }
			set { base.SafeSetProperty(ref _address, value, () => this.Address); }
		}

		public IApiCommandCallback BrowserCommandCallback { get; set; }

		public double Left {
			get { return _left; }
			set { base.SafeSetProperty(ref _left, value, () => this.Left); }
		}

		public double Top {
			get { return _top; }
			set { base.SafeSetProperty(ref _top, value, () => this.Top); }
		}

		public double MinimumHeight {
			get { return _minimumHeight; }
			set { base.SafeSetProperty(ref _minimumHeight, value, () => this.MinimumHeight); }
		}

		public double MinimumWidth {
			get { return _minimumWidth; }
			set { base.SafeSetProperty(ref _minimumWidth, value, () => this.MinimumWidth); }
		}

		public double Width {
			get { return _width; }
			set { base.SafeSetProperty(ref _width, value, () => this.Width); }
		}

		public double Height {
			get { return _height; }
			set { base.SafeSetProperty(ref _height, value, () => this.Height); }
		}

		public WindowState WindowState {
			get { return _windowState; }
			set { base.SafeSetProperty(ref _windowState, value, () => this.WindowState); }
		}

		/// <summary>
		/// With mouse-move exit enabled, (0,0) counts as "not yet seen", so the first reported
		/// position only seeds OldMousePosition. For example, (0,0) then (300,200) just records the
		/// position, while (300,200) then (301,200) destroys the window. A real move to exactly
		/// (0,0) returns to the unseeded state.
		/// </summary>
		internal void HandleMousePositionChange(Point newPosition) {
			if(this.ScreenSaverMode.HasFlag(ScreenSaverExitBehaviour.MouseMove)) {
				// Initial position is always 0,0
				if(!OldMousePosition.Equals(new Point(0, 0)) && !newPosition.Equals(OldMousePosition)) {
					Destroy();
				}
				OldMousePosition = newPosition;
			}
		}

		public string Title {
			get { return _title; }
			set { base.SafeSetProperty(ref _title, value, () => this.Title); }
		}

		/// <summary>
		/// Reads the zoom asynchronously and applies ±0.3 in the continuation, so two zoom-ins from
		/// 0 give 0.3 and then 0.6.
		/// </summary>
		private void DoZoom(bool isZoomIn) {
			this.Browser.GetZoomLevelAsync().ContinueWith(value => {
				this.Browser.SetZoomLevel(value.Result + (isZoomIn ? 0.3 : -0.3));
			});
		}

		public void ZoomIn() {
			DoZoom(true);
		}

		public void ZoomOut() {
			DoZoom(false);
		}

		/// <summary>
		/// Subscribes browser events on the first call only, loads whatever Address holds at that
		/// moment, then runs every deferred action.
		/// </summary>
		internal void InitialiseBrowser(IWebBrowser webBrowser) {
			this.Browser = webBrowser;
			if(!IsBrowserInitialised) {
				IsBrowserInitialised = true;
				this.Browser.ConsoleMessage += WebBrowser_ConsoleMessage;
				this.Browser.StatusMessage += WebBrowser_StatusMessage;
				this.Browser.FrameLoadEnd += HandleBrowserFrameLoadEnd;
			}
			this.Browser.Load(Address);
			_actions.ForEach(x => x.Invoke());
		}

		/// <summary>
		/// Before the first frame has loaded, code is queued. After that it runs immediately
		/// through UIDispatcher.Invoke, which requires UIDispatcher to be set.
		/// </summary>
		internal void ExecuteScriptAsync(string code) {
			if(HasLoaded) {
				UIDispatcher.Invoke(() => this.Browser.ExecuteScriptAsync(code));
				return;
			}
			_scriptQueue.Enqueue(code);
		}

		internal void HideWindow() {
			HideWindowAction.Invoke();
		}

		/// <summary>
		/// Replaces any existing timer with one that raises the window every 1000 ms until Destroy
		/// or the next call. System.Timers.Timer fires on a pool thread, hence the dispatcher hop
		/// in the handler.
		/// </summary>
		internal void SetAlwaysTopmost() {
			DestroyTopMostGuaranteeTimer();
			_topMostGuarantee = new Timer();
			_topMostGuarantee.Elapsed += HandleTopMostGuaranteeElapsed;
			_topMostGuarantee.Interval = 1000;
			_topMostGuarantee.Start();
		}

		private void HandleTopMostGuaranteeElapsed(object sender, ElapsedEventArgs e) {
			UIDispatcher.Invoke(() => BringWindowTopMostAction.Invoke());
		}

		private void DestroyTopMostGuaranteeTimer() {
			if(_topMostGuarantee != null) {
				_topMostGuarantee.Stop();
				_topMostGuarantee.Dispose();
				_topMostGuarantee = null;
			}
		}

		/// <summary>
		/// HasLoaded becomes true on the first frame end and stays true. Every later FrameLoadEnd
		/// repeats the bridge setup and content push while DataXml is set. Because HasLoaded is
		/// already true, the UpdateContent script runs at once rather than being queued, and only
		/// then is the queue drained.
		/// </summary>
		private void HandleBrowserFrameLoadEnd(object sender, FrameLoadEndEventArgs eventArgs) {
			if(this.Browser != null) {
				HasLoaded = true;
				if(DataXml != null) {
					UIDispatcher.Invoke(() => {
						// Points window.external and the page's DoCommand at the injected snapApi
						// object before asking the page to redraw.
						this.Browser.ExecuteScriptAsync(@"window.external = snapApi; MisaDex_JSAPI.DoCommand = snapApi.doCommand; fnRefreshDisplay();");
						UpdateContent();
					});
				}

				UIDispatcher.Invoke(() => {
					while(_scriptQueue.Any()) {
						var script = _scriptQueue.Dequeue();
						this.Browser.ExecuteScriptAsync(script);
					}
				});
			}
		}

		/// <summary>
		/// The JSON is embedded directly as a JavaScript literal and applied after a 500 ms delay.
		/// The page is then asked to refresh its notification state with isUpdatingContent false.
		/// </summary>
		public void UpdateContent() {
			var json = ConvertXmlToJson(DataXml);
			// Not great. SetJSON doesn't appear to be set before calling in - even if the script has finished loading.
			ExecuteScriptAsync("setTimeout(function() { MisaDex_JSAPI.SetJSON(" + json + "); }, 500)");
			UpdateNotificationIcon(false);
		}

		/// <summary>
		/// With XmlResolver null, no external resources are resolved during parsing. LoadXml throws
		/// on null or malformed text. Json.NET keeps the root element as a property, so
		/// &lt;a&gt;1&lt;/a&gt; becomes {"a":"1"}.
		/// </summary>
		private string ConvertXmlToJson(string xml) {
			var doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(xml);
			return JsonConvert.SerializeXmlNode(doc);
		}

		private void WebBrowser_StatusMessage(object sender, StatusMessageEventArgs e) {
			Console.WriteLine(e.Value);
		}

		private void WebBrowser_ConsoleMessage(object sender, ConsoleMessageEventArgs e) {
			if(e.Message != string.Empty) {
				Console.WriteLine(e.Message);
			}
		}

		public void DoResetZoom() {
			this.Browser.SetZoomLevel(0);
		}

		public void DoShowDevTools() {
			this.Browser.ShowDevTools();
		}

		private void DoToggleToolbar() {
			IsToolbarVisible = !IsToolbarVisible;
		}

		/// <summary>
		/// Reloads only after CEF reports the browser initialised; Browser itself must already be
		/// assigned.
		/// </summary>
		private void DoNavigate() {
			if(this.Browser.IsBrowserInitialized) {
				this.Browser.Load(Address);
			}
		}

		/// <summary>
		/// Runs the action at once when InitialiseBrowser has already run, otherwise stores it for
		/// InitialiseBrowser to invoke.
		/// </summary>
		private void ExecuteOnBrowser(Action action) {
			if(IsBrowserInitialised) {
				action.Invoke();
			}
			else {
				_actions.Add(action);
			}
		}

		/// <summary>
		/// Stores the exit behaviour read by HandleKey and HandleMousePositionChange. The page's
		/// notification state is refreshed only when a tray icon exists, and the window is pulled
		/// back on screen after it is shown.
		/// </summary>
		internal void Show(bool bringToFront, bool activate, ScreenSaverExitBehaviour exitMode) {
			this.ScreenSaverMode = exitMode;
			ShowWindowAction.Invoke(bringToFront, activate);
			if(this.NotificationIcon != null) {
				this.UpdateNotificationIcon(false);
			}
			EnsureOnScreen();
		}

		/// <summary>
		/// Tries the current bounds first, then the rect last given to Display. If neither fits, it
		/// falls back to the current size at (0,0), with height clamped to the primary working area
		/// when it exceeds the virtual screen height. The final rect is applied without another
		/// check.
		/// </summary>
		private void EnsureOnScreen() {
			var window = new Rect(Left, Top, Width, Height);
			if(!IsValidDisplayRectangle(window)) {
				window = _defaultDisplayRect;
				if(!IsValidDisplayRectangle(window)) {
					if(Height > SystemParameters.VirtualScreenHeight) {
						Height = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
					}
					window = new Rect(0, 0, Width, Height);
				}
				this.Left = window.Left;
				this.Top = window.Top;
				this.Width = window.Width;
				this.Height = window.Height;
			}
		}

		/// <summary>
		/// In any screensaver mode, Escape exits; other keys exit only when KeyPress is set. The
		/// down flag is not read, so a press and a release both count. Returns true when the key
		/// caused an exit.
		/// </summary>
		public bool HandleKey(Key keycode, bool down) {
			if(this.ScreenSaverMode != ScreenSaverExitBehaviour.None) {
				if(this.ScreenSaverMode.HasFlag(ScreenSaverExitBehaviour.KeyPress) ||
				   keycode == Key.Escape) {
					UIDispatcher.Invoke(Destroy);
					return true;
				}
			}
			return false;
		}

		public bool IsMessageHistoryWindow {
			get {
				return Path.GetFileName(Address).Contains("mh.htm");
			}
		}

		public bool HasLoaded { get; private set; }

		/// <summary>
		/// A null or empty url keeps the previous Address. For the message history page, saved
		/// bounds replace displayRect when all four are stored and on screen. Zero minimums default
		/// to half the size, so a 600 by 400 rect gets minimums of 300 by 200.
		/// </summary>
		internal void Display(Rect displayRect, string url, int minimumWidth = 0, int minimumHeight = 0) {
			// Don't navigate if it's supposed to be blank. Just load the XML/JSON
			if(!string.IsNullOrEmpty(url)) {
				Address = url;
			}

			if(!string.IsNullOrEmpty(Address) && IsMessageHistoryWindow) {
				displayRect = GetDisplayRectangle(displayRect);
			}
			
			// Kept as EnsureOnScreen's second choice when the current bounds are off screen.
			_defaultDisplayRect = displayRect;
			this.Left = displayRect.Left;
			this.Top = displayRect.Top;
			this.Height = displayRect.Height;
			this.Width = displayRect.Width;
			this.MinimumWidth = minimumWidth == 0 ? this.Width / 2 : minimumWidth;
			this.MinimumHeight = minimumHeight == 0 ? this.Height / 2 : minimumHeight;
			this.Title = "MisaDex App";
		}

		/// <summary>
		/// Stores edges rather than a size. Left 100, Top 50, Width 600, Height 400 saves top 50,
		/// left 100, bottom 450 and right 700.
		/// </summary>
		public void SaveDisplayRectangle() {
			JavaScriptBridge.SetPersistentSetting(TopPositionKey, this.Top);
			JavaScriptBridge.SetPersistentSetting(LeftPositionKey, this.Left);
			JavaScriptBridge.SetPersistentSetting(BottomPositionKey, this.Top + this.Height);
			JavaScriptBridge.SetPersistentSetting(RightPositionKey, this.Left + this.Width);
		}

		/// <summary>
		/// Uses the saved values only when all four are non-empty. The list order is top, left,
		/// bottom, right, which gives the index mapping into the two corners. double.Parse uses the
		/// current culture and throws on text it cannot parse. A rect not fully on the virtual
		/// screen yields the default.
		/// </summary>
		private Rect GetDisplayRectangle(Rect defaultRectangle) {
			var settings = new List<string> {
				JavaScriptBridge.GetPersistentSetting(TopPositionKey), 
				JavaScriptBridge.GetPersistentSetting(LeftPositionKey), 
				JavaScriptBridge.GetPersistentSetting(BottomPositionKey), 
				JavaScriptBridge.GetPersistentSetting(RightPositionKey)
			};

			if(!settings.Any(x => string.IsNullOrEmpty(x))) {
				var values = settings.Select(x => double.Parse(x)).ToList();
				var topLeft = new Point(values[1], values[0]);
				var bottomRight = new Point(values[3], values[2]);
				// Rect(Point, Point) builds the smallest rect holding both points, so swapped
				// edges still give a positive size.
				var rect = new Rect(topLeft, bottomRight);
				if(IsValidDisplayRectangle(rect)) {
					return rect;
				}
			}
			
			return defaultRectangle;
		}

		/// <summary>
		/// Compares against the bounding box of all monitors, so areas between differently sized
		/// monitors still count as inside. An empty rect is always rejected.
		/// </summary>
		private bool IsValidDisplayRectangle(Rect window) {
			// https://msdn.microsoft.com/en-us/library/system.windows.systemparameters.virtualscreenleft%28v=vs.110%29.aspx
			var displayArea = new Rect(
				new Point(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop),
				new Point(SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight));
			return !window.IsEmpty && displayArea.Contains(window);
		}

		/// <summary>
		/// bool.ToString gives "True" or "False"; lowercasing turns it into a JavaScript literal.
		/// </summary>
		public void UpdateNotificationIcon(bool isUpdatingContent) {
			ExecuteScriptAsync(string.Format("snapApi.updateNotificationIcon({0});", isUpdatingContent.ToString().ToLowerInvariant()));
		}

		/// <summary>
		/// Removing first keeps at most one tray icon alive and subscribed.
		/// </summary>
		internal void AddNotificationIcon() {
			RemoveNotificationIcon();
			this.NotificationIcon = new NotificationIcon();
			this.NotificationIcon.Click += HandleNotificationIconClick;
		}

		internal void RemoveNotificationIcon() {
			if(this.NotificationIcon != null) {
				this.NotificationIcon.Click -= HandleNotificationIconClick;
				this.NotificationIcon.Dispose();
				this.NotificationIcon = null;
			}
		}

		private void HandleNotificationIconClick(object sender, EventArgs eventArgs) {
			Show(true, true, ScreenSaverExitBehaviour.None);
		}

		/// <summary>
		/// The window icon is refreshed even when there is no tray icon.
		/// </summary>
		internal void SetNotificationIcon(bool isUpdatingContent, int unreadCount) {
			if(this.NotificationIcon != null) {
				this.NotificationIcon.Update(isUpdatingContent, unreadCount);
			}
			UpdateWindowIcon();
		}

		/// <summary>
		/// A branding file on disk takes priority; a file WPF cannot decode is logged and the old
		/// icon kept. Otherwise the icon is copied from the tray icon's handle when one exists. If
		/// neither is available, the icon is left unchanged.
		/// </summary>
		private void UpdateWindowIcon() {
			var brandingIconFile = Resources.BrandingIconPath;
			if(File.Exists(brandingIconFile)) {
				try {
					this.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri(brandingIconFile));
				}
				catch(NotSupportedException ex) {
					Console.WriteLine(string.Format("Failed to load window icon from {0}: {1}", brandingIconFile, ex.Message));
				}
			}
			else {
				if(this.NotificationIcon != null) {
					// https://stackoverflow.com/a/183145/2562406
					// Will need additional transparent areas on high-DPI displays 
					this.Icon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
						this.NotificationIcon.Icon.Handle,
						Int32Rect.Empty,
						System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
				}
			}
		}

		/// <summary>
		/// Runs synchronously on the UI thread and returns eventArgs.Result to the bridge. An
		/// exception in any branch is logged, and Result stays null unless that branch set it
		/// first. Unmatched commands go to BrowserCommandCallback when it is set and are otherwise
		/// ignored.
		/// </summary>
		private void HandleJavaScriptBridgeCommandReceived(object sender, CommandEventArgs eventArgs) {
			UIDispatcher.Invoke(() => {
				eventArgs.Result = null;
				try {
					if(string.Equals(eventArgs.Command, "updateNotificationIcon")) {
						// Args arrive as "flag,count", e.g. "true,3"; bool.Parse ignores letter
						// case.
						var results = eventArgs.Args.Split(',');
						SetNotificationIcon(Boolean.Parse(results[0]), Int32.Parse(results[1]));
					}
					else if(eventArgs.Command == "ContentList") {
						var doc = new XmlDocument();
						doc.XmlResolver = null;
						doc.LoadXml(this.DataXml);
						var json = JsonConvert.SerializeXmlNode(doc);
						eventArgs.Result = json;
						if(eventArgs.Callback != null) {
							(eventArgs.Callback as IJavascriptCallback).ExecuteAsync(json);
						}
					}
					else if(eventArgs.Command == "devTools") {
						this.Browser.ShowDevTools();
					}
					else if(eventArgs.Command == "zoomIn") {
						ZoomIn();
					}
					else if(eventArgs.Command == "zoomOut") {
						ZoomOut();
					}
					else if(eventArgs.Command == "zoomReset") {
						DoResetZoom();
					}
					else if(eventArgs.Command == "drag") {
						DragMoveWindowAction.Invoke();
						// Bounds are saved as soon as the drag action returns.
						SaveDisplayRectangle();
					}
					else if(eventArgs.Command == "position") {
						// Args arrive as "x;y" integers, e.g. "120;40" moves the top-left corner
						// to (120,40); unlike drag and size, the new position is not saved.
						var position = eventArgs.Args.Split(';').Select(x => Convert.ToInt32(x)).ToArray();
						var point = new Point(position[0], position[1]);
						this.Left = point.X;
						this.Top = point.Y;
					}
					else if(eventArgs.Command == "size") {
						// Named states match case-insensitively. Anything else is read as
						// "width;height": the window is set back to Normal first, so "800;600"
						// gives width 800 and height 600, and the bounds are then saved.
						if(eventArgs.Args.Equals("maximize", StringComparison.InvariantCultureIgnoreCase)) {
							this.WindowState = WindowState.Maximized;
						}
						else if(eventArgs.Args.Equals("restore", StringComparison.InvariantCultureIgnoreCase)) {
							this.WindowState = WindowState.Normal;
						}
						else if(eventArgs.Args.Equals("minimize", StringComparison.InvariantCultureIgnoreCase)) {
							this.WindowState = WindowState.Minimized;
						}
						else {
							this.WindowState = WindowState.Normal;
							var position = eventArgs.Args.Split(';').Select(x => Convert.ToInt32(x)).ToArray();
							var size = (Size)new Point(position[0], position[1]);
							this.Width = size.Width;
							this.Height = size.Height;
							SaveDisplayRectangle();
						}
					}
					else if(eventArgs.Command == "allcontent") {
						// The host returns XML, which is converted to JSON for the page; unlike
						// the fallback branch, no JavaScript callback is invoked.
						var xml = BrowserCommandCallback.Callback(eventArgs.Command, eventArgs.Args);
						var json = ConvertXmlToJson(xml);
						eventArgs.Result = json;
					}
					else if(this.BrowserCommandCallback != null) {
						var webResult = this.BrowserCommandCallback.Callback(eventArgs.Command, eventArgs.Args);
						eventArgs.Result = webResult;
						if(eventArgs.Callback != null) {
							(eventArgs.Callback as IJavascriptCallback).ExecuteAsync(webResult);
						}
					}
				}
				catch(Exception ex) {
					Console.WriteLine(ex);
				}
				return eventArgs.Result;
			});
		}
	}
}
