using System.Windows;

namespace IxleRel.WPF
{
    /// <summary>
    /// Asks for the uninstall password. DialogResult is true only when the typed text matches it.
    /// </summary>
    public partial class PasswordDialog : Window
    {
        private readonly string uninstallPassword;

        public PasswordDialog(string uninstallPassword)
        {
            this.uninstallPassword = uninstallPassword;
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = PasswordBox.Password == uninstallPassword;
        }
    }
}
