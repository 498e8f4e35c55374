/*
 * Encrypts and decrypts the stored data of one IAM database, which its id names.
 */
using System;

namespace Torderel.Security.Iam.Contracts
{
    public interface ICryptoService
    {
        byte[] Encrypt(byte[] data);

        byte[] Decrypt(byte[] data);

        Guid GetDatabaseId();
    }
}
