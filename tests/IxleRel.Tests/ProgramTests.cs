/*
 * Runs a fresh copy of the built IxleRel.exe under mono as a child process. The tests check its
 * exit code, the emptied install folder, the restored log4net files and the log lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace IxleRel.Tests
{
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// Each test instance copies the app into its own temp folder.
        /// </summary>
        private readonly string appDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public ProgramTests()
        {
            // The test runs from tests/IxleRel.Tests/bin/<configuration>/<framework>.
            var testDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            // Five steps up from the framework folder reach the repository root, and the same
            // configuration and framework names then pick the app's build folder.
            string builtDir = Path.Combine(testDir.FullName, "..", "..", "..", "..", "..", "src", "IxleRel", "bin", testDir.Parent.Name, testDir.Name);
            Directory.CreateDirectory(appDir);
            foreach (string file in Directory.GetFiles(builtDir))
            {
                File.Copy(file, Path.Combine(appDir, Path.GetFileName(file)));
            }
            // The run must turn log4net.config.clean back into log4net.config, which the uninstall
            // test asserts.
            File.Move(Path.Combine(appDir, "log4net.config"), Path.Combine(appDir, "log4net.config.clean"));
        }

        public void Dispose()
        {
            Directory.Delete(appDir, true);
        }

        private Process Run(string args)
        {
            var startInfo = new ProcessStartInfo("mono", "IxleRel.exe " + args) { WorkingDirectory = appDir, UseShellExecute = false };
            // MONO_IOMAP=all has mono map Windows-style paths and letter case, and setting it
            // needs UseShellExecute false.
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            var process = Process.Start(startInfo);
            process.WaitForExit();
            return process;
        }

        [Fact]
        public void UninstallEmptiesTheInstallFolderAndSetsUpTheLog()
        {
            string installDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            foreach (string sub in new[] { "Plugins", "Data", "Logs", "Doc", "Nested" })
            {
                Directory.CreateDirectory(Path.Combine(installDir, sub));
                File.WriteAllText(Path.Combine(installDir, sub, "file.bin"), "x");
            }
            File.WriteAllText(Path.Combine(installDir, "Nested", "settings.old"), "x");
            File.WriteAllText(Path.Combine(installDir, "Nested", "notes.txt"), "x");

            // The quotes keep a temp path that contains spaces as one argument.
            var process = Run("/uninstall \"" + installDir + "\"");

            Assert.Equal(0, process.ExitCode);
            Assert.Empty(Directory.GetFileSystemEntries(installDir));
            Assert.True(File.Exists(Path.Combine(appDir, "log4net.config")));
            Assert.False(File.Exists(Path.Combine(appDir, "log4net.config.clean")));
            string config = File.ReadAllText(Path.Combine(appDir, "IxleRel.exe.config"));
            // Both log4net app settings must now be in the saved config file.
            Assert.Contains("key=\"log4net.Config\"", config);
            Assert.Contains("key=\"log4net.Config.Watch\"", config);
            // Only lines that start with a digit are taken as log entries, so blank and other
            // lines are skipped.
            var logLines = File.ReadAllLines(Path.Combine(appDir, "IxleRel.log")).Where(l => l.Length > 0 && char.IsDigit(l[0])).ToList();
            Assert.NotEmpty(logLines);
            // Every entry carries the child's process id in brackets, not the test runner's.
            Assert.All(logLines, l => Assert.Contains("[" + process.Id + "]", l));
            // The non-recursive delete also proves that the folder was left empty.
            Directory.Delete(installDir);
        }

        [Fact]
        public void WithoutUninstallItExitsNonZero()
        {
            // /solsalix alone has no /uninstall, so the program prints its usage and returns 2.
            Assert.NotEqual(0, Run("/solsalix").ExitCode);
        }
    }
}
