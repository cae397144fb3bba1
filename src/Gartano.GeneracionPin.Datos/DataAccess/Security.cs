/*
 * Encrypts and decrypts strings with Triple DES, producing and accepting Base64 text. Both methods
 * build the cipher the same way: the key comes from the Base64 LLAVECONFIGURACION app setting and
 * the IV from a fixed eight-byte array. A value therefore decrypts only with the same setting that
 * encrypted it. Text is encoded as UTF-16 on both sides.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
namespace Gartano.GeneracionPin.Datos.DataAccess
{
    public static class Security
    {
        public static string EncryptionString(string strToEncrypt)
        {
            // The decoded setting must be 16 or 24 bytes long, a key length Triple DES accepts, or
            // the Key assignment below throws.
            byte[] bytIV = Convert.FromBase64String(System.Configuration.ConfigurationManager.AppSettings["LLAVECONFIGURACION"]);
            byte[] bytKey = { 1, 2, 3, 4, 5, 6, 7, 8 };

            MemoryStream msMemoria = new MemoryStream();
            using (TripleDESCryptoServiceProvider tdsCrypto = new TripleDESCryptoServiceProvider())
            {
                tdsCrypto.Key = bytIV;
                tdsCrypto.IV = bytKey;

                byte[] bytCadena = System.Text.Encoding.Unicode.GetBytes(strToEncrypt);
                using (ICryptoTransform objTransformacion = tdsCrypto.CreateEncryptor())
                using (CryptoStream osEncriptado = new CryptoStream(msMemoria, objTransformacion, CryptoStreamMode.Write))
                {
                    osEncriptado.Write(bytCadena, 0, bytCadena.Length);
                    // FlushFinalBlock writes the last padded block, so the memory stream is
                    // complete before ToArray reads it.
                    osEncriptado.FlushFinalBlock();

                    return Convert.ToBase64String(msMemoria.ToArray());
                }
            }
        }

        public static string UnencryptionString(string strToDecrypt)
        {
            byte[] bytIV = Convert.FromBase64String(System.Configuration.ConfigurationManager.AppSettings["LLAVECONFIGURACION"]);
            byte[] bytKey = { 1, 2, 3, 4, 5, 6, 7, 8 };

            MemoryStream msMemoria = new MemoryStream();

            using (TripleDESCryptoServiceProvider tdsCrypto = new TripleDESCryptoServiceProvider())
            {
                tdsCrypto.Key = bytIV;
                tdsCrypto.IV = bytKey;

                // Input that is not valid Base64 throws here; ciphertext made with a different key
                // usually fails the padding check at FlushFinalBlock.
                byte[] bytCadena = Convert.FromBase64String(strToDecrypt);
                using (ICryptoTransform objTransformacion = tdsCrypto.CreateDecryptor())
                using (CryptoStream osEncriptado = new CryptoStream(msMemoria, objTransformacion, CryptoStreamMode.Write))
                {
                    osEncriptado.Write(bytCadena, 0, bytCadena.Length);
                    osEncriptado.FlushFinalBlock();

                    return Encoding.Unicode.GetString(msMemoria.ToArray());
                }
            }
        }
    }
}
