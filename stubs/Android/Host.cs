// Stand-in for the phone that Android runs on: the main thread's looper and its clock, the
// device's identity, network and files folder, and what the app shows on it (alerts, dialogs,
// notifications, toasts...), each printed as one line. stubs/Device drives it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;

namespace AndroidStandIn
{
    /// <summary>
    /// The main thread's message queue. Its clock moves only when the device waits, so a timer of
    /// minutes runs at once and in order; background work (web loads) is waited for in real time.
    /// </summary>
    public sealed class MainLooper : SynchronizationContext
    {
        sealed class Entry
        {
            public long Due;
            public Action Action;
        }

        readonly object gate = new object();
        readonly List<Entry> queue = new List<Entry>();
        int work;

        public MainLooper()
        {
            Thread = Thread.CurrentThread;
        }

        public Thread Thread { get; }

        /// <summary>Milliseconds of device time since the launch.</summary>
        public long Now { get; private set; }

        public bool IsMainThread => Thread.CurrentThread == Thread;

        public object Post(Action action, long delayMs)
        {
            lock (gate)
            {
                var entry = new Entry { Due = Now + Math.Max(0, delayMs), Action = action };
                int index = queue.FindIndex(e => e.Due > entry.Due);
                queue.Insert(index < 0 ? queue.Count : index, entry);
                Monitor.PulseAll(gate);
                return entry;
            }
        }

        public void Remove(Action action)
        {
            lock (gate)
            {
                queue.RemoveAll(e => e.Action == action);
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Post(() => d(state), 0);
        }

        /// <summary>Background work the looper waits for before its clock moves on.</summary>
        public void BeginWork()
        {
            lock (gate)
            {
                work++;
            }
        }

        public void EndWork()
        {
            lock (gate)
            {
                work--;
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Runs what is due, then lets the clock move on by ms, running each timer at its time, and
        /// returns when nothing more is due and no background work is left.
        /// </summary>
        public void Run(long ms)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                long target = Now + Math.Max(0, ms);
                DateTime giveUp = DateTime.UtcNow.AddMinutes(1);
                while (true)
                {
                    Entry next = null;
                    lock (gate)
                    {
                        if (queue.Count > 0 && queue[0].Due <= Now)
                        {
                            next = queue[0];
                            queue.RemoveAt(0);
                        }
                        else if (work > 0 && DateTime.UtcNow < giveUp)
                        {
                            Monitor.Wait(gate, 100);
                            continue;
                        }
                        else if (queue.Count > 0 && queue[0].Due <= target)
                        {
                            Advance(queue[0].Due - Now);
                            continue;
                        }
                        else
                        {
                            Advance(target - Now);
                            return;
                        }
                    }
                    Execute(next.Action);
                    giveUp = DateTime.UtcNow.AddMinutes(1);
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        void Advance(long ms)
        {
            Now += ms;
            DeviceClock.Advance(ms);
        }

        static void Execute(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                // As on Android, an exception nothing catches on the main thread goes to
                // AppDomain.UnhandledException; the stand-in keeps running after it.
                DeviceState.Show("exception", ex.GetType().FullName + ": " + ex.Message);
                ExceptionHandling.RaiseAppDomainUnhandledExceptionEvent(ex);
            }
        }
    }

    /// <summary>
    /// The phone's wall clock. It moves on with the looper's clock, whole minutes at a time, by
    /// giving the process a local time zone that many minutes ahead, so DateTime.Now agrees with
    /// the timers that the device has run.
    /// </summary>
    public static class DeviceClock
    {
        static long elapsed;
        static int minutesApplied;
        static TimeSpan? baseOffset;
        static string zoneFile;

        public static void Advance(long ms)
        {
            elapsed += ms;
            int minutes = (int)Math.Min(elapsed / 60000, 12 * 60);
            if (minutes == minutesApplied)
            {
                return;
            }
            if (baseOffset == null)
            {
                baseOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
            }
            minutesApplied = minutes;
            zoneFile = zoneFile ?? Path.Combine(Path.GetTempPath(), "device-clock-" + Environment.ProcessId + ".tzif");
            File.WriteAllBytes(zoneFile, ZoneFile((int)baseOffset.Value.TotalSeconds + minutes * 60));
            Environment.SetEnvironmentVariable("TZ", zoneFile);
            TimeZoneInfo.ClearCachedData();
        }

        /// <summary>A TZif (RFC 8536) file with no transitions and one local time type.</summary>
        static byte[] ZoneFile(int utcOffsetSeconds)
        {
            var data = new List<byte>(Encoding.ASCII.GetBytes("TZif"));
            data.AddRange(new byte[16]);
            foreach (int count in new[] { 0, 0, 0, 0, 1, 4 })
            {
                data.AddRange(BigEndian(count));
            }
            data.AddRange(BigEndian(utcOffsetSeconds));
            data.AddRange(new byte[] { 0, 0 });
            data.AddRange(Encoding.ASCII.GetBytes("DEV\0"));
            return data.ToArray();
        }

        static byte[] BigEndian(int value)
        {
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }
    }

    /// <summary>Something the app asks the person: an alert, an action sheet, a dialog or an in-app message.</summary>
    public sealed class Prompt
    {
        public string Kind;
        public string Text;
        public string[] Choices;
        public Action<string> Answer;
    }

    /// <summary>The phone's state and what it shows, for the launch under way.</summary>
    public static class DeviceState
    {
        static bool networkOn = true;
        static string proxy;

        public static MainLooper Looper { get; private set; }

        /// <summary>Counts launches, so that what an earlier launch left running stays silent.</summary>
        public static int Launch { get; private set; }

        /// <summary>The app's data folder; FilesDir and shared_prefs are inside it.</summary>
        public static string DataDir { get; private set; }

        public static string FilesDir => Path.Combine(DataDir, "files");

        public static int ScreenWidth { get; set; } = 360;

        public static int ScreenHeight { get; set; } = 640;

        public static Action<string> Output { get; set; } = Console.WriteLine;

        /// <summary>The device's ids, addresses, phone number and Build fields; a test may change them before a launch.</summary>
        public static Dictionary<string, string> Identity { get; } = new Dictionary<string, string>
        {
            ["DeviceId"] = "864512030417789",
            ["PhoneNumber"] = "13912345678",
            ["AndroidId"] = "9774d56d682e549c",
            ["WifiMac"] = "02:00:00:3a:51:7c",
            ["BluetoothMac"] = "43:45:c0:00:1f:ac",
            ["Board"] = "msm8998",
            ["Brand"] = "generic",
            ["CpuAbi"] = "arm64-v8a",
            ["Device"] = "standin",
            ["Display"] = "standin-user 8.1.0",
            ["Host"] = "build-host",
            ["Id"] = "OPM1.171019",
            ["Manufacturer"] = "StandIn",
            ["Model"] = "StandIn Phone",
            ["Product"] = "standin",
            ["Tags"] = "release-keys",
            ["Type"] = "user",
            ["User"] = "builder",
        };

        /// <summary>The address of the HTTP proxy that stands for the phone's network.</summary>
        public static string Proxy
        {
            get { return proxy; }
            set { proxy = value; ApplyNetwork(); }
        }

        public static bool NetworkOn
        {
            get { return networkOn; }
            set { networkOn = value; ApplyNetwork(); }
        }

        public static List<Prompt> Prompts { get; } = new List<Prompt>();

        public static List<Android.App.Notification> Notifications { get; } = new List<Android.App.Notification>();

        public static Android.App.Application AppContext { get; private set; }

        public static Android.App.Activity Foreground { get; set; }

        static readonly Dictionary<Type, Android.App.Service> services = new Dictionary<Type, Android.App.Service>();

        /// <summary>Begins a launch of the app on this phone, with its data in dataDir.</summary>
        public static void Start(string dataDir)
        {
            Launch++;
            Looper = new MainLooper();
            DataDir = dataDir;
            Directory.CreateDirectory(FilesDir);
            Prompts.Clear();
            Notifications.Clear();
            services.Clear();
            Foreground = null;
            AppContext = new Android.App.Application();
            Android.Webkit.CookieManager.Reset();
            ApplyNetwork();
        }

        public static void Show(string kind, string text)
        {
            Output(kind + ": " + (text ?? "").Replace("\r", " ").Replace("\n", " "));
        }

        public static void Ask(Prompt prompt)
        {
            Prompts.Add(prompt);
            Show(prompt.Kind, Describe(prompt));
        }

        public static string Describe(Prompt prompt)
        {
            return prompt.Text + (prompt.Choices.Length > 0 ? " [" + string.Join(" / ", prompt.Choices) + "]" : "");
        }

        /// <summary>Answers the newest prompt that offers text as a choice, or whose text holds it.</summary>
        public static bool Answer(string text)
        {
            var prompt = Prompts.LastOrDefault(p => p.Choices.Contains(text)) ?? Prompts.LastOrDefault(p => p.Text.Contains(text));
            if (prompt == null)
            {
                return false;
            }
            Prompts.Remove(prompt);
            prompt.Answer(prompt.Choices.Contains(text) ? text : prompt.Choices.FirstOrDefault());
            return true;
        }

        public static void Notify(int id, Android.App.Notification notification)
        {
            notification.Id = id;
            int index = Notifications.FindIndex(n => n.Id == id);
            if (index >= 0)
            {
                Notifications[index] = notification;
            }
            else
            {
                Notifications.Add(notification);
            }
            Show("notification", (Notifications.IndexOf(notification) + 1) + ". " + notification.Title + " | " + notification.Text);
        }

        /// <summary>Taps the notification at a 1-based position.</summary>
        public static bool TapNotification(int number)
        {
            if (number < 1 || number > Notifications.Count)
            {
                return false;
            }
            var notification = Notifications[number - 1];
            if (notification.AutoCancel)
            {
                Notifications.Remove(notification);
            }
            notification.ContentIntent?.Send();
            return true;
        }

        /// <summary>Starts the service the intent names, or the one whose [IntentFilter] has its action.</summary>
        public static void StartService(Android.Content.Intent intent)
        {
            var type = intent.Component ?? AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => typeof(Android.App.Service).IsAssignableFrom(t) && t.GetCustomAttributes(typeof(Android.App.IntentFilterAttribute), false)
                    .Cast<Android.App.IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)));
            if (type == null)
            {
                Show("service", "no service for " + intent.Action);
                return;
            }
            Android.App.Service service;
            if (!services.TryGetValue(type, out service))
            {
                service = (Android.App.Service)Activator.CreateInstance(type);
                services[type] = service;
                service.OnCreate();
            }
            Show("service", type.Name + " started");
            service.OnStartCommand(intent, Android.App.StartCommandFlags.None, services.Count);
        }

        /// <summary>Brings an intent to the running activity, or to another app (shown).</summary>
        public static void StartActivity(Android.Content.Intent intent)
        {
            if (intent.Component != null && Foreground != null && intent.Component == Foreground.GetType())
            {
                Foreground.PerformNewIntent(intent);
            }
            else
            {
                Show("intent", intent.Action + " " + intent.Data + " " + intent.Component?.Name);
            }
        }

        static void ApplyNetwork()
        {
            // Nothing leaves the machine: with the network off, or no stand-in servers, requests go
            // to a loopback port where nobody listens.
            HttpClient.DefaultProxy = new WebProxy(networkOn && proxy != null ? proxy : "http://127.0.0.1:1");
        }
    }
}
