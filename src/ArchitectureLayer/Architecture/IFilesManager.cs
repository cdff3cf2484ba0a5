namespace ArchitectureLayer.Architecture
{
    /// <summary>
    /// The files manager of the kernel.
    /// </summary>
    public interface IFilesManager
    {
        /// <summary>
        /// Gets a value indicating whether the data folder is zipped.
        /// </summary>
        bool DataFolderZipped { get; }

        /// <summary>
        /// Extracts a file of the zipped data folder to the isolated storage.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>The paths of the extracted files.</returns>
        string[] ExtractFileToIsoLatedStorage(string filePath);

        /// <summary>
        /// Reads the text of a file of the zipped data folder.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>The text of the file.</returns>
        string BuildStringReader(string filePath);

        /// <summary>
        /// Deletes a file of the isolated storage.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        void DeleteIsolatedStorageFile(string fileName);
    }
}
