using System.Windows;

namespace WpfSnapClient {
    public partial class MainWindow : Window {
        public MainWindow() {
            InitializeComponent();
            ViewModel = new WindowViewModel(new CoordinateTransformer(this));
            ViewModel.UIDispatcher = Dispatcher;
            ViewModel.ShowWindowAction = (bringToFront, activate) => {
                Show();
                if(bringToFront) {
                    var topmost = Topmost;
                    Topmost = true;
                    Topmost = topmost;
                }
                if(activate) {
                    Activate();
                }
            };
            ViewModel.HideWindowAction = Hide;
            ViewModel.BringWindowTopMostAction = () => {
                Topmost = false;
                Topmost = true;
            };
            ViewModel.DragMoveWindowAction = DragMove;
            DataContext = ViewModel;

            Browser.BindObject("snapApi", ViewModel.JavaScriptBridge);
            Browser.BrowserInitialized += (sender, eventArgs) => ViewModel.InitialiseBrowser(Browser);
            PreviewKeyDown += (sender, eventArgs) => eventArgs.Handled = ViewModel.HandleKey(eventArgs.Key, true);
            PreviewMouseMove += (sender, eventArgs) => ViewModel.HandleMousePositionChange(PointToScreen(eventArgs.GetPosition(this)));
        }

        public WindowViewModel ViewModel { get; private set; }
    }
}
