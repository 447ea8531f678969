using System;
using EACommon.Uninstall;
using EACommon.Utils;
using EAControllerDomain;
using IxleRel.AntiTamper;
using IxleRel.Logging;
using IxleRel.Updating;

namespace IxleRel
{
    public static class Program
    {
        /// <summary>
        /// 0 when the clean-up ran, 1 when the password check refused it, 2 without /uninstall.
        /// </summary>
        public static int Main(string[] args)
        {
            // log4net reads the app settings that this writes when its first logger is made.
            LogUpdateChecker.GetLogUpdater();
            new SqliteAssemblyUpdater().UpdateAppConfigXml();

            ISettingsParser settings = new CmdLineParser(args);
            string installFolder = settings.GetArgValue("/uninstall");
            if (installFolder == null)
            {
                Console.Error.WriteLine("Usage: IxleRel.exe /uninstall <install folder> [/password <password>] [/token <token>] [/solsalix]");
                return 2;
            }

            if (!new PasswordValidator(settings.GetArgValue("/password"), settings.GetArgValue("/token")).CheckUninstallAllowed())
            {
                return 1;
            }

            PluginCleanup.UninstallPlugins(installFolder, settings.Exists("/solsalix"));
            return 0;
        }
    }
}
