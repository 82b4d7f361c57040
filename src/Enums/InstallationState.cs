/*
 * Declares two enums: the states an installation can be in, and progress kinds fixed at 0, 1 and
 * 2.
 */
namespace Octane.Enums {
    public enum InstallationState {
        Initializing,
        DetectedAbsent,
        DetectedPresent,
        DetectedNewer,
        Applying,
        Applied,
        Failed
    }

    public enum ProgressType {
        Installing = 0,
        Repairing = 1,
        Uninstalling = 2,
    }
}
