using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AndroidStandIn;
using StandInDevice;
using StandInServers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TestMobileApp.Tests
{
    /// <summary>The stand-in servers, started once, and phones launched on them with a fresh data folder.</summary>
    public sealed class StandInFixture : IDisposable
    {
        public ServerHost Servers { get; } = ServerHost.Start();

        public SiteData Data => Servers.Data;

        public Phone Launch(string dataDir = null, bool networkOn = true, ServerHost servers = null)
        {
            var phone = new Phone(dataDir ?? NewDataDir(), (servers ?? Servers).ProxyAddress) { NetworkOn = networkOn };
            phone.Launch();
            phone.Do("wait 1");
            return phone;
        }

        public static string NewDataDir()
        {
            return Path.Combine(Path.GetTempPath(), "testmobileapp-tests", Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            Servers.Dispose();
        }
    }

    [CollectionDefinition(Name)]
    public class StandInCollection : ICollectionFixture<StandInFixture>
    {
        public const string Name = "stand-in";
    }

    /// <summary>The device lines a person types, and reading what the phone printed.</summary>
    public static class PhoneActions
    {
        /// <summary>The address the login form's script makes for a login, the name and password escaped as encodeURIComponent does.</summary>
        public static string Login(string user, string password, bool remember = true, int hq = 0, int nx = 0)
        {
            return "click winform:<hqselect>" + hq + " </hqselect><nxselect>" + nx + "</nxselect><username>" + Uri.EscapeDataString(user) + "</username><pwd>" + Uri.EscapeDataString(password) + "</pwd><ischeck>" + (remember ? "true" : "false") + "</ischeck>";
        }

        public static readonly string Guest = Login("guest", "guest");

        /// <summary>Runs the actions in order and returns all that they printed.</summary>
        public static List<string> Run(this Phone phone, params string[] actions)
        {
            return actions.SelectMany(phone.Do).ToList();
        }

        /// <summary>Logs in and waits for the main screen's pages (IntialControl runs 3 s after it appears).</summary>
        public static List<string> LogIn(this Phone phone, string loginAction)
        {
            return phone.Run(loginAction, "wait 1", "wait 4");
        }

        public static string Line(this IEnumerable<string> lines, string start)
        {
            var line = lines.FirstOrDefault(l => l.StartsWith(start));
            Assert.True(line != null, "no line starting with \"" + start + "\" in:\n" + string.Join("\n", lines));
            return line;
        }

        /// <summary>Clicks the front page's link showing text, as the screen lists it.</summary>
        public static IReadOnlyList<string> ClickLink(this Phone phone, string text)
        {
            var links = phone.Do("screen").Where(l => l.StartsWith("link ")).ToList();
            string link = links.FirstOrDefault(l => l.Contains(": " + text + " -> "));
            Assert.True(link != null, "no link showing " + text + " in:\n" + string.Join("\n", links));
            return phone.Do("click " + link.Substring(5, link.IndexOf(':') - 5));
        }

        /// <summary>Taps the message bar, on whatever text it shows now.</summary>
        public static IReadOnlyList<string> TapMessageBar(this Phone phone)
        {
            string shown = phone.Do("screen").Line("text: ").Substring("text: ".Length).Split(" | ").Last(t => !t.EndsWith(".png"));
            return phone.Do("tap " + shown);
        }

        /// <summary>Taps the notification whose text ends with text.</summary>
        public static IReadOnlyList<string> TapNotification(this Phone phone, string text)
        {
            string notification = phone.Do("screen").Last(l => l.StartsWith("notification ") && l.EndsWith("| " + text));
            return phone.Do("notification " + notification.Substring(13, notification.IndexOf(':') - 13));
        }

        /// <summary>Dismisses the newest action sheet without a choice, as a tap outside it does.</summary>
        public static IReadOnlyList<string> DismissSheet(this Phone phone)
        {
            var sheet = DeviceState.Prompts.Last(p => p.Kind == "sheet");
            DeviceState.Prompts.Remove(sheet);
            sheet.Answer(null);
            return phone.Do("wait 0");
        }

        public static MainContentPage MainScreen()
        {
            return Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack.OfType<MainContentPage>().Last();
        }

        public static string File(this Phone phone, string name)
        {
            string path = Path.Combine(phone.DataDir, "files", name);
            return System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path) : null;
        }
    }
}
