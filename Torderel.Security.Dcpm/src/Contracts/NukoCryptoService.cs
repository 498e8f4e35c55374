/*
 * Encrypts and decrypts with AES (a random IV leads the encrypted data); the key (CryptoKey, Base64)
 * and the database id (DatabaseId) come from the host's settings.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using Torderel.Framework.ConfigurationModel;

namespace Torderel.Security.Iam.Contracts
{
    public class NukoCryptoService : ICryptoService
    {
        public byte[] Encrypt(byte[] data)
        {
            using (Aes aes = CreateAes())
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                return aes.IV.Concat(encryptor.TransformFinalBlock(data, 0, data.Length)).ToArray();
            }
        }

        public byte[] Decrypt(byte[] data)
        {
            using (Aes aes = CreateAes())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, data.Take(16).ToArray()))
            {
                return decryptor.TransformFinalBlock(data, 16, data.Length - 16);
            }
        }

        public Guid GetDatabaseId()
        {
            return new Guid(XmlConfigurationManager.Current.GetSetting("DatabaseId"));
        }

        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            aes.Key = Convert.FromBase64String(XmlConfigurationManager.Current.GetSetting("CryptoKey"));
            return aes;
        }
    }
}
