/*
 * Routes each launch by its command-line arguments. With none it shows the main window. "/ee"
 * opens a password window for encryption, picked from the DefaultEncryption setting. "/o" and a
 * bare file path read the file's header to choose the AES password window or PasswordEnter2 for
 * RSA files. "/elib" and "/dlib" encrypt or decrypt one file, or every file in a folder, with no
 * window: each source file is deleted after its output is written, then the program shuts down.
 * The arguments are kept in the static args field, which the password windows read after startup
 * to learn their file and mode.
 */
using System;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Text;

namespace CryptoLight
{
    public partial class App : Application
    {
        public string[] al = new string[] { "a", "b", "c", "d", "e", "f", "g" };
        public int[] inn = new int[] { 2000, 2000, 5000, 2000, 5000, 2000 };
        public MainWindow mainWindow = new MainWindow();
        /// <summary>
        /// Static so the password windows can read it after startup: args[0] is the switch or, with
        /// no switch, the file itself, and args[1] is the target path for the switches.
        /// </summary>
        public static string[] args;

        private void App_Startup(object sender, StartupEventArgs e)
        {
            args = e.Args;

            if (args.Length == 0)
            {
                mainWindow.Show();
            }
            else if (args[0] == "/ee")
            {
                // A folder, or any file not ending in ".aent", goes straight to encryption; an
                // existing ".aent" file needs a Yes first, and No ends the program.
                if (Directory.Exists(args[1]) || Path.GetExtension(args[1]) != ".aent")
                {
                    // Picks the window from the setting: "AES" shows the password window, "RSA"
                    // shows PasswordEnter2, and any other value lets the user choose through
                    // ChooseEncryption.
                    if (CryptoLight.Properties.Settings.Default["DefaultEncryption"].ToString() == "AES")
                    {
                        PasswordEnter enterPass = new PasswordEnter("", "", true);

                        enterPass.Show();
                    }
                    else if (CryptoLight.Properties.Settings.Default["DefaultEncryption"].ToString() == "RSA")
                    {
                        PasswordEnter2 en2Pass = new PasswordEnter2("", "", true);

                        en2Pass.Show();
                    }
                    else { ChooseEncryption chE = new ChooseEncryption(); chE.Show(); }
                }
                else
                {
                    MessageBoxResult res = MessageBox.Show("This file is already encrypted, and encrypting again will not increase security. Would you like to encrypt this file?", "Encrypt Again?", MessageBoxButton.YesNo);

                    if (res == MessageBoxResult.Yes)
                    {
                        if (CryptoLight.Properties.Settings.Default["DefaultEncryption"].ToString() == "AES")
                        {
                            PasswordEnter enterPass = new PasswordEnter("", "", true);

                            enterPass.Show();
                        }
                        else if (CryptoLight.Properties.Settings.Default["DefaultEncryption"].ToString() == "RSA")
                        {
                            PasswordEnter2 en2Pass = new PasswordEnter2("", "", true);

                            en2Pass.Show();
                        }
                        else { ChooseEncryption chE = new ChooseEncryption(); chE.Show(); }
                    }
                    else
                    {
                        Application.Current.Shutdown();
                    }
                }
            }
            else if (args[0] == "/o")
            {
                string keyLength;
                long length;

                using (FileStream fs = File.Open(args[1], FileMode.Open))
                {
                    byte[] keyLengthBytes = new byte[8];
                    // An RSA file starts with its key length as four UTF-16 characters, 8 bytes
                    // such as "2048". An AES file stores a three-character length in 6 bytes, so
                    // these 8 bytes also take two bytes of the next field. For the usual 128, 192
                    // or 256 they then cannot read as any of the four RSA lengths.
                    fs.Read(keyLengthBytes, 0, 8);

                    var enc = new UnicodeEncoding();
                    keyLength = enc.GetString(keyLengthBytes);
                    length = fs.Length;
                }

                if (keyLength == "2048" || keyLength == "4096" || keyLength == "1024" || keyLength == "8192")
                {
                    PasswordEnter2 enterPass = new PasswordEnter2("", "", true);
                    
                    // Shown only for files of at least 5242880 bytes (5 × 1024 × 1024, 5 MiB); for
                    // smaller ones the window is created but stays hidden.
                    if (length >= 5242880)
                    {
                        enterPass.Show();
                    }
                }
                else
                {
                    // Any other header, such as an AES file's, goes to the AES password window,
                    // which sees "/o" in args[0] and works in Open mode.
                    PasswordEnter enterPass = new PasswordEnter("", "", true);
                    
                    enterPass.Show();
                }
            }
            else if (args[0] == "/elib")
            {
                FileAttributes attr = File.GetAttributes(args[1]);

                if (attr.HasFlag(FileAttributes.Directory))
                {
                    var dir = new DirectoryInfo(args[1]);

                    foreach (FileInfo info in dir.GetFiles())
                    {
                        if (info.Extension != ".aent")
                        {
                            // Here the switch matches case-insensitively and as a substring, while
                            // the single-file branch below needs exactly "/AES" or "/RSA". args[3]
                            // is the password for AES, or the RSA key length parsed by
                            // Convert.ToInt32.
                            if (args[2].ToUpper().Contains("/AES"))
                            {
                                // false turns off progress reports, since no password window has
                                // set up PasswordEnter.worker here; the plain file is deleted only
                                // after Encrypt returns without throwing.
                                new AESCryptography().Encrypt(info.FullName, args[3], false);
                                info.Delete();
                            }
                            else if (args[2].ToUpper().Contains("/RSA"))
                            {
                                new RSACryptography().Encrypt(info.FullName, Convert.ToInt32(args[3]));
                                info.Delete();
                            }
                            else
                            {
                                Console.Write("Unrecognised command " + args[2]);
                            }
                        }
                    }

                    Application.Current.Shutdown();
                }
                else
                {
                    if (args[2] == "/AES")
                    {
                        new AESCryptography().Encrypt(args[1], args[3], false);
                        File.Delete(args[1]);
                    }
                    else if (args[2] == "/RSA")
                    {
                        new RSACryptography().Encrypt(args[1], Convert.ToInt32(args[3]));
                        File.Delete(args[1]);
                    }

                    Application.Current.Shutdown();
                }
            }
            else if (args[0] == "/dlib")
            {
                FileAttributes attr = File.GetAttributes(args[1]);

                if (attr.HasFlag(FileAttributes.Directory))
                {
                    var Dir = new DirectoryInfo(args[1]);

                    // Each ".aent" file is decrypted beside itself, under its name without
                    // ".aent", and then deleted; the RSA call takes no args[3], since its key pair
                    // comes from the key container.
                    foreach (FileInfo info in Dir.GetFiles("*.aent"))
                    {
                        if (args[2] == "/AES")
                        {
                            new AESCryptography().Decrypt(info.FullName, args[3], false, false);
                            info.Delete();
                        }
                        else if (args[2] == "/RSA")
                        {
                            new RSACryptography().Decrypt(info.FullName, false);
                            info.Delete();
                        }
                    }

                    Application.Current.Shutdown();
                }
                else
                {
                    if (args[2] == "/AES")
                    {
                        new AESCryptography().Decrypt(args[1], args[3], false, false);
                        File.Delete(args[1]);
                    }
                    else if (args[2] == "/RSA")
                    {
                        new RSACryptography().Decrypt(args[1], false);
                        File.Delete(args[1]);
                    }

                    Application.Current.Shutdown();
                }
            }
            else
            {
                // A bare file path gets the same header check as "/o", but PasswordEnter finds
                // neither "/ee" nor "/o" in args[0], so it runs in Decrypt mode and writes the
                // plain file beside the encrypted one.
                string keyLength;
                long length;

                using (FileStream fs = File.Open(args[0], FileMode.Open))
                {
                    byte[] keyLengthBytes = new byte[8];
                    fs.Read(keyLengthBytes, 0, 8);

                    var enc = new UnicodeEncoding();
                    keyLength = enc.GetString(keyLengthBytes);
                    length = fs.Length;
                }

                if (keyLength == "2048" || keyLength == "4096" || keyLength == "1024" || keyLength == "8192")
                {
                    PasswordEnter2 enterPass = new PasswordEnter2("", "", true);
                
                    if (length >= 5242880)
                    {
                        enterPass.Show();
                    }
                }
                else
                {
                    PasswordEnter enterPass = new PasswordEnter("", "", true);

                    enterPass.Show();
                }
            }
        }
    }
}
