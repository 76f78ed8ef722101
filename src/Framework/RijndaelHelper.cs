/*
 * Turns an object into an encrypted byte stream and back. SerializeAndEncryptFile writes the
 * object as XML and encrypts it with a key derived from the key string. It writes a fresh IV, then
 * the cipher text. DeserializeAndDecryptFile reads the whole stream, splits off the first 16 bytes
 * as the IV, decrypts the rest and deserializes it as T. Both methods build their Rijndael through
 * CreateRijndael with the same salt and iteration count. Because of that, the same key string
 * always gives the same key.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Cymevio.Common.Framework
{
    /// <summary>
    /// Serializes an object to XML and encrypts it with a key derived from a key string; the
    /// random IV is written before the cipher text. The streams are left open.
    /// </summary>
    public class RijndaelHelper
    {
        static readonly byte[] salt = Encoding.UTF8.GetBytes("Cymevio.Database.Project");

        public static RijndaelHelper Create()
        {
            return new RijndaelHelper();
        }

        public void SerializeAndEncryptFile(object obj, Stream stream, string key)
        {
            MemoryStream plain = new MemoryStream();
            new XmlSerializer(obj.GetType()).Serialize(plain, obj);
            using (Rijndael rijndael = CreateRijndael(key))
            {
                // A new IV is made for every write, so the same object encrypted twice gives
                // different bytes. It is stored in front of the cipher text because decryption
                // needs it.
                rijndael.GenerateIV();
                byte[] cipher = rijndael.CreateEncryptor().TransformFinalBlock(plain.ToArray(), 0, (int)plain.Length);
                stream.Write(rijndael.IV, 0, rijndael.IV.Length);
                stream.Write(cipher, 0, cipher.Length);
            }
        }

        public T DeserializeAndDecryptFile<T>(Stream stream, string key)
        {
            MemoryStream all = new MemoryStream();
            stream.CopyTo(all);
            byte[] data = all.ToArray();
            using (Rijndael rijndael = CreateRijndael(key))
            {
                // 16 bytes is the IV length that matches Rijndael's default 128-bit block, which
                // is the block size the encryptor used.
                rijndael.IV = data.Take(16).ToArray();
                byte[] plain = rijndael.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16);
                return (T)new XmlSerializer(typeof(T)).Deserialize(new MemoryStream(plain));
            }
        }

        static Rijndael CreateRijndael(string key)
        {
            Rijndael rijndael = Rijndael.Create();
            // PBKDF2 with the fixed salt and 1000 iterations gives 32 bytes, which is a 256-bit
            // key. Encryption and decryption must use the same key string to get the same key.
            rijndael.Key = new Rfc2898DeriveBytes(key, salt, 1000).GetBytes(32);
            return rijndael;
        }
    }
}
