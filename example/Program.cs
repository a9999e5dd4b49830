using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using WpfSnapClient;

namespace Example {
    /// <summary>
    /// Does the native host's part: hands the bridge its callbacks, reaches the Api through a bv
    /// and shows the content given on the command line until the window closes.
    /// </summary>
    internal static class Program {
        // Kept in fields so that the function pointers made from them stay valid.
        private static readonly ApiCallbackFunction CloseFunction = OnClose;
        private static readonly ApiCommandCallbackFunction CommandFunction = OnCommand;

        [STAThread]
        private static unsafe int Main(string[] args) {
            if(args.Length < 2) {
                Console.WriteLine("Usage: Example <file://url of the content> <asset type: 1 screensaver, 2 ticker, 3 flipper>");
                return 1;
            }

            var closeCallback = new IApiCallback { Callback = Marshal.GetFunctionPointerForDelegate(CloseFunction) };
            var commandCallback = new IApiCommandCallback { Callback = Marshal.GetFunctionPointerForDelegate(CommandFunction) };
            var apiHandle = GCHandle.Alloc(new Api());
            var host = new bv { ApiHandle = GCHandle.ToIntPtr(apiHandle) };

            var api = ApiHelper.ToManagedApi(&host);
            api.SetupResources();
            api.Navigate(args[0], int.Parse(args[1]));
            api.Create(new ApiCallback(&closeCallback), new ApiCommandCallback(&commandCallback), true);
            api.SetPos(new Rect(100, 100, 800, 600), false, true, false, 0, 0);
            api.Show(true, true, ScreenSaverExitBehaviour.None);
            Dispatcher.Run();

            apiHandle.Free();
            return 0;
        }

        private static void OnClose() {
            Dispatcher.CurrentDispatcher.InvokeShutdown();
        }

        private static string OnCommand(string command, string args) {
            Console.WriteLine("{0}: {1}", command, args);
            return string.Empty;
        }
    }
}
