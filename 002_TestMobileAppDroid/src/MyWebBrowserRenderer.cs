/*
 * Bridges the shared MyWebBrowser element to a native Android WebView. Events raised by the
 * element drive calls on the WebView, and WebView callbacks come back as calls on the element.
 * OnElementChanged creates the native control once, and Subscribe moves the event handlers from
 * the old element to the new one. One main-looper Handler drives two things: a repeating timer
 * that posts itself again after each tick, and a one-shot load timeout that PageStarted arms and
 * PageFinished or PageError cancels. JavaScript results arrive later through
 * JavaScriptValueCallback into GetJSValueCallBackFun, not as return values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Webkit;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TestMobileApp.MyWebBrowser), typeof(TestMobileApp.Droid.MyWebBrowserRenderer))]
namespace TestMobileApp.Droid
{
    /// <summary>
    /// MyWebBrowser的安卓渲染器：用MyWebBrowserAndroid处理MyWebBrowser发出的每个事件，并回调它的加载、命令和定时器函数
    /// </summary>
    public class MyWebBrowserRenderer : ViewRenderer<MyWebBrowser, MyWebBrowserAndroid>
    {
        /// <summary>
        /// Every post and removal for the timer and the load timeout goes through this one Handler
        /// on the main looper, so those callbacks run on the UI thread, where Control may be
        /// touched.
        /// </summary>
        readonly Handler mainHandler = new Handler(Looper.MainLooper);
        /// <summary>
        /// Milliseconds between ticks, cast to long when posted, so 1500.7 becomes 1500. It is read
        /// each time a tick is posted, so a new interval takes effect from the next posting, not on
        /// a tick already queued.
        /// </summary>
        double timerInterval = 1000;
        bool isTimerRunning;
        /// <summary>
        /// Built once in the constructor so that PostDelayed and RemoveCallbacks are handed the
        /// same delegate.
        /// </summary>
        Action timerTick;
        /// <summary>
        /// The pending timeout of the current page load, or null when none is armed.
        /// CancelLoadTimeout clears it, and so does the action itself when it fires.
        /// </summary>
        Action loadTimeout;

        public MyWebBrowserRenderer(Context context) : base(context)
        {
            timerTick = OnTimerTick;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<MyWebBrowser> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                // The old element is detached first so its events no longer reach this WebView and
                // its timer stops.
                Subscribe(e.OldElement, false);
            }
            if (e.NewElement != null)
            {
                // The WebView is created once per renderer. A later element change reuses it and
                // only moves the subscriptions.
                if (Control == null)
                {
                    MyWebBrowserAndroid webView = new MyWebBrowserAndroid(Context);
                    // Page script must be enabled for the EvaluateJavascript requests below to
                    // run.
                    webView.Settings.JavaScriptEnabled = true;
                    // This client routes navigation decisions and page start, finish and error
                    // back into this renderer.
                    webView.SetWebViewClient(new MyWebViewClient(this));
                    SetNativeControl(webView);
                }
                Subscribe(e.NewElement, true);
            }
        }

        /// <summary>
        /// With isAdd true every handler is attached, and with false the same handlers are removed.
        /// Both branches must list the same pairs, or a handler stays attached to a replaced
        /// element.
        /// </summary>
        void Subscribe(MyWebBrowser browser, bool isAdd)
        {
            if (isAdd)
            {
                browser.MySetSupportZoomEvent += OnSetSupportZoom;
                browser.MyGoBackEvent += OnGoBack;
                browser.MyForwardEvent += OnForward;
                browser.MyReloadEvent += OnReload;
                browser.MyStopLoadingEvent += OnStopLoading;
                browser.MyLoadhtmlEvent += OnLoadHtml;
                browser.MyLoadUrlEvent += OnLoadUrl;
                browser.MyLoadUrlPostEvent += OnLoadUrlPost;
                browser.MyLoadUrlWithHeaderEvent += OnLoadUrlWithHeader;
                browser.MyLoadUrlPostHeaderEvent += OnLoadUrlWithHeader;
                browser.MyEvalJavaScriptEvent += OnEvalJavaScript;
                browser.DecryptHtmlCodeFunEvent += OnDecryptHtmlCode;
                browser.GetDivValueByHtmlIdEvent += OnGetDivValueByHtmlId;
                browser.GetDocumentBodyInnerHtmlEvent += OnGetDocumentBodyInnerHtml;
                browser.GetScreenShotImageSourceAtCurViewEvent += OnGetScreenShot;
                browser.SynWebviewCookieEvent += OnSynWebviewCookie;
                browser.InitialTimerEvent += OnInitialTimer;
                browser.SetTimerIntervalEvent += OnSetTimerInterval;
                browser.StartTimerEvent += OnStartTimer;
                browser.StopTimerEvent += OnStopTimer;
            }
            else
            {
                browser.MySetSupportZoomEvent -= OnSetSupportZoom;
                browser.MyGoBackEvent -= OnGoBack;
                browser.MyForwardEvent -= OnForward;
                browser.MyReloadEvent -= OnReload;
                browser.MyStopLoadingEvent -= OnStopLoading;
                browser.MyLoadhtmlEvent -= OnLoadHtml;
                browser.MyLoadUrlEvent -= OnLoadUrl;
                browser.MyLoadUrlPostEvent -= OnLoadUrlPost;
                browser.MyLoadUrlWithHeaderEvent -= OnLoadUrlWithHeader;
                browser.MyLoadUrlPostHeaderEvent -= OnLoadUrlWithHeader;
                browser.MyEvalJavaScriptEvent -= OnEvalJavaScript;
                browser.DecryptHtmlCodeFunEvent -= OnDecryptHtmlCode;
                browser.GetDivValueByHtmlIdEvent -= OnGetDivValueByHtmlId;
                browser.GetDocumentBodyInnerHtmlEvent -= OnGetDocumentBodyInnerHtml;
                browser.GetScreenShotImageSourceAtCurViewEvent -= OnGetScreenShot;
                browser.SynWebviewCookieEvent -= OnSynWebviewCookie;
                browser.InitialTimerEvent -= OnInitialTimer;
                browser.SetTimerIntervalEvent -= OnSetTimerInterval;
                browser.StartTimerEvent -= OnStartTimer;
                browser.StopTimerEvent -= OnStopTimer;
                // Detaching also stops the timer, so no tick calls into an element that has been
                // replaced.
                OnStopTimer(browser);
            }
        }

        #region 加载
        void OnSetSupportZoom(object obj, bool isSupportZoom)
        {
            Control.Settings.SetSupportZoom(isSupportZoom);
            Control.Settings.BuiltInZoomControls = isSupportZoom;
            // Pinch zoom follows isSupportZoom through BuiltInZoomControls, while the on-screen
            // zoom buttons stay hidden.
            Control.Settings.DisplayZoomControls = false;
        }

        void OnGoBack(object obj)
        {
            Control.GoBack();
        }

        void OnForward(object obj)
        {
            Control.GoForward();
        }

        void OnReload(object obj)
        {
            Control.Reload();
        }

        void OnStopLoading(object obj)
        {
            Control.StopLoading();
        }

        void OnLoadHtml(object obj, string htmlStr)
        {
            // With a null base URL, relative links and resources in htmlStr have no site to
            // resolve against. The text is passed on as UTF-8 HTML.
            Control.LoadDataWithBaseURL(null, htmlStr, "text/html", "UTF-8", null);
        }

        void OnLoadUrl(object obj, string url)
        {
            Control.LoadUrl(url);
        }

        void OnLoadUrlPost(object obj, string url, string postDataStr)
        {
            // PostUrl expects a form-encoded body, so postDataStr must already be encoded. A null
            // string is posted as an empty body.
            Control.PostUrl(url, Encoding.UTF8.GetBytes(postDataStr ?? ""));
        }

        void OnLoadUrlWithHeader(object obj, string url, List<KeyValueDataItem> headerData)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            // A null list loads the URL with no extra headers. A null value is sent as "". A
            // repeated key keeps its last value because the indexer overwrites: two "Accept" items
            // mean the second one is sent.
            foreach (KeyValueDataItem item in headerData ?? new List<KeyValueDataItem>())
            {
                headers[item.MyKey] = item.MyValue ?? "";
            }
            Control.LoadUrl(url, headers);
        }

        /// <summary>
        /// cookieStr为"name=value; name=value"的形式，逐个设置到该网址
        /// </summary>
        void OnSynWebviewCookie(object obj, string url, string cookieStr)
        {
            CookieManager cookieManager = CookieManager.Instance;
            // Cookies must be accepted for SetCookie to take effect on the pages that follow.
            cookieManager.SetAcceptCookie(true);
            // For example, "a=1; b=2;" splits into "a=1", " b=2" and "". The blank piece is
            // skipped, and the others are trimmed and set for url one by one.
            foreach (string cookie in (cookieStr ?? "").Split(';'))
            {
                if (!string.IsNullOrWhiteSpace(cookie))
                {
                    cookieManager.SetCookie(url, cookie.Trim());
                }
            }
            // Flush writes the cookies to persistent storage right away instead of waiting for the
            // WebView to do it.
            cookieManager.Flush();
        }
        #endregion

        #region JavaScript
        void OnEvalJavaScript(object obj, string jsStr)
        {
            // The result is discarded because no callback is given.
            Control.EvaluateJavascript(jsStr, null);
        }

        void OnGetDocumentBodyInnerHtml(object obj)
        {
            // The HTML comes back later through JavaScriptValueCallback, not from this call.
            Control.EvaluateJavascript("document.body.innerHTML", new JavaScriptValueCallback(this));
        }

        void OnGetDivValueByHtmlId(object obj, string htmlid)
        {
            Control.EvaluateJavascript("document.getElementById(" + JsonSerializer.Serialize(htmlid) + ").innerHTML", new JavaScriptValueCallback(this));
        }

        /// <summary>
        /// Unlike the other handlers, this one returns its result directly, from whichever
        /// IClsCrypto implementation DependencyService resolves.
        /// </summary>
        string OnDecryptHtmlCode(string htmlcode, string password)
        {
            return DependencyService.Get<IClsCrypto>().Decrypt(htmlcode, password);
        }

        /// <summary>
        /// EvaluateJavascript的结果是JSON，取出其中的字符串交给GetJSValueCallBackFun
        /// </summary>
        class JavaScriptValueCallback : Java.Lang.Object, IValueCallback
        {
            readonly MyWebBrowserRenderer renderer;

            public JavaScriptValueCallback(MyWebBrowserRenderer renderer)
            {
                this.renderer = renderer;
            }

            /// <summary>
            /// EvaluateJavascript hands back JSON text. A string arrives quoted, so
            /// "\"&lt;p&gt;hi&lt;/p&gt;\"" is deserialized to &lt;p&gt;hi&lt;/p&gt;. A number such
            /// as 42 passes through as the text 42. JSON null becomes "".
            /// </summary>
            public void OnReceiveValue(Java.Lang.Object value)
            {
                // A null Java value is treated the same as JSON null.
                string jsonValue = value == null ? "null" : value.ToString();
                string jsReturnValue = "";
                if (jsonValue.StartsWith("\""))
                {
                    jsReturnValue = JsonSerializer.Deserialize<string>(jsonValue);
                }
                else if (jsonValue != "null")
                {
                    jsReturnValue = jsonValue;
                }
                // If the renderer lost its element before the script finished, the result is
                // dropped.
                renderer.Element?.GetJSValueCallBackFun(jsReturnValue);
            }
        }
        #endregion

        /// <summary>
        /// 当前界面的截图
        /// </summary>
        ImageSource OnGetScreenShot()
        {
            // CreateBitmap rejects a zero size, so before layout, when Width and Height are 0, a
            // 1×1 bitmap is drawn instead.
            Bitmap bitmap = Bitmap.CreateBitmap(Math.Max(1, Control.Width), Math.Max(1, Control.Height), Bitmap.Config.Argb8888);
            Control.Draw(new Canvas(bitmap));
            MemoryStream stream = new MemoryStream();
            // PNG is lossless, so the quality argument of 100 has no effect on the output.
            bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
            byte[] imageBytes = stream.ToArray();
            // The bytes are captured once, and each call of the factory opens a new stream over
            // them, so the ImageSource can be read more than once.
            return ImageSource.FromStream(() => new MemoryStream(imageBytes));
        }

        #region 定时器
        void OnInitialTimer(object obj)
        {
            // Initializing only stops a running timer. The interval keeps its current value.
            OnStopTimer(obj);
        }

        void OnSetTimerInterval(object obj, double intervalTime)
        {
            timerInterval = intervalTime;
        }

        void OnStartTimer(object obj)
        {
            // The guard keeps a second start from beginning a second chain of posts, so there is
            // still one tick per interval.
            if (!isTimerRunning)
            {
                isTimerRunning = true;
                mainHandler.PostDelayed(timerTick, (long)timerInterval);
            }
        }

        void OnStopTimer(object obj)
        {
            isTimerRunning = false;
            // The flag is cleared and any queued tick is removed, so a tick that is already
            // running will not post another one.
            mainHandler.RemoveCallbacks(timerTick);
        }

        /// <summary>
        /// Each tick is posted after the previous handler returns, so the period is the interval
        /// plus the handler's run time. For example, a 1000 ms interval with a 200 ms
        /// TimerElapsedFun gives about 1200 ms between ticks.
        /// </summary>
        void OnTimerTick()
        {
            if (isTimerRunning)
            {
                Element?.TimerElapsedFun();
                // Checked again because TimerElapsedFun may stop the timer. Without this check the
                // tick would post itself again anyway.
                if (isTimerRunning)
                {
                    mainHandler.PostDelayed(timerTick, (long)timerInterval);
                }
            }
        }
        #endregion

        #region WebViewClient
        /// <summary>
        /// Any pending timeout is cancelled before a new one is armed, so a redirect or a new
        /// navigation restarts the countdown instead of letting an old one fire against the new
        /// page.
        /// </summary>
        void PageStarted(string url)
        {
            //超过MyTimerOut秒仍未加载完成则停止加载并报错
            CancelLoadTimeout();
            loadTimeout = () =>
            {
                // Cleared first so that a later CancelLoadTimeout does not try to remove an action
                // that has already run.
                loadTimeout = null;
                Control.StopLoading();
                Element?.myLoadError(url, "timeout");
            };
            // MyTimerOut is in seconds and is converted to milliseconds before the cast, so 2.5
            // becomes 2500 ms.
            mainHandler.PostDelayed(loadTimeout, (long)(Element.MyTimerOut * 1000));
            Element.myLoadStarted(url);
        }

        void PageFinished(string url)
        {
            CancelLoadTimeout();
            // CurUrl changes only when a load finishes, so it names the last page that fully
            // loaded.
            Element.CurUrl = url;
            Element.myLoadFinished(url);
        }

        void PageError(string url, string description)
        {
            // Cancelling here keeps a failed load from also being reported later as "timeout".
            CancelLoadTimeout();
            Element.myLoadError(url, description);
        }

        void CancelLoadTimeout()
        {
            if (loadTimeout != null)
            {
                mainHandler.RemoveCallbacks(loadTimeout);
                loadTimeout = null;
            }
        }

        /// <summary>
        /// Nested so it can call the renderer's private Page methods.
        /// </summary>
        class MyWebViewClient : WebViewClient
        {
            readonly MyWebBrowserRenderer renderer;

            public MyWebViewClient(MyWebBrowserRenderer renderer)
            {
                this.renderer = renderer;
            }

            public override bool ShouldOverrideUrlLoading(global::Android.Webkit.WebView view, string url)
            {
                // Returning true stops the WebView from loading url. That happens whenever
                // myShouldStartLoad answers false.
                return !renderer.Element.myShouldStartLoad(url);
            }

            public override void OnPageStarted(global::Android.Webkit.WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
                renderer.PageStarted(url);
            }

            public override void OnPageFinished(global::Android.Webkit.WebView view, string url)
            {
                base.OnPageFinished(view, url);
                renderer.PageFinished(url);
            }

            public override void OnReceivedError(global::Android.Webkit.WebView view, ClientError errorCode, string description, string failingUrl)
            {
                base.OnReceivedError(view, errorCode, description, failingUrl);
                renderer.PageError(failingUrl, description);
            }
        }
        #endregion
    }
}
