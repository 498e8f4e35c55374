/*
 * The bytes of a password entry: the 16 bytes of the database id, then the entry as XML. Bytes of
 * another database are refused.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Torderel.Security.Dcpm
{
    public class PasswordEntryBinaryDataConverter : IPasswordEntryBinaryDataConverter
    {
        /// <summary>
        /// One serializer is built once and shared by every instance and call of this converter.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(PasswordEntry));

        public byte[] ToBinaryData(PasswordEntry passwordEntry, Guid databaseId)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // Guid.ToByteArray always gives 16 bytes, so the XML always starts at offset 16,
                // where ToPasswordEntry begins reading.
                stream.Write(databaseId.ToByteArray(), 0, 16);
                Serializer.Serialize(stream, passwordEntry);
                return stream.ToArray();
            }
        }

        public PasswordEntry ToPasswordEntry(byte[] binaryData, Guid databaseId)
        {
            // The id is checked before any XML is read; with fewer than 16 bytes the Guid
            // constructor throws instead of this exception.
            if (new Guid(binaryData.Take(16).ToArray()) != databaseId)
            {
                throw new InvalidDataException("The password entry belongs to another database.");
            }
            // Only the bytes after the id reach the serializer.
            using (MemoryStream stream = new MemoryStream(binaryData, 16, binaryData.Length - 16))
            {
                return (PasswordEntry)Serializer.Deserialize(stream);
            }
        }
    }
}
