/*
 * Encrypts and decrypts strings with any symmetric algorithm type T. Both the key and the IV are
 * derived from a password and salt with Rfc2898DeriveBytes. Text is handled as UTF-16 and
 * ciphertext travels as Base64, so Decrypt reverses Encrypt only when given the same T, password
 * and salt.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

public class CipherUtility
{
    public static string Encrypt<T>(string value, string password, string salt) 
        where T : SymmetricAlgorithm, new()
    {
        DeriveBytes rgb = new Rfc2898DeriveBytes(password, Encoding.Unicode.GetBytes(salt));

        SymmetricAlgorithm algorithm = new T();

        // Key and IV come in order from one derived byte stream: the key takes the first KeySize/8
        // bytes and the IV the next BlockSize/8. For example, a 256-bit key and a 128-bit block
        // give bytes 0–31 and 32–47.
        byte[] rgbKey = rgb.GetBytes(algorithm.KeySize >> 3);
        byte[] rgbIV = rgb.GetBytes(algorithm.BlockSize >> 3);

        ICryptoTransform transform = algorithm.CreateEncryptor(rgbKey, rgbIV);

        using (MemoryStream buffer = new MemoryStream())
        {
            // Disposing the writer and then the CryptoStream flushes the final padded block into
            // buffer, so ToArray must run after both blocks close.
            using (CryptoStream stream = new CryptoStream(buffer, transform, CryptoStreamMode.Write))
            {
                using (StreamWriter writer = new StreamWriter(stream, Encoding.Unicode))
                {
                    writer.Write(value);
                }
            }

            return System.Convert.ToBase64String(buffer.ToArray());
        }
    }

    public static string Decrypt<T>(string text, string password, string salt) where T : SymmetricAlgorithm, new()
    {
        DeriveBytes rgb = new Rfc2898DeriveBytes(password, Encoding.Unicode.GetBytes(salt));

        SymmetricAlgorithm algorithm = new T();

        byte[] rgbKey = rgb.GetBytes(algorithm.KeySize >> 3);
        byte[] rgbIV = rgb.GetBytes(algorithm.BlockSize >> 3);

        ICryptoTransform transform = algorithm.CreateDecryptor(rgbKey, rgbIV);

        using (MemoryStream buffer = new MemoryStream(System.Convert.FromBase64String(text)))
        {
            using (CryptoStream stream = new CryptoStream(buffer, transform, CryptoStreamMode.Read))
            {
                using (StreamReader reader = new StreamReader(stream, Encoding.Unicode))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
