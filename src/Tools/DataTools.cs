/*
 * Compresses and encrypts byte arrays with GZip and Rijndael, and reverses both steps, returning
 * success as a bool and the result through an out parameter. The key is the MD5 hash of the key
 * text's UTF-16 bytes, giving 16 bytes. The IV is the MD5 hash of a fixed string, so it does not
 * change between calls. CompressAndEncrypt gzips then encrypts, and DecompressionAndDecryption
 * decrypts then gunzips. Encrypt and Decompression are the encrypt-only and decrypt-only pair,
 * while CompressionData and DecompressionData use plain GZip. Exceptions inside the try blocks are
 * caught and reported as false.
 */
using System;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Linq;

namespace PELDERIX.POST.Utility.Tools
{
    public class DataTools
    {
        /// <summary>
        /// 壓縮及加密
        /// </summary>
        /// <param name="source">原始Byte檔</param>
        /// <param name="KeyData">加密Key</param>
        /// <param name="CompressData">輸出加密路資料</param>
        /// <returns>是否執行成功</returns>
        public static bool CompressAndEncrypt(byte[] Source, string KeyData, out byte[] CompressData)
        {
            // Output stays null unless the whole pipeline completes.
            CompressData = null;

            Boolean flag = false;
            // Create Rijndael crypto class
            RijndaelManaged rjndl = new RijndaelManaged();

            // Use MD5 on the KeyData to obtain an appropriate 128-bit hash for
            // the Encryption key and IV
            MD5CryptoServiceProvider hasher = new MD5CryptoServiceProvider();
            // Key derivation sits outside the try, so a null KeyData throws instead of returning
            // false; the 16-byte MD5 of the UTF-16 key text is what the string decryption
            // overloads recompute.
            byte[] Key = hasher.ComputeHash(System.Text.Encoding.Unicode.GetBytes(KeyData));
            // The IV comes from a fixed string, so it is the same for every call and every key.
            byte[] IV = hasher.ComputeHash(System.Text.Encoding.Unicode.GetBytes("PSTAM"));

            // Create CryptoTransform object using IV and Key
            ICryptoTransform transform = rjndl.CreateEncryptor(Key, IV);
            try
            {
                // Create a stream
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
                    {
                        // leaveOpen keeps the CryptoStream usable after the GZip stream closes;
                        // closing GZip first writes its footer into the cipher, and
                        // FlushFinalBlock then pads and writes the last block.
                        using (GZipStream zs = new GZipStream(cs, CompressionMode.Compress, true))
                        {
                            zs.Write(Source, 0, Source.Length);
                            zs.Close();
                        }
                        cs.FlushFinalBlock();
                        cs.Close();
                    }

                    // MemoryStream.ToArray still works after the CryptoStream has closed ms.
                    CompressData = ms.ToArray();
                    ms.Close();
                    flag = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure in compression or encryption is reported as false.
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// 壓縮任何資料格式
        /// </summary>
        /// <param name="Source">來源資料</param>
        /// <param name="CompressData">輸出壓縮資料</param>
        /// <returns>是否執行成功</returns>
        public static bool CompressionData(byte[] Source, out byte[] CompressData)
        {
            Boolean flag = false;
            CompressData = null;
            byte[] byData = Source.ToArray();
            int iSize = Source.Length;

            // Create a stream
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // Closing the GZip stream writes its footer before ToArray reads the buffer;
                    // leaveOpen keeps ms open for that read.
                    using (GZipStream zs = new GZipStream(ms, CompressionMode.Compress, true))
                    {
                        zs.Write(Source, 0, Source.Length);
                        zs.Close();
                    }
                    CompressData = ms.ToArray();
                    ms.Close();
                    flag = true;
                }
            }
            catch (Exception ex)
            {
                flag = false;
            }

            return flag;
        }

        /// <summary>
        /// 解密及解壓縮
        /// </summary>
        /// <param name="CompressData">輸入來源資料</param>
        /// <param name="KeyData">加密Key</param>
        /// <param name="SourceData">輸出原始資料</param>
        /// <returns>是否執行成功</returns>
        public static bool DecompressionAndDecryption(byte[] CompressData, string KeyData, out byte[] SourceData)
        {
            SourceData = null;
            // The key text is turned into UTF-16 bytes, matching how the encrypting methods hash
            // it, and then handed to the byte overload.
            return DataTools.DecompressionAndDecryption(CompressData, System.Text.Encoding.Unicode.GetBytes(KeyData), out SourceData);
        }

        /// <summary>
        /// 解密及解壓縮
        /// </summary>
        /// <param name="CompressData">輸入來源資料</param>
        /// <param name="KeyData">加密Key</param>
        /// <param name="SourceData">輸出原始資料</param>
        /// <returns>是否執行成功</returns>
        public static bool DecompressionAndDecryption(byte[] CompressData, byte[] KeyData, out byte[] SourceData)
        {
            bool flag = false;
            SourceData = null;

            try
            {
                // Key derivation is inside the try here, so a null key or null data gives false
                // rather than an exception.
                RijndaelManaged rjndl = new RijndaelManaged();

                // Use MD5 on the KeyData to obtain an appropriate 128-bit hash for
                // the Encryption key and IV
                MD5CryptoServiceProvider hasher = new MD5CryptoServiceProvider();
                // Raw key bytes are hashed as given, so callers holding a text key must pass its
                // UTF-16 bytes to match the encrypting side.
                byte[] Key = hasher.ComputeHash(KeyData);
                byte[] IV = hasher.ComputeHash(System.Text.Encoding.Unicode.GetBytes("PSTAM"));

                // Create CryptoTransform object using IV and Key
                ICryptoTransform transform = rjndl.CreateDecryptor(Key, IV);

                byte[] bin;
                using (MemoryStream origindata = new MemoryStream())
                {
                    // The ciphertext is written through a decryptor; FlushFinalBlock checks and
                    // strips the padding, and a wrong key or damaged data usually fails that
                    // check, ending in false.
                    using (CryptoStream cs = new CryptoStream(origindata, transform, CryptoStreamMode.Write))
                    {
                        cs.Write(CompressData, 0, CompressData.Length);
                        cs.FlushFinalBlock();
                        cs.Close();
                    }
                    // The decrypted buffer is complete before decompression starts.
                    bin = origindata.ToArray();
                }
                using (MemoryStream destin = new MemoryStream())
                {
                    // The decrypted bytes are then gunzipped in 4096-byte reads until Read returns
                    // 0.
                    using (GZipStream zs = new GZipStream(new MemoryStream(bin), CompressionMode.Decompress, true))
                    {
                        byte[] buffer = new byte[4096];
                        int length;
                        while ((length = zs.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            destin.Write(buffer, 0, length);
                        }
                    }
                    SourceData = destin.ToArray();
                    destin.Close();
                    flag = true;
                }
            }
            catch (Exception ex)
            {
                flag = false;
            }

            return flag;
        }
        /// <summary>
        /// 解壓縮任何資料格式
        /// </summary>
        /// <param name="CompressData">來源壓縮資料</param>
        /// <param name="SourceData">輸出原始資料</param>
        /// <returns>是否執行成功</returns>
        public static bool DecompressionData(byte[] CompressData, out byte[] SourceData)
        {
            Boolean flag = false;
            SourceData = null;

            try
            {
                using (MemoryStream destin = new MemoryStream())
                {
                    // Input that is not GZip data throws while reading, and the method returns
                    // false.
                    using (GZipStream zs = new GZipStream(new MemoryStream(CompressData), CompressionMode.Decompress))
                    {
                        byte[] buffer = new byte[4096];
                        int length;
                        while ((length = zs.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            destin.Write(buffer, 0, length);
                        }
                    }
                    SourceData = destin.ToArray();
                    flag = true;
                }
            }
            catch (Exception ex)
            {
                flag = false;
            }

            return flag;
        }

        /// <summary>
        /// 解壓縮
        /// <para>注意！因解壓縮為Binary故請勿使用Serialize轉換，會因為解壓縮後與原程式碓值不同，無法正確解譯資料！</para>
        /// </summary>
        /// <param name="CompressData">加密資料</param>
        /// <param name="KeyData">加密Key</param>
        /// <param name="SourceData">解壓縮後資料</param>
        /// <returns>是否執行成功</returns>
        public static bool Decompression(byte[] CompressData, string KeyData, out byte[] SourceData)
        {
            // Only decrypts, with no GZip step, so it reverses Encrypt; output of
            // CompressAndEncrypt comes back still compressed.
            Boolean flag = false;
            SourceData = null;

            try
            {
                // Create Rijndael crypto class
                RijndaelManaged rjndl = new RijndaelManaged();

                // Use MD5 on the KeyData to obtain an appropriate 128-bit hash for
                // the Encryption key and IV
                MD5CryptoServiceProvider hasher = new MD5CryptoServiceProvider();
                byte[] Key = hasher.ComputeHash(System.Text.Encoding.Unicode.GetBytes(KeyData));
                byte[] IV = hasher.ComputeHash(System.Text.Encoding.Unicode.GetBytes("PSTAM"));

                // Create CryptoTransform object using IV and Key
                ICryptoTransform transform = rjndl.CreateDecryptor(Key, IV);
                // Create a stream
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
                    {
                        cs.Write(CompressData, 0, CompressData.Length);
                        cs.FlushFinalBlock();
                        cs.Close();
                    }

                    SourceData = ms.ToArray();
                    ms.Close();
                    flag = true;
                }
            }
            catch (Exception ex)
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="Source">加密前資料</param>
        /// <param name="KeyData">加密Key</param>
        /// <param name="CompressData">加密後資料</param>
        /// <returns>是否執行成功</returns>
        public static bool Encrypt(byte[] Source, string KeyData, out byte[] CompressData)
        {
            CompressData = null;

            Boolean flag = false;
            // Create Rijndael crypto class
            RijndaelManaged rjndl = new RijndaelManaged();

            // Use MD5 on the KeyData to obtain an appropriate 128-bit hash for
            // the Encryption key and IV
            MD5CryptoServiceProvider hasher = new MD5CryptoServiceProvider();
            // Key and IV are derived exactly as in CompressAndEncrypt, so Decompression with the
            // same key text reverses this method.
            byte[] Key = hasher.ComputeHash(System.Text.Encoding.Unicode.GetBytes(KeyData));
            byte[] IV = hasher.ComputeHash(System.Text.Encoding.Unicode.GetBytes("PSTAM"));

            // Create CryptoTransform object using IV and Key
            ICryptoTransform transform = rjndl.CreateEncryptor(Key, IV);
            try
            {
                // Create a stream
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
                    {
                        // The cipher pads to whole 16-byte blocks, so 20 input bytes give 32
                        // output bytes, and 16 give 32 as well.
                        cs.Write(Source, 0, Source.Length);
                        cs.FlushFinalBlock();
                        cs.Close();
                    }

                    CompressData = ms.ToArray();
                    ms.Close();
                    flag = true;
                }
            }
            catch (Exception ex)
            {
                flag = false;
            }
            return flag;
        }
    }
}
