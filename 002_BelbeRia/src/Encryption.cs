/*
 * Encrypts and decrypts strings with Rijndael, using settings held on a single scene component
 * that Awake publishes through the static instance field. EncryptString runs UTF-8 text through
 * the cipher with a fresh IV and puts that IV in front of the ciphertext. It then shifts every
 * byte by the key's Md5.Md5Sum string in AddNoise and Base64-encodes the result. DecryptString
 * undoes these steps in reverse order: Base64 decode, RemoveNoise, split off the IV, then decrypt.
 * Both static methods read instance, so one component must have run Awake before either is called.
 */
using System.Security.Cryptography;
using UnityEngine;
using System.Text;
using System.IO;

namespace BelbeRia {
  public class Encryption : MonoBehaviour {
    /// <summary>
    /// Key text: its UTF-8 bytes become the cipher key, so their count must match keySize / 8, and
    /// it also seeds the noise string.
    /// </summary>
    public string k;
    /// <summary>
    /// Number of bytes in the IV prefix that is written before the ciphertext and split off again
    /// when decrypting.
    /// </summary>
    public int iv;
    public int keySize;

    public CipherMode cipherMode;
    public PaddingMode paddingMode;
    public static Encryption instance;

    void Awake() {
      // Keeps the component alive across scene loads, so instance stays valid for the static
      // methods.
      DontDestroyOnLoad(gameObject);
      instance = this;
    }

    public static string EncryptString(string plainText) {
      RijndaelManaged rijndaelCipher = new RijndaelManaged();
      rijndaelCipher.Mode = Encryption.instance.cipherMode;
      rijndaelCipher.Padding = Encryption.instance.paddingMode;
      rijndaelCipher.KeySize = Encryption.instance.keySize;
      rijndaelCipher.BlockSize = Encryption.instance.keySize;
      rijndaelCipher.Key = System.Text.Encoding.UTF8.GetBytes (Encryption.instance.k);
      rijndaelCipher.GenerateIV (); //ensures a new iv

      MemoryStream memoryStream = new MemoryStream ();
      ICryptoTransform encryptor = rijndaelCipher.CreateEncryptor ();
      CryptoStream cryptoStream = new CryptoStream (memoryStream, encryptor, CryptoStreamMode.Write);

      byte[] plainBytes = System.Text.Encoding.UTF8.GetBytes (plainText);
      cryptoStream.Write (plainBytes, 0, plainBytes.Length);
      cryptoStream.FlushFinalBlock ();
      byte[] cipherBytes = memoryStream.ToArray ();
      memoryStream.Close ();
      cryptoStream.Close ();

      // Layout is the IV bytes followed by the ciphertext; iv must be at least the generated IV
      // length, or CopyTo throws.
      byte[] cipherTextBytes = new byte[instance.iv + cipherBytes.Length];
      rijndaelCipher.IV.CopyTo (cipherTextBytes, 0);
      cipherBytes.CopyTo (cipherTextBytes, instance.iv);

      // The noise covers the IV too, so RemoveNoise must run before the IV is split off.
      cipherBytes = AddNoise(cipherTextBytes);
      string cipherText = System.Convert.ToBase64String (cipherBytes, 0, cipherBytes.Length);

      return cipherText;
    }

    public static string DecryptString(string cipherText) {
      string plainText = string.Empty;
      byte[] cipherTextBytesWithSaltAndIv = System.Convert.FromBase64String(cipherText);

      cipherTextBytesWithSaltAndIv = RemoveNoise(cipherTextBytesWithSaltAndIv);

      // Everything after the first iv bytes is ciphertext.
      byte[] cipherTextBytes = new byte[cipherTextBytesWithSaltAndIv.Length - instance.iv];
      System.Array.Copy(cipherTextBytesWithSaltAndIv, instance.iv, cipherTextBytes, 0, cipherTextBytes.Length);
      byte[] ivBytes = new byte[instance.iv];
      System.Array.Copy(cipherTextBytesWithSaltAndIv, ivBytes, instance.iv);

      RijndaelManaged rijndaelCipher = new RijndaelManaged();
      rijndaelCipher.Mode = Encryption.instance.cipherMode;
      rijndaelCipher.Padding = Encryption.instance.paddingMode;
      rijndaelCipher.KeySize = Encryption.instance.keySize;
      rijndaelCipher.BlockSize = Encryption.instance.keySize;
      rijndaelCipher.Key = System.Text.Encoding.UTF8.GetBytes (Encryption.instance.k);
      rijndaelCipher.IV = ivBytes;
      ICryptoTransform decryptor = rijndaelCipher.CreateDecryptor ();
      
      try {
        using (MemoryStream memoryStream = new MemoryStream(cipherTextBytes)) {
          using (CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndaelCipher.CreateDecryptor (rijndaelCipher.Key, rijndaelCipher.IV), CryptoStreamMode.Read)) {
            using (StreamReader srDecrypt = new StreamReader(cryptoStream)) {
              // Only the text up to the first line break is returned, and a cipher that decrypts
              // to zero bytes gives null.
              plainText = srDecrypt.ReadLine();
            }
          }
        }
      }
      finally {
      }

      return plainText;
    }

    // for every byte of data, subtract char of hash in turn
    private static byte[] RemoveNoise(byte[] data) {
      string hash = Md5.Md5Sum(Encryption.instance.k);
      int hashLen = hash.Length;
      byte[] frmData = new byte[data.Length];
      int length = data.Length;
      int j = 0;
      int k = 0;
      for (j = 0; j < length; j++) {
        // Cycles through the hash string, restarting at its first char once every char has been
        // used.
        if (k >= hashLen) {
          k = 0;
        }
        // Reverses AddNoise: a stored 4 with a hash char value of 10 gives -6, which wraps to 250.
        int temp = (int)data[j] - hash[k];
        if (temp < 0) {
          temp = temp + 256;
        }
        frmData[j] = (byte)temp;
        k++;
      }
      return frmData;
    }

    private static byte[] AddNoise(byte[] data) {
      string hash = Md5.Md5Sum(Encryption.instance.k);
      int hashLen = hash.Length;
      byte[] frmData = new byte[data.Length];
      int length = data.Length;
      int j = 0;
      int k = 0;
      for (j = 0; j < length; j++) {
        if (k >= hashLen) {
          k = 0;
        }
        // Adds the char value modulo 256, so a byte of 250 plus 10 gives 4.
        int temp = ((int)data[j] + hash[k]) % 256;
        frmData[j] = (byte)temp;
        k++;
      }
      return frmData;
    }
  }
}
