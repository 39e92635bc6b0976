// Stand-in for the phone as a person uses it. It launches the activity whose [Activity] has
// MainLauncher = true in the built head, as Android would, and carries out the device actions
// (wait, screen, click, tap, back, answer, home, resume, network, notification, quit) on the main
// thread, printing what the app shows and does, one line an event.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.App;
using WebView = Android.Webkit.WebView;
using AndroidStandIn;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace StandInDevice
{
    public sealed class Phone
    {
        readonly List<string> log = new List<string>();
        readonly Action<string> output;
        readonly string proxy;
        Activity activity;

        /// <param name="dataDir">The app's data folder (files and shared_prefs), kept between launches.</param>
        /// <param name="proxy">The address of the stand-in servers, the phone's network.</param>
        /// <param name="output">Where each line the phone prints goes, besides Log.</param>
        public Phone(string dataDir, string proxy, Action<string> output = null)
        {
            DataDir = dataDir;
            this.proxy = proxy;
            this.output = output;
        }

        public string DataDir { get; }

        /// <summary>Whether the network is on at the launch.</summary>
        public bool NetworkOn { get; set; } = true;

        public IReadOnlyList<string> Log => log;

        public bool Running => activity != null;

        /// <summary>Starts the app, as a tap on its icon would, and returns what it printed.</summary>
        public IReadOnlyList<string> Launch()
        {
            int start = log.Count;
            DeviceState.Output = Print;
            DeviceState.Proxy = proxy;
            DeviceState.NetworkOn = NetworkOn;
            DeviceState.Start(DataDir);
            var launcher = FindMainLauncher();
            activity = (Activity)Activator.CreateInstance(launcher);
            DeviceState.Show("activity", launcher.Name + " created");
            RunOnMainThread(() =>
            {
                activity.PerformCreate(null);
                activity.PerformStart();
                activity.PerformResume();
            });
            return log.Skip(start).ToList();
        }

        /// <summary>Carries out one device action and returns what it printed.</summary>
        public IReadOnlyList<string> Do(string action)
        {
            int start = log.Count;
            string[] words = action.Trim().Split(new[] { ' ' }, 2);
            string argument = words.Length > 1 ? words[1].Trim() : "";
            double seconds;
            int number;
            switch (words[0])
            {
                case "wait" when double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds):
                    DeviceState.Looper.Run((long)(seconds * 1000));
                    break;
                case "screen":
                    RunOnMainThread(Screen);
                    break;
                case "click":
                    RunOnMainThread(() => Click(argument));
                    break;
                case "tap":
                    RunOnMainThread(() => Tap(argument));
                    break;
                case "back":
                    RunOnMainThread(activity.PerformBackKey);
                    break;
                case "answer":
                    RunOnMainThread(() =>
                    {
                        if (!DeviceState.Answer(argument))
                        {
                            DeviceState.Show("device", "nothing to answer with " + argument);
                        }
                    });
                    break;
                case "home":
                    RunOnMainThread(activity.PerformPause);
                    break;
                case "resume":
                    // Returning to an app on Android calls onRestart, onStart and onResume. Here
                    // only the resume step runs, so no restart or start step comes first.
                    RunOnMainThread(activity.PerformResume);
                    break;
                case "network":
                    DeviceState.NetworkOn = argument != "off";
                    DeviceState.Show("network", DeviceState.NetworkOn ? "on" : "off");
                    break;
                case "notification" when int.TryParse(argument, out number):
                    RunOnMainThread(() =>
                    {
                        if (!DeviceState.TapNotification(number))
                        {
                            DeviceState.Show("device", "no notification " + argument);
                        }
                    });
                    break;
                case "quit":
                    RunOnMainThread(() =>
                    {
                        activity.PerformPause();
                        activity.PerformDestroy();
                    });
                    DeviceState.Show("activity", "quit");
                    activity = null;
                    break;
                default:
                    DeviceState.Show("device", "unknown action: " + action);
                    break;
            }
            return log.Skip(start).ToList();
        }

        void Print(string line)
        {
            log.Add(line);
            output?.Invoke(line);
        }

        static void RunOnMainThread(Action action)
        {
            DeviceState.Looper.Post(action, 0);
            DeviceState.Looper.Run(0);
        }

        static Type FindMainLauncher()
        {
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (Exception)
                {
                    continue;
                }
                var launcher = types.FirstOrDefault(t => t.GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().Any(a => a.MainLauncher));
                if (launcher != null)
                {
                    return launcher;
                }
            }
            throw new InvalidOperationException("no activity with MainLauncher = true beside " + AppContext.BaseDirectory);
        }

        #region what the screen shows
        static Page TopPage()
        {
            var application = Xamarin.Forms.Application.Current;
            var page = application.NavigationProxy.ModalStack.LastOrDefault() ?? application.MainPage;
            return (page as NavigationPage)?.CurrentPage ?? page;
        }

        /// <summary>The NavigationPage shown with a page pushed on its root, whose bar has a back arrow.</summary>
        static NavigationPage PushedPages()
        {
            var application = Xamarin.Forms.Application.Current;
            var navigation = application.NavigationProxy.ModalStack.LastOrDefault() ?? application.MainPage;
            return navigation is NavigationPage pages && pages.Navigation.NavigationStack.Count > 1 ? pages : null;
        }

        /// <summary>The visible elements of the top page, in drawing order (the last on top).</summary>
        static IEnumerable<Element> Visible(Element element)
        {
            var visual = element as VisualElement;
            if (visual != null && !visual.IsVisible)
            {
                yield break;
            }
            yield return element;
            foreach (var child in element.LogicalChildren.ToList())
            {
                foreach (var descendant in Visible(child))
                {
                    yield return descendant;
                }
            }
        }

        static string TextOf(Element element)
        {
            var label = element as Label;
            var button = element as Button;
            var image = element as Image;
            return label != null ? label.Text : button != null ? button.Text : (image?.Source as FileImageSource)?.File;
        }

        static IEnumerable<KeyValuePair<Cell, string>> Rows(ListView list)
        {
            var items = list.TemplatedItems;
            for (int i = 0; i < items.Count; i++)
            {
                var cell = items[i];
                var view = (cell as ViewCell)?.View;
                string text = view == null ? cell.ToString() : string.Join(" | ", Visible(view).Select(TextOf).Where(t => !string.IsNullOrEmpty(t)));
                yield return new KeyValuePair<Cell, string>(cell, text);
            }
        }

        static WebView FrontWebView()
        {
            return Visible(TopPage()).OfType<VisualElement>().Select(e => Platform.GetRenderer(e)?.View as WebView).LastOrDefault(w => w != null);
        }

        static void Screen()
        {
            var page = TopPage();
            var elements = Visible(page).ToList();
            DeviceState.Show("screen", page.GetType().Name + " " + page.Title);
            if (PushedPages() != null)
            {
                DeviceState.Show("navigation bar", "← " + page.Title);
            }
            DeviceState.Show("text", string.Join(" | ", elements.Select(TextOf).Where(t => !string.IsNullOrEmpty(t))));
            foreach (var list in elements.OfType<ListView>())
            {
                int number = 1;
                foreach (var row in Rows(list))
                {
                    DeviceState.Show("row " + number++, row.Value);
                }
            }
            var web = FrontWebView();
            if (web != null)
            {
                DeviceState.Show("web", web.Url);
                DeviceState.Show("web text", WebText(web.Document));
                int number = 1;
                foreach (var link in Links(web))
                {
                    DeviceState.Show("link " + number++, link.Key + " -> " + link.Value);
                }
            }
            foreach (var prompt in DeviceState.Prompts)
            {
                DeviceState.Show("open " + prompt.Kind, DeviceState.Describe(prompt));
            }
            foreach (var notification in DeviceState.Notifications)
            {
                DeviceState.Show("notification " + (DeviceState.Notifications.IndexOf(notification) + 1), notification.Title + " | " + notification.Text);
            }
        }

        /// <summary>The page's links as (text, address), the addresses made absolute against the page.</summary>
        public static List<KeyValuePair<string, string>> Links(WebView web)
        {
            return Regex.Matches(web.Document ?? "", "<a\\b[^>]*?\\bhref\\s*=\\s*([\"'])(.*?)\\1[^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase)
                .Select(m => new KeyValuePair<string, string>(WebText(m.Groups[3].Value), Resolve(web.Url, WebUtility.HtmlDecode(m.Groups[2].Value))))
                .ToList();
        }

        static string Resolve(string pageUrl, string href)
        {
            Uri page;
            if (Regex.IsMatch(href, "^[a-zA-Z][a-zA-Z0-9+.-]*:") || !Uri.TryCreate(pageUrl, UriKind.Absolute, out page) || !page.Scheme.StartsWith("http"))
            {
                return href;
            }
            return new Uri(page, href).ToString();
        }

        /// <summary>The text a person reads on the page: form fields as [value], [x] or [ ], passwords as stars, the chosen option marked *.</summary>
        static string WebText(string html)
        {
            html = Regex.Replace(html ?? "", "<(script|style)\\b.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<input\\b[^>]*>", m =>
            {
                string type = Regex.Match(m.Value, "type\\s*=\\s*['\"]?(\\w+)", RegexOptions.IgnoreCase).Groups[1].Value.ToLowerInvariant();
                string value = Regex.Match(m.Value, "value\\s*=\\s*(['\"])(.*?)\\1", RegexOptions.IgnoreCase).Groups[2].Value;
                if (type == "checkbox")
                {
                    return Regex.IsMatch(m.Value, "\\bchecked\\b", RegexOptions.IgnoreCase) ? " [x] " : " [ ] ";
                }
                return " [" + (type == "password" ? new string('*', WebUtility.HtmlDecode(value).Length) : value) + "] ";
            }, RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<option\\b[^>]*\\bselected\\b[^>]*>", " *", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<[^>]+>", " ");
            return Regex.Replace(WebUtility.HtmlDecode(html), "\\s+", " ").Trim();
        }
        #endregion

        #region what a person does
        static void Click(string argument)
        {
            var web = FrontWebView();
            if (web == null)
            {
                DeviceState.Show("device", "no web page to click");
                return;
            }
            int number;
            var links = Links(web);
            if (int.TryParse(argument, out number) && (number < 1 || number > links.Count))
            {
                DeviceState.Show("device", "no link " + number);
                return;
            }
            string address = int.TryParse(argument, out number) ? links[number - 1].Value : Resolve(web.Url, argument);
            DeviceState.Show("click", address);
            web.FollowLink(address);
        }

        /// <summary>Taps the navigation bar's back arrow (←), else the topmost button, tappable view or list row showing text (exactly, else in part), or an image by file name.</summary>
        static void Tap(string text)
        {
            if (text == "←" && PushedPages() != null)
            {
                DeviceState.Show("tap", "← (navigation bar)");
                PushedPages().PopAsync();
                return;
            }
            var elements = Visible(TopPage()).Reverse().ToList();
            foreach (var exact in new[] { true, false })
            {
                foreach (var element in elements)
                {
                    string shown = TextOf(element);
                    bool matches = shown != null && (exact ? shown == text : shown.Contains(text));
                    var button = element as Button;
                    if (matches && button != null)
                    {
                        DeviceState.Show("tap", text);
                        button.SendClicked();
                        return;
                    }
                    if (matches && TapGestureOf(element, out View tapped) is TapGestureRecognizer gesture)
                    {
                        DeviceState.Show("tap", text);
                        gesture.SendTapped(tapped);
                        return;
                    }
                    var list = element as ListView;
                    if (list != null)
                    {
                        var rows = Rows(list).ToList();
                        int index = rows.FindIndex(r => exact ? r.Value == text : r.Value.Contains(text));
                        if (index >= 0)
                        {
                            DeviceState.Show("tap", "row " + (index + 1) + ": " + rows[index].Value);
                            list.NotifyRowTapped(index, rows[index].Key);
                            return;
                        }
                    }
                }
            }
            if (DeviceState.Prompts.Any(p => p.Text.Contains(text)))
            {
                DeviceState.Show("tap", text);
                DeviceState.Answer(text);
            }
            else
            {
                DeviceState.Show("device", "nothing to tap showing " + text);
            }
        }

        /// <summary>The tap recogniser of the element or of its nearest ancestor that has one.</summary>
        static TapGestureRecognizer TapGestureOf(Element element, out View tapped)
        {
            for (var current = element; current != null; current = current.Parent)
            {
                var view = current as View;
                var gesture = view?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (gesture != null)
                {
                    tapped = view;
                    return gesture;
                }
            }
            tapped = null;
            return null;
        }
        #endregion
    }
}
