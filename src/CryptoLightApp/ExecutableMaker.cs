/*
 * Builds a console program that decrypts one AES-encrypted .aent file. CompileCSharpCode embeds
 * that file as the program's only resource and compiles the source held in the constant. When the
 * program runs, it asks for the password and reads the header from the resource. It then derives
 * the key from the password and the stored salt, and writes the plain file next to itself, named
 * as the resource minus its last five characters.
 */
using System;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

namespace CryptoLight
{
    public static class ExecutableMaker
    {
        // The self-decrypting program: it carries the .aent as its one resource, in the format that AESCryptography.Encrypt writes
        private const string source = @"
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

class Program
{
    static void Main()
    {
        Assembly assembly = Assembly.GetExecutingAssembly();
        string name = assembly.GetManifestResourceNames()[0];

        Console.Write(""Enter The Password: "");
        string passPhrase = Console.ReadLine();

        using (BinaryReader file = new BinaryReader(assembly.GetManifestResourceStream(name)))
        {
            int keyLength = int.Parse(new UnicodeEncoding().GetString(file.ReadBytes(6)));
            file.ReadInt64();
            byte[] key = new Rfc2898DeriveBytes(passPhrase, file.ReadBytes(16)).GetBytes(keyLength / 8);
            byte[] iv = file.ReadBytes(16);

            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
            aes.Mode = CipherMode.CBC;

            string outputPath = Path.Combine(Path.GetDirectoryName(assembly.Location), name.Remove(name.Length - 5));

            // Decrypt whole before writing: a wrong password fails at the end, and then writes nothing
            using (CryptoStream cs = new CryptoStream(file.BaseStream, aes.CreateDecryptor(key, iv), CryptoStreamMode.Read))
            using (MemoryStream outputStream = new MemoryStream())
            {
                cs.CopyTo(outputStream);
                File.WriteAllBytes(outputPath, outputStream.ToArray());
            }
        }
    }
}
";

        /// <summary>
        /// The file must be in the layout the embedded program reads. For a 256-bit key that is
        /// "256" in UTF-16 (six bytes), an eight-byte number it skips, a 16-byte salt and a 16-byte
        /// IV, followed by the CBC ciphertext.
        /// </summary>
        public static void CompileCSharpCode(string file)
        {
            // Drops the last five characters, so notes.txt.aent becomes notes.txt.exe in the same
            // folder. A path shorter than five characters throws before anything is compiled.
            CompilerParameters parameters = new CompilerParameters(new[] { "System.dll", "System.Core.dll" }, file.Remove(file.Length - 5) + ".exe");
            parameters.GenerateExecutable = true;
            parameters.EmbeddedResources.Add(file);

            using (CSharpCodeProvider provider = new CSharpCodeProvider())
            {
                CompilerResults results = provider.CompileAssemblyFromSource(parameters, source);

                // Only errors abort; warnings are ignored, and the exception carries just the
                // first error.
                if (results.Errors.HasErrors) { throw new InvalidOperationException(results.Errors[0].ToString()); }
            }
        }
    }
}
