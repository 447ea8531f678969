/*
 * Deletes an install folder's contents and a same-named folder under the common application data
 * location, and uses a marker file to detect plugin installs or updates that did not finish.
 * UninstallPlugins works in a fixed order: the program data folder, then every .old and .txt file
 * under dirName, then the Plugins, Data, Logs and Doc subfolders, then whatever is left inside
 * dirName. Each step catches and logs its own errors, so one failure does not stop the later
 * steps, and no exception reaches the caller. CreatePluginInstallMarker writes the marker and
 * RemovePluginInstallMarker deletes it. CleanupInterruptedPluginInstallOrUpdate empties a plugin
 * directory when it finds a marker with the fixed name "~plugin install or update in progress.txt"
 * directly inside it, so only markers created at that path are ever acted on.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EACommon.Utils;

namespace EACommon.Uninstall
{
    public class PluginCleanup
    {
        private static readonly ILog log = LogManager.GetLogger("PluginCleanup");

        /// <summary>
        /// When switchToSolsalix is true, the shared program data folder and the install folder
        /// itself are left in place. The Plugins, Data, Logs and Doc folders and the .old and .txt
        /// files are removed either way.
        /// </summary>
        internal static void UninstallPlugins(string dirName, bool switchToSolsalix = false)
        {
            // A null or empty dirName only logs and returns, so nothing is deleted.
            if (string.IsNullOrEmpty(dirName))
            {
                log.Debug("UninstallPlugins: dirName is empty");
                return;
            }

            try
            {
                // Program Data folder
                string appDataDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                DirectoryInfo dir = new DirectoryInfo(dirName);

                log.Debug("In UninstallPlugins. Program Data folder:" + appDataDir);
                // Only the last segment of dirName is used, so an install at "C:\Program
                // Files\Foo" maps to "Foo" under the common application data folder.
                string appDataPath = Path.Combine(appDataDir, dir.Name);
                DirectoryInfo appDataDirInfo = new DirectoryInfo(appDataPath);
                if (appDataDirInfo.Exists && !switchToSolsalix)
                {
                    log.Debug("Cleaning up: " + appDataPath);

                    try
                    {
                         // The default keepParent is false, so the program data folder itself is
                         // removed along with its contents.
                         appDataDirInfo.RecursiveDelete();
                        log.Debug("Finished cleaning up: " + appDataPath);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error cleaning up $" + appDataPath + ". Error: " + ex.ToString());
                    }
                }

                string programFilesPluginLocation = Path.Combine(dirName, "Plugins");
                string programFilesDocLocation = Path.Combine(dirName, "Doc");
                string programFilesDataLocation = Path.Combine(dirName, "Data");
                string programFilesLogsLocation = Path.Combine(dirName, "Logs");

                // remove any old settings files
                string[] knownExtensions = new string[] { ".old", ".txt" };
                // GetExtension returns the leading dot, and it is matched ignoring case, so
                // "notes.TXT" is matched too. The search covers every subfolder, and
                // it throws if dirName does not exist; the outer catch handles that, but the
                // folder deletions below are then skipped as well.
                IEnumerable<string> pathsWithKnownExtensions =
                    Directory.GetFiles(dirName, "*.*", SearchOption.AllDirectories)
                        .Where(s => knownExtensions.Contains(Path.GetExtension(s), StringComparer.OrdinalIgnoreCase));

                if (pathsWithKnownExtensions != null && pathsWithKnownExtensions.Any())
                {
                    // Remove any of known extensions in $dirName provided
                    pathsWithKnownExtensions.ToList().ForEach(f =>
                    {
                        // Each file has its own try, so a locked or denied file is logged and
                        // skipped while the rest are still deleted.
                        try
                        {
                            FileInfo file = new FileInfo(f);
                            // The file list was captured earlier, so a file may already be gone by
                            // the time it is reached; the check skips it quietly.
                            if (file.Exists)
                            {
                                log.Info("In UninstallPlugins - Deleting file by extension: " + file.ToString());
                                file.Delete();
                                log.Info("In UninstallPlugins - successfully deleted file by extension: " + file.ToString());
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("Error deleting single file: " + f.ToString() + ". Error: " + ex.ToString());
                        }
                    });
                }

                // The four subfolders are removed, including the folders themselves, in the order
                // Plugins, Data, Logs, Doc, each with its own try. Any .old or .txt files inside
                // them were already deleted above.
                DirectoryInfo programFilesPluginInfo = new DirectoryInfo(programFilesPluginLocation);
                DirectoryInfo programFilesDataInfo = new DirectoryInfo(programFilesDataLocation);
                DirectoryInfo programFilesLogsInfo = new DirectoryInfo(programFilesLogsLocation);
                DirectoryInfo programFilesDocInfo = new DirectoryInfo(programFilesDocLocation);

                if (programFilesPluginInfo.Exists)
                {
                    try
                    {
                        log.InfoFormat("Clean up of {0} folder's content in UninstallPlugins", programFilesPluginLocation);
                        programFilesPluginInfo.RecursiveDelete();
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error deleting plugins folder: " + programFilesPluginInfo.ToString() + ", error: " + ex.ToString());
                    }
                }
                if (programFilesDataInfo.Exists)
                {
                    try
                    {
                        log.InfoFormat("Clean up of {0} folder's content in UninstallPlugins", programFilesDataLocation);
                        programFilesDataInfo.RecursiveDelete();
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error deleting the Data folder: " + programFilesDataInfo.ToString() + ", error: " + ex.ToString());
                    }
                }
                if (programFilesLogsInfo.Exists)
                {
                    try
                    {
                        log.InfoFormat("Clean up of {0} folder's content in UninstallPlugins", programFilesLogsLocation);
                        programFilesLogsInfo.RecursiveDelete();
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error deleting the Logs folder: " + programFilesLogsInfo.ToString() + ", error: " + ex.ToString());
                    }
                }
                if (programFilesDocInfo.Exists)
                {
                    try
                    {
                        log.InfoFormat("Clean up of {0} folder's content in UninstallPlugins", programFilesDocLocation);
                        programFilesDocInfo.RecursiveDelete();
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error deleting the Doc folder: " + programFilesDocInfo.ToString() + ", error: " + ex.ToString());
                    }
                }

                // A fresh DirectoryInfo is created, so Exists reflects the folder's state after
                // the deletions above.
                DirectoryInfo dirInfo = new DirectoryInfo(dirName);

                if (dirInfo.Exists && !switchToSolsalix)
                {
                    try
                    {
                        log.Debug("Deleting the content of the main install dir in the Program Files location: " + dirName);
                        // Passing true keeps dirName itself and deletes only what is inside it, so
                        // the folder stays in place even when switchToSolsalix is false.
                        dirInfo.RecursiveDelete(true);
                        log.Debug("Successfully deleted the parent folder recursively in Program Files location: " + dirName);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error deleting content of: " + dirName + ", error: " + ex.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // This catch is reached mainly by failures outside the inner tries, such as the
                // file search above, and it ends the method with the remaining steps skipped.
                log.Error("error removing plugin folder!", ex);
            }
        }

        /// <summary>
        /// The marker path is built by plain string concatenation with a backslash rather than
        /// Path.Combine.
        /// </summary>
        internal static void CleanupInterruptedPluginInstallOrUpdate(string pluginDirectory, string pluginName)
        {
            try
            {
                // Check if install marker file exists
                string pluginInstallMarker = pluginDirectory + @"\~plugin install or update in progress.txt";
                if (File.Exists(pluginInstallMarker))
                {
                    log.Warn($"CleanupInterruptedPluginInstallOrUpdate =>: Prior execution of '{pluginName}' plugin install or update was interrupted and plugin may be in corrupted state.");
                    DirectoryInfo pluginDirInfo = new DirectoryInfo(pluginDirectory);
                    // Passing true keeps pluginDirectory but deletes everything in it, including
                    // the marker, so a second call finds no marker and does nothing.
                    pluginDirInfo.RecursiveDelete(true);
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged but not rethrown, so the caller cannot tell whether the
                // directory was emptied.
                log.Error("Error attempting to RecursiveDelete: " + pluginDirectory, ex);
            }
        }

        internal static void CreatePluginInstallMarker(string pluginInstallMarker)
        {
            try
            {
                string pluginInstallMarkerDirectory = Path.GetDirectoryName(pluginInstallMarker);

                // The marker's folder is created first so that WriteAllText does not fail on a
                // plugin directory that does not exist yet.
                if (!Directory.Exists(pluginInstallMarkerDirectory))
                {
                    Directory.CreateDirectory(pluginInstallMarkerDirectory);
                }

                // Create install marker file
                File.WriteAllText(pluginInstallMarker, "If this file exists it means that plugin install or update was interrupted");

                // This check only decides whether the success line is logged; nothing else depends
                // on it.
                if (File.Exists(pluginInstallMarker))
                {
                    log.Info($"Created plugin install marker @ {pluginInstallMarker}");
                }
            }
            catch (Exception ex)
            {
                log.Error($"Error attempting to write to: {pluginInstallMarker}", ex);
            }
        }

        internal static void RemovePluginInstallMarker(string pluginInstallMarker)
        {
            try
            {
                // Delete install marker file
                if (File.Exists(pluginInstallMarker))
                {
                    File.Delete(pluginInstallMarker);
                    log.Info($"Deleted plugin install marker @ {pluginInstallMarker}");
                }
            }
            catch (Exception ex)
            {
                log.Error($"Error attempting to delete: {pluginInstallMarker}", ex);
            }
        }
    }
}
