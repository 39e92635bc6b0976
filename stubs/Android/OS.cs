// Stand-in for Android.OS, Android.Telephony, Android.Net (with Wifi), Android.Bluetooth,
// Android.Provider, Android.Media, Android.Text, Android.Util, Android.Runtime and Android.Resource:
// the members the app calls, answered from the device (AndroidStandIn.DeviceState).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AndroidStandIn;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public string GetString(string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : null;
        }

        public void PutString(string key, string value)
        {
            values[key] = value;
        }
    }

    public static class Build
    {
        public static string Board => DeviceState.Identity["Board"];
        public static string Brand => DeviceState.Identity["Brand"];
        public static string CpuAbi => DeviceState.Identity["CpuAbi"];
        public static string Device => DeviceState.Identity["Device"];
        public static string Display => DeviceState.Identity["Display"];
        public static string Host => DeviceState.Identity["Host"];
        public static string Id => DeviceState.Identity["Id"];
        public static string Manufacturer => DeviceState.Identity["Manufacturer"];
        public static string Model => DeviceState.Identity["Model"];
        public static string Product => DeviceState.Identity["Product"];
        public static string Tags => DeviceState.Identity["Tags"];
        public static string Type => DeviceState.Identity["Type"];
        public static string User => DeviceState.Identity["User"];
    }

    public sealed class Looper : Java.Lang.Object
    {
        public static Looper MainLooper { get; } = new Looper();
    }

    /// <summary>Posts to the main thread's queue of the launch it was made in.</summary>
    public class Handler : Java.Lang.Object
    {
        readonly MainLooper looper = DeviceState.Looper;

        /// <summary>
        /// The looper argument is ignored: posts go to DeviceState.Looper, read when the handler is
        /// made, not to the given looper as on Android.
        /// </summary>
        public Handler(Looper looper)
        {
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            looper.Post(action, delayMillis);
            // Always true here; Android returns false when the looper is quitting.
            return true;
        }

        public void RemoveCallbacks(Action action)
        {
            looper.Remove(action);
        }
    }

    public sealed class Vibrator : Java.Lang.Object
    {
        public void Vibrate(long milliseconds)
        {
            DeviceState.Show("vibrate", milliseconds + " ms");
        }
    }

    public interface IBinder
    {
    }
}

namespace Android.Telephony
{
    public sealed class TelephonyManager : Java.Lang.Object
    {
        public string DeviceId => DeviceState.Identity["DeviceId"];

        public string Line1Number => DeviceState.Identity["PhoneNumber"];
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        /// <summary>Percent-encodes s as UTF-8, leaving letters, digits, "_-!.~'()*" and the characters in allow.</summary>
        public static string Encode(string s, string allow)
        {
            var result = new StringBuilder();
            foreach (char c in s ?? "")
            {
                if ((c < 128 && char.IsLetterOrDigit(c)) || "_-!.~'()*".IndexOf(c) >= 0 || (allow ?? "").IndexOf(c) >= 0)
                {
                    result.Append(c);
                }
                else
                {
                    foreach (byte b in Encoding.UTF8.GetBytes(c.ToString()))
                    {
                        result.Append('%').Append(b.ToString("X2"));
                    }
                }
            }
            return result.ToString();
        }

        public static string Decode(string s)
        {
            return s == null ? null : System.Uri.UnescapeDataString(s);
        }

        public override string ToString()
        {
            return text;
        }
    }

    public sealed class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo => DeviceState.NetworkOn ? new NetworkInfo() : null;
    }

    public sealed class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => DeviceState.NetworkOn;
    }
}

namespace Android.Net.Wifi
{
    public sealed class WifiManager : Java.Lang.Object
    {
        public WifiInfo ConnectionInfo { get; } = new WifiInfo();
    }

    public sealed class WifiInfo : Java.Lang.Object
    {
        /// <summary>
        /// Current Android returns 02:00:00:00:00:00 to apps here, while this stub returns the
        /// identity's WifiMac.
        /// </summary>
        public string MacAddress => DeviceState.Identity["WifiMac"];
    }
}

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        /// <summary>None on a phone without Bluetooth (no BluetoothMac in its identity), as on Android.</summary>
        public static BluetoothAdapter DefaultAdapter => DeviceState.Identity.ContainsKey("BluetoothMac") ? new BluetoothAdapter() : null;

        public string Address => DeviceState.Identity["BluetoothMac"];
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                // The resolver is ignored and every name but android_id gives null, whereas
                // Android looks the setting up.
                return name == AndroidId ? DeviceState.Identity["AndroidId"] : null;
            }
        }
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Notification = 2,
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type)
        {
            // The type is ignored: the notification sound's address comes back for every type,
            // unlike Android.
            return Android.Net.Uri.Parse("content://settings/system/notification_sound");
        }

        public static Ringtone GetRingtone(Android.Content.Context context, Android.Net.Uri uri)
        {
            return new Ringtone(uri);
        }
    }

    public sealed class Ringtone : Java.Lang.Object
    {
        readonly Android.Net.Uri uri;

        internal Ringtone(Android.Net.Uri uri)
        {
            this.uri = uri;
        }

        public void Play()
        {
            DeviceState.Show("sound", uri.ToString());
        }
    }
}

namespace Android.Text
{
    public class TextPaint : Java.Lang.Object
    {
        public float TextSize { get; set; } = 14;
    }

    public class Layout : Java.Lang.Object
    {
        public enum Alignment
        {
            AlignNormal,
        }
    }

    /// <summary>
    /// Lays text out in lines of the given width. The stand-in's font: a CJK character as wide as
    /// the text size, any other 0.55 of it, lines 1.17 times the text size apart.
    /// </summary>
    public class StaticLayout : Layout
    {
        /// <summary>
        /// align and includepad are ignored and character widths are fixed ratios rather than font
        /// metrics, so Height only approximates Android's.
        /// </summary>
        public StaticLayout(string source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad)
        {
            int lines = 1;
            double lineWidth = 0;
            foreach (char c in source ?? "")
            {
                if (c == '\n')
                {
                    lines++;
                    lineWidth = 0;
                    continue;
                }
                double charWidth = c >= 0x2E80 ? paint.TextSize : paint.TextSize * 0.55;
                if (lineWidth + charWidth > width && lineWidth > 0)
                {
                    lines++;
                    lineWidth = 0;
                }
                lineWidth += charWidth;
            }
            Height = (int)Math.Ceiling(lines * (paint.TextSize * 1.17 * spacingmult + spacingadd));
        }

        public int Height { get; }
    }
}

namespace Android.Util
{
    /// <summary>Android's log; the app's files only import this namespace.</summary>
    public static class Log
    {
    }
}

namespace Android.Runtime
{
    /// <summary>Names the Java type a class binds; the app's files only import this namespace.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
        }
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Drawable
        {
            public const int IcDialogInfo = 0x01080027;
        }
    }
}
