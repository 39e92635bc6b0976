/*
 * Android implementation of ISaveAndLoad. It covers text files in the app's files directory, text
 * height measured with Android's own line wrapping, the notification sound through
 * SoundConfigAndroid, and a short vibration.
 */
using System;
using System.IO;

using Android.Content;
using Android.OS;
using Android.Text;

[assembly: Xamarin.Forms.Dependency(typeof(TestMobileApp.Droid.SaveAndLoadForAndroid))]
namespace TestMobileApp.Droid
{
    /// <summary>
    /// 实现接口ISaveAndLoad：文件保存在应用的files目录
    /// </summary>
    public class SaveAndLoadForAndroid : ISaveAndLoad
    {
        public void SaveText(string filename, string text)
        {
            // The file is created if missing and overwritten if present.
            File.WriteAllText(GetFilePath(filename), text);
        }

        /// <summary>
        /// 文件不存在时返回""
        /// </summary>
        public string LoadText(string filename)
        {
            string filePath = GetFilePath(filename);
            if (!File.Exists(filePath))
            {
                return "";
            }
            return File.ReadAllText(filePath);
        }

        /// <summary>
        /// 按安卓的文字排版计算文字在contentWidth宽度内折行后的高度
        /// </summary>
        public double GetFontDisplayHeight(string text, float fontSize, double contentWidth)
        {
            TextPaint textPaint = new TextPaint();
            textPaint.TextSize = fontSize;
            // The width is truncated to whole pixels. TextSize is in pixels. With spacing
            // multiplier 1 and extra spacing 0, the height is the number of wrapped lines times
            // the paint's line height, with no extra font padding.
            StaticLayout layout = new StaticLayout(text, textPaint, (int)contentWidth, Layout.Alignment.AlignNormal, 1.0f, 0.0f, false);
            return layout.Height;
        }

        public void PlaySoundWithBell()
        {
            SoundConfigAndroid.PlaySound();
        }

        public void PlayVibrate()
        {
            Vibrator vibrator = (Vibrator)global::Android.App.Application.Context.GetSystemService(Context.VibratorService);
            // A single 500 ms vibration.
            vibrator.Vibrate(500);
        }

        string GetFilePath(string filename)
        {
            // Path.Combine returns filename alone when it is rooted, so an absolute name points
            // outside FilesDir.
            return Path.Combine(global::Android.App.Application.Context.FilesDir.AbsolutePath, filename);
        }
    }
}
