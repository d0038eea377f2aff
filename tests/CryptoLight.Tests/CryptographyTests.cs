/*
 * Round-trip tests for the AES and RSA file encryptors and the self-decrypting program, each run
 * on a small three-line text file. NewFile puts every file in its own fresh temporary folder, so
 * the names written beside it (FILE.aent, FILE.exe, FILE) never meet another test's. The tests
 * expect the .aent beside its source, and decryption to recover the name by dropping .aent.
 */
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

            // as /elib FILE /AES PASSWORD, then /dlib FILE.aent /AES PASSWORD, each over an older, longer file of the name it writes
            File.WriteAllBytes(file + ".aent", new byte[4096]);
            new AESCryptography().Encrypt(file, "correct horse", false);
            // Rewriting the original longer than before checks that decryption replaces the file.
            // Writing over only its start would leave the second copy of Text behind.
            File.WriteAllText(file, Text + Text);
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

            // A wrong password fails at the padding, for all but about one key in 256, and then writes nothing
            try { new AESCryptography().Decrypt(file + ".aent", "wrong horse", false, false); }
            catch (CryptographicException) { Assert.False(File.Exists(file)); }

            // Runs whether or not the decrypt threw. If a wrong key happens to pass the padding
            // check, the written file must still differ from Text.
            Assert.NotEqual(Text, File.Exists(file) ? File.ReadAllText(file) : null);
        }

        [Fact]
        public void RsaFileComesBackAndItsHeaderNamesTheKeyLength()
        {
            string file = NewFile("notes.txt");

            // as /elib FILE /RSA 1024, then /dlib FILE.aent /RSA
            new RSACryptography().Encrypt(file, 1024);
            File.Delete(file);

            // "1024" in UTF-16 takes eight bytes, two per digit.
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

            int Run(string password)
            {
                // Runs the compiled program under mono. Shell execution is off because standard
                // input can only be redirected without it.
                var start = new ProcessStartInfo("mono", "\"" + file + ".exe\"") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardError = true };
                using (Process program = Process.Start(start))
                {
                    program.StandardInput.WriteLine(password);
                    program.WaitForExit();
                    return program.ExitCode;
                }
            }

            // As above, a wrong password that fails writes nothing
            if (Run("wrong horse") != 0) { Assert.False(File.Exists(file)); }
            // The program writes beside itself, and the exe sits in the original's folder, so the
            // recovered file lands at the original path.
            Run("correct horse");
            Assert.Equal(Text, File.ReadAllText(file));
        }
    }
}
