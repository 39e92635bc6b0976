// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init sets up Xamarin.Forms on the device's
// main looper and collects the [assembly: ExportRenderer] and [assembly: Dependency]
// registrations; FormsApplicationActivity shows the application's pages, creating the registered
// renderers of their views, and answers DisplayAlert and DisplayActionSheet through the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AndroidStandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static global::Android.Content.Context Context { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new Platform.Android.AndroidPlatformServices(DeviceState.Looper);
            Ticker.SetDefault(Device.PlatformServices.CreateTicker());
            Device.Info = new Platform.Android.AndroidDeviceInfo();
            // The idiom is always Phone in this stub, whatever the screen; Xamarin.Forms on
            // Android picks Tablet when the smallest screen width is 600 dp or more.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            DeviceState.Show("forms", "initialised");
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        /// <summary>The native view that shows the element.</summary>
        global::Android.Views.View View { get; }

        void SetElement(VisualElement element);
    }

    public class ViewRenderer<TView, TNativeView> : global::Android.Views.View, IVisualElementRenderer
        where TView : View
        where TNativeView : global::Android.Views.View
    {
        public ViewRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        /// <summary>
        /// This stub gives the native control here, unlike Xamarin.Forms, whose renderer returns
        /// itself as the view that holds the control.
        /// </summary>
        global::Android.Views.View IVisualElementRenderer.View => Control;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
            {
                oldElement.SizeChanged -= OnElementSizeChanged;
            }
            Element = (TView)element;
            Element.SizeChanged += OnElementSizeChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        void OnElementSizeChanged(object sender, EventArgs e)
        {
            Control?.Layout(0, 0, (int)Math.Max(0, Element.Width), (int)Math.Max(0, Element.Height));
        }
    }

    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            IVisualElementRenderer renderer;
            return renderers.TryGetValue(element, out renderer) ? renderer : null;
        }

        /// <summary>Marks the element and its descendants as shown, creating their registered renderers.</summary>
        internal static void Attach(Element element)
        {
            var visual = element as VisualElement;
            if (visual != null)
            {
                visual.IsPlatformEnabled = true;
                var handler = Registrar.Registered.GetHandlerTypeForObject(visual);
                if (GetRenderer(visual) == null && handler != null && typeof(IVisualElementRenderer).IsAssignableFrom(handler))
                {
                    var renderer = (IVisualElementRenderer)Activator.CreateInstance(handler, Forms.Context);
                    renderers.Add(visual, renderer);
                    renderer.SetElement(visual);
                }
            }
            foreach (var child in element.LogicalChildren.ToList())
            {
                Attach(child);
            }
        }
    }

    public class FormsApplicationActivity : global::Android.App.Activity
    {
        Application application;
        ModalNavigation navigation;
        bool paused;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            DeviceState.Show("application", application.GetType().FullName + " loaded");
            global::Xamarin.Forms.Application.Current = application;
            navigation = new ModalNavigation(application);
            application.NavigationProxy.Inner = navigation;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                var choices = new[] { alert.Accept, alert.Cancel }.Where(c => c != null).ToArray();
                Ask("alert", alert.Title + " " + alert.Message, choices, choice => alert.SetResult(choice == alert.Accept));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, "Xamarin.ShowActionSheet", (page, sheet) =>
            {
                var choices = sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(c => c != null).ToArray();
                Ask("sheet", sheet.Title, choices, sheet.SetResult);
            });
            navigation.Show(application.MainPage);
        }

        void Ask(string kind, string text, string[] choices, Action<string> answer)
        {
            if (Launch == DeviceState.Launch)
            {
                DeviceState.Ask(new Prompt { Kind = kind, Text = text, Choices = choices, Answer = answer });
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            application?.SendStart();
        }

        protected override void OnPause()
        {
            base.OnPause();
            paused = true;
            application?.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (paused)
            {
                paused = false;
                application?.SendResume();
            }
        }

        public override void OnBackPressed()
        {
            var page = navigation?.ModalStack.LastOrDefault() ?? application?.MainPage;
            if (page != null && page.SendBackButtonPressed())
            {
                return;
            }
            if (navigation != null && navigation.ModalStack.Count > 0)
            {
                navigation.PopModalAsync();
                return;
            }
            base.OnBackPressed();
        }
    }

    /// <summary>The application's modal navigation: the stack of pages shown over MainPage.</summary>
    sealed class ModalNavigation : INavigation
    {
        readonly Application application;
        readonly List<Page> modals = new List<Page>();

        public ModalNavigation(Application application)
        {
            this.application = application;
        }

        public IReadOnlyList<Page> ModalStack => modals.ToList();

        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        Page Top => modals.Count > 0 ? modals[modals.Count - 1] : application.MainPage;

        /// <summary>Shows the application's MainPage.</summary>
        public void Show(Page page)
        {
            Present(null, page);
        }

        /// <summary>Shows a page over another: renderers for it and for what is added to it later, and the pages a NavigationPage pushes.</summary>
        void Present(Page leaving, Page page)
        {
            page.DescendantAdded += (sender, e) => Platform.Attach(e.Element);
            if (page is NavigationPage navigationPage)
            {
                navigationPage.Pushed += (sender, e) => Replace(navigationPage.Navigation.NavigationStack.Reverse().Skip(1).FirstOrDefault(), e.Page);
                navigationPage.Popped += (sender, e) => Replace(e.Page, navigationPage.CurrentPage);
            }
            Platform.Attach(page);
            Replace(leaving, page);
        }

        /// <summary>Layout to the screen, Disappearing for the page leaving and Appearing for the one coming.</summary>
        static void Replace(Page leaving, Page coming)
        {
            leaving?.SendDisappearing();
            coming.Layout(new Rectangle(0, 0, DeviceState.ScreenWidth, DeviceState.ScreenHeight));
            var shown = (coming as NavigationPage)?.CurrentPage ?? coming;
            DeviceState.Show("page", shown.GetType().Name + " " + shown.Title);
            coming.SendAppearing();
        }

        public Task PushModalAsync(Page page)
        {
            return PushModalAsync(page, true);
        }

        public Task PushModalAsync(Page page, bool animated)
        {
            var leaving = Top;
            page.Parent = application;
            page.NavigationProxy.Inner = application.NavigationProxy;
            modals.Add(page);
            Present(leaving, page);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync()
        {
            return PopModalAsync(true);
        }

        public Task<Page> PopModalAsync(bool animated)
        {
            var page = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            Replace(page, Top);
            return Task.FromResult(page);
        }

        public void InsertPageBefore(Page page, Page before)
        {
            throw new InvalidOperationException("InsertPageBefore is not supported globally on Android, please use a NavigationPage.");
        }

        public Task<Page> PopAsync()
        {
            return PopAsync(true);
        }

        public Task<Page> PopAsync(bool animated)
        {
            throw new InvalidOperationException("PopAsync is not supported globally on Android, please use a NavigationPage.");
        }

        public Task PopToRootAsync()
        {
            return PopToRootAsync(true);
        }

        public Task PopToRootAsync(bool animated)
        {
            throw new InvalidOperationException("PopToRootAsync is not supported globally on Android, please use a NavigationPage.");
        }

        public Task PushAsync(Page page)
        {
            return PushAsync(page, true);
        }

        public Task PushAsync(Page page, bool animated)
        {
            throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        }

        public void RemovePage(Page page)
        {
            throw new InvalidOperationException("RemovePage is not supported globally on Android, please use a NavigationPage.");
        }
    }

    sealed class AndroidPlatformServices : IPlatformServices
    {
        readonly MainLooper looper;

        public AndroidPlatformServices(MainLooper looper)
        {
            this.looper = looper;
        }

        public bool IsInvokeRequired => !looper.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// This stub always answers Light, unlike Xamarin.Forms, which reads the night mode of the
        /// device's configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            looper.Post(action, 0);
        }

        public Ticker CreateTicker()
        {
            return new LooperTicker(looper);
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            // This stub uses one fixed table and ignores targetElementType and useOldSizes,
            // whereas Xamarin.Forms gives a different set of sizes when useOldSizes is set.
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            // This stub returns the body stream whatever the status code, while Xamarin.Forms
            // returns null for a response that is not successful.
            var response = await new HttpClient().GetAsync(uri, cancellationToken);
            return await response.Content.ReadAsStreamAsync();
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            // This stub throws, while Xamarin.Forms returns the application's isolated storage.
            throw new NotSupportedException("the stand-in has no isolated storage");
        }

        public void OpenUriAction(Uri uri)
        {
            // This stub only prints the address, while Xamarin.Forms starts an activity to view
            // it.
            DeviceState.Show("open", uri.ToString());
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Action tick = null;
            tick = () =>
            {
                if (callback())
                {
                    looper.Post(tick, (long)interval.TotalMilliseconds);
                }
            };
            looper.Post(tick, (long)interval.TotalMilliseconds);
        }

        public void QuitApplication()
        {
            DeviceState.Show("activity", "quit");
        }

        /// <summary>The stand-in measures a native view as what it asks for, else 40 by 40, within the constraints.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            double width = view.WidthRequest >= 0 ? view.WidthRequest : 40;
            double height = view.HeightRequest >= 0 ? view.HeightRequest : 40;
            return new SizeRequest(new Size(Math.Min(width, widthConstraint), Math.Min(height, heightConstraint)));
        }
    }

    /// <summary>Drives animations from the main looper, a frame every 16 ms of device time.</summary>
    sealed class LooperTicker : Ticker
    {
        readonly MainLooper looper;
        int running;

        public LooperTicker(MainLooper looper)
        {
            this.looper = looper;
        }

        protected override void EnableTimer()
        {
            int timer = ++running;
            Action frame = null;
            frame = () =>
            {
                if (timer == running)
                {
                    SendSignals(16);
                    looper.Post(frame, 16);
                }
            };
            looper.Post(frame, 16);
        }

        protected override void DisableTimer()
        {
            running++;
        }
    }

    sealed class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Screen sizes come from DeviceState with a fixed factor of 2 in this stub, unlike
        /// Xamarin.Forms, which reads the display's density.
        /// </summary>
        public override Size PixelScreenSize => new Size(DeviceState.ScreenWidth * 2, DeviceState.ScreenHeight * 2);

        public override Size ScaledScreenSize => new Size(DeviceState.ScreenWidth, DeviceState.ScreenHeight);

        public override double ScalingFactor => 2;
    }

    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            // This stub returns an empty dictionary, while Xamarin.Forms fills it with its device
            // styles.
            return new ResourceDictionary();
        }
    }
}
