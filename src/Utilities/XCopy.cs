/*
 * Recursively copies a directory tree: first the files at the current level, then each
 * subdirectory through a recursive call into a folder of the same name under the destination.
 */
using System;
using System.IO;

namespace Lormezo.Core.Utilities
{
    public static class XCopy
    {
        /// <summary>
        /// Throws DirectoryNotFoundException when the source is missing. Existing destination
        /// folders are reused, but CopyTo with overwrite false throws IOException when a target
        /// file already exists, and files copied before that point stay in place.
        /// </summary>
        public static void Copy(string sourceDirectory, string destinationDirectory)
        {
            DirectoryInfo diSource = new DirectoryInfo(sourceDirectory);

            if (!diSource.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirectory);
            }

            // Subdirectories are listed before the destination is created, so copying into a
            // folder inside the source does not pick up that new folder at this level.
            DirectoryInfo[] directories = diSource.GetDirectories();

            if (!Directory.Exists(destinationDirectory))
                Directory.CreateDirectory(destinationDirectory);

            FileInfo[] files = diSource.GetFiles();

            foreach (FileInfo fi in files)
            {
                string fileDest = Path.Combine(destinationDirectory, fi.Name);
                fi.CopyTo(fileDest, false);
            }

            foreach (DirectoryInfo di in directories)
            {
                string folderDest = Path.Combine(destinationDirectory, di.Name);
                XCopy.Copy(di.FullName, folderDest);
            }
        }
    }
}
