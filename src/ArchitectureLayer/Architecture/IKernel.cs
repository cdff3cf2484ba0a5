namespace ArchitectureLayer.Architecture
{
    /// <summary>
    /// The kernel of the DTM, handed in by the library's caller (or null).
    /// </summary>
    public interface IKernel
    {
        /// <summary>
        /// Gets the files manager of the kernel.
        /// </summary>
        IFilesManager FilesManager { get; }

        /// <summary>
        /// Gets the full absolute path of a data file.
        /// </summary>
        /// <param name="basePath">The base path, or null for the configurator's one.</param>
        /// <param name="filePath">The data file path.</param>
        /// <returns>The full absolute path of the data file.</returns>
        string GetFullAbsoluteDataPath(string basePath, string filePath);
    }
}
