/*
 * Holds one Ringtone for the system's default notification sound. InitialSound must run before
 * PlaySound; until then PlaySound does nothing.
 */
using System;

using Android.Media;

namespace TestMobileApp.Droid
{
    /// <summary>
    /// 消息提示音：启动时加载一次，需要时播放
    /// </summary>
    public static class SoundConfigAndroid
    {
        static Ringtone bellRingtone;

        /// <summary>
        /// 加载系统通知铃声
        /// </summary>
        public static void InitialSound()
        {
            Android.Net.Uri bellUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
            bellRingtone = RingtoneManager.GetRingtone(global::Android.App.Application.Context, bellUri);
        }

        /// <summary>
        /// 播放铃声
        /// </summary>
        public static void PlaySound()
        {
            // Null if InitialSound was not called or no ringtone was found for the default URI.
            if (bellRingtone != null)
            {
                bellRingtone.Play();
            }
        }
    }
}
