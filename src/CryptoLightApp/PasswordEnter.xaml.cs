/*
 * Asks for a password and runs AES encryption, decryption, or open-for-viewing of one file on a
 * BackgroundWorker while a progress bar tracks it. The constructor picks the mode from its
 * arguments and App.args and records it in the window Title, which the Return-key handler then
 * branches on. The worker sits in a static field because AESCryptography reports through
 * PasswordEnter.worker. Counts move the bar, and -111 starts the mode's finishing step: deleting
 * the source, compiling the .aent, or launching the decrypted temp copy and removing it once that
 * program exits. Other keys update a length-based strength bar.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;

namespace CryptoLight
{
    public partial class PasswordEnter : Window
    {
        public static int valuee = 0;

        /// <summary>
        /// Path of the plain file, set only in Encrypt mode; Open and Decrypt read their file from
        /// App.args instead.
        /// </summary>
        private string file;

        /// <summary>
        /// Shared with AESCryptography, which reports through it when repProg is true; each mode
        /// assigns a new worker here before starting it.
        /// </summary>
        public static BackgroundWorker worker;

        /// <summary>
        /// Set by every constructor call. After encryption, true deletes the plain file and ends
        /// the program. false keeps the plain file, passes the .aent to
        /// ExecutableMaker.CompileCSharpCode, then deletes the .aent and closes only this window.
        /// </summary>
        public static bool close = true;

        public PasswordEnter(string fileName, string sender, bool closeA)
        {
            close = closeA;

            InitializeComponent();

            // sender is checked first because App.args may be empty when the main window opens
            // this; the || then stops before App.args[0] is read.
            if (sender == "main" || App.args[0] == "/ee")
            {
                if (sender == "main") { file = fileName; } else { file = App.args[1]; }

                // The Title doubles as the mode flag read by Password_KeyDown, so the strings
                // "Encrypt", "Open" and "Decrypt" must stay in step with its checks.
                Title = "Encrypt";
                passworddd.Text = "Enter A Password To Encrypt The File";
            }
            else if (App.args[0] == "/o")
            {
                Title = "Open";
            }
            else
            {
                Title = "Decrypt";
            }

            Password.Focus();
        }

        private void Password_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                // At least one character is needed; an empty password only shows a message.
                if (Password.Password.Length >= 1)
                {
                    if (Title == "Encrypt")
                    {
                        try
                        {
                            using (FileStream stream = File.Open(file, FileMode.Open))
                            {
                                // A count of whole MiB, matching the chunk counts AESCryptography
                                // reports: 3.5 MiB gives 3, and a file under 1 MiB gives 0.
                                // Opening the file read-write also tests access before any work
                                // starts.
                                prog.Maximum = stream.Length / (1 * 1024 * 1024);
                            }
                        }
                        catch (UnauthorizedAccessException)
                        {
                            // Restart program and run as admin
                            var startInfo = new ProcessStartInfo(System.Reflection.Assembly.GetExecutingAssembly().CodeBase, string.Join(" ", App.args))
                            {
                                Verb = "runas",
                                UseShellExecute = true
                            };

                            // Starts the program again with elevation and the same arguments
                            // joined by spaces, then asks this instance to shut down.
                            System.Diagnostics.Process.Start(startInfo);
                            Application.Current.Shutdown();
                        }

                        worker = new BackgroundWorker();
                        worker.WorkerReportsProgress = true;
                        worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
                        // ProgressChanged is raised on the thread that started the worker, here
                        // the UI thread, so it can set prog directly; -111 is AESCryptography's
                        // completion signal.
                        worker.ProgressChanged += delegate (object obj, ProgressChangedEventArgs k)
                        {
                            if (k.ProgressPercentage != -111) { prog.Value = k.ProgressPercentage; }
                            else
                            {
                                if (close)
                                {
                                    Hide(); File.Delete(file); Application.Current.Shutdown();
                                }
                                else
                                {
                                    ExecutableMaker.CompileCSharpCode(file + ".aent"); Hide(); File.Delete(file + ".aent"); Close();
                                }
                            }
                        };

                        pass1.Visibility = Visibility.Hidden;
                        pass2.Visibility = Visibility.Visible;

                        // repProg is left at its default of true, so Encrypt reports through the
                        // static worker assigned above.
                        worker.DoWork += delegate (object obj, DoWorkEventArgs param)
                        {
                            new AESCryptography().Encrypt(file, Password.Password);
                        };

                        worker.RunWorkerAsync();
                    }
                    else if (Title == "Open")
                    {
                        try
                        {
                            using (FileStream stream = File.Open(App.args[1], FileMode.Open))
                            {
                                prog.Maximum = stream.Length / (1 * 1024 * 1024);
                            }
                        }
                        catch (UnauthorizedAccessException)
                        {
                            // Restart program and run as admin
                            var startInfo = new ProcessStartInfo(System.Reflection.Assembly.GetExecutingAssembly().CodeBase, string.Join(" ", App.args))
                            {
                                Verb = "runas",
                                UseShellExecute = true
                            };

                            System.Diagnostics.Process.Start(startInfo);
                            Application.Current.Shutdown();
                        }

                        worker = new BackgroundWorker();
                        worker.WorkerReportsProgress = true;
                        worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
                        worker.ProgressChanged += delegate (object obj, ProgressChangedEventArgs k)
                        {
                            if (k.ProgressPercentage != -111) { prog.Value = k.ProgressPercentage; }
                            else
                            {
                                // Must match the path AESCryptography.Decrypt writes to when open
                                // is true: the fixed temp folder plus the .aent name without its
                                // extension.
                                string tempFile = Path.GetTempPath() + "{NR6T7YHYGFDGY77FM74766JTF63IJ78899DV884}\\" + Path.GetFileNameWithoutExtension(App.args[1]);

                                // Open the decrypted copy
                                Process execute = new Process();
                                execute.StartInfo.FileName = tempFile;
                                execute.EnableRaisingEvents = true;
                                // A program that was already running returns no process to wait for: the copy stays until Clear temporary data
                                if (!execute.Start()) { Application.Current.Shutdown(); return; }

                                Hide();

                                // Registers removal of the temp folder for when the user's session
                                // ends.
                                SystemEvents.SessionEnded += delegate (object s, SessionEndedEventArgs ev)
                                {
                                    Directory.Delete(Path.GetTempPath() + "{NR6T7YHYGFDGY77FM74766JTF63IJ78899DV884}\\");
                                };

                                // Check every 30 seconds whether the process is still running
                                DispatcherTimer timer = new DispatcherTimer();
                                timer.Interval = TimeSpan.FromSeconds(30);
                                timer.Tick += delegate (object o, EventArgs ev)
                                {
                                    bool running = false;

                                    // Searches the current process list for the started program's
                                    // id; once it is gone, the decrypted copy is deleted and the
                                    // app exits.
                                    foreach (Process process in Process.GetProcesses())
                                    {
                                        if (process.Id == execute.Id) { running = true; break; }
                                    }

                                    if (!running)
                                    {
                                        File.Delete(tempFile);
                                        Application.Current.Shutdown();
                                    }
                                };
                                timer.Start();

                                // Blocks until the started program exits, then removes the
                                // decrypted copy and ends the app.
                                execute.WaitForExit();

                                File.Delete(tempFile);
                                Application.Current.Shutdown();
                            }
                        };

                        pass1.Visibility = Visibility.Hidden;
                        pass2.Visibility = Visibility.Visible;

                        // Decrypt with open true creates its output inside this folder, so the
                        // folder must exist before the worker starts; CreateDirectory does nothing
                        // if it already exists.
                        Directory.CreateDirectory(Path.GetTempPath() + "\\{NR6T7YHYGFDGY77FM74766JTF63IJ78899DV884}");

                        worker.DoWork += delegate (object obj, DoWorkEventArgs param)
                        {
                            // true sends the output to the temp folder, and repProg defaults to
                            // true, so progress arrives through this window's worker.
                            new AESCryptography().Decrypt(App.args[1], Password.Password, true);
                        };

                        worker.RunWorkerAsync();
                    }
                    else
                    {
                        try
                        {
                            using (FileStream stream = File.Open(App.args[0], FileMode.Open))
                            {
                                prog.Maximum = stream.Length / (1 * 1024 * 1024);
                            }
                        }
                        catch (UnauthorizedAccessException)
                        {
                            // Restart program and run as admin
                            var startInfo = new ProcessStartInfo(System.Reflection.Assembly.GetExecutingAssembly().CodeBase, string.Join(" ", App.args))
                            {
                                Verb = "runas",
                                UseShellExecute = true
                            };

                            System.Diagnostics.Process.Start(startInfo);
                            Application.Current.Shutdown();
                        }

                        worker = new BackgroundWorker();
                        worker.WorkerReportsProgress = true;
                        worker.RunWorkerCompleted += Worker_RunWorkerCompleted;

                        worker.ProgressChanged += delegate (object obj, ProgressChangedEventArgs k)
                        {
                            if (k.ProgressPercentage != -111)
                            {
                                prog.Value = k.ProgressPercentage;
                            }
                            else
                            {
                                // The plain copy now sits beside the encrypted file without
                                // ".aent", so the encrypted file is deleted and the program ends.
                                Hide();
                                File.Delete(App.args[0]);
                                Application.Current.Shutdown();
                            }
                        };

                        pass1.Visibility = Visibility.Hidden;
                        pass2.Visibility = Visibility.Visible;

                        worker.DoWork += delegate (object obj, DoWorkEventArgs param)
                        {
                            new AESCryptography().Decrypt(App.args[0], Password.Password, false);
                        };

                        worker.RunWorkerAsync();
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("Please Enter A Password!");
                }
            }
            else
            {
                // Any key other than Return refreshes the strength bar, which stays hidden while
                // the box is empty.
                if (Password.Password.Length > 0)
                {
                    strength.Visibility = Visibility.Visible;

                    ShowPasswordStrength();
                }
                else
                {
                    strength.Visibility = Visibility.Hidden;
                }
            }
        }

        // The work ends here when it fails, as with a wrong password: show why and close this window
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Success is handled in the -111 progress branch, so only failures are acted on here.
            // e.Error holds the exception thrown inside DoWork, such as the CryptographicException
            // that Decrypt rethrows after deleting its partial output.
            if (e.Error != null)
            {
                System.Windows.MessageBox.Show(e.Error.Message);
                Close();
            }
        }

        public void ShowPasswordStrength()
        {
            // Strength depends only on length, in tiers: up to 4 characters gives 10, each later
            // tier adds 10, and 16 or more gives 100. For example, 9 characters falls in the
            // up-to-10 tier and shows 40 in OrangeRed.
            if (Password.Password.Length <= 4)
            {
                strength.Value = 10;
                strength.Foreground = System.Windows.Media.Brushes.Red;
            }
            else if (Password.Password.Length <= 6)
            {
                strength.Value = 20;
                strength.Foreground = System.Windows.Media.Brushes.Red;
            }
            else if (Password.Password.Length <= 8)
            {
                strength.Value = 30;
                strength.Foreground = System.Windows.Media.Brushes.OrangeRed;
            }
            else if (Password.Password.Length <= 10)
            {
                strength.Value = 40;
                strength.Foreground = System.Windows.Media.Brushes.OrangeRed;
            }
            else if (Password.Password.Length <= 11)
            {
                strength.Value = 50;
                strength.Foreground = System.Windows.Media.Brushes.Orange;
            }
            else if (Password.Password.Length <= 12)
            {
                strength.Value = 60;
                strength.Foreground = System.Windows.Media.Brushes.Orange;
            }
            else if (Password.Password.Length <= 13)
            {
                strength.Value = 70;
                strength.Foreground = System.Windows.Media.Brushes.Yellow;
            }
            else if (Password.Password.Length <= 14)
            {
                strength.Value = 80;
                strength.Foreground = System.Windows.Media.Brushes.Yellow;
            }
            else if (Password.Password.Length <= 15)
            {
                strength.Value = 90;
                strength.Foreground = System.Windows.Media.Brushes.GreenYellow;
            }
            else if (Password.Password.Length >= 16)
            {
                strength.Value = 100;
                strength.Foreground = System.Windows.Media.Brushes.Green;
            }
        }
    }
}
