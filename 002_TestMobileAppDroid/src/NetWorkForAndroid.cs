/*
 * Android implementation of INetWork. It provides URL encoding and decoding through
 * Android.Net.Uri, a connectivity check and a blocking HTTP fetch. SendRequest builds and sends
 * one request and is also used by NxLoginHelperForAndroid. GetHtmlString wraps it and turns any
 * failure into "".
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

using Android.Content;
using Android.Net;

[assembly: Xamarin.Forms.Dependency(typeof(TestMobileApp.Droid.NetWorkForAndroid))]
namespace TestMobileApp.Droid
{
    /// <summary>
    /// 实现接口INetWork
    /// </summary>
    public class NetWorkForAndroid : INetWork
    {
        /// <summary>
        /// 网址编码，保留网址中的分隔符
        /// </summary>
        public string YlWebUrlEnCodeString(string url)
        {
            // Characters in the allow list are kept as they are, and all others are
            // percent-encoded as UTF-8. For example, "a b/c?x=中" becomes "a%20b/c?x=%E4%B8%AD".
            // Because % is in the list, escapes already in the URL are not encoded a second time.
            return Android.Net.Uri.Encode(url, ":/?#[]@&=+$,;%");
        }

        public string YlWebUrlDeCodeString(string url)
        {
            return Android.Net.Uri.Decode(url);
        }

        /// <summary>
        /// 当前是否有已连接的网络
        /// </summary>
        public bool IsNetworkAvailable()
        {
            ConnectivityManager connectivityManager = (ConnectivityManager)global::Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
            NetworkInfo activeNetwork = connectivityManager.ActiveNetworkInfo;
            // ActiveNetworkInfo is null when no network is active, which counts as unavailable.
            return activeNetwork != null && activeNetwork.IsConnected;
        }

        /// <summary>
        /// postData为空时GET，否则以表单POST；请求失败返回""
        /// </summary>
        public string GetHtmlString(string url, List<KeyValueDataItem> headerData, string postData, string cookieData)
        {
            try
            {
                using (HttpResponseMessage response = SendRequest(url, headerData, postData, cookieData))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return "";
                    }
                    // Blocks the calling thread until the whole body has been read as text.
                    return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                }
            }
            catch (Exception)
            {
                // Bad URLs, timeouts and network errors all give "", the same result as a
                // non-success status.
                return "";
            }
        }

        /// <summary>
        /// 发送请求：带上header和cookie，postData为空时GET，否则以表单POST
        /// </summary>
        public static HttpResponseMessage SendRequest(string url, List<KeyValueDataItem> headerData, string postData, string cookieData)
        {
            // A null or empty postData means GET, and anything else means POST.
            HttpRequestMessage request = new HttpRequestMessage(string.IsNullOrEmpty(postData) ? HttpMethod.Get : HttpMethod.Post, url);
            if (!string.IsNullOrEmpty(postData))
            {
                // postData is sent exactly as given, so it must already be form-encoded, for
                // example "a=1&b=2".
                request.Content = new StringContent(postData, Encoding.UTF8, "application/x-www-form-urlencoded");
            }
            if (headerData != null)
            {
                foreach (KeyValueDataItem item in headerData)
                {
                    // Header format is not validated. A key that HttpRequestMessage.Headers does
                    // not accept, such as Content-Type, makes the call return false, and that
                    // header is dropped without an error.
                    request.Headers.TryAddWithoutValidation(item.MyKey, item.MyValue ?? "");
                }
            }
            if (!string.IsNullOrEmpty(cookieData))
            {
                request.Headers.TryAddWithoutValidation("Cookie", cookieData);
            }
            // With UseCookies off, the handler does not manage cookies itself, so the hand-built
            // Cookie header above is what gets sent.
            using (HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false }))
            {
                client.Timeout = TimeSpan.FromSeconds(30);
                // By default SendAsync buffers the whole body before returning, so the content can
                // still be read after the client is disposed. Exceeding the 30-second timeout
                // throws, and GetHtmlString catches it.
                return client.SendAsync(request).GetAwaiter().GetResult();
            }
        }
    }
}
