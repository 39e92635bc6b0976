/*
 * Declares password-based string encryption and decryption, plus a separate paired encode and
 * decode for user strings.
 */
using System;
using Xamarin.Forms;

namespace TestMobileApp
{
    public interface IClsCrypto
    {
        String Decrypt(String strPlainText, String password);
        String Encrypt(String strPlainText, String password);

        String EncryptUser(String pstr);

        String DecryptUser(String pstr);
    }
}
