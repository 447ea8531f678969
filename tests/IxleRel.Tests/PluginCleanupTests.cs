/*
 * Checks PluginCleanup on GUID-named temp folders. The solsalix mode keeps the program data folder
 * and some files, and a plain run then removes the rest. An install marker left behind makes
 * CleanupInterruptedPluginInstallOrUpdate wipe the add-on.
 */
using System;
using System.IO;
using EACommon.Uninstall;
using Xunit;

namespace IxleRel.Tests
{
    public class PluginCleanupTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own unused path.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        [Fact]
        public void SolsalixKeepsProgramDataAndOtherContents()
        {
            // The program data folder takes the install folder's GUID name.
            string programData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Path.GetFileName(dir));
            Directory.CreateDirectory(programData);
            foreach (string sub in new[] { "Plugins", "Data", "Logs", "Doc" })
            {
                Directory.CreateDirectory(Path.Combine(dir, sub));
                File.WriteAllText(Path.Combine(dir, sub, "file.bin"), "x");
            }
            Directory.CreateDirectory(Path.Combine(dir, "Nested"));
            File.WriteAllText(Path.Combine(dir, "Nested", "settings.OLD"), "x");
            File.WriteAllText(Path.Combine(dir, "Nested", "notes.TXT"), "x");
            File.WriteAllText(Path.Combine(dir, "readme.txt"), "x");
            File.WriteAllText(Path.Combine(dir, "agent.exe"), "x");

            PluginCleanup.UninstallPlugins(dir, true);

            Assert.Equal(new[] { Path.Combine(dir, "Nested") }, Directory.GetDirectories(dir));
            // Nested ends up empty, so the upper-case .OLD and .TXT files are removed too.
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(dir, "Nested")));
            Assert.Equal(new[] { Path.Combine(dir, "agent.exe") }, Directory.GetFiles(dir));
            Assert.True(Directory.Exists(programData));

            PluginCleanup.UninstallPlugins(dir);

            Assert.False(Directory.Exists(programData));
            // This non-recursive delete only works if the plain run left the folder empty.
            Directory.Delete(dir);
        }

        [Fact]
        public void LeftoverInstallMarkerWipesTheAddOn()
        {
            string marker = dir + @"\~plugin install or update in progress.txt";
            string addOnFile = Path.Combine(dir, "addon.dll");

            PluginCleanup.CreatePluginInstallMarker(marker);
            File.WriteAllText(addOnFile, "x");
            // The marker is still present, so the folder is emptied, marker included.
            PluginCleanup.CleanupInterruptedPluginInstallOrUpdate(dir, "addon");

            Assert.True(Directory.Exists(dir));
            Assert.Empty(Directory.GetFileSystemEntries(dir));

            PluginCleanup.CreatePluginInstallMarker(marker);
            File.WriteAllText(addOnFile, "x");
            // With the marker removed first, the cleanup leaves the add-on file in place.
            PluginCleanup.RemovePluginInstallMarker(marker);
            PluginCleanup.CleanupInterruptedPluginInstallOrUpdate(dir, "addon");

            Assert.Equal(new[] { addOnFile }, Directory.GetFileSystemEntries(dir));
            Directory.Delete(dir, true);
        }
    }
}
