using System.IO;

namespace Octane.Utils {
    public static class General {
        /// <summary>
        /// The free space, in bytes, that an install needs on the target drive.
        /// </summary>
        public const long RequiredSpace = 500L * 1024 * 1024;

        /// <summary>
        /// Whether the drive at the given root has the space an install needs. A root that is no
        /// drive throws.
        /// </summary>
        public static bool IsEnoughSpace(string driveRoot) {
            return new DriveInfo(driveRoot).AvailableFreeSpace >= RequiredSpace;
        }
    }
}
