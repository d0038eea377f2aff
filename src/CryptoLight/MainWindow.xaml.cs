/*
 * Runs the main window: it swaps the Home, Encryption and Settings panels with DispatcherTimer
 * crossfades, and its buttons pick a file and pass it to a password window to encrypt or open it.
 * When the settings panel opens, its radio buttons are filled from Properties.Settings, and they
 * are saved or discarded when the panel is left. The static Filename and active fields are shared
 * state. active turns true in the constructor and false when the close rectangle starts the exit
 * fade, which ends by shutting the application down.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.IO;
using System.Threading;
using System.Web;
using System.ComponentModel;


namespace CryptoLight
{
    /// <summary>
    /// Logique d'interaction pour MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Path of the last file picked by either encrypt handler. It is static, so it outlives the
        /// window instance. The open/decrypt handler does not set it.
        /// </summary>
        public static string Filename;
        /// <summary>
        /// Set true by the constructor and false as soon as the close rectangle is clicked; read
        /// through Active().
        /// </summary>
        static bool active = false;
        public int valuee;
        public BackgroundWorker worker;
        public static Boolean Active(){        
            return active;
        }
        public MainWindow()
        {
            InitializeComponent();
            active = true;
        }
        
        /// <summary>
        /// Lets the window be moved by dragging with the left button. DragMove only works while
        /// that button is held, which this event guarantees.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
            this.DragMove();

        }
        /// <summary>
        /// Crossfades from Home to Encryption. Encryption is made visible first so it can fade in.
        /// Each 20 ms tick changes only one panel: Home drops by 0.2 until it is at or below zero,
        /// then Encryption rises by 0.2. Once Encryption reaches 1, Home is hidden so it stops
        /// taking input, and the timer stops.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {


            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(20);
            // These captured locals, not the controls' Opacity values, decide when each phase of
            // the fade ends.
            double homeOpacity = 1, encryptionOpacity = 0;
            Encryption.Visibility = Visibility.Visible;


            timer.Tick += delegate
            {
                if (encryptionOpacity < 1)
                {
                    if (homeOpacity > 0)
                    {
                        homeOpacity -= 0.2;
                        Home.Opacity = homeOpacity;
                        return;
                    }
                    encryptionOpacity += 0.2;
                    Encryption.Opacity = encryptionOpacity;
                    return;
                }
                Home.Visibility = Visibility.Hidden;
                timer.Stop();
            };




            timer.Start();
            
        }
        /// <summary>
        /// Shows a file picker. Only when the dialog is confirmed (true, not false or null) is the
        /// path stored in Filename and a PasswordEnter window opened for it.
        /// </summary>
        private void AESEncryptFiles(object sender, RoutedEventArgs e)
        {
            OpenFileDialog file = new OpenFileDialog();
            bool? result = file.ShowDialog();

            if (result == true)
            {
                Filename = file.FileName;

                var l = new PasswordEnter(Filename, "main", true);
                l.Show();
            }
        }
        /// <summary>
        /// Same flow as the AES handler, but it hands the file to PasswordEnter2.
        /// </summary>
        private void RSAEncryptFiles(object sender, RoutedEventArgs e)
        {
            OpenFileDialog file = new OpenFileDialog();
            bool? result = file.ShowDialog();

            if (result == true)
            {
                Filename = file.FileName;
                var w = new PasswordEnter2(Filename, "main", true);

                w.Show();
            }
        }
        /// <summary>
        /// Reverse of the Home-to-Encryption fade. Home is made visible, Encryption fades out
        /// first, Home then fades in, and only then is Encryption hidden.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(20);
            double homeOpacity = 0, encryptionOpacity = 1;
            Home.Visibility = Visibility.Visible;
            
            timer.Tick += delegate
            {
                if (homeOpacity < 1)
                {                    
                    if (encryptionOpacity > 0)
                    {
                        encryptionOpacity -= 0.2;
                        Encryption.Opacity = encryptionOpacity;
                        return;
                    }
                    homeOpacity += 0.2;
                    Home.Opacity = homeOpacity;
                    return;
                }
                Encryption.Visibility = Visibility.Hidden;
                timer.Stop();
            };


            timer.Start();
            
        }
        /// <summary>
        /// Opens the settings panel. Before the fade starts, the radio buttons are set from the
        /// saved settings, so the panel always shows stored values, not leftovers from a cancelled
        /// edit.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(20);
            double homeOpacity = 1, settingsOpacity = 0;
            Settings.Visibility = Visibility.Visible;
            
            // Any stored value other than "RSA" or "AES" checks Ask.
            if (Properties.Settings.Default.DefaultEncryption == "RSA")
            {
                RSA.IsChecked = true;
            } else if (Properties.Settings.Default.DefaultEncryption == "AES")
            {
                AES.IsChecked = true;
            }
            else { Ask.IsChecked = true; }

            // Any length other than 128 or 192 checks AES3, so an unexpected stored value is shown
            // as 256 and would be saved as 256.
            if (Properties.Settings.Default.AESKeyLength == 128)
            {
                AES1.IsChecked = true;
            }
            else if (Properties.Settings.Default.AESKeyLength == 192)
            {
                AES2.IsChecked = true;
            }
            else {
                AES3.IsChecked = true;
            }
            // Anything but 1024, 2048 or 4096 checks RSA4, which the save handler maps to 8192.
            if (Properties.Settings.Default.RSAKeyLength == 1024)
            {
                RSA1.IsChecked = true;
            }
            else if (Properties.Settings.Default.RSAKeyLength == 2048)
            {
                RSA2.IsChecked = true;
            }
            else if (Properties.Settings.Default.RSAKeyLength == 4096)
            {
                RSA3.IsChecked = true;
            }
            else {
                RSA4.IsChecked = true;
            }
            
            
            timer.Tick += delegate
            {
                if (settingsOpacity < 1)
                {
                    if (homeOpacity > 0)
                    {
                        // Home fades at 0.3 per tick: 1, about 0.7, 0.4, 0.1, then below zero. It
                        // is gone after four ticks (about 80 ms), before Settings starts rising at
                        // 0.2.
                        homeOpacity -= 0.3;
                        Home.Opacity = homeOpacity;
                        return;
                    }
                    settingsOpacity += 0.2;
                    Settings.Opacity = settingsOpacity;
                    return;
                }
                Home.Visibility = Visibility.Hidden;
                timer.Stop();
            };


            timer.Start();
            
        }
        /// <summary>
        /// Saves the settings and returns home. Each group is tested in order, with its last option
        /// as the fallback, so a group with nothing checked writes Ask, 256 or 8192.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            
            if (RSA.IsChecked == true)
            {
                Properties.Settings.Default.DefaultEncryption = "RSA";
            }
            else if (AES.IsChecked == true)
            {
                Properties.Settings.Default.DefaultEncryption = "AES";
            }
            else
            {
                Properties.Settings.Default.DefaultEncryption = "Ask";
            }
            if (AES1.IsChecked == true)
            {
                Properties.Settings.Default.AESKeyLength = 128;
            }
            else if (AES2.IsChecked == true)
            {
                Properties.Settings.Default.AESKeyLength = 192;
            }
            else
            {
                Properties.Settings.Default.AESKeyLength = 256;
            }
            if (RSA1.IsChecked == true)
            {
                Properties.Settings.Default.RSAKeyLength = 1024;
            }
            else if (RSA2.IsChecked == true)
            {
                Properties.Settings.Default.RSAKeyLength = 2048;
            }
            else if (RSA3.IsChecked == true)
            {
                Properties.Settings.Default.RSAKeyLength = 4096;
            }
            else
            {
                Properties.Settings.Default.RSAKeyLength = 8192;
            }
            // Persists the values to the user settings store. Without this call, the changes would
            // hold only in memory for this run.
            Properties.Settings.Default.Save();
            
            // Both panels step by 0.3 here, so returning home is faster than the 0.2 fade into
            // Encryption.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(20);
            double homeOpacity = 0, settingsOpacity = 1;
            Home.Visibility = Visibility.Visible;

            timer.Tick += delegate
            {
                if (homeOpacity < 1)
                {
                    if (settingsOpacity > 0)
                    {
                        settingsOpacity -= 0.3;
                        Settings.Opacity = settingsOpacity;
                        return;
                    }
                    homeOpacity += 0.3;
                    Home.Opacity = homeOpacity;
                    return;
                }
                Settings.Visibility = Visibility.Hidden;
                timer.Stop();
            };


            timer.Start();
            
        }
        /// <summary>
        /// Cancel: Reload restores the last saved values into Properties.Settings.Default. The
        /// radio buttons keep their edited state until the settings panel is next opened, when they
        /// are refilled from the settings.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            
            Properties.Settings.Default.Reload();
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(20);
            double homeOpacity = 0, settingsOpacity = 1;
            Home.Visibility = Visibility.Visible;

            timer.Tick += delegate
            {
                if (homeOpacity < 1)
                {
                    if (settingsOpacity > 0)
                    {
                        settingsOpacity -= 0.3;
                        Settings.Opacity = settingsOpacity;
                        return;
                    }
                    homeOpacity += 0.3;
                    Home.Opacity = homeOpacity;
                    return;
                }
                Settings.Visibility = Visibility.Hidden;
                timer.Stop();
            };


            timer.Start();
            
        }
        /// <summary>
        /// Opens a chosen file. Any extension other than ".aent" goes to PasswordEnter with false
        /// (the encrypt handler passes true), while ".aent" files go to
        /// ExecutableMaker.CompileCSharpCode. Path.GetExtension keeps the dot and the comparison is
        /// case-sensitive, so ".AENT" takes the PasswordEnter branch.
        /// </summary>
        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            OpenFileDialog file = new OpenFileDialog();
            bool? result = file.ShowDialog();

            if (result == true)
            {
                if(Path.GetExtension(file.FileName) != ".aent") { 
                var w = new PasswordEnter(file.FileName, "main",false);
                
                w.Show();
                } else {
                    ExecutableMaker.CompileCSharpCode(file.FileName);
                }
            }
        }
        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            // Passes a web address to Process.Start, which opens it through the system shell.
            Process.Start("http://www.product-site.example");
        }
        /// <summary>
        /// Exit sequence. It clears active at once, then fades everything out and EvElse in at 0.2
        /// per tick. After that it hides everything, stops the timer, switches it to 40 ms and
        /// attaches a second handler. That handler lowers the window's own opacity by 0.25 per tick
        /// and calls Shutdown once it reaches zero.
        /// </summary>
        private void Rectangle_MouseDown(object sender, MouseButtonEventArgs e)
        {

            active = false;
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(20);
            double goodbyeOpacity = 0, everythingOpacity = 1;
            EvElse.Visibility = Visibility.Visible;

            timer.Tick += delegate
            {
                if (goodbyeOpacity < 1)
                {
                    if (everythingOpacity > 0)
                    {
                        everythingOpacity -= 0.2;
                        everything.Opacity = everythingOpacity;
                        return;
                    }
                    goodbyeOpacity += 0.2;
                    EvElse.Opacity = goodbyeOpacity;
                    return;
                }
                everything.Visibility = Visibility.Hidden;
                timer.Stop();
                // Thread.Sleep runs on the dispatcher thread, so the window neither redraws nor
                // responds during this 200 ms pause.
                Thread.Sleep(200);
                timer.Interval = TimeSpan.FromMilliseconds(40);
                timer.Tick += delegate
                {
                    if (goodbyeOpacity > 0)
                    {
                        goodbyeOpacity -= 0.25;
                        this.Opacity = goodbyeOpacity;
                        return;
                    }
                    Application.Current.Shutdown();
                    timer.Stop();
                };
                timer.Start();
            };
            timer.Start();
        }

        /// <summary>
        /// Clicking this rectangle minimizes the window.
        /// </summary>
        private void Rectangle_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Hover highlight for back1: pale green on enter, transparent again on leave. A new brush
        /// is created on every entry.
        /// </summary>
        private void Rectangle_MouseEnter(object sender, MouseEventArgs e)
        {
            SolidColorBrush newbrush = new SolidColorBrush();
            newbrush.Color = Color.FromRgb(170, 200, 170);
            back1.Fill = newbrush;
        }

        private void Rectangle_MouseLeave(object sender, MouseEventArgs e)
        {
            back1.Fill = Brushes.Transparent;
        }

        /// <summary>
        /// Deletes a fixed folder under the user's temp path, including all its contents because
        /// the recursive flag is true, and reports whether it existed. A locked file inside makes
        /// Directory.Delete throw, and nothing here catches that.
        /// </summary>
        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            if (Directory.Exists(Path.GetTempPath() + "{NR6T7YHYGFDGY77FM74766JTF63IJ78899DV884}"))
            {
                Directory.Delete(Path.GetTempPath() + "{NR6T7YHYGFDGY77FM74766JTF63IJ78899DV884}", true);
                MessageBox.Show("Removed all temporary and sensitive data");
            }
            else
            {
                MessageBox.Show("We can't delete what's not there!");
            }
        }

        private void Rectangle_MouseLeave_1(object sender, MouseEventArgs e)
        {
            back2.Fill = Brushes.Transparent;
        }

        /// <summary>
        /// Same hover pattern as back1, with a lighter green for back2.
        /// </summary>
        private void Rectangle_MouseEnter_1(object sender, MouseEventArgs e)
        {
            SolidColorBrush newbrush = new SolidColorBrush();
            newbrush.Color = Color.FromRgb(190, 220, 190);
            back2.Fill = newbrush;
        }
    }
}
