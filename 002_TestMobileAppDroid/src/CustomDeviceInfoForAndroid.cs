/*
 * Supplies ICustomDeviceInfo on Android through the DependencyService. GetCustomDeviceUDID builds
 * one string from the telephony device id, a digit code made from Build field lengths, the Android
 * ID, the Wi-Fi MAC and the Bluetooth address. It then returns the MD5 digest of that string as 32
 * uppercase hex characters. GetCustomDevicePhoneNum returns the line-1 number, or the literal text
 * "null" when none is available.
 */
using System;
using System.Text;

using Android.App;
using Android.Content;
using Android.Net.Wifi;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Bluetooth;
using Android.Telephony;
using Android.Provider;



[assembly: Xamarin.Forms.Dependency(typeof(TestMobileApp.Droid.CustomDeviceInfoForAndroid))]
namespace TestMobileApp.Droid
{
    /// <summary>
    /// 实现接口ICustomDeviceInfo
    /// </summary>
    class CustomDeviceInfoForAndroid : ICustomDeviceInfo
    {

        /// <summary>
        /// 获取手机唯一识别码
        /// </summary>
        /// <returns></returns>
        public string GetCustomDeviceUDID()
        {
            TelephonyManager Tm = (TelephonyManager)global::Android.App.Application.Context.GetSystemService(Context.TelephonyService);
            string DEVICE_ID = Tm.DeviceId;
            // "35" is followed by one digit per Build field: that field's length modulo 10. For
            // example, a Model of 7 characters adds "7". With 13 fields the code is always 15
            // characters.
            string PhoneModel = "35" + (Build.Board.Length % 10) + Build.Brand.Length % 10 + Build.CpuAbi.Length % 10 + Build.Device.Length % 10 + Build.Display.Length % 10 + Build.Host.Length % 10 + Build.Id.Length % 10 + Build.Manufacturer.Length % 10 + Build.Model.Length % 10 + Build.Product.Length % 10 + Build.Tags.Length % 10 + Build.Type.Length % 10 + Build.User.Length % 10;
            string ANDROID_ID = Settings.Secure.GetString(Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
            WifiManager wm = (WifiManager)global::Android.App.Application.Context.GetSystemService(Context.WifiService);
            string WLANMAC = wm.ConnectionInfo.MacAddress;
            BluetoothAdapter bta = null;
            bta = BluetoothAdapter.DefaultAdapter;
            // A device without a Bluetooth adapter contributes an empty string.
            string BTMAC = bta != null ? bta.Address : "";

            // In C#, a null part concatenates as empty, so missing values shorten the string
            // instead of failing.
            string m_szDevIDShort = DEVICE_ID + PhoneModel + ANDROID_ID + WLANMAC + BTMAC;
            // Md5(m_szDevIDShort)
            Java.Security.MessageDigest m = null;
            try
            {
                m = Java.Security.MessageDigest.GetInstance("MD5");
            }
            catch (Java.Security.NoSuchAlgorithmException e)
            {
                e.PrintStackTrace();
            }
            byte[] p_md5Data = Encoding.UTF8.GetBytes(m_szDevIDShort);

            m.Update(p_md5Data, 0, p_md5Data.Length);
            byte[] bytes = m.Digest();

            //DevID(32)
            string DevID_32 = "";
            for (int i = 0; i < bytes.Length; i++)
            {
                // The mask gives 0 to 255, and values up to 15 get a leading zero so every byte
                // yields two hex digits. For example, 0x0A becomes "0a" and then "0A", so 16
                // digest bytes give 32 characters.
                int v = bytes[i] & 0xFF;
                if (v <= 15)
                    DevID_32 += "0";
                DevID_32 += System.Convert.ToString(Java.Lang.Integer.ToHexString(v));
            }
            DevID_32 = DevID_32.ToUpper();
            return DevID_32;
        }


        /// <summary>
        /// 获取手机号码
        /// </summary>
        /// <returns></returns>
        public string GetCustomDevicePhoneNum()
        {
            // The result is the text "null", not a null reference, whenever an exception occurs or
            // the number comes back empty.
            string phonenumber = "null";
            try
            {
                TelephonyManager Tm = (TelephonyManager)global::Android.App.Application.Context.GetSystemService(Context.TelephonyService);
                phonenumber = Tm.Line1Number;  //注意， 有些手机可能得不到，或不准确，要注意。比如移动的可以得到，电信匹的得不到
                
            }
            catch (Exception ex)
            {

            }
            if (string.IsNullOrEmpty(phonenumber))
            {
                phonenumber = "null";
            }
           return phonenumber;
        }
    }




}
