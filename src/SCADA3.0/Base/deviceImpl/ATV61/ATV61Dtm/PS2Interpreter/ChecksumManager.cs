namespace Ps2Interpreter
{
    /// <summary>
    /// The checksums accepted for the parameter manager DLLs.
    /// </summary>
    internal static class ChecksumManager
    {
        /// <summary>
        /// The SHA-256 checksums accepted for the gp DLL: the stand-in of stubs/.
        /// </summary>
        public static readonly string[] PossibleGHashKeys =
        {
            "084420c6d2030e3844c817d9df347e8e498f57df7af756b8b71a6f7f762228aa",
        };

        /// <summary>
        /// The SHA-256 checksums accepted for ATV61PS2Wrapper.dll: the stand-in of stubs/,
        /// built for linux-x64 and linux-arm64.
        /// </summary>
        public static readonly string[] PossibleWHashKeys =
        {
            "0d5e56478d4e33d38b6e1273510bc4e218529b27016c19fd3aed7018c956ed70",
            "44779bc983ff716197782e139d8dca1a757fcfbf63d8661a723fcf07d6ace7f3",
        };
    }
}
