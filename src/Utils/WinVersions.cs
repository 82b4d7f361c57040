/*
 * Maps the running operating system to a WindowsVersion value. The check goes by platform first,
 * then by the NT major number, then by the minor number.
 */
using System;

namespace Octane.Utils {
    public static class WinVersions {
        /// <summary>
        /// The Windows release this runs on, by the NT version's major and minor numbers. Any other
        /// platform, or an unlisted version, is Unknown.
        /// </summary>
        public static WindowsVersion GetCurrentWindowsVersion() {
            OperatingSystem os = Environment.OSVersion;
            if (os.Platform != PlatformID.Win32NT) {
                return WindowsVersion.Unknown;
            }
            // Minor is read once here and tested only inside the major cases that need it.
            int minor = os.Version.Minor;
            switch (os.Version.Major) {
                // Majors 3 and 4 give one result whatever the minor number.
                case 3:
                case 4:
                    return WindowsVersion.WinNT3or4;
                case 5:
                    if (minor == 0) return WindowsVersion.Win2000;
                    if (minor == 1) return WindowsVersion.WinXP;
                    if (minor == 2) return WindowsVersion.WinServer2003;
                    // A listed major with an unlisted minor, such as 5.3, breaks out to the
                    // Unknown return at the end.
                    break;
                case 6:
                    if (minor == 0) return WindowsVersion.WinVista;
                    if (minor == 1) return WindowsVersion.Win7;
                    if (minor == 2) return WindowsVersion.Win8;
                    if (minor == 3) return WindowsVersion.Win81;
                    // 6.4 or higher minors under major 6 fall through to Unknown as well.
                    break;
                case 10:
                    // Only 10.0 is listed under major 10. 10.1 would be Unknown.
                    if (minor == 0) return WindowsVersion.Win10;
                    break;
            }
            return WindowsVersion.Unknown;
        }
    }
}
