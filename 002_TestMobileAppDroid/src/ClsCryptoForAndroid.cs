/*
 * Provides the Android implementation of IClsCrypto and registers it with the Xamarin.Forms
 * DependencyService through the assembly attribute. Encrypt and Decrypt are a matched AES-128 CBC
 * pair with PKCS7 padding. Both derive a 16-byte key from the password through GenerateKey, using
 * the same salt, iteration count and IV, so Decrypt only recovers text encrypted with the same
 * password. EncryptUser and DecryptUser are a separate reversible encoding into a digit string.
 * That encoding relies on Chr and Asc to map between characters and byte values through the
 * Latin-1 encoding held in Latin1.
 */
using System;
using System.Text;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(TestMobileApp.Droid.ClsCryptoForAndroid))]
namespace TestMobileApp.Droid
{
    /// <summary>
    /// 安卓加解密
    /// </summary>
    public class ClsCryptoForAndroid : IClsCrypto
    {
        //每个字节一个字符（0-255）
        static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");

        public ClsCryptoForAndroid()
            : base()
        {
        }

        /// <summary>
        /// 進行AES方式資料解密，
        /// </summary>
        /// <param name="strPlainText">需要進行資料解密的密文</param>
        /// <param name="password">解密密鑰</param>
        /// <returns></returns>
        public String Decrypt(String strPlainText, String password)
        {
            // Null or empty ciphertext returns an empty string before any cipher is built.
            if (string.IsNullOrEmpty(strPlainText))
            {
                return "";
            }
            try
            {
                System.Security.Cryptography.RijndaelManaged RijndaelCipher = new System.Security.Cryptography.RijndaelManaged();
                RijndaelCipher.BlockSize = 128;
                RijndaelCipher.KeySize = 128;

                RijndaelCipher.IV = HexStringToByteArray("e84ad660c4721ae0e84ad660c4721ae0");//加密進來的向量值
                RijndaelCipher.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                RijndaelCipher.Mode = System.Security.Cryptography.CipherMode.CBC;
                var decryptIteratorCount = 10;
                var saltStringBytes = System.Text.Encoding.UTF8.GetBytes("<salt-placeholder>");
                // These settings must match Encrypt exactly (same password, salt and 10
                // iterations). Any difference gives a different key, and the PKCS7 padding check
                // in TransformFinalBlock then usually throws.
                RijndaelCipher.Key = GenerateKey(password, saltStringBytes, decryptIteratorCount);


                // The input is Base64 text. Malformed Base64 throws FormatException, which the
                // catch below turns into an empty string.
                byte[] PlainText = Convert.FromBase64String(strPlainText);//加密進來的字元串
                System.Security.Cryptography.ICryptoTransform Decryptor = RijndaelCipher.CreateDecryptor();
                byte[] DecryptedData = Decryptor.TransformFinalBlock(PlainText, 0, PlainText.Length);
                return System.Text.Encoding.UTF8.GetString(DecryptedData);
            }
            catch (Exception)
            {
                // Every failure, including bad Base64 or a wrong password, returns the same empty
                // string as empty input.
                return "";
            }
        }

        /// <summary>
        /// 進行AES方式資料加密，
        /// </summary>
        /// <param name="strPlainText">需要進行加密的字串</param>
        /// <param name="password">私鑰</param>
        /// <returns></returns>
        public String Encrypt(String strPlainText, String password)
        {
            // There is no null check here. A null strPlainText throws from GetBytes and is not
            // caught.
            System.Security.Cryptography.RijndaelManaged RijndaelCipher = new System.Security.Cryptography.RijndaelManaged();
            RijndaelCipher.BlockSize = 128;
            RijndaelCipher.KeySize = 128;

            RijndaelCipher.IV = HexStringToByteArray("e84ad660c4721ae0e84ad660c4721ae0");//加密進來的向量值
            RijndaelCipher.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            RijndaelCipher.Mode = System.Security.Cryptography.CipherMode.CBC;

            var decryptIteratorCount = 10;
            var saltStringBytes = System.Text.Encoding.UTF8.GetBytes("<salt-placeholder>");
            RijndaelCipher.Key = GenerateKey(password, saltStringBytes, decryptIteratorCount);


            byte[] PlainText = new System.Text.UTF8Encoding().GetBytes(strPlainText); //明文二進制化
            System.Security.Cryptography.ICryptoTransform Encryptor = RijndaelCipher.CreateEncryptor();
            // PKCS7 always adds 1 to 16 bytes, so the ciphertext is the next multiple of 16 above
            // the input length. For example, 16 input bytes become 32.
            byte[] EncryptedData = Encryptor.TransformFinalBlock(PlainText, 0, PlainText.Length);
            return Convert.ToBase64String(EncryptedData);
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="pstr"></param>
        /// <returns></returns>
        public string EncryptUser(string pstr)
        {
            //按UTF-8字节编码，中文等非ASCII字符也能还原
            pstr = Latin1.GetString(Encoding.UTF8.GetBytes(pstr));
            //循环要编码的字符串
            // 生成随机数类
            Random ra = new Random();
            // 声明一个随机字符串
            string pstrcode = "";
            int randomIntValue;
            // Each character is preceded by a random filler character, so pstrcode is twice the
            // length of the byte string.
            for (int i = 0; i <= pstr.Length - 1; i++)
            {
                // NextDouble is in [0,1), so 92 times it is in [0,92). Convert.ToInt32 rounds to
                // nearest, which gives codes 33 to 125, all printable ASCII.
                randomIntValue = 33 + System.Convert.ToInt32(92 * ra.NextDouble());
                pstrcode = pstrcode + Chr(randomIntValue);
                pstrcode = pstrcode + pstr.Substring(i, 1);
            }
            string ascString = "";
            int j;
            for (j = 0; j < pstrcode.Length; j++)
            {
                // Each character becomes its byte value as three decimal digits, for example 'A'
                // (65) becomes "065". The result is six digits per source byte, so its length is
                // always even.
                ascString += Asc(pstrcode.Substring(j, 1)).ToString().PadLeft(3, '0');
            }

            //替换加密
            string ascStr2 = "";
            // Swaps each adjacent pair of digits. For example, "065033" becomes "605303". Every
            // pair is complete because the length is even.
            for (j = 0; j < ascString.Length; j = j + 2)
            {
                ascStr2 = ascStr2 + ascString.Substring(j + 1, 1) + ascString.Substring(j, 1);
            }
            return ascStr2;
        }



        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="pstr"></param>
        /// <returns></returns>
        public string DecryptUser(string pstr)
        {
            string pstrcode = "";
            string temppstr, mycode, tempstr;
            int i, j;
            temppstr = pstr;
            //还原前后两位，清除之前的做的替换加密
            for (i = 0; i <= temppstr.Length - 1; i = i + 2)
            {
                // Undoes the pair swap from EncryptUser. An odd-length input makes Substring(i +
                // 1, 1) throw on the last character.
                pstrcode += temppstr.Substring(i + 1, 1) + temppstr.Substring(i, 1);
            }
            //还原成字符串
            mycode = "";
            for (i = 0; i <= pstrcode.Length - 1; i = i + 3)
            {
                // Reads three digits at a time back into a character. Non-digit text, or a length
                // that is not a multiple of 3, throws here.
                mycode = mycode + Chr(Convert.ToInt32(pstrcode.Substring(i, 3)));
            }

            //取偶数，获得加密前的字符串
            tempstr = "";
            for (j = 0; j < mycode.Length; j = j + 2)
            {
                // Keeps the second character of each pair, which is the original one, and drops
                // the random fillers that EncryptUser put first.
                tempstr = tempstr + mycode.Substring(j + 1, 1);
            }
            // Reverses the first step of EncryptUser by turning the Latin-1 characters back into
            // bytes and decoding them as UTF-8.
            return Encoding.UTF8.GetString(Latin1.GetBytes(tempstr));
        }

        /// <summary>
        ///of中Chr的实现是根据字节值（0-255）返回对应的字符        
        /// </summary>        
        /// <param name="asciiCode">字节值</param>        
        /// <returns>字节值对应的字符</returns>        
        public string Chr(int asciiCode)
        {
            // Codes outside 0 to 255 produce an empty string instead of a character.
            if (asciiCode >= 0 && asciiCode <= 255)
            {

                byte[] byteArray = new byte[] { (byte)asciiCode };
                string strCharacter = Latin1.GetString(byteArray);
                return (strCharacter);
            }

            return "";
        }

        /// <summary>
        /// of中Asc的实现是返回参数第一个字母的字节值（0-255）                
        /// </summary>        
        /// <param name="character">字符</param>        
        /// <returns>字符对应的字节值</returns>        
        public int Asc(string character)
        {
            // Only single-character strings are converted. Anything else returns -1.
            if (character.Length == 1)
            {
                int intAsciiCode = (int)Latin1.GetBytes(character)[0];
                return (intAsciiCode);
            }

            return (-1);
        }


        private byte[] HexStringToByteArray(string strHex)
        {
            // Two hex digits make one byte. An odd-length string makes Substring throw on the
            // final digit.
            byte[] r = new byte[strHex.Length / 2];
            for (int i = 0; i <= strHex.Length - 1; i += 2)
            {
                r[i / 2] = Convert.ToByte(Convert.ToInt32(strHex.Substring(i, 2), 16));
            }
            return r;
        }

        private byte[] GenerateKey(string strPassword, byte[] salt, int iterations)
        {
            // PBKDF2 through Rfc2898DeriveBytes, which uses HMAC-SHA1 by default. Taking 16 bytes
            // matches the 128-bit KeySize set by the callers.
            var rdb = new System.Security.Cryptography.Rfc2898DeriveBytes(System.Text.Encoding.UTF8.GetBytes(strPassword), salt, iterations);
            return rdb.GetBytes(16);
        }


    }
}
