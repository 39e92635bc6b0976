/*
 * Runs a login screen built from three web views stacked in one layout: a hidden one fetches a
 * server-list page, a hidden one posts the quote-server login, and a visible one shows login HTML
 * generated in code. When the page appears it checks the network and loads the server list. The
 * page body comes back through a JavaScript callback and is parsed into the two server lists,
 * falling back first to a saved copy and then to built-in defaults. The login form is then
 * generated from those lists and any saved user config. Submitting the form navigates to a
 * "winform:" URL, which the navigation hook intercepts, parses and passes to LoginFunc; LoginFunc
 * posts the quote login and calls LoginNxServerFun before the main page opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Xamarin.Forms;

namespace TestMobileApp
{
    /// <summary>
    /// Page state is mainly the two server lists. IntialServerInfo replaces them wholesale, and
    /// CreateLoginHtml and LoginFunc read them by position, so the hqselect and nxselect values
    /// sent back by the form are indexes into these lists.
    /// </summary>
    public class YlWebLoginPage : ContentPage
    {
        /// <summary>
        /// Progress indicator shared by every step. Each step shows it with a status text and
        /// dismisses it when done. It is added to the layout after the web views, so it is drawn
        /// above them.
        /// </summary>
        private IHudView hudView;

        /// <summary>
        /// Visible view holding the generated login form; the only view with a should-start-load
        /// hook.
        /// </summary>
        private MyWebBrowser LoginWebView { get; set; }
        /// <summary>
        /// Hidden view that loads the server-list page and reads its body back through
        /// GetJSValueCallBackEvent.
        /// </summary>
        private MyWebBrowser ServerWebview { get; set; }
        /// <summary>
        /// Hidden view that receives the quote-server login POST from LoginFunc.
        /// </summary>
        private MyWebBrowser HqLoginWebview { get; set; }

        /// <summary>
        /// Servers offered in the nx_selectBtn drop-down, as name/address pairs in display order.
        /// </summary>
        List<ServerAddressItem> NxServerList;
        /// <summary>
        /// Servers offered in the hq_selectBtn drop-down; option values are positions in this list.
        /// </summary>
        List<ServerAddressItem> HqServerList;
        /// <summary>
        /// Both lists start empty, so CreateLoginHtml's index clamping and IntialServerInfo's empty
        /// checks work before any server list has been parsed.
        /// </summary>
        public YlWebLoginPage()
        {
            NxServerList = new List<ServerAddressItem>();
            HqServerList = new List<ServerAddressItem>();
            Title = "用户登录";

            //获取服务器列表地址
            ServerWebview = new MyWebBrowser();
            ServerWebview.MySetSupportZoonFun(true);
            ServerWebview.MyLoadStartedEvent += tempWebView_MyLoadStartedEvent;
            ServerWebview.MyLoadFinishedEvent += tempWebView_MyLoadFinishedEvent;
            ServerWebview.MyLoadErrorEvent += tempWebView_MyLoadErrorEvent;
            ServerWebview.GetJSValueCallBackEvent += tempWebView_GetJSValueCallBackEvent;
            ServerWebview.MyTimerOut = 10;
            // Hidden because its page only serves as a data source; the HTML is never shown to the
            // user.
            ServerWebview.IsVisible = false;

            HqLoginWebview = new MyWebBrowser();
            HqLoginWebview.MySetSupportZoonFun(true);
            HqLoginWebview.MyLoadStartedEvent += HqLoginWebview_MyLoadStartedEvent;
            HqLoginWebview.MyLoadFinishedEvent += HqLoginWebview_MyLoadFinishedEvent;
            HqLoginWebview.MyLoadErrorEvent += HqLoginWebview_MyLoadErrorEvent;
            HqLoginWebview.GetJSValueCallBackEvent += HqLoginWebview_GetJSValueCallBackEvent;
            HqLoginWebview.MyTimerOut = 10;
            // Hidden like ServerWebview; only its load events and body callback matter.
            HqLoginWebview.IsVisible = false;
          
            LoginWebView = new MyWebBrowser();
            LoginWebView.MyLoadStartedEvent += LoginWebView_MyLoadStartedEvent;
            LoginWebView.MyLoadFinishedEvent += LoginWebView_MyLoadFinishedEvent;
            LoginWebView.MyLoadErrorEvent += LoginWebView_MyLoadErrorEvent;
            // Only this view routes navigations through MyShouldStartLoadEvent, which is how the
            // form's "winform:" navigations are caught instead of loaded.
            LoginWebView.MyShouldStartLoadEvent += LoginWebView_MyShouldStartLoadEvent;

            LoginWebView.VerticalOptions = LayoutOptions.FillAndExpand;
            // Proportional bounds (0,0,1,1) with the All flag make each web view fill the whole
            // layout, so all three overlap and only visibility and z-order decide what is seen.
            AbsoluteLayout.SetLayoutBounds(ServerWebview, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(ServerWebview, AbsoluteLayoutFlags.All);

            AbsoluteLayout.SetLayoutBounds(HqLoginWebview, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(HqLoginWebview, AbsoluteLayoutFlags.All);

            AbsoluteLayout.SetLayoutBounds(LoginWebView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(LoginWebView, AbsoluteLayoutFlags.All);
            var grid = new AbsoluteLayout { VerticalOptions = LayoutOptions.FillAndExpand };
            grid.Children.Add(LoginWebView);
            grid.Children.Add(HqLoginWebview);
            grid.Children.Add(ServerWebview);
            // Raises the login view above the two hidden views, which were added after it.
            grid.RaiseChild(LoginWebView);


            hudView = new IHudView();
            // Starts hidden; the first load-start event shows it.
            hudView.Dismiss();
            // Only the position is proportional: horizontally centered at 70% of the height, with
            // the size taken from the content.
            AbsoluteLayout.SetLayoutBounds(hudView, new Rectangle(0.5, 0.7, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(hudView, AbsoluteLayoutFlags.PositionProportional);
            grid.Children.Add(hudView);



            var MainStack = new StackLayout
            {
                Children =
                {
                    grid
                }
            };

            Content = MainStack;
        }

        /// <summary>
        /// Shows the fetching message when the server-list load starts. The UI update is marshalled
        /// to the main thread whichever thread raises the event.
        /// </summary>
        void tempWebView_MyLoadStartedEvent(object obj, string url)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(
                    () =>
                    {
                        hudView.Show("正在获取服务器列表...");

                    }
                );
        }

        /// <summary>
        /// The body text is not returned here. It arrives later in
        /// tempWebView_GetJSValueCallBackEvent, which continues the chain.
        /// </summary>
        void tempWebView_MyLoadFinishedEvent(object obj, string url)
        {
            ServerWebview.GetDocumentBodyInnerHtmlFun();
        }

        /// <summary>
        /// The alert is not awaited. IntialServerInfo("") skips parsing and falls back to the saved
        /// list and then the defaults, so the login form is still built while the alert is open.
        /// </summary>
        void tempWebView_MyLoadErrorEvent(object obj, string url, string strParam)
        {
            DisplayAlert("提示", "服务器获取失败,请重新登陆！错误：" + strParam, "确定");
            IntialServerInfo("");
        }

        /// <summary>
        /// The whole body is lowercased before parsing, so tag lookups match lowercase names.
        /// Server names, addresses and the update URL also end up lowercase.
        /// </summary>
        void tempWebView_GetJSValueCallBackEvent(object obj, string strParam)
        {
            string temp = strParam.ToLower();
            IntialServerInfo(temp);
        }

       
        /// <summary>
        /// A failed form load only clears the HUD; no alert is shown.
        /// </summary>
        void LoginWebView_MyLoadErrorEvent(object obj, string url, string strParam)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(
                  () =>
                  {
                      hudView.Dismiss();
                  }
              );
        }

        /// <summary>
        /// Pairs with LoginWebView_MyLoadStartedEvent to clear the message shown while the
        /// generated HTML loads.
        /// </summary>
        void LoginWebView_MyLoadFinishedEvent(object obj, string url)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(
                  () =>
                  {
                      hudView.Dismiss();
                  }
              );
        }

        /// <summary>
        /// Fires for every load into the login view, including each myLoadHtml call from
        /// LoadLoginHtml.
        /// </summary>
        void LoginWebView_MyLoadStartedEvent(object obj, string url)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(
                  () =>
                  {
                      hudView.Show("正在读取用户配置信息...");

                  }
              );
        }

        /// <summary>
        /// Returns false to cancel any navigation whose URL contains "winform:" anywhere, and true
        /// to let other loads proceed. Keywords are tested with Contains in order, so a login
        /// payload reaches the final branch only if it contains none of forgetpwd, registered or
        /// cancel.
        /// </summary>
        bool LoginWebView_MyShouldStartLoadEvent(object obj, string urlParam)
        {
            if (urlParam.Contains("winform:"))
            {
                if (urlParam.Contains("winform:forgetpwd"))
                {
                    // PushAsync is not awaited; the hook still returns false right away, so the
                    // link itself never loads.
                    var temppage = new LoginConfigPage("forgetpwd");
                    Navigation.PushAsync(temppage, true);
                }
                else if (urlParam.Contains("winform:registered"))
                {
                    var temppage = new LoginConfigPage("registered");
                    Navigation.PushAsync(temppage, true);
                }
                else if (urlParam.Contains("winform:cancel"))
                {

                }
                else
                {
                    //<hqselect></hqselect><nxselect></nxselect><username></username><pwd></pwd><ischeck></ischeck>，用户名和密码经encodeURIComponent编码
                    string loginInfo = urlParam;
                    // The page wraps user name and password with encodeURIComponent, so they are
                    // unescaped after ReadXmlNode pulls the tag contents out of the URL.
                    string userName = Uri.UnescapeDataString(GlobleClass.ReadXmlNode(loginInfo, "username"));
                    string pwdStr = Uri.UnescapeDataString(GlobleClass.ReadXmlNode(loginInfo, "pwd"));
                    int hqSelectIndex = 0;
                    // The page writes a space before the closing hqselect tag, e.g. "1 ".
                    // int.TryParse accepts trailing whitespace by default, so this yields 1. If
                    // parsing fails, the out value is 0, the first server.
                    int.TryParse(GlobleClass.ReadXmlNode(loginInfo, "hqselect"), out hqSelectIndex);
                    int nxSelectIndex = 0;
                    int.TryParse(GlobleClass.ReadXmlNode(loginInfo, "nxselect"), out nxSelectIndex);
                    bool isRem = false;
                    // The page sends checked.toString(), "true" or "false"; bool.TryParse reads
                    // these case-insensitively and yields false on anything else.
                    bool.TryParse(GlobleClass.ReadXmlNode(loginInfo, "ischeck"), out isRem);

                    Xamarin.Forms.Device.BeginInvokeOnMainThread(
                        () =>
                        {
                            hudView.Show("正在登陆...");

                        }
                    );

                    // The timer callback returns false, so it runs once; the flag guards the call
                    // as well. The 0.8-second delay lets the hook return its cancel first and
                    // gives the HUD message time to show before LoginFunc runs.
                    bool isRun = false;

                    Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(0.8), () =>
                    {
                        if (isRun) return false;
                        isRun = true;
                        LoginFunc(hqSelectIndex, nxSelectIndex, userName, pwdStr, isRem);
                        return false;
                    });
                }
                // Cancels loading of every "winform:" URL, whichever branch handled it.
                return false;
            }
            else
            {
                return true;
            }
        }

      

        /// <summary>
        /// Reads the div with id "result" from the quote-login response. The text is lowercased and
        /// trimmed before it is compared with the literal in the code, and anything else is shown
        /// in an alert as the error.
        /// </summary>
        void HqLoginWebview_GetJSValueCallBackEvent(object obj, string strParam)
        {
            string result = GlobleClass.ReadXmlNodeById(strParam, "div", "result");

            if (result.ToLower().Trim() != "sucess")
            {
                DisplayAlert("提示", "行情登陆失败，错误:" + result, "确定");
            }
        }

        /// <summary>
        /// Shows the event's third argument as the error text; the alert is not awaited.
        /// </summary>
        void HqLoginWebview_MyLoadErrorEvent(object obj, string url, string postDataStr)
        {
            DisplayAlert("提示", "行情登陆失败，错误:" + postDataStr, "确定");
        }

        /// <summary>
        /// Asks for the body, which is checked in HqLoginWebview_GetJSValueCallBackEvent. Unlike
        /// the other handlers, this one dismisses the HUD directly rather than through
        /// BeginInvokeOnMainThread.
        /// </summary>
        void HqLoginWebview_MyLoadFinishedEvent(object obj, string strParam)
        {
            HqLoginWebview.GetDocumentBodyInnerHtmlFun();
            hudView.Dismiss();
        }

        void HqLoginWebview_MyLoadStartedEvent(object obj, string strParam)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(
                 () =>
                 {
                     hudView.Show("正在登陆行情服务器...");
                 }
             );
        }
        #region Help...

        /// <summary>
        /// Awaits the alert, so the fallback lists and login form are built only after the user
        /// closes it.
        /// </summary>
        async void OutlintAddressServer()
        {
            await DisplayAlert("提示", "网络连接异常，请检测网络是否畅通！", "确定");
            IntialServerInfo("");
        }

        /// <summary>
        /// Starting point of the chain. With a network it shows the HUD and loads the server-list
        /// URL, and the load events carry on from there; without one it goes to
        /// OutlintAddressServer.
        /// </summary>
        public void InitailServerFunc()
        {
            bool isNetWorkNormal = DependencyService.Get<INetWork>().IsNetworkAvailable();
            if (isNetWorkNormal)
            {
                // The tm parameter is the current time as yyyyMMddHHmmss, so successive requests
                // differ by URL. The other parameters report version, client, OS and device type
                // from GlobleClass.
                string serverUrl = "http://serverlist.example/ylwebset.htm?tm=" + DateTime.Now.ToString("yyyyMMddHHmmss") + "&version=" + GlobleClass.curVersion + "&clienttype=" + GlobleClass.ClientType + "&ostype=" + GlobleClass.OsType + "&dtype=" + GlobleClass.CurDeviceType.ToString();
                Xamarin.Forms.Device.BeginInvokeOnMainThread(
                    () =>
                    {
                        hudView.Show("正在获取服务器列表...");
                    }
                    );
                // Triggers tempWebView_MyLoadStartedEvent and then tempWebView_MyLoadFinishedEvent
                // or tempWebView_MyLoadErrorEvent.
                ServerWebview.myLoadUrl(serverUrl);
            }
            else
            {
                OutlintAddressServer();
            }
        }

        /// <summary>
        /// Runs each time the page appears, including on returning from pages pushed over it, so
        /// the server list is fetched again and the form rebuilt every time.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            InitailServerFunc();
        }

        /// <summary>
        /// Builds the login form as one HTML string. Defaults are user and password "guest",
        /// remember-password ticked and index 0 for both servers. These are replaced by the saved
        /// user config when its text is non-empty. Saved indexes at or beyond the current list size
        /// reset to 0; for example, a saved selecthqindex of 5 with four quote servers selects the
        /// first one.
        /// </summary>
        private string CreateLoginHtml()
        {
            string userName = "guest";
            string pwd = "guest";
            bool isSelectRemPwd = true;

            int selectHqIndex = 0;
            int selectNxIndex = 0;

            string userConfigStr = DependencyService.Get<ISaveAndLoad>().LoadText(GlobleClass.UserConfigPath);
            if (userConfigStr != "")
            {

                userName = GlobleClass.ReadXmlNode(userConfigStr, "username");
                // The saved password is stored encrypted by LoginFunc and decrypted here so it can
                // be placed in the password field.
                pwd = DependencyService.Get<IClsCrypto>().DecryptUser(GlobleClass.ReadXmlNode(userConfigStr, "userpwd"));
                isSelectRemPwd = Convert.ToBoolean(GlobleClass.ReadXmlNode(userConfigStr, "isremenberuser"));
                selectHqIndex = Convert.ToInt32(GlobleClass.ReadXmlNode(userConfigStr, "selecthqindex"));
                selectNxIndex = Convert.ToInt32(GlobleClass.ReadXmlNode(userConfigStr, "selectnxindex"));
                if (selectHqIndex >= HqServerList.Count)
                {
                    selectHqIndex = 0;
                }

                if (selectNxIndex >= NxServerList.Count)
                {
                    selectNxIndex = 0;
                }
            }

            StringBuilder htmlStr = new StringBuilder();
            // Page head and script. LoginFun disables the login button, then after 100 ms sets
            // location to 'winform:' followed by the hqselect, nxselect, username, pwd and ischeck
            // tags, which LoginWebView_MyShouldStartLoadEvent parses. Ticking the guest box fills
            // both fields with guest and makes them read-only, and clearing it empties them. The
            // C# side later re-enables the button through myEvalJavaScript.
            htmlStr.Append("<!DOCTYPE html>\r\n<html lang='en' xmlns='http://www.w3.org/1999/xhtml'>\r\n<head>\r\n    <meta charset='utf-8' />\r\n  <meta name='viewport' content='width=device-width'>\r\n<meta name='viewport' content='width=device-width, initial-scale=1.0, minimum-scale=1.0, maximum-scale=1.0, user-scalable=no'>\r\n    <title></title>\r\n    <style>\r\n        div, body {\r\n        padding:0;\r\n        margin:0;\r\n        }\r\n    </style>\r\n    <script>\r\n        window.onload = function () {\r\n           \r\n            var LoginBtn = document.getElementById('loginBtn');\r\n            var User_Txt = document.getElementById('user_text');\r\n            var Pwd_Txt = document.getElementById('pwd_text');\r\n            var CheckBtn = document.getElementById('checkBtn');\r\n            var Hq_SelectBtn = document.getElementById('hq_selectBtn');\r\n            var Nx_SelectBtn = document.getElementById('nx_selectBtn');\r\n            var registeredBtn = document.getElementById('registeredBtn');\r\n\r\n            var user_textformNode = document.getElementById('user_textform');\r\n            var passwordformNode = document.getElementById('passwordform');\r\n            if(registeredBtn!=undefined&&registeredBtn!=null)\r\n            {\r\n              registeredBtn.onclick = function () {\r\n                            window.location.href = 'winform:registered';\r\n                        }\r\n            }  \r\n          \r\n            var LoginFun= function () {\r\n                LoginBtn.value = '正在登陆';\r\n                LoginBtn.disabled = 'disabled';\r\n\r\n                setTimeout(function () { var navCodeStr = '<hqselect>' + Hq_SelectBtn.options[Hq_SelectBtn.selectedIndex].value.toString() + ' </hqselect><nxselect>' +\r\n                Nx_SelectBtn.options[Nx_SelectBtn.selectedIndex].value.toString() +\r\n                    '</nxselect><username>' + encodeURIComponent(User_Txt.value.toString()) + '</username>' + '<pwd>' + encodeURIComponent(Pwd_Txt.value.toString()) + '</pwd><ischeck>' + CheckBtn.checked.toString() + '</ischeck>';\r\n                window.location.href = 'winform:' + navCodeStr; }, 100);\r\n            };\r\n            var isGuestCheckNode = document.getElementById('isguest');\r\n            isGuestCheckNode.onclick = function () {\r\n                if (isGuestCheckNode.checked == true)\r\n                {\r\n                    User_Txt.value = 'guest';\r\n                    Pwd_Txt.value = 'guest';\r\n                   User_Txt.readOnly = 'readOnly';\r\n                    Pwd_Txt.readOnly = 'readOnly';\r\n                }\r\n                else {\r\n                    User_Txt.value = '';\r\n                    Pwd_Txt.value = '';\r\n                   User_Txt.readOnly = false;\r\n                    Pwd_Txt.readOnly = false;\r\n                }\r\n            }\r\n            User_Txt.onclick = function () {\r\n                if (isGuestCheckNode.checked == true) {\r\n                    alert('设置用户名或密码请先取消“游客登录”勾选框!');\r\n                }\r\n            }\r\n            Pwd_Txt.onclick = function () {\r\n                if (isGuestCheckNode.checked == true) {\r\n                    alert('设置用户名或密码请先取消“游客登录”勾选框!');\r\n                }\r\n            }\r\n            user_textformNode.onsubmit=LoginFun;\r\n            passwordformNode.onsubmit=LoginFun;\r\n            LoginBtn.onclick =LoginFun;\r\n        };\r\n    </script>\r\n</head>\r\n<body style='background-color:black; padding-top:20px;'>\r\n    <div style='padding:20px;margin:0 auto; border:1px solid white; width:250px; border-radius:10px;'>");
            htmlStr.Append(" <div style='color:white;'>数据服务器:</div> <div style='margin-left:20px;margin-top:5px;'><select id='hq_selectBtn' style='width:200px;height:30px;'>");
            // Option values are list positions, and names are HTML-encoded. The option matching
            // the saved (or clamped) index gets selected='selected'.
            for (int i = 0; i < HqServerList.Count; i++)
            {
                if (i == selectHqIndex)
                {
                    htmlStr.Append("<option value='" + i + "' selected='selected'>" + WebUtility.HtmlEncode(HqServerList[i].ServerName) + "</option>");
                }
                else
                {
                    htmlStr.Append("<option value='" + i + "'>" + WebUtility.HtmlEncode(HqServerList[i].ServerName) + "</option>");
                }
            }
            htmlStr.Append(" </select> </div>");
            htmlStr.Append(" <div style='color:white;margin-top:10px;'>内线服务器:</div><div style='margin-left:20px;margin-top:5px;'><select id='nx_selectBtn' style='width:200px;height:30px;'>");
            // Same pattern as the quote-server drop-down, indexed into NxServerList.
            for (int i = 0; i < NxServerList.Count; i++)
            {
                if (i == selectNxIndex)
                {

                    htmlStr.Append("<option value='" + i + "' selected='selected'>" + WebUtility.HtmlEncode(NxServerList[i].ServerName) + "</option>");
                }
                else
                {
                    htmlStr.Append("<option value='" + i + "'>" + WebUtility.HtmlEncode(NxServerList[i].ServerName) + "</option>");
                }
            }
            htmlStr.Append(" </select> </div>");

            // A saved guest user starts with the guest box ticked and read-only inputs, matching
            // what the script does when the box is clicked.
            string isDisable = "";
            string isDisableProper = "";
            if (userName.ToLower() == "guest")
            {
                isDisableProper = "readOnly = 'readOnly'";
                isDisable = "checked='checked'";
            }

            htmlStr.Append(" <div style ='color:white;margin-top:10px;'>用户名:<input type='checkbox'  id='isguest' " + isDisable + " /><span style='color:white;'>游客登录</span></div><div style='margin-left:20px;margin-top:5px;'>");
            // The user name is HTML-encoded into the value attribute. The form's action is the
            // swallowed 'winform:cancel' URL described in the navigation hook.
            htmlStr.Append("<form id='user_textform' action='winform:cancel'> <input id='user_text' type='text' " + isDisableProper + " autocomplete='off' style='width:195px;height:30px;' value='" + WebUtility.HtmlEncode(userName) + "' /></form>");
            htmlStr.Append("</div>");

            htmlStr.Append(" <div style='margin-top:10px;color:white;'>密码:</div> <div style='margin-left:20px;margin-top:5px;'>");
            // The decrypted password is pre-filled the same way.
            htmlStr.Append("<form id='passwordform' action='winform:cancel'> <input id='pwd_text' type='password' " + isDisableProper + " autocomplete='off' style='width:195px;height:30px;' value='" + WebUtility.HtmlEncode(pwd) + "' /></form>");
            htmlStr.Append("</div>");

            htmlStr.Append(" <div style='text-align:right; padding-right:20px;margin-top:15px;'>");
            // This link navigates straight to winform:forgetpwd, which the hook turns into a
            // LoginConfigPage push.
            htmlStr.Append(" <a href='winform:forgetpwd' style='color:gray;'>忘记密码</a>&nbsp;&nbsp;");
            // Checkbox id checkBtn is the source of the ischeck value in the login payload.
            htmlStr.Append(" <input type='checkbox' " + (isSelectRemPwd == true ? "checked='checked'" : "") + "id='checkBtn'/><span style='color:white;'>是否记住密码</span>");
            htmlStr.Append("</div>");

            htmlStr.Append(" <div style='text-align:center;margin-top:20px;'>");
            // IsShowRegister is cleared by IntialServerInfo when the server says showrgst is "no".
            // With it set, two 100px buttons are shown; without it, a single 200px login button.
            if (GlobleClass.CurUserInfo.IsShowRegister)
            {
                htmlStr.Append(" <input type='button' id='registeredBtn' value='注册' style='letter-spacing:10px;color:white; background-color:#2E8B57; border:1px solid white;border-radius:10px; width:100px;height:30px;' />&nbsp;&nbsp;");
                htmlStr.Append("  <input type='button' id='loginBtn' value='登陆' style='letter-spacing:10px;color:white; background-color:#2E8B57; border:1px solid white;border-radius:10px; width:100px;height:30px;'/>");
            }
            else
            {
                htmlStr.Append("  <input type='button' id='loginBtn' value='登陆' style='letter-spacing:10px;color:white; background-color:#2E8B57; border:1px solid white;border-radius:10px; width:200px;height:30px;'/>");
            }
            htmlStr.Append("</div>");
            htmlStr.Append("</div></body></html>");

            return htmlStr.ToString();
        }

        /// <summary>
        /// Fills the server lists in three tiers: the fetched body, the saved copy if either list
        /// is still empty, and the built-in defaults if either is still empty after that. It then
        /// builds the login form on the main thread. An update prompt is awaited first when
        /// present, so the form waits for the user's answer.
        /// </summary>
        private async void IntialServerInfo(string bodyInnerHtmlStr)
        {

            #region 初始化服务器地址
            string newbodyInnerHtmlStr = bodyInnerHtmlStr;
            // Null or empty input, as passed by the error paths, skips straight to the fallbacks.
            if (bodyInnerHtmlStr != null && bodyInnerHtmlStr != "")
            {
                string nxAddressServer = GlobleClass.ReadXmlNode(newbodyInnerHtmlStr, "nxserver");
                string hqAddressServer = GlobleClass.ReadXmlNode(newbodyInnerHtmlStr, "hqserver");
                // Both tags are required. If either is missing, nothing is saved and the lists
                // keep their current contents, which are non-empty after an earlier successful
                // run, so the fallbacks are skipped in that case.
                if (!string.IsNullOrEmpty(nxAddressServer) && !string.IsNullOrEmpty(hqAddressServer))
                {
                    //升级检查
                    string forcupdate = GlobleClass.ReadXmlNodeById(newbodyInnerHtmlStr, "div", "update_url");
                    // A non-empty update_url div triggers the prompt. Accepting opens that URL
                    // outside the app; either way, the form is still built afterwards.
                    if (forcupdate != "")
                    {
                        var IsOpenApp = await DisplayAlert("提示", "发现新版本，是否升级？", "升级", "取消");
                        if (IsOpenApp)
                        {
                            Device.OpenUri(new Uri(forcupdate));
                        }
                    }

                    //获取参数
                    string parament = GlobleClass.ReadXmlNodeById(newbodyInnerHtmlStr, "div", "parament");
                    if (!String.IsNullOrEmpty(parament))
                    {
                        // Only the exact value "no" hides the register button; nothing here sets
                        // the flag back to true.
                        string showRgst = GlobleClass.ReadXmlNode(parament, "showrgst");
                        if (showRgst == "no")
                        {
                            GlobleClass.CurUserInfo.IsShowRegister = false;
                        }
                    }

                    // The raw lists are saved wrapped in the same tag names, so the second tier
                    // can read them back with ReadXmlNode.
                    string nxStr = "<nxserver>" + nxAddressServer + "</nxserver>";
                    string hqStr = "<hqserver>" + hqAddressServer + "</hqserver>";
                    string allText = nxStr + hqStr;
                    DependencyService.Get<ISaveAndLoad>().SaveText(GlobleClass.ServerConfigPath, allText);

                    HqServerList = new List<ServerAddressItem>();
                    // Entries are comma-separated and each is "name|address"; for example
                    // "S1|A1,S2|A2" gives two items, S1→A1 and S2→A2. Empty entries are dropped,
                    // so a trailing comma adds nothing.
                    foreach (string hq in hqAddressServer.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var item = hq.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                        HqServerList.Add(new ServerAddressItem { ServerName = item[0], ServerAddress = item[1] });
                    }

                    NxServerList = new List<ServerAddressItem>();
                    // Same format and parsing as the quote-server list.
                    foreach (string nx in nxAddressServer.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var item = nx.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                        NxServerList.Add(new ServerAddressItem { ServerName = item[0], ServerAddress = item[1] });
                    }
                }
             

            }

            // Either list being empty triggers the fallback, and both lists are then replaced
            // together.
            if (HqServerList == null || HqServerList.Count == 0 || NxServerList == null || NxServerList.Count == 0)
            {
                var oldAddressServer = DependencyService.Get<ISaveAndLoad>().LoadText(GlobleClass.ServerConfigPath);
                // An empty saved text leaves the lists as they are for the defaults check below.
                if (oldAddressServer != "")
                {
                    string nxAddressServer = GlobleClass.ReadXmlNode(oldAddressServer, "nxserver");
                    string hqAddressServer = GlobleClass.ReadXmlNode(oldAddressServer, "hqserver");
                    if (!string.IsNullOrEmpty(nxAddressServer) && !string.IsNullOrEmpty(hqAddressServer))
                    {
                        HqServerList = new List<ServerAddressItem>();
                        foreach (string hq in hqAddressServer.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            var item = hq.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                            HqServerList.Add(new ServerAddressItem { ServerName = item[0], ServerAddress = item[1] });
                        }

                        NxServerList = new List<ServerAddressItem>();
                        foreach (string nx in nxAddressServer.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            var item = nx.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                            NxServerList.Add(new ServerAddressItem { ServerName = item[0], ServerAddress = item[1] });
                        }
                    }
                }
            }

            // Last resort, so the form always has options: four entries per list, with each
            // position in one list paired by name with the same position in the other.
            if (HqServerList == null || HqServerList.Count == 0 || NxServerList == null || NxServerList.Count == 0)
            {
                HqServerList = new List<ServerAddressItem>();
                HqServerList.Add(new ServerAddressItem { ServerName = "中国电信1", ServerAddress = "http://hq-dx1.example:4080/ylhttp/web/v450" });
                HqServerList.Add(new ServerAddressItem { ServerName = "中国电信2", ServerAddress = "http://hq-dx2.example:4080/ylhttp/web/v450" });
                HqServerList.Add(new ServerAddressItem { ServerName = "中国网通1", ServerAddress = "http://hq-wt1.example:4080/ylhttp/web/v450" });
                HqServerList.Add(new ServerAddressItem { ServerName = "测试", ServerAddress = "http://203.0.113.6:4080/ylhttp/web/v450" });

                NxServerList = new List<ServerAddressItem>();
                NxServerList.Add(new ServerAddressItem { ServerName = "中国电信1", ServerAddress = "http://nx-dx1.example" });
                NxServerList.Add(new ServerAddressItem { ServerName = "中国电信2", ServerAddress = "http://nx-dx2.example" });
                NxServerList.Add(new ServerAddressItem { ServerName = "中国网通1", ServerAddress = "http://nx-wt1.example" });
                NxServerList.Add(new ServerAddressItem { ServerName = "测试", ServerAddress = "http://nx-test.example" });
            }
            #endregion

            // The form is generated and loaded on the main thread because it drives LoginWebView.
            Device.BeginInvokeOnMainThread(() =>
            {
                LoadLoginHtml();
            }
                        );
        }

        /// <summary>
        /// Resets IsShowNx, which only LoginNxServerFun's success path sets true. It needs both
        /// name and password non-empty. It stores the name, the encrypted password and the
        /// addresses at the selected indexes in CurUserInfo for later steps and the pages that
        /// follow.
        /// </summary>
        private async void LoginFunc(int hqSelectIndex, int nxSelectIndex, string userName, string pwd, bool isRemenber)
        {
            GlobleClass.CurUserInfo.IsShowNx = false;
            if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(pwd))
            {
                GlobleClass.CurUserInfo.UserLoginName = userName;
                GlobleClass.CurUserInfo.UserLoginPwd = DependencyService.Get<IClsCrypto>().EncryptUser(pwd);
                string hqAddressServer = HqServerList[hqSelectIndex].ServerAddress;
                string nxAddressServer = NxServerList[nxSelectIndex].ServerAddress;

                GlobleClass.CurUserInfo.SelectHqServerAddress = hqAddressServer;
                GlobleClass.CurUserInfo.SelectNXServerAddress = nxAddressServer;

                // Checked again here because the network may have dropped since the server list
                // was fetched.
                bool isNetWorkNormal = DependencyService.Get<INetWork>().IsNetworkAvailable();
                if (isNetWorkNormal)
                {
                    // Saves the config with the same tag names CreateLoginHtml reads, with the
                    // password in its encrypted form. When unticked, any previously saved config
                    // is left as it was.
                    if (isRemenber)
                    {
                        var userNameStr = "<username>" + GlobleClass.CurUserInfo.UserLoginName + "</username>";
                        var userpwd = "<userpwd>" + GlobleClass.CurUserInfo.UserLoginPwd + "</userpwd>";
                        var hqIndex = "<selecthqindex>" + hqSelectIndex.ToString() + "</selecthqindex>";
                        var nxIndex = "<selectnxindex>" + nxSelectIndex.ToString() + "</selectnxindex>";
                        var isremenber = "<isremenberuser>true</isremenberuser>";

                        var configText = userNameStr + userpwd + hqIndex + nxIndex + isremenber;

                        DependencyService.Get<ISaveAndLoad>().SaveText(GlobleClass.UserConfigPath, configText);
                    }

                    // A guest (compared after lowercasing and trimming) skips both server logins.
                    // The main page opens modally and a one-shot 5-second timer re-enables the
                    // button in the form underneath.
                    if (GlobleClass.CurUserInfo.UserLoginName.ToLower().Trim() == "guest")
                    {
                        await Navigation.PushModalAsync(new MainContentPage(), false);
                        //还原界面的登录按钮
                        Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(5), () =>
                        {
                            this.LoginWebView.myEvalJavaScript("document.getElementById('loginBtn').value='登陆';document.getElementById('loginBtn').removeAttribute('disabled');");
                            return false;
                        });
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            hudView.Show("正在登陆行情服务器...");
                        }
                        );

                        //New 为访问行情服务器
                        string loginUrl = hqAddressServer.Substring(0, hqAddressServer.IndexOf("/web/")) + "/xlogin.aspx?clienttype=" + GlobleClass.ClientType + "&version=" + GlobleClass.curVersion + "&ostype=" + GlobleClass.OsType + "&dtype=" + GlobleClass.CurDeviceType.ToString();
                        // The POST body carries the user id URL-escaped, the encrypted password as
                        // is, the selected nx address as vipserver and an empty gourl.
                        string postData = "userid=" + Uri.EscapeDataString(GlobleClass.CurUserInfo.UserLoginName) + "&en_psw=" + GlobleClass.CurUserInfo.UserLoginPwd + "&vipserver=" + nxAddressServer + "&gourl=";
                        // loginUrl keeps the quote address up to "/web/" and appends /xlogin.aspx
                        // plus the client query, so an address ending in /ylhttp/web/v450 becomes
                        // .../ylhttp/xlogin.aspx?... The outcome is reported by the HqLoginWebview
                        // handlers.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            HqLoginWebview.MyLoadUrlPostFun(loginUrl, postData);
                        }
                        );

                        //New 访问内线
                        LoginNxServerFun();
                    }

                    // The quote post and LoginNxServerFun are not awaited, so this dismiss can run
                    // while they are still working; each shows and clears its own HUD messages.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        hudView.Dismiss();
                    }
                    );
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        hudView.Show("正在登陆...");
                    }
                    );

                    // Offline path. "离线浏览" opens the main page without logging in, and "取消" stays
                    // here.
                    var tempFlag = await DisplayAlert("提示", "网络连接异常,请检查网络是否畅通!是否继续离线浏览？", "离线浏览", "取消");

                    if (tempFlag)
                    {
                        await Navigation.PushModalAsync(new MainContentPage(), false);

                        //离线浏览也要还原登录按钮
                        Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(5), () =>
                        {
                            this.LoginWebView.myEvalJavaScript("document.getElementById('loginBtn').value='登陆';document.getElementById('loginBtn').removeAttribute('disabled');");
                            return false;
                        });

                    }
                    else
                    {
                        //进入登录页面按钮主动复原
                        var tempStr = "document.getElementById('loginBtn').value='登陆';document.getElementById('loginBtn').removeAttribute('disabled');";
                        // Re-enables the button at once so the user can submit again.
                        this.LoginWebView.myEvalJavaScript(tempStr);
                    }


                    Device.BeginInvokeOnMainThread(() =>
                    {
                        hudView.Dismiss();
                    }
                    );
                }
            }
            else
            {
                // Empty name or password: after the alert, the button disabled by the page script
                // is restored.
                await DisplayAlert("提示", "密码或用户名有误！", "确定");
                var tempStr = "document.getElementById('loginBtn').value='登陆';document.getElementById('loginBtn').removeAttribute('disabled');";
                this.LoginWebView.myEvalJavaScript(tempStr);

                Device.BeginInvokeOnMainThread(() =>
                {
                    hudView.Dismiss();
                }
                );
            }
        }

        /// <summary>
        /// Performs the second login against the selected nx server. It builds the login URL and a
        /// key/value list from CurUserInfo and GlobleClass, plus a cookie-style string. It calls
        /// INxLoginHelper.LoginNx and reads the returned text to decide between opening the main
        /// page and letting the user try again.
        /// </summary>
        private async void LoginNxServerFun()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                hudView.Show("正在登陆内线服务器...");
            }
            );

            string vipUrl = GlobleClass.CurUserInfo.SelectNXServerAddress + "/xlogin.aspx?clienttype=" + GlobleClass.ClientType + "&version=" + GlobleClass.curVersion + "&ostype=" + GlobleClass.OsType + "&dtype=" + GlobleClass.CurDeviceType.ToString();

            List<KeyValueDataItem> loginData = new List<KeyValueDataItem>();
            // pmsn carries PushMsn only on iOS; every other platform sends the literal text
            // "null".
            if (Device.OS == TargetPlatform.iOS)
            {
                loginData.Add(new KeyValueDataItem() { MyKey = "pmsn", MyValue = GlobleClass.CurUserInfo.PushMsn });
            }
            else
            {
                loginData.Add(new KeyValueDataItem() { MyKey = "pmsn", MyValue = "null" });
            }


            // The phone-number entry is added only on Android, so other platforms send one key
            // fewer.
            if (Device.OS == TargetPlatform.Android)
            {
                loginData.Add(new KeyValueDataItem() { MyKey = "tel", MyValue = DependencyService.Get<ICustomDeviceInfo>().GetCustomDevicePhoneNum() });

            }

            loginData.Add(new KeyValueDataItem() { MyKey = "secstring", MyValue = GlobleClass.CurUserInfo.Secstring });
            loginData.Add(new KeyValueDataItem() { MyKey = "softtype", MyValue = GlobleClass.CurUserInfo.Softtype });
            loginData.Add(new KeyValueDataItem() { MyKey = "version", MyValue = GlobleClass.CurUserInfo.Version });
            loginData.Add(new KeyValueDataItem() { MyKey = "clientype", MyValue = GlobleClass.CurUserInfo.Clientype });
            loginData.Add(new KeyValueDataItem() { MyKey = "softsn", MyValue = GlobleClass.CurUserInfo.Softsn });

            loginData.Add(new KeyValueDataItem() { MyKey = "ostype", MyValue = GlobleClass.OsType });
            loginData.Add(new KeyValueDataItem() { MyKey = "dtype", MyValue = GlobleClass.CurDeviceType.ToString() });

            // Same credential pattern as the quote POST: escaped user id, encrypted password, plus
            // softtype.
            string cookiesStr = "txuserid=" + Uri.EscapeDataString(GlobleClass.CurUserInfo.UserLoginName) + "&txpassword=" + GlobleClass.CurUserInfo.UserLoginPwd + "&softtype=" + GlobleClass.CurUserInfo.Softtype;

            // The reply is a string: a leading "error" marks failure, and otherwise it is page
            // text holding result divs.
            string useridCheckStr = DependencyService.Get<INxLoginHelper>().LoginNx(vipUrl, loginData, cookiesStr);

            // Starts true, so every path except the full success branch ends with a prompt. "重新登陆"
            // keeps the user here and "继续" goes on to the main page. The suffixes M0 to M4 tell
            // which check failed.
            bool isTryAgain = true;
            if (useridCheckStr.StartsWith("error"))
            {
                var result = await DisplayAlert("提示", "内线服务器登陆失败，是否重新登陆？M0" + useridCheckStr.Replace("error:", ""), "重新登陆", "继续");
                isTryAgain = result;

            }
            else
            {
                // Empty NxLoginCookies fails with M1 before the reply text is examined.
                if (!string.IsNullOrEmpty(GlobleClass.CurUserInfo.NxLoginCookies))
                {
                    if (!string.IsNullOrEmpty(useridCheckStr))
                    {
                        // Success needs both the divnetkey and divuserid divs non-empty. Only then
                        // are NetKey, Userid and IsShowNx set and the prompt skipped.
                        if (useridCheckStr.IndexOf("divnetkey") >= 0)
                        {
                            string tempStr = GlobleClass.ReadXmlNodeById(useridCheckStr, "div", "divnetkey");
                            string userid = GlobleClass.ReadXmlNodeById(useridCheckStr, "div", "divuserid");
                            string msg = GlobleClass.striphtml(GlobleClass.ReadXmlNodeById(useridCheckStr, "div", "divmsg"));
                            if (!string.IsNullOrEmpty(tempStr) && !string.IsNullOrEmpty(userid))
                            {
                                GlobleClass.CurUserInfo.IsShowNx = true;
                                isTryAgain = false;
                                GlobleClass.CurUserInfo.NetKey = tempStr;
                                GlobleClass.CurUserInfo.Userid = userid;
                            }
                            else
                            {
                                var pageInfo = GlobleClass.striphtml(useridCheckStr);
                                // Uses the server's divmsg text, stripped of HTML, when present;
                                // otherwise the generic M4 message.
                                string dispayInfo = string.IsNullOrEmpty(msg) ? "内线服务器登陆失败，是否重新登陆？M4" : msg + "是否重新登陆？";
                                var result = await DisplayAlert("提示", dispayInfo, "重新登陆", "继续");
                                isTryAgain = result;
                            }
                        }
                        else
                        {
                            var result = await DisplayAlert("提示", "内线服务器登陆失败，是否重新登陆？M3", "重新登陆", "继续");
                            isTryAgain = result;
                        }

                    }
                    else
                    {
                        var result = await DisplayAlert("提示", "内线服务器登陆失败，是否重新登陆？M2", "重新登陆", "继续");
                        isTryAgain = result;
                    }
                }
                else
                {
                    var result = await DisplayAlert("提示", "身份验证失败，是否重新登陆？M1", "重新登陆", "继续");
                    isTryAgain = result;
                }

            }
            // Not retrying opens the main page and restores the button after 5 seconds. Retrying
            // restores it immediately for another attempt.
            if (!isTryAgain)
            {
                await Navigation.PushModalAsync(new MainContentPage(), false);
                Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(5), () =>
                {
                    this.LoginWebView.myEvalJavaScript("document.getElementById('loginBtn').value='登陆';document.getElementById('loginBtn').removeAttribute('disabled');");
                    return false;
                });
            }
            else
            {
                var tempStr = "document.getElementById('loginBtn').value='登陆';document.getElementById('loginBtn').removeAttribute('disabled');";
                this.LoginWebView.myEvalJavaScript(tempStr);
            }

            // Clears the nx login message whichever branch ran.
            Device.BeginInvokeOnMainThread(() =>
            {
                hudView.Dismiss();
            }
            );
        }

        /// <summary>
        /// Regenerates the form from the current lists and saved config and loads it. This fires
        /// the login view's load-start and finish events, which show and clear the HUD.
        /// </summary>
        private void LoadLoginHtml()
        {
            var tempStr = CreateLoginHtml();
            LoginWebView.myLoadHtml(tempStr);
        }
        #endregion
    }
}
