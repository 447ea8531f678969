/*
 * Decides whether an uninstall may go ahead. It is allowed outright when no uninstall password is
 * configured, and allowed when a one-time signal file in the Windows folder holds a BCrypt hash
 * matching the account token. Otherwise a modal password dialog, run on its own STA thread,
 * decides.
 */
using System;
using System.Linq;
using System.Text;
using IxleRel.WPF;
using log4net;
using System.Threading;
using System.IO;
using BCrypt.Net;

namespace IxleRel.AntiTamper
{
    public class PasswordValidator
    {
         private static readonly ILog log = LogManager.GetLogger("PasswordVerifier");

        public PasswordValidator(string uninstallPassword, string accountToken)
        {
            this.UninstallPassword = uninstallPassword;
            this.AccountToken = accountToken;
        }

        public bool CheckUninstallAllowed()
        {
            if (string.IsNullOrEmpty(this.UninstallPassword))
            {
                log.Info("Uninstall allowed. An uninstall password was not set.");
                return true;
            }

            string expectedFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), ExpectedFile);
            if (File.Exists(expectedFile))
            {
                try
                {
                    var accountTokenHash = File.ReadAllText(expectedFile, Encoding.UTF8);
                    // The file is deleted before verification, so each signal file is used once
                    // whether or not the hash matches.
                    File.Delete(expectedFile);
                    // Any read, delete or hash-format error lands in the catch below, and every
                    // failure path falls through to the password dialog.
                    var isAuthenticated = BCrypt.Net.BCrypt.Verify(this.AccountToken, accountTokenHash);

                    if (isAuthenticated)
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Could not validate D&D signal file. Exception type: " + ex.GetType().Name);
                }

                log.Info("Uninstall initiated from D&D tool. Uninstall password is required.");
            }

            bool isUninstallAllowed = false;
            var thread = new Thread(() => { isUninstallAllowed = ShowPasswordDialog(); });
            // WPF windows need an STA thread; Join blocks until the dialog closes, so the captured
            // flag is set before it is read.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            if (isUninstallAllowed)
            {
                log.Info("Uninstall allowed. A valid uninstall password was provided by the user.");
            }
            else
            {
                log.Info("Uninstall blocked. The user did not provide a valid uninstall password.");
            }

            return isUninstallAllowed;
        }

        private bool ShowPasswordDialog()
        {
            var passwordWindow = new PasswordDialog(this.UninstallPassword);
            // ShowDialog returns a nullable bool; only true allows the uninstall, while false or
            // null blocks it.
            return (passwordWindow.ShowDialog() == true);
        }

        private string UninstallPassword { get; }
        private string AccountToken { get; }
        private string ExpectedFile = "EAUninstall.dat"; // Expected output from "Delete and Disappear" tool
    }
}
