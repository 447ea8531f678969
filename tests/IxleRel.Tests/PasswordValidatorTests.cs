/*
 * Checks that the uninstall is allowed with no password, and that a token matching the BCrypt hash
 * in EAUninstall.dat allows it once.
 */
using System;
using System.IO;
using IxleRel.AntiTamper;
using Xunit;

namespace IxleRel.Tests
{
    public class PasswordValidatorTests
    {
        [Fact]
        public void NoPasswordAllowsUninstall()
        {
            Assert.True(new PasswordValidator(null, null).CheckUninstallAllowed());
        }

        [Fact]
        public void ValidTokenFileAllowsUninstallOnce()
        {
            // Under Mono the Windows folder is empty, so this is the working folder.
            string tokenFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "EAUninstall.dat");
            // The file stores a BCrypt hash of the token, not the token itself.
            File.WriteAllText(tokenFile, BCrypt.Net.BCrypt.HashPassword("account-token"));

            Assert.True(new PasswordValidator("secret", "account-token").CheckUninstallAllowed());
            // The check deletes the file once it has passed.
            Assert.False(File.Exists(tokenFile));
        }
    }
}
