using System.Windows;

namespace CryptoLight
{
    public partial class ChooseEncryption : Window
    {
        /// <summary>
        /// Takes no arguments; each button opens its own window with no file name and no sender.
        /// </summary>
        public ChooseEncryption()
        {
            InitializeComponent();
        }

        // Show the next window before closing this one: the program ends when its last window closes
        private void AES_Click(object sender, RoutedEventArgs e)
        {
            new PasswordEnter("", "", true).Show();
            Close();
        }

        /// <summary>
        /// With an empty sender, PasswordEnter2 takes its mode and file from App.args, which must
        /// hold at least one entry.
        /// </summary>
        private void RSA_Click(object sender, RoutedEventArgs e)
        {
            new PasswordEnter2("", "", true).Show();
            Close();
        }
    }
}
