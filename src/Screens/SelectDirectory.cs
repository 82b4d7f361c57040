using System.Windows;
using System.Windows.Controls;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;

namespace Octane.Screens {
    /// <summary>
    /// Declares no members of its own; its type alone names this screen.
    /// </summary>
    public class SelectDirectory : ContentControl {}
}
