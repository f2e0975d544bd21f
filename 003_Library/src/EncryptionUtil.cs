/*
 * Encrypts strings into AES-CBC bytes and decrypts them again. The key and IV come from
 * PSConstants.ENCRYPTION_KEY_IV_MAP and are chosen by a caller-supplied timestamp, so Encrypt and
 * DecryptData need the same ts for a round trip. Each call builds a fresh AesManaged with PKCS7
 * padding, streams the text through a CryptoStream, and returns null when setup or the transform
 * fails. GenerateKey logs a newly generated key and IV.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class EncryptionUtil : MonoBehaviour
{
    public static byte[] Encrypt(string dataToEncrypt, long ts)
    {
        byte[] encryptedData = null;
        int keyCount = PSConstants.ENCRYPTION_KEY_IV_MAP.Count;

        // The remainder selects one map entry. For example, ts 17 with 5 entries gives index 2,
        // the third pair in the map's enumeration order. An empty map makes this modulo throw
        // DivideByZeroException.
        long currentKeyIndex = ts % keyCount;

        if (currentKeyIndex >= keyCount)
        {
            Debug.LogError("kuch to fata hai");
            return null;
        }
        var keyIvPair = PSConstants.ENCRYPTION_KEY_IV_MAP.ElementAt((int)currentKeyIndex);

        try
        {
            using (AesManaged aes = new AesManaged())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                // The key string's UTF-8 bytes are used as the raw key, so their length must be a
                // valid AES size of 16, 24 or 32. The IV must decode from Base64 to 16 bytes. If
                // either setter throws, control goes to the catch below.
                aes.Key = Encoding.UTF8.GetBytes(keyIvPair.Key);
                aes.IV = Convert.FromBase64String(keyIvPair.Value);
                
                ICryptoTransform encryptor = aes.CreateEncryptor();

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        // Disposing the writer flushes it and disposes the CryptoStream, which
                        // writes the final padded block. Reading the MemoryStream only after this
                        // point keeps the output complete.
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(dataToEncrypt);
                        }

                        encryptedData = msEncrypt.ToArray();
                    }
                }
            }
        }
        catch (Exception e)
        {
            // On any failure encryptedData stays null, so null is returned unless
            // PSUtil.ThrowException leaves the method itself.
            PSUtil.ThrowException("Encryption Failed For : " + dataToEncrypt + " Reason: " + e.Message);
            FirebaseCrashlyticsManager.Log("Encryption failed : " + e.Message);
        }
        return encryptedData;
    }

    public static string DecryptData(byte[] dataToDecrypt, long ts)
    {
        string originalData = null;
        int keyCount = PSConstants.ENCRYPTION_KEY_IV_MAP.Count;

        long currentKeyIndex = ts % keyCount;

        if (currentKeyIndex >= keyCount)
        {
            Debug.LogError("kuch to fata hai");
            return null;
        }
        // This is the same lookup as in Encrypt. Ciphertext made under one ts only decrypts under
        // a ts with the same remainder.
        var keyIvPair = PSConstants.ENCRYPTION_KEY_IV_MAP.ElementAt((int)currentKeyIndex);

        try {
            using (AesManaged aes = new AesManaged()) {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = Encoding.UTF8.GetBytes(keyIvPair.Key);
                aes.IV = Convert.FromBase64String(keyIvPair.Value);

                ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                using (MemoryStream msEncrypt = new MemoryStream(dataToDecrypt)) {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, decryptor, CryptoStreamMode.Read)) {
                        using (StreamReader srEncrypt = new StreamReader(csEncrypt)) {
                            // ReadToEnd pulls every block through the decryptor. A wrong key or
                            // damaged input normally fails the PKCS7 padding check here and goes
                            // to the catch.
                            originalData = srEncrypt.ReadToEnd();
                        }
                    }
                }
            }
        } catch(Exception e) {
            PSUtil.ThrowException("Decryption Failed, Reason: " + e.Message + e.StackTrace);
            FirebaseCrashlyticsManager.Log("Decryption Failed, Reason : " + e.Message);
        }

        // The logged length is 0 when decryption failed and originalData is still null.
        Debug.Log("Decrypted text length :" + (originalData == null ? 0 : originalData.Length));
        return originalData;
    }

    private static void GenerateKey()
    {
        // A login sync request goes out as a side effect before the key is generated.
        UserWrapper.syncToServer();

        RijndaelManaged rijndaelCipher = new RijndaelManaged();
        // A 192-bit key is 24 bytes and a 128-bit block is the AES block size, so the logged IV is
        // 16 bytes; both are logged as Base64.
        rijndaelCipher.KeySize = 192;
        rijndaelCipher.BlockSize = 128;
        rijndaelCipher.GenerateKey();
        rijndaelCipher.GenerateIV();

        Debug.LogError("Key is :" + Convert.ToBase64String(rijndaelCipher.Key));
        Debug.LogError("IV is :" + Convert.ToBase64String(rijndaelCipher.IV));
    }
}
