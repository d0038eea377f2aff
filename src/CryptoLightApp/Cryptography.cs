/*
 * Turns a file into a ".aent" file beside it and back. AESCryptography derives its key from a
 * password and a random salt, and stores key length, original length, salt and IV ahead of the CBC
 * ciphertext. RSACryptography encrypts the data with a fresh AES key and IV, and stores that pair
 * encrypted under an RSA key pair kept per key length. Both start the file with the key length as
 * UTF-16 text, which App reads to tell the two formats apart, and both copy the source's creation
 * and write times onto their output.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace CryptoLight
{
    public class AESCryptography
    {
        /// <summary>
        /// One MiB, the unit for both the progress counts and PasswordEnter's bar Maximum (length /
        /// 1048576); for example, a 3 MiB file gives reports 1, 2 and 3 against a Maximum of 3.
        /// </summary>
        private static int chunkSize = 1048576;

        public void Encrypt(string Input, string passPhrase, bool repProg = true)
        {
            // The setting must have three digits, such as 128, 192 or 256, because Decrypt reads
            // back exactly 6 bytes (three UTF-16 characters) as the length; keyLength / 8 bytes,
            // 32 for 256, become the AES key.
            int keyLength = (int)Properties.Settings.Default["AESKeyLength"];

            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                byte[] randomBytes = new byte[16];
                rng.GetBytes(randomBytes);

                Rfc2898DeriveBytes rfc = new System.Security.Cryptography.Rfc2898DeriveBytes(passPhrase, randomBytes);
                byte[] key = rfc.GetBytes(keyLength / 8);

                int numberCounter = 0;

                using (FileStream file = File.Create(Input + ".aent"))
                {
                    using (FileStream inputStream = File.OpenRead(Input))
                    {
                        AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
                        aes.GenerateIV();

                        UnicodeEncoding enc = new UnicodeEncoding();
                        // The header is written in this order: key length text (6 bytes), original
                        // length as an 8-byte Int64, the 16-byte salt in clear so Decrypt can
                        // derive the same key, then the 16-byte IV. With a three-digit length the
                        // ciphertext starts at byte 46.
                        file.Write(enc.GetBytes(keyLength.ToString()), 0, enc.GetBytes(keyLength.ToString()).Length);

                        file.Write(BitConverter.GetBytes(inputStream.Length), 0, 8);
                        file.Write(randomBytes, 0, 16);
                        file.Write(aes.IV, 0, 16);

                        aes.Mode = CipherMode.CBC;

                        ICryptoTransform encryptor = aes.CreateEncryptor(key, aes.IV);
                        var cs = new CryptoStream(file, encryptor, CryptoStreamMode.Write);

                        BackgroundWorker worker;

                        // With repProg true, the static PasswordEnter.worker must already exist
                        // with WorkerReportsProgress set, as the password window arranges before
                        // RunWorkerAsync; otherwise a local worker is made and never reported
                        // through.
                        if (repProg) { worker = PasswordEnter.worker; } else { worker = new BackgroundWorker(); }

                        for (long pos = 0; pos < inputStream.Length; pos += chunkSize)
                        {
                            byte[] buffer = new byte[chunkSize];
                            int numBytesRead = 0;

                            while ((numBytesRead = inputStream.Read(buffer, 0, chunkSize)) > 0)
                            {
                                // One count per chunk read, so the counter is the number of MiB
                                // read so far, rounded up.
                                numberCounter++;

                                if (repProg) { worker.ReportProgress(numberCounter); }

                                if (numBytesRead != chunkSize)
                                {
                                    for (int i = numBytesRead; i < chunkSize; i++)
                                    {
                                        buffer[i] = 0;
                                    }
                                }

                                cs.Write(buffer, 0, numBytesRead);
                            }

                            numBytesRead = inputStream.Read(buffer, 0, chunkSize);

                            cs.Write(buffer, 0, numBytesRead);
                        }

                        // Writes the last block with its padding; without it the final partial
                        // block would be missing and decryption would fail.
                        cs.FlushFinalBlock();

                        // Dispose items
                        cs.Dispose();
                        encryptor.Dispose();
                        aes.Dispose();
                        rfc.Dispose();

                        File.SetCreationTime(Input + ".aent", File.GetCreationTime(Input));
                        File.SetLastWriteTime(Input + ".aent", File.GetLastWriteTime(Input));

                        // -111 is the completion signal PasswordEnter watches for, sent only after
                        // the final block is written and the times are copied; the plain input is
                        // left for the caller to delete.
                        if (repProg) { worker.ReportProgress(-111); }
                    }
                }
            }
        }

        public void Decrypt(string Input, string passPhrase, bool open, bool repProg = true)
        {
            FileStream file = File.OpenRead(Input);

            UnicodeEncoding enc = new UnicodeEncoding();

            byte[] keyLengthBytes = new byte[6];
            file.Read(keyLengthBytes, 0, 6);

            int keyLength = int.Parse(enc.GetString(keyLengthBytes));

            byte[] tempOriginalLength = new byte[8];
            file.Read(tempOriginalLength, 0, 8);

            byte[] randomBytes = new byte[16];
            file.Read(randomBytes, 0, 16);

            var rfc = new Rfc2898DeriveBytes(passPhrase, randomBytes);
            byte[] key = rfc.GetBytes(keyLength / 8);

            FileStream outputStream;
            string outputPath;

            // Removing the last 5 characters drops ".aent", so "report.pdf.aent" becomes
            // "report.pdf" beside the input. With open set, the copy goes into a fixed folder
            // under the temp path, which the caller must create first because File.Create makes no
            // folders.
            if (!open) { outputPath = Input.Remove(Input.Length - 5); outputStream = File.Create(outputPath); }
            else { outputPath = Path.GetTempPath() + "{NR6T7YHYGFDGY77FM74766JTF63IJ78899DV884}\\" + Path.GetFileNameWithoutExtension(Input); outputStream = File.Create(outputPath); }

            long origLength = BitConverter.ToInt64(tempOriginalLength, 0);

            byte[] iv = new byte[16];
            file.Read(iv, 0, 16);

            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
            aes.Mode = CipherMode.CBC;

            BackgroundWorker worker;

            if (repProg) { worker = PasswordEnter.worker; } else { worker = new BackgroundWorker(); }

            var cs = new CryptoStream(outputStream, aes.CreateDecryptor(key, iv), CryptoStreamMode.Write);
            int numberCounter = 0;

            byte[] buffer = new byte[chunkSize];
            int numBytesRead = 0;

            while ((numBytesRead = file.Read(buffer, 0, chunkSize)) > 0)
            {
                numberCounter++;

                if (repProg) { worker.ReportProgress(numberCounter); }

                cs.Write(buffer, 0, numBytesRead);
            }

            // A wrong password fails here, at the padding: delete what it wrote
            try { cs.FlushFinalBlock(); }
            catch (CryptographicException) { file.Dispose(); outputStream.Dispose(); File.Delete(outputPath); throw; }

            // Close stream
            file.Dispose();
            outputStream.Dispose();

            // Set file times
            File.SetCreationTime(outputPath, File.GetCreationTime(Input));
            File.SetLastWriteTime(outputPath, File.GetLastWriteTime(Input));

            // Sent only after FlushFinalBlock has succeeded and the times are set; a wrong
            // password throws above, so the worker ends with an error instead of this signal.
            if (repProg) { worker.ReportProgress(-111); }
        }
    }

    public class RSACryptography
    {
        /// <summary>
        /// keyLength must have four digits, such as 1024, 2048, 4096 or 8192, because Decrypt reads
        /// back exactly 8 bytes (four UTF-16 characters) as the length.
        /// </summary>
        public void Encrypt(string Input, int keyLength)
        {
            using (RSACryptoServiceProvider rsa = KeyPair(keyLength))
            using (AesCryptoServiceProvider aes = new AesCryptoServiceProvider())
            using (FileStream inputStream = File.OpenRead(Input))
            using (FileStream file = File.Create(Input + ".aent"))
            {
                UnicodeEncoding enc = new UnicodeEncoding();
                file.Write(enc.GetBytes(keyLength.ToString()), 0, enc.GetBytes(keyLength.ToString()).Length);

                // RSA encrypts only a short block: the AES key and IV that encrypt the data
                byte[] keyAndIV = new byte[aes.Key.Length + 16];
                aes.Key.CopyTo(keyAndIV, 0);
                aes.IV.CopyTo(keyAndIV, aes.Key.Length);
                // keyAndIV holds the default 32-byte AES key plus the 16-byte IV, 48 bytes in all.
                // OAEP (the true argument) turns it into one modulus-sized block of keyLength / 8
                // bytes, 256 for 2048, written right after the length text.
                file.Write(rsa.Encrypt(keyAndIV, true), 0, keyLength / 8);

                aes.Mode = CipherMode.CBC;

                using (var cs = new CryptoStream(file, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    inputStream.CopyTo(cs);
                }
            }

            File.SetCreationTime(Input + ".aent", File.GetCreationTime(Input));
            File.SetLastWriteTime(Input + ".aent", File.GetLastWriteTime(Input));
        }

        public void Decrypt(string Input, bool open)
        {
            string outputPath;

            if (!open) { outputPath = Input.Remove(Input.Length - 5); }
            else { outputPath = Path.GetTempPath() + "{NR6T7YHYGFDGY77FM74766JTF63IJ78899DV884}\\" + Path.GetFileNameWithoutExtension(Input); }

            using (FileStream file = File.OpenRead(Input))
            using (AesCryptoServiceProvider aes = new AesCryptoServiceProvider())
            {
                UnicodeEncoding enc = new UnicodeEncoding();

                byte[] keyLengthBytes = new byte[8];
                file.Read(keyLengthBytes, 0, 8);

                int keyLength = int.Parse(enc.GetString(keyLengthBytes));

                // The encrypted block is keyLength / 8 bytes; for "2048" that is 256, so the
                // ciphertext starts at byte 8 + 256 = 264.
                byte[] encryptedKey = new byte[keyLength / 8];
                file.Read(encryptedKey, 0, encryptedKey.Length);

                byte[] keyAndIV;

                // If the container for this length holds a different pair from the one that
                // encrypted the file, the call throws here, before any output file has been
                // created.
                using (RSACryptoServiceProvider rsa = KeyPair(keyLength)) { keyAndIV = rsa.Decrypt(encryptedKey, true); }

                aes.Mode = CipherMode.CBC;
                aes.Key = keyAndIV.Take(keyAndIV.Length - 16).ToArray();
                aes.IV = keyAndIV.Skip(keyAndIV.Length - 16).ToArray();

                // The output file is created only at this point, and disposing the CryptoStream
                // writes the final block, checks the padding and closes the file.
                using (var cs = new CryptoStream(File.Create(outputPath), aes.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    file.CopyTo(cs);
                }
            }

            // Set file times
            File.SetCreationTime(outputPath, File.GetCreationTime(Input));
            File.SetLastWriteTime(outputPath, File.GetLastWriteTime(Input));
        }

        // Each key length has its own key pair, kept on this machine in a key container made on first use
        private static RSACryptoServiceProvider KeyPair(int keyLength)
        {
            return new RSACryptoServiceProvider(keyLength, new CspParameters { KeyContainerName = "CryptoLight" + keyLength });
        }
    }
}
