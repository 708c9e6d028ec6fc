/*
 * Encrypts and decrypts strings and byte arrays with either AES-256 in CBC mode (OpenSSL style,
 * PKCS7 padding) or Rijndael with 256-bit blocks and zero padding, using a key, IV and cipher type
 * held in static fields shared by every instance. The Encrypt, Decrypt and DecryptIf entry points
 * first call init(), which derives the IV once and trims the key to 32 characters, then dispatch
 * on m_CryptType. String results travel as Base64. When m_use is false the string methods return
 * their input unchanged. Crypto failures are logged through Unity's Debug and returned as null.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Every member that touches state reads the static fields, so a key or IV set through one instance
/// is seen by all of them.
/// </summary>
public class IVAES
{
    //Encryption type
    private enum SSL_TYPE
    {
        /// <summary>
        /// OPENSSL sends work to the Aes paths (16-byte block and IV); MCRYPT sends it to the
        /// RijndaelManaged paths (32-byte block and IV).
        /// </summary>
        OPENSSL,
        MCRYPT
    }

    //Encryption use or not
    private static bool m_use = true;

    //Encryption key name
    private static string m_prm_ky = "YOUR_ENCRYPTION_KEY_PLACEHOLDER_0000000000";

    //Initial vector key name
    private static string m_prm_iv = "";

    //Type of encryption to be used. Compatible OPENSSL and MCRYPT.
    private static SSL_TYPE m_CryptType = SSL_TYPE.OPENSSL;

    //Give encryption key.
    public static string getKY()
    {
        return m_prm_ky;
    }

    /// <summary>
    /// Replaces the key for all instances; init() trims it to 32 characters on the next Encrypt,
    /// Decrypt or DecryptIf call.
    /// </summary>
    public static void setKY(string val)
    {
        m_prm_ky = val;
    }

    //Give initial vector key.
    public static string getIV()
    {
        // Stays empty until setSalt runs, either directly or through init() on the first Encrypt,
        // Decrypt or DecryptIf call.
        return m_prm_iv;
    }

    //Get encryption availability info.
    public static bool isUse()
    {
        return m_use;
    }

    /// <summary>
    /// Keeps the first 32 characters, so the salt must be at least that long or Substring throws.
    /// The AES paths use the first 16 UTF-8 bytes of it, and the Rijndael paths use all 32 bytes as
    /// the 256-bit IV.
    /// </summary>
    public static void setSalt(string salt)
    {
        Debug.Log("salt set");
        m_prm_iv = salt.Substring(0, 32);
    }

    //Give encryption type as string.
    public static string getSSLType()
    {
        // MCRYPT and any value outside the enum both report "MCRYPT", matching the default branch
        // in Encrypt and Decrypt.
        switch (m_CryptType)
        {
            case SSL_TYPE.OPENSSL:
                return "OPENSSL";
            case SSL_TYPE.MCRYPT:
            default:
                return "MCRYPT";
        }
    }

    /// <summary>
    /// Runs before each dispatch. The IV is derived only on the first call, because later calls
    /// find m_prm_iv non-empty. It is derived before the key is trimmed, so the fallback uses the
    /// full, untrimmed key.
    /// </summary>
    private void init()
    {
        //If no iv then initiate it.
        if (m_prm_iv.Length == 0)
        {
            var sId = IVSecureUtil.getDeviceID();
            if (sId != null && sId.Length > 0)
                setSalt(IVSecureUtil.reverse(sId));
            else
            {
                sId = m_prm_ky;
                setSalt(IVSecureUtil.reverse(sId));
            }
        }


        // A short key is logged and left as it is. The AES copy below then needs 32 key bytes, and
        // Rijndael needs exactly 32.
        if (m_prm_ky.Length < 32)
        {
            Debug.LogError("m_prm_ky(Private Key)'s length should be more than 32 bytes");
            return;
        }

        // Trimming counts characters, so the key is 32 bytes only when those characters are
        // single-byte in UTF-8.
        if (m_prm_ky.Length > 32)
            m_prm_ky = m_prm_ky.Substring(0, 32);
    }

    //OpenSSL Encrypts the contents of the received Byte.
    public byte[] openssl_Encrypt_Byte(string prm_key, string prm_iv, byte[] prm_byte_to_encrypt)
    {
        // Uses the first 32 UTF-8 key bytes and the first 16 IV bytes. The output is the input
        // padded up to the next multiple of 16. Input that is already a multiple gains a full
        // extra block, so 262144 bytes in gives 262160 out.
        try
        {
            var encrypted = new byte[0];
            var IVBytes = new byte[0];

            var bkey = Encoding.UTF8.GetBytes(prm_key);
            IVBytes = Encoding.UTF8.GetBytes(prm_iv);

            var AEAD = Aes.Create();
            AEAD.Mode = CipherMode.CBC;
            var tmpkey = new byte[32];
            // Throws ArgumentException, which is not among the caught types, when the key has
            // fewer than 32 bytes or the IV has fewer than 16.
            Array.Copy(bkey, 0, tmpkey, 0, 32);
            var tmpiv = new byte[16];
            Array.Copy(IVBytes, 0, tmpiv, 0, 16);
            AEAD.Key = tmpkey;
            AEAD.IV = tmpiv;

            var msEncrypt = new MemoryStream();

            var encryptor = AEAD.CreateEncryptor();

            var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);

            var bWork = prm_byte_to_encrypt;
            csEncrypt.Write(bWork, 0, bWork.Length);
            // FlushFinalBlock writes the padded last block, so ToArray must come after it or that
            // block is missing from the result.
            csEncrypt.FlushFinalBlock();
            encrypted = msEncrypt.ToArray();

            msEncrypt.Close();
            csEncrypt.Close();

            return encrypted;
        }
        catch (CryptographicException e)
        {
            Debug.LogError(string.Format("A Cryptographic error occurred: {0}", e.Message));
            return null;
        }
        catch (UnauthorizedAccessException e)
        {
            Debug.LogError(string.Format("A file error occurred: {0}", e.Message));
            return null;
        }
    }

    //OpenSSL Decrypts the contents of the received Byte.
    public byte[] openssl_Decrypt_Byte(string prm_key, string prm_iv, byte[] prm_byte_to_decrypt)
    {
        // The input must be a whole number of 16-byte blocks with valid PKCS7 padding; otherwise a
        // CryptographicException is logged and null is returned.
        try
        {
            var decrypted = new byte[0];
            var IVBytes = new byte[0];

            var bkey = Encoding.UTF8.GetBytes(prm_key);
            IVBytes = Encoding.UTF8.GetBytes(prm_iv);

            var AEAD = Aes.Create();
            AEAD.Mode = CipherMode.CBC;
            var tmpkey = new byte[32];
            Array.Copy(bkey, 0, tmpkey, 0, 32);
            var tmpiv = new byte[16];
            Array.Copy(IVBytes, 0, tmpiv, 0, 16);
            AEAD.Key = tmpkey;
            AEAD.IV = tmpiv;

            var msDecrypt = new MemoryStream();

            var decryptor = AEAD.CreateDecryptor();

            var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Write);
            byte[] result = null;
            // The finally block closes both streams even when FlushFinalBlock throws, and the
            // exception still reaches the outer catch.
            try
            {
                var bWork = prm_byte_to_decrypt;
                csDecrypt.Write(bWork, 0, bWork.Length);
                csDecrypt.FlushFinalBlock();
                decrypted = msDecrypt.ToArray();
                result = decrypted;
            }
            finally
            {
                msDecrypt.Close();
                csDecrypt.Close();
            }

            return result;
        }
        catch (CryptographicException e)
        {
            Debug.LogError(string.Format("A Cryptographic error occurred: {0}", e.Message));
            return null;
        }
        catch (UnauthorizedAccessException e)
        {
            Debug.LogError(string.Format("A file error occurred: {0}", e.Message));
            return null;
        }
    }

    //OpenSSL Encrypts the contents of the received string.
    public string openssl_Encrypt(string prm_key, string prm_iv, string prm_text_to_encrypt)
    {
        // With encryption switched off the text passes through, so callers get plaintext instead
        // of Base64.
        if (!m_use)
            return prm_text_to_encrypt;

        try
        {
            var encrypted = new byte[0];
            var IVBytes = new byte[0];


            var bkey = Encoding.UTF8.GetBytes(prm_key);
            IVBytes = Encoding.UTF8.GetBytes(prm_iv);

            var AEAD = Aes.Create();
            AEAD.Mode = CipherMode.CBC;
            var tmpkey = new byte[32];
            Array.Copy(bkey, 0, tmpkey, 0, 32);
            var tmpiv = new byte[16];
            Array.Copy(IVBytes, 0, tmpiv, 0, 16);
            AEAD.Key = tmpkey;
            AEAD.IV = tmpiv;

            var msEncrypt = new MemoryStream();

            var encryptor = AEAD.CreateEncryptor();

            var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);

            var bWork = Encoding.UTF8.GetBytes(prm_text_to_encrypt);
            csEncrypt.Write(bWork, 0, bWork.Length);
            csEncrypt.FlushFinalBlock();
            encrypted = msEncrypt.ToArray();

            msEncrypt.Close();
            csEncrypt.Close();

            // The ciphertext bytes are Base64-encoded so the result can be carried as text and
            // read back by openssl_Decrypt.
            return Convert.ToBase64String(encrypted, 0, encrypted.Length);
        }
        catch (CryptographicException e)
        {
            Debug.LogError(string.Format("A Cryptographic error occurred: {0}", e.Message));
            return null;
        }
        catch (UnauthorizedAccessException e)
        {
            Debug.LogError(string.Format("A file error occurred: {0}", e.Message));
            return null;
        }
    }


    //OpenSSL decrypts the contents of the received string.
    public string openssl_Decrypt(string prm_key, string prm_iv, string prm_text_to_decrypt)
    {
        if (!m_use)
            return prm_text_to_decrypt;

        try
        {
            // Puts back '+' characters that became spaces, as happens when Base64 passes through
            // URL query decoding.
            var buf = prm_text_to_decrypt.Replace(' ', '+');
            var decrypted = new byte[0];
            var IVBytes = new byte[0];

            var bkey = Encoding.UTF8.GetBytes(prm_key);
            IVBytes = Encoding.UTF8.GetBytes(prm_iv);

            var AEAD = Aes.Create();
            AEAD.Mode = CipherMode.CBC;
            var tmpkey = new byte[32];
            Array.Copy(bkey, 0, tmpkey, 0, 32);
            var tmpiv = new byte[16];
            Array.Copy(IVBytes, 0, tmpiv, 0, 16);
            AEAD.Key = tmpkey;
            AEAD.IV = tmpiv;

            var msDecrypt = new MemoryStream();

            var decryptor = AEAD.CreateDecryptor();

            var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Write);
            var result = string.Empty;
            try
            {
                // Malformed Base64 raises FormatException here, which neither catch clause
                // handles, so it reaches the caller.
                var bWork = Convert.FromBase64String(buf);
                csDecrypt.Write(bWork, 0, bWork.Length);
                csDecrypt.FlushFinalBlock();
                decrypted = msDecrypt.ToArray();
                result = Encoding.UTF8.GetString(decrypted, 0, decrypted.Length);
            }
            finally
            {
                msDecrypt.Close();
                csDecrypt.Close();
            }

            return result;
        }
        catch (CryptographicException e)
        {
            Debug.LogError(string.Format("A Cryptographic error occurred: {0}", e.Message));
            return null;
        }
        catch (UnauthorizedAccessException e)
        {
            Debug.LogError(string.Format("A file error occurred: {0}", e.Message));
            return null;
        }
    }

    //Encrypts the contents of the received string.
    public string Encrypt(string prm_text_to_encrypt)
    {
        // init() must run first so that m_prm_iv exists and the key is trimmed before either
        // cipher sees them.
        init();

        switch (m_CryptType)
        {
            case SSL_TYPE.OPENSSL:
                return openssl_Encrypt(m_prm_ky, m_prm_iv, prm_text_to_encrypt);
            case SSL_TYPE.MCRYPT:
            default:
                return EncryptRJ256(m_prm_ky, m_prm_iv, prm_text_to_encrypt);
        }
    }

    //Decrypts the contents of the received string.
    public string Decrypt(string prm_text_to_decrypt)
    {
        init();

        switch (m_CryptType)
        {
            case SSL_TYPE.OPENSSL:
                return openssl_Decrypt(m_prm_ky, m_prm_iv, prm_text_to_decrypt);
            case SSL_TYPE.MCRYPT:
            default:
                return DecryptRJ256(m_prm_ky, m_prm_iv, prm_text_to_decrypt);
        }
    }

    //Decrypts a string that ends with a $ (an optional leading $ is stripped too). Other strings are returned as they are, for compatibility with non-encrypted data.
    public string DecryptIf(string prm_text_to_encrypt)
    {
        // Traced: "$abc$" and "abc$" both decrypt "abc"; "$" and "$$" give ""; "$abc", "x" and ""
        // come back unchanged. A null argument throws at Length. init() runs even when nothing is
        // decrypted.
        init();

        var nLen = prm_text_to_encrypt.Length;

        if (prm_text_to_encrypt == "$" || prm_text_to_encrypt == "$$")
            return "";
        if (nLen > 1)
            if (prm_text_to_encrypt[nLen - 1] == '$')
            {
                var tmp = "";
                if (prm_text_to_encrypt[0] == '$')
                    tmp = prm_text_to_encrypt.Substring(1, nLen - 2);
                else
                    tmp = prm_text_to_encrypt.Substring(0, nLen - 1);

                return Decrypt(tmp);
            }

        return prm_text_to_encrypt;
    }

    //Embedded in application of rijndael.
    public string EncryptRJ256(string prm_key, string prm_iv, string prm_text_to_encrypt)
    {
        if (!m_use)
            return prm_text_to_encrypt;

        try
        {
            var plaintext = prm_text_to_encrypt;

            //Embedded in application of rijndael.
            var rijAlg = new RijndaelManaged();
            // Zero padding fills the last 32-byte block with 0 bytes and adds no length marker,
            // which is why DecryptRJ256 trims trailing '\0' characters.
            rijAlg.Padding = PaddingMode.Zeros;
            rijAlg.Mode = CipherMode.CBC;
            rijAlg.KeySize = 256;
            // A 256-bit block means CreateEncryptor needs a 32-byte IV and a 32-byte key. Other
            // lengths throw CryptographicException, which is logged and returned as null.
            rijAlg.BlockSize = 256;

            byte[] encrypted;
            var Key = new byte[0];
            var IV = new byte[0];

            Key = Encoding.UTF8.GetBytes(prm_key);
            IV = Encoding.UTF8.GetBytes(prm_iv);

            var encryptor = rijAlg.CreateEncryptor(Key, IV);

            var msEncrypt = new MemoryStream();
            var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);

            var bWork = Encoding.UTF8.GetBytes(plaintext);
            csEncrypt.Write(bWork, 0, bWork.Length);
            csEncrypt.FlushFinalBlock();
            encrypted = msEncrypt.ToArray();
            return Convert.ToBase64String(encrypted);
        }
        catch (CryptographicException e)
        {
            Debug.LogError(string.Format("A Cryptographic error occurred: {0}", e.Message));
            return null;
        }
        catch (UnauthorizedAccessException e)
        {
            Debug.LogError(string.Format("A file error occurred: {0}", e.Message));
            return null;
        }
    }

    //Embedded in application of rijndael.
    public string DecryptRJ256(string prm_key, string prm_iv, string prm_text_to_decrypt)
    {
        if (!m_use)
            return prm_text_to_decrypt;

        try
        {
            // Restores '+' from spaces, as openssl_Decrypt does, before Base64 decoding.
            var cipherText = prm_text_to_decrypt.Replace(' ', '+');

            //Create Symmetric key
            var rijAlg = new RijndaelManaged();
            rijAlg.Padding = PaddingMode.Zeros;
            rijAlg.Mode = CipherMode.CBC;
            rijAlg.KeySize = 256;
            rijAlg.BlockSize = 256;

            //Embedded in application of rijndael.
            var Key = new byte[0];
            var IV = new byte[0];

            Key = Encoding.UTF8.GetBytes(prm_key);
            IV = Encoding.UTF8.GetBytes(prm_iv);

            //Creates symmetric decryptor
            var decryptor = rijAlg.CreateDecryptor(Key, IV);
            byte[] bWork = null;
            try
            {
                // Bad Base64 returns "" rather than null, unlike cipher failures below, so callers
                // can tell the two apart.
                bWork = Convert.FromBase64String(cipherText);
            }
            catch (FormatException e)
            {
                Debug.LogError("Convert.FromBase64String(FormatException) (" + cipherText + "):" + e.ToString());
                return "";
            }
            catch (ArgumentNullException e)
            {
                Debug.LogError("Convert.FromBase64String(): argument is null!:" + e.ToString());
                return "";
            }
            catch (Exception e)
            {
                Debug.LogError("Convert.FromBase64String(): " + prm_text_to_decrypt + ":" + e.ToString());
                return "";
            }

            var csDecrypt = new CryptoStream(new MemoryStream(bWork), decryptor, CryptoStreamMode.Read);
            // With zero padding the plaintext is never longer than the ciphertext, so a buffer of
            // the ciphertext length is large enough. Any unfilled tail stays zero and is removed
            // by the trim.
            var fromDencrypt = new byte[bWork.Length];

            csDecrypt.Read(fromDencrypt, 0, fromDencrypt.Length);

            var result = Encoding.UTF8.GetString(fromDencrypt);
            char[] trimChars = { '\0' };
            // Removes the zero padding, along with any NUL characters that really ended the
            // plaintext.
            result = result.TrimEnd(trimChars);

            return result;
        }
        catch (CryptographicException e)
        {
            Debug.LogError(string.Format("A Cryptographic error occurred: {0}", e.Message));
            return null;
        }
        catch (UnauthorizedAccessException e)
        {
            Debug.LogError(string.Format("A file error occurred: {0}", e.Message));
            return null;
        }
        catch (SystemException e)
        {
            Debug.LogError(string.Format("A System Exception: {0}", e.Message));
            return null;
        }
    }

    /// <summary>
    /// Encrypts only the first nLimit = 262144 bytes (256 KiB) and appends the rest unchanged. That
    /// slice is a multiple of 16, so it grows by one block to 262160 bytes, which is why buf2 is 16
    /// bytes longer than the input. For example, 1,000,000 bytes in gives 1,000,016 out: 262160
    /// encrypted bytes, then 737856 raw ones. The input must be at least 262144 bytes or BlockCopy
    /// throws.
    /// </summary>
    public byte[] openssl_Encrypt_Partial(string prm_key, string prm_iv, byte[] prm_byte_to_encrypt)
    {
        var nLimit = 1024 * 1024 / 4;
        var buf1 = new byte[nLimit];
        var buf2 = new byte[prm_byte_to_encrypt.Length + 16];
        byte[] work = null;
        Buffer.BlockCopy(prm_byte_to_encrypt, 0, buf1, 0, nLimit);
        work = openssl_Encrypt_Byte(prm_key, prm_iv, buf1);
        Buffer.BlockCopy(work, 0, buf2, 0, work.Length);
        Buffer.BlockCopy(prm_byte_to_encrypt, nLimit, buf2, work.Length, prm_byte_to_encrypt.Length - nLimit);
        return buf2;
    }

    /// <summary>
    /// Reverses openssl_Encrypt_Partial by decrypting the first 262160 bytes back to 262144 and
    /// copying the remainder after them. For example, 1,000,016 bytes in gives 1,000,000 out. The
    /// input must hold at least 262160 bytes.
    /// </summary>
    public byte[] openssl_Decrypt_Partial(string prm_key, string prm_iv, byte[] prm_byte_to_decrypt)
    {
        var nLimit = 1024 * 1024 / 4;
        var buf1 = new byte[nLimit + 16];
        var buf2 = new byte[prm_byte_to_decrypt.Length - 16];
        byte[] work = null;
        Buffer.BlockCopy(prm_byte_to_decrypt, 0, buf1, 0, nLimit + 16);
        work = openssl_Decrypt_Byte(prm_key, prm_iv, buf1);
        Buffer.BlockCopy(work, 0, buf2, 0, work.Length);
        Buffer.BlockCopy(prm_byte_to_decrypt, nLimit + 16, buf2, work.Length, prm_byte_to_decrypt.Length - nLimit - 16);
        return buf2;
    }
}
