using System.ComponentModel;

namespace CryptoLight
{
    // The real PasswordEnter is a WPF window, which can't load here; Cryptography.cs reads only this field, when it reports progress
    public class PasswordEnter
    {
        /// <summary>
        /// No test here assigns it, so it stays null throughout.
        /// </summary>
        public static BackgroundWorker worker;
    }
}
