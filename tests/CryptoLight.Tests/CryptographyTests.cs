using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace CryptoLight.Tests
{
    public class CryptographyTests
    {
        private const string Text = "first line\nsecond line\nthird line\n";

        private static string NewFile(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, name);
            File.WriteAllText(file, Text);
            return file;
        }

        [Fact]
        public void AesFileWithNoDotInItsPathComesBack()
        {
            string file = NewFile("notes");

            // as /elib FILE /AES PASSWORD, then /dlib FILE.aent /AES PASSWORD
            new AESCryptography().Encrypt(file, "correct horse", false);
            File.Delete(file);
            new AESCryptography().Decrypt(file + ".aent", "correct horse", false, false);
            File.Delete(file + ".aent");

            Assert.Equal(Text, File.ReadAllText(file));
        }

        [Fact]
        public void AesWrongPasswordDoesNotWriteTheOriginalBack()
        {
            string file = NewFile("notes.txt");
            new AESCryptography().Encrypt(file, "correct horse", false);
            File.Delete(file);

            try { new AESCryptography().Decrypt(file + ".aent", "wrong horse", false, false); }
            catch (CryptographicException) { }

            // Decrypt leaves its output stream open when it throws: let the finalizer close it
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.NotEqual(Text, File.Exists(file) ? File.ReadAllText(file) : null);
        }

        [Fact]
        public void RsaFileComesBackAndItsHeaderNamesTheKeyLength()
        {
            string file = NewFile("notes.txt");

            // as /elib FILE /RSA 1024, then /dlib FILE.aent /RSA
            new RSACryptography().Encrypt(file, 1024);
            File.Delete(file);

            byte[] header = new byte[8];
            using (FileStream fs = File.OpenRead(file + ".aent")) { fs.Read(header, 0, 8); }
            Assert.Equal("1024", new UnicodeEncoding().GetString(header));

            new RSACryptography().Decrypt(file + ".aent", false);
            File.Delete(file + ".aent");

            Assert.Equal(Text, File.ReadAllText(file));
        }

        [Fact]
        public void SelfDecryptingExecutableWritesTheOriginalBack()
        {
            string file = NewFile("notes.txt");
            new AESCryptography().Encrypt(file, "correct horse", false);
            File.Delete(file);

            ExecutableMaker.CompileCSharpCode(file + ".aent");
            File.Delete(file + ".aent");

            var start = new ProcessStartInfo("mono", "\"" + file + ".exe\"") { UseShellExecute = false, RedirectStandardInput = true };
            using (Process program = Process.Start(start))
            {
                program.StandardInput.WriteLine("correct horse");
                program.WaitForExit();
            }

            Assert.Equal(Text, File.ReadAllText(file));
        }
    }
}
