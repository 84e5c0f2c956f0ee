/*
 * Hashes a file's contents with MD5 and returns the digest as hex text.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class FileUtils
{
    /// <summary>
    /// MD5 of a file's bytes, as lower-case hex.
    /// </summary>
    public static string GetFileMD5(string path)
    {
        using (FileStream stream = File.OpenRead(path))
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(stream);
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                // Each byte gives two lower-case digits, so the 16-byte digest yields 32
                // characters.
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
