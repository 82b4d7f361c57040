using System.Windows.Controls;
using Octane.Enums;
using ProgressType = Octane.Enums.ProgressType;

namespace Octane.Screens {
    /// <summary>
    /// Declares no members of its own; its type alone names this screen.
    /// </summary>
    public class Progress : ContentControl {}
}
