/*
 * Hosts the WiX bootstrapper application, which the assembly attribute registers so the engine
 * calls Run. Run records the Windows version, checks a machine-wide named mutex, builds the shared
 * Model, captures the current dispatcher, shows RootView, and pumps the dispatcher until shutdown.
 * It then passes Model.Result to Engine.Quit. Model, View and Dispatcher are static and set only
 * in Run, so Plan must not be called before Run has created Model.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Octane.Utils;

[assembly: BootstrapperApplication(typeof(Octane.UX))]

namespace Octane {
    public class UX : BootstrapperApplication {
        public static Model Model { get; private set; }
        public static RootView View { get; private set; }
        public static Dispatcher Dispatcher { get; private set; }
        /// <summary>
        /// A named mutex is visible to every process on the machine, so a second instance opening
        /// the same name shares this lock.
        /// </summary>
        public static Mutex mutex = new Mutex(false, "{6AB4BC58-14A9-448E-9B71-4A5763A06D53}");
        public static bool AlreadyRunning = false;

        /// <summary>
        /// The action is stored on Model before Engine.Plan is called, so it is already recorded
        /// when planning begins.
        /// </summary>
        public static void Plan(LaunchAction action) {
            Model.PlannedAction = action;
            Model.Engine.Plan(Model.PlannedAction);
        }

        public static WindowsVersion WinVersion { get; set; }

        public static string RegistryFlashLocation {
            get {
                return @"Software\Wow6432Node\Macromedia\FlashPlayer";
            }
        }

        protected override void Run() {
            WinVersion = WinVersions.GetCurrentWindowsVersion();
            // If another process holds the mutex for the whole second, WaitOne returns false and
            // the run continues, marked as already running.
            if (!mutex.WaitOne(TimeSpan.FromSeconds(1), false)) {
                AlreadyRunning = true;
            }
            try {
                Model = new Model(this);
                Dispatcher = Dispatcher.CurrentDispatcher;

                try {
                    View = new RootView();
                    View.Show();
                } catch (Exception e) {
                    MessageBox.Show(e.ToString());
                    // With no window to close, the dispatcher is ended here and the engine is
                    // handed the failure.
                    Model.Result = Marshal.GetHRForException(e);
                    Dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
                }

                Dispatcher.Run();
                // Runs only after the dispatcher loop ends; Model.Result, an HRESULT after a
                // window failure, becomes the exit code.
                Engine.Quit(Model.Result);
            } finally {
                // Released only when acquired, because ReleaseMutex throws if the calling thread
                // does not own the mutex.
                if (!AlreadyRunning) {
                    mutex.ReleaseMutex();
                }
            }
        }
    }
}
