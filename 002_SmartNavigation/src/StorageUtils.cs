/*
 * Isolated storage helpers that create the entries folder and delete it recursively.
 */
using System.IO;
using System.IO.IsolatedStorage;

namespace SmartNavigation
{
    public static class StorageUtils
    {
        /// <summary>
        /// Deletes depth first, subfolders then files then the folder itself, because a directory
        /// must be empty before it can be deleted. A missing path does nothing.
        /// </summary>
        public static void DeleteFolder(this IsolatedStorageFile storage, string path)
        {
            if (!storage.DirectoryExists(path))
            {
                return;
            }

            // delete sub folders
            string[] folders = storage.GetDirectoryNames(Path.Combine(path.TrimStart('/'), "*.*"));
            foreach (string folder in folders)
            {
                string folderPath = path + "/" + folder;
                DeleteFolder(storage, folderPath);
            }

            // delete files
            string[] files = storage.GetFileNames(Path.Combine(path.TrimStart('/'), "*.*"));
            foreach (string file in files)
            {
                storage.DeleteFile(Path.Combine(path, file));
            }

            // finally delete the folder itself
            storage.DeleteDirectory(path);
        }

        /// <summary>
        /// Each access opens a new store object for the application.
        /// </summary>
        public static IsolatedStorageFile Storage
        {
            get { return IsolatedStorageFile.GetUserStoreForApplication(); }
        }

        /// <summary>
        /// It disposes the store it opens, so callers need not.
        /// </summary>
        public static void CreateDirectoryIfNotExists(string path)
        {
            using (IsolatedStorageFile storage = Storage)
            {
                if (!storage.DirectoryExists(path))
                {
                    storage.CreateDirectory(path);
                }
            }
        }
    }
}
