using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace CryptoLight
{
    public partial class PasswordEnter2 : Window
    {
        private string file;

        private BackgroundWorker worker = new BackgroundWorker();

        // RSA asks for no password: the work starts at once, shown or not (App shows this window only for large files)
        public PasswordEnter2(string fileName, string sender, bool closeA)
        {
            InitializeComponent();

            // With sender "main" the check stops early and App.args is not read; otherwise
            // App.args[0] must exist.
            if (sender == "main" || App.args[0] == "/ee")
            {
                if (sender == "main") { file = fileName; } else { file = App.args[1]; }

                Title = "Encrypt";

                worker.DoWork += delegate (object obj, DoWorkEventArgs param)
                {
                    new RSACryptography().Encrypt(file, (int)Properties.Settings.Default["RSAKeyLength"]);
                    // Runs only if Encrypt returns without throwing, so a failed encryption keeps
                    // the original.
                    File.Delete(file);
                };
            }
            else if (App.args[0] == "/o")
            {
                Title = "Open";

                // This runs on the UI thread, before the worker starts.
                Directory.CreateDirectory(Path.GetTempPath() + "\\{NR6T7YHYGFDGY77FM74766JTF63IJ78899DV884}");

                worker.DoWork += delegate (object obj, DoWorkEventArgs param)
                {
                    // Drops only the last extension, so "report.pdf.aent" becomes "report.pdf".
                    string tempFile = Path.GetTempPath() + "{NR6T7YHYGFDGY77FM74766JTF63IJ78899DV884}\\" + Path.GetFileNameWithoutExtension(App.args[1]);

                    new RSACryptography().Decrypt(App.args[1], true);

                    // Open the decrypted copy, and delete it once its program exits; a program that was already running returns no process to wait for, and the copy stays until Clear temporary data
                    Process program = Process.Start(tempFile);
                    if (program != null) { program.WaitForExit(); File.Delete(tempFile); }
                };
            }
            else
            {
                Title = "Decrypt";

                worker.DoWork += delegate (object obj, DoWorkEventArgs param)
                {
                    new RSACryptography().Decrypt(App.args[0], false);
                    // Skipped when Decrypt throws, so the encrypted file stays.
                    File.Delete(App.args[0]);
                };
            }

            // Runs whether or not the work failed. The error is shown first, and then the program
            // ends.
            worker.RunWorkerCompleted += delegate (object obj, RunWorkerCompletedEventArgs param)
            {
                if (param.Error != null) { MessageBox.Show(param.Error.Message); }

                Hide();
                Application.Current.Shutdown();
            };

            worker.RunWorkerAsync();
        }
    }
}
