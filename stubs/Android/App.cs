// Stand-in for Android.App, Android.Content and Android.Content.PM: contexts, activities,
// services, intents, alarms, dialogs, notifications and shared preferences. Only the members that
// the app calls; what they show goes to the device (AndroidStandIn.DeviceState).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidStandIn;

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        SingleTask = 2,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string ConnectivityService = "connectivity";
        public const string NotificationService = "notification";
        public const string TelephonyService = "phone";
        public const string VibratorService = "vibrator";
        public const string WifiService = "wifi";

        /// <summary>Stand-in: the launch this context belongs to.</summary>
        internal readonly int Launch = DeviceState.Launch;

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public Java.IO.File FilesDir => new Java.IO.File(DeviceState.FilesDir);

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case AlarmService: return new App.AlarmManager();
                case ConnectivityService: return new Net.ConnectivityManager();
                case NotificationService: return new App.NotificationManager();
                case TelephonyService: return new Telephony.TelephonyManager();
                case VibratorService: return new Vibrator();
                case WifiService: return new Net.Wifi.WifiManager();
                default: return null;
            }
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return new SharedPreferences(Path.Combine(DeviceState.DataDir, "shared_prefs", name + ".xml"));
        }

        public void StartService(Intent service)
        {
            DeviceState.StartService(service);
        }

        public void StartActivity(Intent intent)
        {
            DeviceState.StartActivity(intent);
        }
    }

    public sealed class ContentResolver : Java.Lang.Object
    {
    }

    public enum FileCreationMode
    {
        Private = 0,
    }

    [Flags]
    public enum ActivityFlags
    {
        SingleTop = 0x20000000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public string Action { get; private set; }

        public Android.Net.Uri Data { get; private set; }

        public Bundle Extras { get; private set; }

        /// <summary>Stand-in: the class an explicit intent names.</summary>
        public Type Component { get; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        /// <summary>The stand-in has one task and one activity: the flags change nothing.</summary>
        public Intent SetFlags(ActivityFlags flags)
        {
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            Extras = Extras ?? new Bundle();
            Extras.PutString(name, value);
            return this;
        }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);

        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);

        bool Commit();
    }

    /// <summary>Kept as Android keeps them, in shared_prefs/NAME.xml of the app's data folder.</summary>
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
    {
        readonly string path;
        readonly Dictionary<string, string> edits = new Dictionary<string, string>();

        public SharedPreferences(string path)
        {
            this.path = path;
        }

        public string GetString(string key, string defValue)
        {
            string value;
            return Read().TryGetValue(key, out value) ? value : defValue;
        }

        public ISharedPreferencesEditor Edit()
        {
            return new SharedPreferences(path);
        }

        public ISharedPreferencesEditor PutString(string key, string value)
        {
            edits[key] = value;
            return this;
        }

        public bool Commit()
        {
            var map = Read();
            foreach (var edit in edits)
            {
                map[edit.Key] = edit.Value;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            new XElement("map", map.Select(p => new XElement("string", new XAttribute("name", p.Key), p.Value))).Save(path);
            DeviceState.Show("preferences", Path.GetFileName(path) + " " + string.Join(" ", edits.Select(e => e.Key + "=" + e.Value)));
            return true;
        }

        Dictionary<string, string> Read()
        {
            return File.Exists(path)
                ? XElement.Load(path).Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value)
                : new Dictionary<string, string>();
        }
    }

    public sealed class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }

        public Android.Content.PM.LaunchMode LaunchMode { get; set; }

        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public class Application : Context
    {
        public static Context Context => DeviceState.AppContext;
    }

    public class Activity : Context
    {
        bool backTracking;

        public Application Application => DeviceState.AppContext;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                backTracking = true;
                return true;
            }
            return false;
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        /// <summary>
        /// This stub only reports that the activity finished. Unlike Android, it does not go on to
        /// pause or destroy the activity, so OnPause and OnDestroy are not called.
        /// </summary>
        public void Finish()
        {
            DeviceState.Show("activity", GetType().Name + " finished");
        }

        /// <summary>Runs action at once on the main thread, else posts it to the main thread.</summary>
        public void RunOnUiThread(Action action)
        {
            if (DeviceState.Looper.IsMainThread)
            {
                action();
            }
            else
            {
                DeviceState.Looper.Post(action, 0);
            }
        }

        // The calls the stand-in host makes, as Android's activity thread does.
        public void PerformCreate(Bundle savedInstanceState)
        {
            DeviceState.Foreground = this;
            OnCreate(savedInstanceState);
        }

        public void PerformStart()
        {
            OnStart();
        }

        public void PerformResume()
        {
            DeviceState.Show("activity", GetType().Name + " resumed");
            OnResume();
        }

        public void PerformPause()
        {
            DeviceState.Show("activity", GetType().Name + " paused");
            OnPause();
        }

        public void PerformDestroy()
        {
            OnDestroy();
        }

        public void PerformNewIntent(Intent intent)
        {
            OnNewIntent(intent);
        }

        /// <summary>The back key: down, then, if the activity let Android track it, back pressed.</summary>
        public void PerformBackKey()
        {
            backTracking = false;
            DeviceState.Show("key", "back");
            OnKeyDown(Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back));
            if (backTracking)
            {
                OnBackPressed();
            }
        }
    }

    public abstract class Service : Context
    {
        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public abstract IBinder OnBind(Intent intent);
    }

    public enum StartCommandResult
    {
        Sticky = 1,
    }

    [Flags]
    public enum StartCommandFlags
    {
        None = 0,
    }

    public enum AlarmType
    {
        Rtc = 1,
    }

    public sealed class AlarmManager : Java.Lang.Object
    {
        /// <summary>Fires the operation at triggerAtMillis (at once when past), then every intervalMillis.</summary>
        public void SetRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
        {
            // This stub fires exactly on time every interval. On Android 4.4 and later, repeating
            // alarms are inexact and may be delayed or batched.
            var looper = DeviceState.Looper;
            Action fire = null;
            fire = () =>
            {
                operation.Send();
                looper.Post(fire, intervalMillis);
            };
            looper.Post(fire, Math.Max(0, triggerAtMillis - DateTimeOffset.Now.ToUnixTimeMilliseconds()));
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        CancelCurrent = 0x10000000,
        UpdateCurrent = 0x8000000,
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        readonly Intent intent;
        readonly bool forService;

        PendingIntent(Intent intent, bool forService)
        {
            this.intent = intent;
            this.forService = forService;
        }

        /// <summary>
        /// The request code and flags are ignored, and each call returns a new PendingIntent. On
        /// Android, the same request code with a matching intent returns the same token, and
        /// UpdateCurrent replaces its extras.
        /// </summary>
        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(intent, true);
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(intent, false);
        }

        public void Send()
        {
            if (forService)
            {
                DeviceState.StartService(intent);
            }
            else
            {
                DeviceState.StartActivity(intent);
            }
        }
    }

    public class AlertDialog : Java.Lang.Object
    {
        public class Builder
        {
            string title;
            string message;
            readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> buttons = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                this.message = message;
                return this;
            }

            /// <summary>
            /// Unlike Android, where a second call replaces the positive button and buttons sit in
            /// fixed places by role, this stub appends each button in call order.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return AddButton(text, handler);
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return AddButton(text, handler);
            }

            /// <summary>The device shows the buttons in the order they were set.</summary>
            Builder AddButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler));
                return this;
            }

            public AlertDialog Show()
            {
                var dialog = new AlertDialog();
                DeviceState.Ask(new Prompt
                {
                    Kind = "dialog",
                    Text = title + " " + message,
                    Choices = buttons.Select(b => b.Key).ToArray(),
                    Answer = choice =>
                    {
                        int which = buttons.FindIndex(b => b.Key == choice);
                        // Which is -1 for the first button set and -2 for the second. Android
                        // gives -1 to the positive button and -2 to the negative one by role, so
                        // the values match only when the positive button is set first.
                        buttons[which].Value?.Invoke(dialog, new DialogClickEventArgs(-1 - which));
                    },
                });
                return dialog;
            }
        }
    }

    public class Notification : Java.Lang.Object
    {
        // Stand-in: what the device shows and what a tap does.
        public int Id { get; internal set; }

        public string Title { get; private set; }

        public string Text { get; private set; }

        public PendingIntent ContentIntent { get; private set; }

        public bool AutoCancel { get; private set; }

        public class Builder
        {
            readonly Notification notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            /// <summary>
            /// The icon is dropped. Android rejects a notification posted without a valid small
            /// icon, and this builder does not check for one.
            /// </summary>
            public Builder SetSmallIcon(int icon)
            {
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                notification.AutoCancel = autoCancel;
                return this;
            }

            public Notification Build()
            {
                return notification;
            }
        }
    }

    public sealed class NotificationManager : Java.Lang.Object
    {
        public void Notify(int id, Notification notification)
        {
            DeviceState.Notify(id, notification);
        }
    }
}
