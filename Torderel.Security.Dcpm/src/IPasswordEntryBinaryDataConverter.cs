/*
 * Turns a password entry into bytes tagged with the database id, and back.
 */
using System;

namespace Torderel.Security.Dcpm
{
    public interface IPasswordEntryBinaryDataConverter
    {
        byte[] ToBinaryData(PasswordEntry passwordEntry, Guid databaseId);

        PasswordEntry ToPasswordEntry(byte[] binaryData, Guid databaseId);
    }
}
