/*
 * Android implementation of INxLoginHelper. LoginNx sends the login request through
 * NetWorkForAndroid.SendRequest and saves the server's cookies to GlobleClass.CurUserInfo.
 * GetNxMessagaList fetches with a cookie string through GetHtmlString. SetLocalNotification shows
 * each message through ylHybridMsgConfig and then sounds and vibrates according to the user's
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

using Android.App;
using Android.Content;

[assembly: Xamarin.Forms.Dependency(typeof(TestMobileApp.Droid.NxLoginHelperForAndroid))]
namespace TestMobileApp.Droid
{
    /// <summary>
    /// 实现接口INxLoginHelper：内线服务器登录、消息获取和本地通知
    /// </summary>
    public class NxLoginHelperForAndroid : INxLoginHelper
    {
        /// <summary>
        /// 登录内线服务器，服务器设置的cookie保存到NxLoginCookies；失败返回"error:"加原因
        /// </summary>
        public string LoginNx(string url, List<KeyValueDataItem> headerData, string postData)
        {
            try
            {
                // The empty cookie string means no Cookie header is sent with the login request.
                using (HttpResponseMessage response = NetWorkForAndroid.SendRequest(url, headerData, postData, ""))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        // For example, "error:401 Unauthorized".
                        return "error:" + (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                    IEnumerable<string> setCookies;
                    // Set-Cookie values are joined into one Cookie header value. For example,
                    // "sid=ab; Path=/; HttpOnly" and "u=1; Expires=…" become "sid=ab; u=1". When
                    // the response has no Set-Cookie header, the previously stored cookies are
                    // kept.
                    if (response.Headers.TryGetValues("Set-Cookie", out setCookies))
                    {
                        //只保留name=value部分，可直接作为请求的Cookie
                        GlobleClass.CurUserInfo.NxLoginCookies = string.Join("; ", setCookies.Select(c => c.Split(';')[0].Trim()));
                    }
                    return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                }
            }
            catch (Exception ex)
            {
                return "error:" + ex.Message;
            }
        }

        public string GetNxMessagaList(string url, List<KeyValueDataItem> headerData, string cookieStr)
        {
            // A GET request, because the post data is empty, sent with the given cookies. Any
            // failure returns "".
            return new NetWorkForAndroid().GetHtmlString(url, headerData, "", cookieStr);
        }

        /// <summary>
        /// 每条消息一个通知，点击后打开MainActivity；按设置响铃、震动
        /// </summary>
        public void SetLocalNotification(List<ylHybridMessage> notifyData, Action notifyClicked)
        {
            // An empty or null list returns before any notification, sound or vibration.
            if (notifyData == null || notifyData.Count == 0)
            {
                return;
            }
            foreach (ylHybridMessage message in notifyData)
            {
                // "cfinx" is passed as the notify type and ends up as an extra in the intent each
                // notification opens.
                ylHybridMsgConfig.ShowNotification(global::Android.App.Application.Context, "内线消息", message, "cfinx");
            }
            // Sound and vibration happen once for the whole batch, not once per message.
            ISaveAndLoad saveAndLoad = new SaveAndLoadForAndroid();
            if (GlobleClass.CurUserInfo.IsHasSound)
            {
                saveAndLoad.PlaySoundWithBell();
            }
            if (GlobleClass.CurUserInfo.IsHasVibrator)
            {
                saveAndLoad.PlayVibrate();
            }
        }
    }
}
