using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Octane {
    /// <summary>
    /// What the installer knows and has chosen: the running application, its engine, the planned
    /// action, the target folder and the result handed back to the engine on exit.
    /// </summary>
    public class Model {
        public Model(BootstrapperApplication bootstrapper) {
            Bootstrapper = bootstrapper;
        }

        public BootstrapperApplication Bootstrapper { get; private set; }

        public Engine Engine {
            get { return Bootstrapper.Engine; }
        }

        public LaunchAction PlannedAction { get; set; }

        public string InstallDirectory { get; set; }

        /// <summary>
        /// The application in the chosen folder, derived from InstallDirectory on each read.
        /// </summary>
        public string ExecutablePath {
            get { return InstallDirectory + "\\SketchUp.exe"; }
        }

        public int Result { get; set; }
    }
}
