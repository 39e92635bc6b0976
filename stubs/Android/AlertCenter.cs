// Stand-in for the Xamarin.Controls AlertCenter component: an in-app message banner. The device
// shows each message; answering it, or tapping its text, runs its action.
using System;
using AndroidStandIn;

namespace Xamarin.Controls
{
    public class AlertCenter
    {
        public static AlertCenter Default { get; } = new AlertCenter();

        public global::Android.Graphics.Color BackgroundColor { get; set; }

        public void Init(global::Android.App.Application application)
        {
        }

        public void PostMessage(string text, string title, int iconId, Action onTap)
        {
            DeviceState.Ask(new Prompt { Kind = "message", Text = title + " " + text, Choices = new string[0], Answer = choice => onTap?.Invoke() });
        }
    }
}
