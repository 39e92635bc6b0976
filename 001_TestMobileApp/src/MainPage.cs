/*
 * Test page with two buttons above a web view. The first button loads a fixed test address, and
 * the second asks the web view for the element with id "maincontent". The load-finished and
 * JS-value handlers are subscribed but have empty bodies. IntialWebview shows the header-based
 * load: it syncs login cookies for an address, then loads that address with user-identity values
 * as headers.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;

namespace TestMobileApp
{
    public class MainPage : ContentPage
    {
        public MainPage()
        {
            myWeb = new MyWebBrowser();
            myWeb.MySetSupportZoonFun(false);
            myWeb.BackgroundColor = Color.White;
            // Both events are subscribed here, but the handlers below do nothing yet.
            myWeb.MyLoadFinishedEvent += myWeb_MyLoadFinishedEvent;
            myWeb.GetJSValueCallBackEvent += myWeb_GetJSValueCallBackEvent;

            myWeb.HeightRequest = 200;
            myWeb.WidthRequest = 500;

            myWeb2 = new MyWebBrowser();
            myWeb2.MySetSupportZoonFun(false);
            myWeb2.BackgroundColor = Color.Lime;
            myWeb2.HeightRequest = 200;
            myWeb2.WidthRequest = 320;


            myEntry = new Entry();
            var btn1 = new Button
            {
                Text = "加载页面",
                TextColor = Color.Red,
            };
            btn1.Clicked += btn1_Clicked;

            var btn2 = new Button
            {
                Text = "解密",
                TextColor = Color.Red,
            };

            btn2.Clicked += btn2_Clicked;

            var sl = new StackLayout();
            sl.Children.Add(btn1);
            sl.Children.Add(btn2);
            sl.Children.Add(myWeb);

            Content = sl;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void myWeb_GetJSValueCallBackEvent(object obj, string strParam)
        {
        }

        private void btn2_Clicked(object sender, EventArgs e)
        {
            // Passes the element id to the web view; this handler does nothing with any result.
            myWeb.GetDivValueByHtmlId("maincontent");
        }

        private void IntialWebview()
        {
            string webUrl = "http://192.168.0.193/vip2008.aspx";
            // Cookies are synced for the same address before the load call.
            myWeb.SynWebviewCookieFun(webUrl, GlobleClass.CurUserInfo.NxLoginCookies);
            // Header names are fixed strings, and the values come from GlobleClass.CurUserInfo, so
            // IntialUserInfo must already have run (the App constructor does this).
            List<KeyValueDataItem> itemList = new List<KeyValueDataItem>();
            itemList.Add(new KeyValueDataItem { MyKey = "netkey", MyValue = GlobleClass.CurUserInfo.NetKey });
            itemList.Add(new KeyValueDataItem { MyKey = "secstring", MyValue = GlobleClass.CurUserInfo.Secstring });
            itemList.Add(new KeyValueDataItem { MyKey = "softtype", MyValue = GlobleClass.CurUserInfo.Softtype });
            itemList.Add(new KeyValueDataItem { MyKey = "version", MyValue = GlobleClass.CurUserInfo.Version });
            itemList.Add(new KeyValueDataItem { MyKey = "clientype", MyValue = GlobleClass.CurUserInfo.Clientype });
            itemList.Add(new KeyValueDataItem { MyKey = "softsn", MyValue = GlobleClass.CurUserInfo.Softsn });
            myWeb.MyLoadUrlWithHeaderFun(webUrl, itemList);
        }

        private void myWeb_MyLoadFinishedEvent(object obj, string url)
        {
        }

        //测试时使用的
        private void btn1_Clicked(object sender, EventArgs e)
        {
            string url = "http://192.168.0.99:4080/ylhttp/web/v200test/page1.html";
            // Loads a fixed test address with no headers or cookie sync, unlike IntialWebview.
            myWeb.myLoadUrl(url);
        }


        private MyWebBrowser myWeb;
        private MyWebBrowser myWeb2;
        private Entry myEntry;
    }
}
