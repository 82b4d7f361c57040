namespace Octane.Utils {
    public static class Hresult {
        /// <summary>
        /// An HRESULT succeeded when its severity bit is clear, that is when it is not negative.
        /// </summary>
        public static bool Succeeded(int status) {
            return status >= 0;
        }
    }
}
