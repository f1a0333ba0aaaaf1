/*
 * Encrypts strings reversibly with TripleDES and Base64, and encodes passwords one way, either as
 * SHA-256 hex or by a character shift. It also builds SQL Server text fragments that encrypt or
 * decrypt columns with a database symmetric key. EncryptData and DecryptData share the private
 * Transform helper and derive key and IV the same way, which is what lets one undo the other. The
 * fragment builders only return strings; the key must be opened in the same session around any
 * statement that uses them.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Data.OracleClient;
using System.Data;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities
{
    public static class Cryptography
    {
        /// <summary>
        /// Run this before statements built by GetDecryptedDbField or GetEncriptedDbField, since
        /// EncryptByKey and DecryptByKey need the key open in the session, and run the CLOSE
        /// command afterwards.
        /// </summary>
        public const string OPEN_SYMMETRIC_KEY_CMD = "OPEN SYMMETRIC KEY AnagDati_CryptKey DECRYPTION BY CERTIFICATE AnagDatiCertificate";
        public const string CLOSE_SYMMETRIC_KEY_CMD = "CLOSE SYMMETRIC KEY AnagDati_CryptKey";

        public static string EncryptData(string Password)
        {
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            UTF8Encoding utf8 = new UTF8Encoding();

            // Key and IV are the UTF-8 bytes of one string, and DecryptData derives the same
            // bytes; any change must be made in both methods or old values stop decrypting.
            byte[] key = Encoding.UTF8.GetBytes("<ENCRYPTION_KEY>");
            byte[] iv = Encoding.UTF8.GetBytes("<ENCRYPTION_KEY>");

            byte[] data = utf8.GetBytes(Password);
            byte[] dataEncripted = Transform(data, des.CreateEncryptor(key, iv));
            return Convert.ToBase64String(dataEncripted);
        }


        public static string DecryptData(string Password)
        {
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            UTF8Encoding utf8 = new UTF8Encoding();

            byte[] key = Encoding.UTF8.GetBytes("<ENCRYPTION_KEY>");
            byte[] iv = Encoding.UTF8.GetBytes("<ENCRYPTION_KEY>");

            // Expects Base64 text produced by EncryptData; any other input makes FromBase64String
            // throw.
            byte[] data = Convert.FromBase64String(Password);
            byte[] dataEncripted = Transform(data, des.CreateDecryptor(key, iv));
            return utf8.GetString(dataEncripted);            
        }

        private static byte[] Transform(byte[] input, ICryptoTransform cryptoTransofm)
        {
            MemoryStream memStr = new MemoryStream();           
            CryptoStream cryptoStr = new CryptoStream(memStr, cryptoTransofm, CryptoStreamMode.Write);
            cryptoStr.Write(input, 0, input.Length);
            // Writes the final padded block; without it the last block would be missing from the
            // buffer.
            cryptoStr.FlushFinalBlock();
            memStr.Position = 0;
            byte[] result = memStr.ToArray();
            memStr.Close();
            cryptoStr.Close();
            return result;
        }

        public static string CodificaPasswordNew(string password)
        {
            HashAlgorithm algorithm = null;
            string cryptPwd = "";
            try
            {
                // Null, empty or whitespace input returns an empty string; otherwise the trimmed
                // text is hashed, so surrounding spaces do not change the result.
                if (!string.IsNullOrWhiteSpace(password))
                {
                    algorithm = new SHA256CryptoServiceProvider();
                    byte[] crypto = algorithm.ComputeHash(new UTF8Encoding().GetBytes(password.Trim()));

                    // Two uppercase hex digits per byte give a 64-character string for the 32
                    // bytes of SHA-256.
                    for (int i = 0; i < crypto.Length; i++)
                    {
                        cryptPwd += crypto[i].ToString("X2");
                    }
                }
            }
            finally
            {
                if (algorithm != null)
                {
                    algorithm.Dispose();
                    algorithm = null;
                }
            }

            return cryptPwd;
        }

        public static string CodificaPasswordOld(string password)
        {
            string clearPasword;
            char currentChar;
            string cryptPwd = "";
            int cryptChar;

            // Upper-casing and trimming make the encoding case-insensitive.
            clearPasword = password.ToUpper().Trim();
            int clearLength = clearPasword.Length;


            for (Int32 i = 1; i <= clearLength; i++)
            {
                currentChar = Convert.ToChar(clearPasword.Substring(0, 1));
                clearPasword = clearPasword.Substring(1, clearPasword.Length - 1);
                // Shifts each code by 5 plus its 1-based position: 'A' (65) in first place becomes
                // 71, 'G'; results outside 1 to 255 become 42, an asterisk.
                cryptChar = (Convert.ToInt32(currentChar) + 5 + i);
                if (cryptChar < 1 || cryptChar > 255)
                {
                    cryptChar = 42;
                }
                currentChar = Convert.ToChar(cryptChar);
                cryptPwd += currentChar;
            }

            return cryptPwd;
        }

        public static string GetDecryptedDbField(string Field, string DbType)
        {
            // Uses the SHA1 hash of AnagDati.IdAna as authenticator, so it only decrypts values
            // that GetEncriptedDbField encrypted with the same IdAna.
            return string.Format("CONVERT({1},DecryptByKey({0}, 1, HashBytes('SHA1', CONVERT(varbinary, AnagDati.IdAna))))",
                Field, DbType);
        }

        public static string GetEncriptedDbField(string Field)
        {
            return string.Format("EncryptByKey(Key_GUID('AnagDati_CryptKey'), Convert(Varbinary(256),@{0}), 1, HashBytes('SHA1', CONVERT( varbinary , IdAna)))", Field);

        }

        public static string GetEncriptedDbField(string Field, int idAna)
        {
            // Puts the given idAna number in place of the IdAna column, so the authenticator
            // matches a row whose IdAna equals it.
            return string.Format("EncryptByKey(Key_GUID('AnagDati_CryptKey'), Convert(Varbinary(256),@{0}), 1, HashBytes('SHA1', CONVERT( varbinary , {1})))", Field, idAna);

        } 
    }
}
