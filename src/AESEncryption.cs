/*
 * Encrypts and decrypts bytes with Rijndael, using the UTF-8 bytes of a key string and the shared
 * IV field. Both AESEncrypt overloads first append zero filler and a trailing count byte so the
 * data fills whole 16-byte blocks, and PKCS7 is then added on top. AESDecrypt lets the decryptor
 * strip PKCS7, then uses the count byte to drop the filler.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

public class AESEncryption {
    
    private static byte[] _key1 = {0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};

    public static byte[] AESEncrypt(String plainText, string strKey) {
        SymmetricAlgorithm des = Rijndael.Create();
        des.Padding = PaddingMode.PKCS7;
        byte[] inputByteArray = Encoding.UTF8.GetBytes(plainText);
        // One byte is reserved for the count and the rest is padded to a 16-byte multiple. For 20
        // bytes, 21 % 16 = 5, so there are 11 filler bytes and a 32-byte array ending in 11. For
        // 15 bytes, 16 % 16 = 0, so there is no filler.
        int block_mod = (inputByteArray.Length + 1) % 16;
        int block_num = 0;
        if(block_mod != 0) {
            block_num = 16 - block_mod;
        }
        int newLength = inputByteArray.Length + 1 + block_num;
        byte[] newArray = new byte[newLength];
        Buffer.BlockCopy(inputByteArray, 0, newArray, 0, inputByteArray.Length);
        newArray[newArray.Length - 1] = Convert.ToByte(block_num);
        
        // The key string's UTF-8 byte count must be a valid AES key size (16, 24 or 32 bytes), or
        // setting Key throws.
        des.Key = Encoding.UTF8.GetBytes(strKey);
        des.IV = _key1;
        
        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
        cs.Write(newArray, 0, newArray.Length);
        // The input is already a 16-byte multiple, so PKCS7 adds a full extra block here: 32 bytes
        // in gives 48 bytes out.
        cs.FlushFinalBlock();
        
        byte[] resultArray = ms.ToArray();
        
        cs.Close();
        ms.Close();
        return resultArray;
    }

    
    public static byte[] AESEncrypt(byte[] inputByteArray, string strKey) {
        SymmetricAlgorithm des = Rijndael.Create();
        des.Padding = PaddingMode.PKCS7;
        int block_mod = (inputByteArray.Length + 1) % 16;
        int block_num = 0;
        if(block_mod != 0) {
            block_num = 16 - block_mod;
        }
        int newLength = inputByteArray.Length + 1 + block_num;
        byte[] newArray = new byte[newLength];
        Buffer.BlockCopy(inputByteArray, 0, newArray, 0, inputByteArray.Length);
        newArray[newArray.Length - 1] = Convert.ToByte(block_num);
        
        des.Key = Encoding.UTF8.GetBytes(strKey);
        des.IV = _key1;
        
        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
        cs.Write(newArray, 0, newArray.Length);
        cs.FlushFinalBlock();
        
        byte[] resultArray = ms.ToArray();
        
        cs.Close();
        ms.Close();
        return resultArray;
    }

    


    
    public static byte[] AESDecrypt(byte[] cipherText, string strKey) {
        SymmetricAlgorithm des = Rijndael.Create();
        des.Key = Encoding.UTF8.GetBytes(strKey);
        des.IV = _key1;
        des.Padding = PaddingMode.PKCS7;
        byte[] decryptBytes = new byte[cipherText.Length];
        MemoryStream ms = new MemoryStream(cipherText);
        CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Read);
        int read_length = cs.Read(decryptBytes, 0, decryptBytes.Length);
        
        // The last byte is the filler count, so 32 bytes ending in 11 keep 32 - 1 - 11 = 20. An
        // empty read, or a count larger than the data, yields an empty array.
        int block_num = read_length > 0 ? Convert.ToInt32(decryptBytes[read_length - 1]) : 0;
        byte[] resultArray = new byte[Math.Max(read_length - 1 - block_num, 0)];
        Buffer.BlockCopy(decryptBytes, 0, resultArray, 0, resultArray.Length);
        
        cs.Close();
        ms.Close();
        return resultArray;
    }

}
