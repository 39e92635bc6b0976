// Stand-in for Android.Webkit: a WebView that loads over HTTP for real (GET and POST, extra
// headers, its CookieManager's cookies, the process's proxy setting) and calls its WebViewClient
// on the main thread. It keeps the loaded document and its history, keeps and shows every script
// it is given, and answers only one expression, document.body.innerHTML, from the document it
// holds: it runs no other JavaScript. The stand-in servers have no TLS, so an https address is
// fetched as http through the proxy.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using AndroidStandIn;

namespace Android.Webkit
{
    public class WebView : Android.Views.View
    {
        sealed class Entry
        {
            public string Url;
            public HttpMethod Method = HttpMethod.Get;
            public IDictionary<string, string> Headers;
            public byte[] PostData;
            public string Data;
        }

        readonly MainLooper looper = DeviceState.Looper;
        readonly List<Entry> history = new List<Entry>();
        int current = -1;
        int loads;
        WebViewClient client = new WebViewClient();

        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        /// <summary>Stand-in: the document the view shows now.</summary>
        public string Document { get; private set; } = "";

        /// <summary>Stand-in: the scripts the app has given the document now shown.</summary>
        public List<string> Scripts { get; } = new List<string>();

        public void SetWebViewClient(WebViewClient client)
        {
            this.client = client;
        }

        public virtual void LoadUrl(string url)
        {
            LoadUrl(url, null);
        }

        public virtual void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
        {
            Open(new Entry { Url = url, Headers = additionalHttpHeaders }, true);
        }

        public virtual void PostUrl(string url, byte[] postData)
        {
            Open(new Entry { Url = url, Method = HttpMethod.Post, PostData = postData }, true);
        }

        public virtual void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Open(new Entry { Url = historyUrl ?? baseUrl ?? "about:blank", Data = data ?? "" }, true);
        }

        public bool CanGoBack()
        {
            return current > 0;
        }

        public virtual void GoBack()
        {
            if (current > 0)
            {
                current--;
                Open(history[current], false);
            }
        }

        public virtual void GoForward()
        {
            if (current < history.Count - 1)
            {
                current++;
                Open(history[current], false);
            }
        }

        public virtual void Reload()
        {
            if (current >= 0)
            {
                Open(history[current], false);
            }
        }

        public virtual void StopLoading()
        {
            // The fetch already under way still completes and stores its cookies; only its
            // callbacks are dropped, unlike Android, which stops the load.
            loads++;
        }

        public virtual void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            Scripts.Add(script);
            DeviceState.Show("script", script);
            string value = "null";
            if (script.Trim().TrimEnd(';') == "document.body.innerHTML")
            {
                var body = Regex.Match(Document, "<body[^>]*>(.*)</body>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                value = JsonSerializer.Serialize(body.Success ? body.Groups[1].Value : Document);
            }
            if (resultCallback != null)
            {
                looper.Post(() => resultCallback.OnReceiveValue(new Java.Lang.String(value)), 0);
            }
        }

        /// <summary>Stand-in: a tap on a link of the page. The client may take it; else the view loads it.</summary>
        public void FollowLink(string url)
        {
            if (!client.ShouldOverrideUrlLoading(this, url))
            {
                LoadUrl(url);
            }
        }

        void Open(Entry entry, bool addToHistory)
        {
            int load = ++loads;
            DeviceState.Show("load", entry.Url);
            looper.Post(() =>
            {
                if (load == loads)
                {
                    client.OnPageStarted(this, entry.Url, null);
                }
            }, 0);
            if (entry.Data != null)
            {
                looper.Post(() => Finish(load, entry, addToHistory, entry.Data, null), 0);
                return;
            }
            looper.BeginWork();
            Task.Run(() => Fetch(entry)).ContinueWith(fetch =>
            {
                looper.Post(() => Finish(load, entry, addToHistory, fetch.IsFaulted ? null : fetch.Result, fetch.Exception?.GetBaseException().Message), 0);
                looper.EndWork();
            });
        }

        static async Task<string> Fetch(Entry entry)
        {
            var address = new Uri(entry.Url);
            if (address.Scheme == "https")
            {
                address = new UriBuilder(address) { Scheme = "http", Port = address.IsDefaultPort ? 80 : address.Port }.Uri;
            }
            if (address.Scheme != "http")
            {
                throw new NotSupportedException("net::ERR_UNKNOWN_URL_SCHEME");
            }
            using (var http = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(30) })
            {
                var request = new HttpRequestMessage(entry.Method, address);
                if (entry.PostData != null)
                {
                    request.Content = new ByteArrayContent(entry.PostData);
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
                foreach (var header in entry.Headers ?? new Dictionary<string, string>())
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                string cookie = CookieManager.Instance.GetCookie(entry.Url);
                if (!string.IsNullOrEmpty(cookie))
                {
                    request.Headers.TryAddWithoutValidation("Cookie", cookie);
                }
                // HttpClient follows redirects itself, so only the last response's Set-Cookie
                // headers are kept and filed under the requested address, and Url stays that
                // address, whereas Android reports the redirect's target.
                var response = await http.SendAsync(request);
                IEnumerable<string> setCookies;
                if (response.Headers.TryGetValues("Set-Cookie", out setCookies))
                {
                    foreach (var setCookie in setCookies)
                    {
                        CookieManager.Instance.SetCookie(entry.Url, setCookie);
                    }
                }
                return await response.Content.ReadAsStringAsync();
            }
        }

        void Finish(int load, Entry entry, bool addToHistory, string document, string error)
        {
            if (load != loads)
            {
                return;
            }
            if (document == null)
            {
                // On failure this stub calls OnReceivedError and stops: Url, Document and history
                // stay as they were and OnPageFinished is not called, whereas Android also
                // finishes the load with its error page.
                DeviceState.Show("error", entry.Url + " " + error);
                client.OnReceivedError(this, ClientError.Connect, error, entry.Url);
                return;
            }
            // As Android does, the view's address is the normalised one (http://host becomes http://host/).
            Uri address;
            Url = entry.Data == null && Uri.TryCreate(entry.Url, UriKind.Absolute, out address) ? address.AbsoluteUri : entry.Url;
            Document = document;
            Scripts.Clear();
            if (addToHistory)
            {
                history.RemoveRange(current + 1, history.Count - current - 1);
                history.Add(entry);
                current = history.Count - 1;
            }
            DeviceState.Show("loaded", Url);
            client.OnPageFinished(this, Url);
        }
    }

    /// <summary>Kept and not acted on: the stand-in neither runs scripts nor zooms.</summary>
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }

        public bool BuiltInZoomControls { get; set; }

        public bool DisplayZoomControls { get; set; } = true;

        public void SetSupportZoom(bool support)
        {
        }
    }

    public enum ClientError
    {
        Connect = -6,
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            return false;
        }

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
        {
        }
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    /// <summary>The web views' cookies, kept for the launch under way.</summary>
    public sealed class CookieManager : Java.Lang.Object
    {
        readonly CookieContainer cookies = new CookieContainer();

        public static CookieManager Instance { get; private set; } = new CookieManager();

        internal static void Reset()
        {
            Instance = new CookieManager();
        }

        /// <summary>
        /// The setting is ignored and cookies are always accepted, unlike Android.
        /// </summary>
        public void SetAcceptCookie(bool accept)
        {
        }

        public void SetCookie(string url, string value)
        {
            lock (cookies)
            {
                try
                {
                    cookies.SetCookies(new Uri(url), value);
                }
                catch (CookieException)
                {
                    // Android drops a cookie it cannot read.
                }
            }
        }

        public string GetCookie(string url)
        {
            lock (cookies)
            {
                // With no cookie for the address this gives an empty string, where Android gives
                // null.
                return cookies.GetCookieHeader(new Uri(url));
            }
        }

        public void Flush()
        {
        }
    }
}
