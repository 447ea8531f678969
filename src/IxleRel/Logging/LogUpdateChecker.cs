/*
 * Prepares log4net configuration at startup. It makes sure the config file sits in the application
 * base directory, promoting a pending ".clean" copy when the main file is missing. It then makes
 * sure the app settings name that file and enable watching, and passes the combined result to a
 * LogUpdater.
 */
using System;
using System.IO;
using EACommon.Utils;

namespace IxleRel.Logging
{
	public class LogUpdateChecker
	{
		static readonly string log4netConfigFilename = "log4net.config";
		static readonly string upgradeLog4netConfigFilename = "log4net.config.clean";

		public static ILogUpdater GetLogUpdater()
		{
			var fileExists = false;
			var appKeysExist = false;

			// Settings are checked only when the file exists; any exception leaves both flags
			// false, so the updater receives false.
			try
			{
				fileExists = VerifyLog4NetConfigFileExists();
				if (fileExists == true)
				{
					appKeysExist = VerifyLog4NetAppKeysExist();
				}
			}
			catch (Exception)
			{
			}

			return new LogUpdater(fileExists && appKeysExist);
		}

		static bool VerifyLog4NetConfigFileExists()
		{
			bool fileExists = false;

			try
			{
				var log4netConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, log4netConfigFilename);
				var upgradeLog4netConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, upgradeLog4netConfigFilename);

				// When the main file is missing, the .clean copy is renamed into place and
				// existence is checked again, so a failed move yields false; when it is present, a
				// leftover .clean copy is deleted.
				if (!File.Exists(log4netConfigPath))
				{
					if (File.Exists(upgradeLog4netConfigPath))
					{
						// if the upgrade log4net.config file exists, move it into place
						try
						{
							File.Move(upgradeLog4netConfigPath, log4netConfigPath);
						}
						catch (Exception)
						{
						}

						fileExists = File.Exists(log4netConfigPath);
					}
				}
				else
				{
					fileExists = true;

					// clean up the upgrade log4net.config file if it is there
					if (File.Exists(upgradeLog4netConfigPath))
					{
						try
						{
							File.Delete(upgradeLog4netConfigPath);
						}
						catch (Exception)
						{
						}
					}
				}
			}
			catch (Exception)
			{
			}

			return fileExists;
		}

		static bool VerifyLog4NetAppKeysExist()
		{
			bool appKeysExist = false;

			try
			{
				// Missing keys are written with defaults, saved, reloaded and then read back, so
				// true means both keys are non-empty in the refreshed settings.
				var appSettings = new AppSettingsConfiguration();

				// first, set the file name if it is not set
				if (string.IsNullOrEmpty(appSettings.Get("log4net.Config")))
				{
					appSettings.Set("log4net.Config", log4netConfigFilename);
					appSettings.Save();
					appSettings.Refresh();
				}

				if (string.IsNullOrEmpty(appSettings.Get("log4net.Config")) != true)
				{
					if (string.IsNullOrEmpty(appSettings.Get("log4net.Config.Watch")))
					{
						appSettings.Set("log4net.Config.Watch", "True");
						appSettings.Save();
						appSettings.Refresh();
					}

					if (string.IsNullOrEmpty(appSettings.Get("log4net.Config.Watch")) != true)
					{
						appKeysExist = true;
					}
				}
			}
			catch (Exception)
			{
			}

			return appKeysExist;
		}
	}
}
