/*
 * Lists Windows releases; Unknown comes first, so it is the default value 0.
 */
namespace Octane.Utils {
    public enum WindowsVersion {
        Unknown,
        WinNT3or4,
        Win2000,
        WinXP,
        WinServer2003,
        WinVista,
        Win7,
        Win8,
        Win81,
        Win10
    }
}
