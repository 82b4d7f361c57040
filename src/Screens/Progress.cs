/*
 * An empty ContentControl subclass: it adds no members, only a separate type.
 */
using System.Windows.Controls;

namespace Octane.Screens {
    public class Progress : ContentControl {}
}
