namespace ATV71Dtm.Services.Common.Common
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;

    /// <summary>
    /// Validates the checksum of a file.
    /// </summary>
    internal static class ChecksumValidator
    {
        /// <summary>
        /// Checks that the SHA-256 of a file is one of the possible hash keys.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="possibleHashKeys">The possible hash keys, as hex.</param>
        /// <returns>true if the file exists and its checksum is one of the keys.</returns>
        public static bool ValidateChecksum(string filePath, IEnumerable<string> possibleHashKeys)
        {
            if (!File.Exists(filePath))
            {
                return false;
            }

            string hash = Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(filePath)));
            return possibleHashKeys.Any(key => string.Equals(key, hash, StringComparison.OrdinalIgnoreCase));
        }
    }
}
