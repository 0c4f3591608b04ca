/*
 * Serializes objects to JSON, encodes them through an EncryptionService and writes them to disk,
 * then reads them back the same way. The public Save and Load route to SaveDataEx and LoadDataEx,
 * whose file layout is the encoded payload followed by a HMAC_LENGTH-byte HMAC computed over that
 * payload. Loading recomputes the HMAC and decodes and deserializes only when the two match. Every
 * load path catches all exceptions and returns default(T) instead of throwing, including for a
 * missing file. LoadDataLegacy reads the same layout with a caller-supplied cipher and hash, while
 * LoadData and SaveData use a layout with no HMAC trailer.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace Gravity.DravoRo
{
    public static class SaveHelper
    {
        /// <summary>
        /// Size of the trailing HMAC block; the payload length is the file length minus this, so a
        /// file shorter than this gives a negative array size, which lands in the catch.
        /// </summary>
        private const int HMAC_LENGTH = 20;

        public static T Load<T>(string path, EncryptionService encryptionService)
        {
            return LoadDataEx<T>(path, encryptionService);
        }

        public static void Save(object obj, string path, EncryptionService encryptionService, JsonConverter enumConverter)
        {
            SaveDataEx(obj, path, encryptionService, enumConverter);
        }


        /// <summary>
        /// Keep for save data migration
        /// </summary>
        public static T LoadDataLegacy<T>(string path, SymmetricAlgorithm codec, KeyedHashAlgorithm hmac)
        {
            try
            {
                using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // Everything before the last HMAC_LENGTH bytes is the encrypted payload; a
                    // 532-byte file gives 512 payload bytes and a 20-byte trailer.
                    int dataLength = (int)(fileStream.Length - HMAC_LENGTH);
                    var dataBuffer = new byte[dataLength];
                    fileStream.Read(dataBuffer, 0, dataBuffer.Length);

                    var fileHmacBuffer = new byte[HMAC_LENGTH];
                    fileStream.Read(fileHmacBuffer, 0, HMAC_LENGTH);

                    // The HMAC is recomputed over the encrypted payload only, the same bytes the
                    // trailer was computed over.
                    var hmacBuffer = hmac.ComputeHash(dataBuffer);

                    string fileHmacString = Convert.ToBase64String(fileHmacBuffer);
                    string hmacString = Convert.ToBase64String(hmacBuffer);

                    // The hashes are compared as Base64 strings; any difference means the payload
                    // or trailer no longer match, so nothing is decrypted and default(T) is
                    // returned.
                    if (fileHmacString != hmacString)
                    {
                        UnityEngine.Debug.LogErrorFormat("File {0} verification failed", path);
                        return default(T);
                    }

                    string str = EncryptionService.DecryptString(dataBuffer, codec);
                    var obj = JsonExtension.FromJson<T>(str);
                    return obj;
                }
            }
            catch (Exception)
            {
                // Any I/O, decryption or JSON error ends here silently; unlike the other load
                // paths, nothing is logged.
                return default(T);
            }
        }

        private static T LoadData<T>(string path, EncryptionService encryptionService)
        {
            try
            {
                using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // The whole file is treated as payload, matching files written by SaveData
                    // with no HMAC trailer.
                    int dataLength = (int)fileStream.Length;
                    var dataBuffer = new byte[dataLength];
                    fileStream.Read(dataBuffer, 0, dataBuffer.Length);

                    string str = encryptionService.DecodeString(dataBuffer); 

                    var obj = JsonExtension.FromJson<T>(str);
                    return obj;
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                UnityEngine.Debug.LogErrorFormat("File {0} corrupted", path);
                return default(T);
            }
        }

        private static T LoadDataEx<T>(string path, EncryptionService encryptionService)
        {
            try
            {
                using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    int dataLength = (int)(fileStream.Length - HMAC_LENGTH);
                    var dataBuffer = new byte[dataLength];
                    fileStream.Read(dataBuffer, 0, dataBuffer.Length);

                    var fileHmacBuffer = new byte[HMAC_LENGTH];
                    fileStream.Read(fileHmacBuffer, 0, HMAC_LENGTH);

                    // Verification passes only if encryptionService.GetHmac yields the same bytes
                    // for this payload as it did when SaveDataEx wrote the file.
                    var hmacBuffer = encryptionService.GetHmac(dataBuffer);

                    string fileHmacString = Convert.ToBase64String(fileHmacBuffer);
                    string hmacString = Convert.ToBase64String(hmacBuffer);

                    if (fileHmacString != hmacString)
                    {
                        UnityEngine.Debug.LogErrorFormat("File {0} verification failed", path);
                        return default(T);
                    }

                    string str = encryptionService.DecodeString(dataBuffer);

                    var obj = JsonExtension.FromJson<T>(str);
                    return obj;
                }
            }
            catch (Exception e)
            {
                // Both the exception and the path are logged, so a failed load can be traced to a
                // specific file while the caller still just receives default(T).
                UnityEngine.Debug.LogException(e);
                UnityEngine.Debug.LogErrorFormat("File {0} corrupted", path);
                return default(T);
            }
        }


        private static void SaveData(object obj, string path, EncryptionService encryptionService, JsonConverter enumConverter)
        {
            // Writes indented JSON with no HMAC, the format LoadData reads.
            string str = JsonExtension.ToJson(obj, Formatting.Indented, enumConverter);

            byte[] dataBuffer = encryptionService.EncodeString(str);

            using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                fileStream.Write(dataBuffer, 0, dataBuffer.Length);
            }
        }

        private static void SaveDataEx(object obj, string path, EncryptionService encryptionService, JsonConverter enumConverter)
        {
            // Compact JSON; enumConverter is passed through so enums are written the way the
            // caller's converter chooses.
            string str = JsonExtension.ToJson(obj, Formatting.None, enumConverter);

            byte[] dataBuffer = encryptionService.EncodeString(str);

            // The HMAC covers the encoded bytes rather than the JSON text, so LoadDataEx can
            // verify the file before decoding anything.
            var hmacBuffer = encryptionService.GetHmac(dataBuffer);

            // FileMode.Create truncates any existing file; payload then HMAC is the order
            // LoadDataEx relies on, and it splits off exactly HMAC_LENGTH bytes, so hmacBuffer
            // must be that long.
            using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                fileStream.Write(dataBuffer, 0, dataBuffer.Length);
                fileStream.Write(hmacBuffer, 0, hmacBuffer.Length);
            }
        }
    }
}
