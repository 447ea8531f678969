/*
 * Deletes a directory tree depth-first, removing each child after its contents and carrying on
 * past items that cannot be deleted. Per-item errors are logged at Info level and swallowed, so a
 * call can return with parts of the tree left behind.
 */
using System;
using System.IO;
using log4net;

namespace EACommon.Utils
{
    public static class DirectoryInfoExtensions
    {
        private static readonly ILog log = LogManager.GetLogger("DirectoryInfoExtensions");
        public static void RecursiveDelete(this DirectoryInfo di, bool keepParent = false)
        {
            // A directory that does not exist is a no-op.
            if (!di.Exists)
            {
                return;
            }
            RecursiveDeleteFileSystemInfo(di, keepParent);
        }
      
        private static void RecursiveDeleteFileSystemInfo(FileSystemInfo fileSystemInfo, bool keepParent = false)
        {
            DirectoryInfo currentDirInfo = fileSystemInfo as DirectoryInfo;

            if (currentDirInfo != null)
            {
                // If listing the top-level directory throws, the exception reaches the caller; in
                // nested calls the parent's catch logs it.
                foreach (var item in currentDirInfo.GetFileSystemInfos())
                {
                    try
                    {
                        // Children always pass false, so keepParent affects only the top-level
                        // directory.
                        RecursiveDeleteFileSystemInfo(item, false);
                    }
                    catch (Exception ex)
                    {
                        log.Info("Unable to recursively delete the item: " + item.ToString() + ". Error: " + ex.ToString());
                    }
                }
            }
            if (!keepParent)
            {
                try
                {
                    // Attributes are reset to Normal first because a read-only file or folder
                    // would make Delete fail.
                    fileSystemInfo.Attributes = FileAttributes.Normal; // In case it is read only
                    fileSystemInfo.Delete();
                }
                catch (Exception ex)
                {
                    log.Info("Error deleting the item: " + fileSystemInfo.Name + ". Error: " + ex.ToString());
                }
            }
        }
    }
}
