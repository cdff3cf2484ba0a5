namespace Ps2Interpreter
{
    /// <summary>
    /// The checksums accepted for the parameter manager DLLs.
    /// </summary>
    internal static class ChecksumManager
    {
        /// <summary>
        /// The SHA-256 checksums accepted for the gp DLL.
        /// </summary>
        public static readonly string[] PossibleGHashKeys = { };

        /// <summary>
        /// The SHA-256 checksums accepted for ATV61PS2Wrapper.dll.
        /// </summary>
        public static readonly string[] PossibleWHashKeys = { };
    }
}
