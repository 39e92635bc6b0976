/*
 * Stores msn and the app version in the private preference file PreferencesName, where
 * CheckPushService later reads them under the same key names.
 */
using System;

using Android.Content;

[assembly: Xamarin.Forms.Dependency(typeof(TestMobileApp.Droid.UserConfigForAndroid))]
namespace TestMobileApp.Droid
{
    /// <summary>
    /// 实现接口IUserConfig：msn和版本号保存在SharedPreferences中，推送服务从中读取
    /// </summary>
    public class UserConfigForAndroid : IUserConfig
    {
        public const string PreferencesName = "userconfig";

        public void SaveUserConfig(string msn, string appVersion)
        {
            ISharedPreferences preferences = global::Android.App.Application.Context.GetSharedPreferences(PreferencesName, FileCreationMode.Private);
            ISharedPreferencesEditor editor = preferences.Edit();
            editor.PutString("msn", msn);
            editor.PutString("appversion", appVersion);
            // Commit writes synchronously, so the values can be read as soon as this returns.
            editor.Commit();
        }
    }
}
