using System.Windows;
using System.Windows.Interop;

namespace Octane {
    /// <summary>
    /// The installer's window: hosts the pages and starts detection once it has loaded.
    /// </summary>
    public partial class RootView : Window {
        public RootView() {
            InitializeComponent();
            var viewModel = new ViewModel(this);
            DataContext = viewModel;
            // Burn uses this handle as the parent of its elevation prompt.
            viewModel.ViewWindowHandle = new WindowInteropHelper(this).EnsureHandle();

            Loaded += delegate { UX.Model.Engine.Detect(); };
            // UX.Run blocks in Dispatcher.Run until this window is gone.
            Closed += delegate { UX.Dispatcher.InvokeShutdown(); };
        }
    }
}
