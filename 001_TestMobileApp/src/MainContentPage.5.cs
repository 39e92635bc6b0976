/*
 * Routes commands raised by the embedded web pages to native navigation on the main page.
 * ProcessingCommand matches each command string and either goes back, relogs in, resizes,
 * refreshes, stores a value, runs script in named views, or calls JumpUrl. JumpUrl shows the
 * target web view, loads or notifies it, and records the command through AddHistoryUrl under the
 * current CurViewState. GoBackFunction pops the per-state history lists (Market, ZENDELOR, CFINX)
 * and replays the previous entry through JumpUrl with the back animation. CheckBackBtnState runs
 * at the end of both GoBackFunction and ProcessingCommand to keep the back button image in step
 * with those lists. SaveAppInfoToDisk writes the same lists and state to a JSON file so an earlier
 * session can be restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

namespace TestMobileApp
{
	public partial class MainContentPage : ContentPage
	{
        #region ui
              
        /// <summary>
        /// Shows "backBtn.png" when a back step exists and "blackBtn.png" when it does not, judged
        /// per view state; any other state leaves the image as it is. ZENDELOR is enabled with one
        /// or more entries, but CFINX and Market need two, because in those lists the last entry is
        /// the page now shown.
        /// </summary>
        public void CheckBackBtnState()
        {
            if (CurViewState == CustomViewState.ZENDELOR)
            {
                if (ZENDELORHisyoryUrlList != null && ZENDELORHisyoryUrlList.Count > 0)
                {
                    // Entries remain in the ZENDELOR history, so GoBackFunction can pop one.
                    backImgBtn.BackgroundImg.Source = ImageSource.FromFile("backBtn.png");
                }
                else if (cficnWeb.CurUrl != "http://m.portal.example/" && cficnWeb.CurUrl != "http://www.portal.example/" && cficnWeb.CurUrl != "http://www.portal.example/index.aspx?client=pc")
                {
                    // With an empty list, back is still possible when cficnWeb is not on one of
                    // the three portal home URLs, matching the myGoBack fallback in
                    // GoBackFunction.
                    backImgBtn.BackgroundImg.Source = ImageSource.FromFile("backBtn.png");
                }
                else
                {
                    backImgBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");
                }
            }
            else if (CurViewState == CustomViewState.CFINX)
            {
                if (CFINXHistoryUrlList != null && CFINXHistoryUrlList.Count > 1)
                {
                    // For example, [A, B] lets the user return to A, while [A] alone has nothing
                    // behind it.
                    backImgBtn.BackgroundImg.Source = ImageSource.FromFile("backBtn.png");
                }
                else
                {
                    backImgBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");
                }
            }
            else if (CurViewState == CustomViewState.Market)
            {
                if (MarketHistoryUrlList != null && MarketHistoryUrlList.Count > 1)
                {
                    backImgBtn.BackgroundImg.Source = ImageSource.FromFile("backBtn.png");
                }
                else
                {
                    backImgBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");
                }
            }
        }
        #endregion

        #region goBack
        /// <summary>
        /// Steps run in this order: close the search overlay, notify the tick and kline pages, pop
        /// the history of the current view state, then refresh the back button.
        /// </summary>
        public void GoBackFunction()
        {
            //返回前检测查询框是否打开，如果打开则将查询框关闭
            if (searchWeb.IsVisible)
            {
                // An open search overlay consumes the back press on its own; no history is popped
                // and CheckBackBtnState is not called on this path.
                SetSearchViewVisibleState(false);
                return;
            }

            if (tickWeb.IsVisible)
            {
                // The tick and kline pages get this script call before they are left; what it
                // draws is defined by the page script.
                tickWeb.myEvalJavaScript("externalcallDrawBlackPic();");
            }
            if (klineWeb.IsVisible)
            {
                klineWeb.myEvalJavaScript("externalcallDrawBlackPic();");
            }

            if (CurViewState == CustomViewState.Market)
            {
                //防止程序强制回滚时历史记录条数错误
                if (MarketHistoryUrlList.Count > 1)
                {
                    // The current page is removed first, so the new last entry is the page to
                    // return to: [A, B, C] becomes [A, B] and JumpUrl replays B. JumpUrl passes B
                    // to AddHistoryUrl again, so that method decides how a repeated last entry
                    // affects the list.
                    MarketHistoryUrlList.RemoveAt(MarketHistoryUrlList.Count - 1);
                    string url = MarketHistoryUrlList[MarketHistoryUrlList.Count - 1];
                    JumpUrl(url, CustomAnimationType.AnimationBack);
                }
            }
            else if (CurViewState == CustomViewState.ZENDELOR)
            {
                // This list can drop to zero. When that happens the base ZENDELOR web view is
                // shown, and when it is already empty the back press goes to cficnWeb's own
                // browser history instead.
                if (ZENDELORHisyoryUrlList.Count > 0)
                {
                    ZENDELORHisyoryUrlList.RemoveAt(ZENDELORHisyoryUrlList.Count - 1);
                    if (ZENDELORHisyoryUrlList.Count > 0)
                    {
                        // The timers in the three market views are switched off before the replay.
                        // JumpUrl switches quoteWeb's timer back on when the list URL it gets is
                        // the one already loaded.
                        quoteWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                        tickWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                        klineWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                        string url = ZENDELORHisyoryUrlList[ZENDELORHisyoryUrlList.Count - 1];
                        JumpUrl(url, CustomAnimationType.AnimationBack);
                    }
                    else
                    {
                        ShowWebViewWidthKey(WebType.ZENDELORWeb);
                    }
                }
                else if (cficnWeb.CurUrl != "http://m.portal.example/" && cficnWeb.CurUrl != "http://www.portal.example/" && cficnWeb.CurUrl != "http://www.portal.example/index.aspx?client=pc")
                {
                    // The view is shown before myGoBack so the step back happens in the visible
                    // base page; on the portal home URLs nothing happens at all.
                    ShowWebViewWidthKey(WebType.ZENDELORWeb);
                    cficnWeb.myGoBack();
                }
            }
            else if (CurViewState == CustomViewState.CFINX)
            {
                if (CFINXHistoryUrlList.Count > 1)
                {
                    // historyUrl is the entry being left and curUrl, read after the removal, is
                    // the one being returned to. Which of the two is a "winform:" command decides
                    // how the return is drawn.
                    string historyUrl = CFINXHistoryUrlList[CFINXHistoryUrlList.Count - 1];
                    CFINXHistoryUrlList.RemoveAt(CFINXHistoryUrlList.Count - 1);
                   
                    string curUrl = CFINXHistoryUrlList[CFINXHistoryUrlList.Count - 1];
                    // The previous entry is a native view command, so it is replayed through
                    // JumpUrl like a Market entry.
                    if (curUrl.Contains("winform:"))
                    {
                        quoteWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                        tickWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                        klineWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                        string url = CFINXHistoryUrlList[CFINXHistoryUrlList.Count - 1];
                        JumpUrl(url, CustomAnimationType.AnimationBack);
                    }
                    else
                    {
                        if (historyUrl.Contains("winform:"))
                        {
                            // The page being left was a native view while the one returned to is a
                            // web page, so the CFINX web view is just shown again without a
                            // reload.
                            ShowWebViewWidthKey(WebType.CFINXWeb);
                        }
                        else
                        {
                            // Both entries are web pages, so the previous one is reloaded. A "tm="
                            // parameter is added only when absent, joined with '&' if a query
                            // exists ("p.aspx?id=3" becomes "p.aspx?id=3&tm=" plus a 14-digit
                            // local timestamp) and with '?' otherwise. The change applies to the
                            // local copy only; the stored history entry keeps its text.
                            if (!curUrl.Contains("tm="))
                            {

                                if (curUrl.Contains("?"))
                                {
                                    curUrl = curUrl + "&tm=" + DateTime.Now.ToString("yyyyMMddHHmmss");
                                }
                                else
                                {
                                    curUrl = curUrl + "?tm=" + DateTime.Now.ToString("yyyyMMddHHmmss");
                                }
                            }
                            // Login cookies are pushed to the web view before the load so that the
                            // reload request carries them.
                            zendelorNxWeb.SynWebviewCookieFun(curUrl, GlobleClass.CurUserInfo.NxLoginCookies);
                            
                            // The reload sends eight headers built from the current user and
                            // device. dtype is the device type enum turned into text by string
                            // concatenation.
                            List<KeyValueDataItem> headerParam = new List<KeyValueDataItem>();
                           
                            headerParam.Add(new KeyValueDataItem() { MyKey = "netkey", MyValue = GlobleClass.CurUserInfo.NetKey });
                            headerParam.Add(new KeyValueDataItem() { MyKey = "secstring", MyValue = GlobleClass.CurUserInfo.Secstring });
                            headerParam.Add(new KeyValueDataItem() { MyKey = "softtype", MyValue = GlobleClass.CurUserInfo.Softtype });
                            headerParam.Add(new KeyValueDataItem() { MyKey = "version", MyValue = GlobleClass.CurUserInfo.Version });
                            headerParam.Add(new KeyValueDataItem() { MyKey = "clientype", MyValue = GlobleClass.CurUserInfo.Clientype });
                            headerParam.Add(new KeyValueDataItem() { MyKey = "softsn", MyValue = GlobleClass.CurUserInfo.Softsn});
                            headerParam.Add(new KeyValueDataItem() { MyKey = "ostype", MyValue = GlobleClass.OsType });
                            headerParam.Add(new KeyValueDataItem() { MyKey = "dtype", MyValue = GlobleClass.CurDeviceType + "" });
                            zendelorNxWeb.MyLoadUrlWithHeaderFun(curUrl, headerParam);

                            ShowWebViewWidthKey(WebType.CFINXWeb);
                        }
                    }
                }
            }
            // Runs after every branch except the early search-overlay return, so the button
            // reflects the lists as they now stand.
            CheckBackBtnState();
        }
        #endregion

        #region Command
        /// <summary>
        /// Branches are tested with Contains, in order, and the first match wins. The swipe
        /// commands must therefore be tested before the plain "jump:" branch, which would also
        /// match them. The loading indicator is shown before dispatch and dismissed after it.
        /// </summary>
        public void ProcessingCommand(string commandStr,MyWebBrowser curWeb)
        {
            hudView.Show("正在加载...");
            if (commandStr.Contains("winform:goback"))
            {
                //执行后退操作    
                GoBackFunction();
            }
            else if (commandStr.Contains("winform:relogin"))
            {

                // Relogin: on Android the login page is set up again. On iOS or Android phones the
                // saved app-state file is overwritten with an empty string so the next start does
                // not restore this session. The modal page is then popped.
                if (GlobleClass.OsType == "android")
                {
                    IntialLoginPage();
                }
                if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
                {
                    if (GlobleClass.OsType == "ios" || GlobleClass.OsType == "android")
                    {
                        DependencyService.Get<ISaveAndLoad>().SaveText(GlobleClass.ZENDELORCloudAppInfoPath, "");
                    }
                }

                Navigation.PopModalAsync(true);

            }
            else if (commandStr.Contains("winform:resize"))
            {
                
                try
                {
                    // Sends the web view's own size, with orientation taken from the page: "true"
                    // when Width <= Height (portrait) and "false" when wider. Any exception from
                    // this step is swallowed.
                    double nWidth = curWeb.Width;
                    double nHeight = curWeb.Height;
                    string orientation = "true";
                    if (Width > Height)
                    {
                        orientation = "false";
                    }
                    else
                    {
                        orientation = "true";
                    }
                    curWeb.myEvalJavaScript("exernalcallResizeFunc(" + nWidth + "," + nHeight + "," + orientation + ")");

                }
                catch (Exception)
                {

                }
            }
            else if (commandStr.Contains("winform:refresh"))
            {
                 RefreshFunction();
            }
            else if(commandStr.Contains("function:"))
            {
                // Split on ':' with empty parts dropped, the fifth part holds the payload. For
                // example, "a:b:function:c:synmystock" gives index 4 "synmystock". Fewer than five
                // parts are ignored.
                string[] newInfo = commandStr.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                if (newInfo.Length >= 5)
                {
                    if (newInfo[4].ToString().Trim().StartsWith("synmystock"))
                    {
                        // The saved stock ID text is loaded from disk and handed to the tree page
                        // inside single quotes. Script errors are swallowed.
                        string medmyStockString = DependencyService.Get<ISaveAndLoad>().LoadText(GlobleClass.SelfStockidPath);
                        try
                        {
                            treeWeb.myEvalJavaScript("externalcallSetMyStockFunc('" + medmyStockString + "')");
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
            else if (commandStr.Contains("getvalue:"))
            {
                //将我的证券存储到手机上
                string[] newInfo = commandStr.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                // A fifth part starting with "mystock" is checked first. Only when it does not
                // match is the cfinxweb scroll-position form looked at.
                if (newInfo.Length >= 5)
                {
                    if (newInfo[4].ToString().Trim().StartsWith("mystock"))
                    {
                        // "mystock_12,34" becomes "12,34", and IDs 12 and 34 replace the whole
                        // MyStockDataList. int.Parse throws on any entry that is not an integer.
                        string myStock = newInfo[4].ToString().Trim().Replace("mystock_", "");
                        GlobleClass.CurUserInfo.MyStockDataList = new List<IndexData>();
                        string[] myStockList = myStock.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (var i = 0; i < myStockList.Length; i++)
                        {
                            IndexData newIndex = new IndexData();
                            newIndex.Stockid = int.Parse(myStockList[i]);
                            GlobleClass.CurUserInfo.MyStockDataList.Add(newIndex);
                        }

                        // Only the guest account keeps its list in the local file; the comparison
                        // ignores case.
                        if (GlobleClass.CurUserInfo.UserLoginName.ToLower() == "guest")
                        {
                            DependencyService.Get<ISaveAndLoad>().SaveText(GlobleClass.SelfStockidPath, myStock);
                        }

                        /////同时刷新HQAPI
                        GlobleClass.GetQlistDataFromRequest(false, true);
                        // After the list changes, both quote requests on GlobleClass are issued
                        // again.
                        GlobleClass.GetQnameCodeFromRequest();
                    }
                    else if (newInfo[1].ToString().Trim() == "cfinxweb")
                    {
                        // Matches what GetScrollTopValue sends:
                        // "winform:cfinxweb:getvalue:scrolltop:123" splits into [winform,
                        // cfinxweb, getvalue, scrolltop, 123]. Text that does not parse as a
                        // double resets the stored value to 0.
                        if (newInfo[3].ToString().Trim() == "scrolltop")
                        {
                            //Next上拉之后再网页关闭之前保存下滚动的位置，关闭之后下次进来的时候直接跳转
                            double scrollTop = 0;
                            bool isDouble = double.TryParse(newInfo[4], out scrollTop);
                            if (isDouble)
                            {
                                CFINXWebScrollTopValue = scrollTop;
                            }
                            else
                            {
                                CFINXWebScrollTopValue = 0;
                            }
                        }
                    }
                }
            }
            else if (commandStr.Contains("execute:"))
            {
                // Index 1 is a '/'-separated list of target views, so "tree/list" runs the script
                // in treeWeb and then quoteWeb. Unknown names are skipped. Only index 4 is run, so
                // any text after a further ':' inside the script is dropped by the split.
                string[] newInfo = commandStr.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                if (newInfo.Length >= 5)
                {
                    string excutejs = newInfo[4];
                    string[] webflag = newInfo[1].Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                
                    foreach (var flag in webflag)
                    {
                     	switch (flag)
                        { 
                            case "tree":
                                treeWeb.myEvalJavaScript(excutejs);
                                break;
                            case "list":
                                quoteWeb.myEvalJavaScript(excutejs);
                                break;
                            case "tick":
                                tickWeb.myEvalJavaScript(excutejs);
                                break;
                            case "kline":
                                klineWeb.myEvalJavaScript(excutejs);
                                break;
                            case "other":
                                otherWeb.myEvalJavaScript(excutejs);
                                break;
                            default:
                                break;
                        }                       
                    } 
                }                             
            }
            else if (commandStr.Contains("winform:tick:jump:swipe"))
            {

                // The swipe word is rewritten to "nothing:" so that JumpUrl's
                // "winform:tick:jump:nothing:" test matches. For example,
                // "winform:tick:jump:swipeup:X" becomes "winform:tick:jump:nothing:X". An upward
                // swipe uses AnimationDown and a downward swipe uses AnimationUp.
                if (commandStr.Contains("swipeup:"))
                {
                    JumpUrl(commandStr.Replace("swipeup:","nothing:"),CustomAnimationType.AnimationDown);
                }
                else if(commandStr.Contains("swipedown:"))
                {
                    JumpUrl(commandStr.Replace("swipedown:", "nothing:"), CustomAnimationType.AnimationUp);
                }
            }
            else if (commandStr.Contains("winform:kline:jump:swipe"))
            {

                if (commandStr.Contains("swipeup:"))
                {
                    // Same rewrite as the tick branch above, for the kline view.
                    JumpUrl(commandStr.Replace("swipeup:", "nothing:"), CustomAnimationType.AnimationDown);
                }
                else if (commandStr.Contains("swipedown:"))
                {
                    JumpUrl(commandStr.Replace("swipedown:", "nothing:"), CustomAnimationType.AnimationUp);
                }
            }
            else if (commandStr.Contains("jump:"))
            {
                //见到jump的命令直接按照可前进可后退的模式进行
                JumpUrl(commandStr,CustomAnimationType.AnimationIn);
            }
            // Both steps run after any branch, including commands that matched none.
            hudView.Dismiss();
            CheckBackBtnState();
        }
        #endregion

        #region 刷新Nx头部右滑下的情况
        /// <summary>
        /// Asks the Nx page to navigate to a "winform:cfinxweb:getvalue:scrolltop:" URL carrying
        /// its scroll offset, the form ProcessingCommand's getvalue branch parses. The JavaScript
        /// '||' chain takes the first non-zero of the three scroll sources. Nothing is requested
        /// when IsShowNx is false.
        /// </summary>
        public void GetScrollTopValue()
        {
            if (GlobleClass.CurUserInfo.IsShowNx)
            {
                zendelorNxWeb.myEvalJavaScript(" window.location.href= 'winform:cfinxweb:getvalue:scrolltop:'+(document.documentElement.scrollTop || window.pageYOffset || document.body.scrollTop);");
            }
        }
        #endregion

        #region 将相关信息保存到ios和android的手机内存中保存，方便在没网络的情况下还原上次状态
        /// <summary>
        /// Takes a snapshot of the cficnWeb URL, all three history lists, the view state, the CFINX
        /// scroll offset, the user name and the save time. It serializes them with
        /// GlobleClass.ObjectToJson to the same path the relogin command clears.
        /// </summary>
        public void SaveAppInfoToDisk()
        {
            
            AppInfoState appInfo = new AppInfoState();
            appInfo.ZENDELORWebUrlString = cficnWeb.CurUrl;
            // The lists are assigned, not copied, but they are serialized at once below, so the
            // file holds their contents at this moment.
            appInfo.ZENDELORHisyoryUrlList = this.ZENDELORHisyoryUrlList;
            appInfo.CFINXHistoryUrlList = this.CFINXHistoryUrlList;
            appInfo.MarketHistoryUrlList = this.MarketHistoryUrlList;
            appInfo.SaveTime = DateTime.Now;
            appInfo.CurViewState = this.CurViewState;
            appInfo.CFINXWebScrollTop = CFINXWebScrollTopValue;
            appInfo.SaveUserName = GlobleClass.CurUserInfo.UserLoginName;
           
            //序列化对象            ,保存文件
            string info = GlobleClass.ObjectToJson(appInfo);            
            DependencyService.Get<ISaveAndLoad>().SaveText(GlobleClass.ZENDELORCloudAppInfoPath,info);
            
        }
        #endregion

        #region 停止，开始定时器

        /// <summary>
        /// Only the timers of zendelorNxWeb and cficnWeb are covered here; the quote, tick and
        /// kline views are switched through their own page script.
        /// </summary>
        public void StopAllTimer()
        {
            zendelorNxWeb.StopTimerFun();
            cficnWeb.StopTimerFun();
        }
        public void StatAllTimer()
        {
            zendelorNxWeb.StartTimerFun();
            cficnWeb.StartTimerFun();
        }

        #endregion

        #region 跳还函数
        /// <summary>
        /// Dispatches on the "winform:&lt;view&gt;:jump:nothing:" prefix and strips it to get the
        /// parameter. Every branch except search records the command with AddHistoryUrl under
        /// CurViewState, the current state and not the target view. Search is an overlay that
        /// GoBackFunction closes before touching any history.
        /// </summary>
        public void JumpUrl(string commandUrl,CustomAnimationType animationType)
        {
            if (commandUrl.Contains("winform:tree:jump:nothing:"))
            {

                ShowWebViewWidthKey(WebType.TreeWeb);
                AddHistoryUrl(commandUrl,CurViewState);
            }
            else if (commandUrl.Contains("winform:list:jump:nothing:"))
            {
                ShowWebViewWidthKey(WebType.QuoteWeb);

                // The rest of the command is treated as a path on the selected quote server:
                // "winform:list:jump:nothing:list.aspx?t=1" loads the server address +
                // "/list.aspx?t=1".
                string newUrl = GlobleClass.CurUserInfo.SelectHqServerAddress + "/" + commandUrl.Replace("winform:list:jump:nothing:", "");
                
                // Returning to the URL already loaded restarts its timer instead of reloading,
                // pairing with the timer stop in GoBackFunction.
                if (newUrl == quoteWeb.CurUrl)
                {
                    quoteWeb.myEvalJavaScript("externalcallSetTimerEnable(true)");
                }
                else
                {
                    quoteWeb.myLoadUrl(newUrl);
                }
               AddHistoryUrl(commandUrl, CurViewState);
            }
            else if (commandUrl.Contains("winform:tick:jump:nothing:"))
            {
                if (animationType == CustomAnimationType.AnimationUp)
                {
                    // Vertical switch: the current tick content is captured into backImageView and
                    // raised on top. The page is then told to show the new stock, and tickWeb is
                    // animated in from the top over the captured image.
                    backImageView.Source = tickWeb.GetScreenShotImageSourceAtCurViewFun();
                    string param = commandUrl.ToString().Replace("winform:tick:jump:nothing:", "");
                    tickWeb.myEvalJavaScript("externalcallShowTick('" + param + "')");
                    backImageView.IsVisible = true;
                    ABSLayout.RaiseChild(backImageView);
                    AnimationTopWithView(tickWeb, () =>
                    {
                        
                    });
                    
                }
                else if (animationType == CustomAnimationType.AnimationDown)
                {
                    backImageView.Source = tickWeb.GetScreenShotImageSourceAtCurViewFun();
                    string param = commandUrl.ToString().Replace("winform:tick:jump:nothing:", "");
                    tickWeb.myEvalJavaScript("externalcallShowTick('" + param + "')");
                    backImageView.IsVisible = true;
                    ABSLayout.RaiseChild(backImageView);
                    AnimationBottomWithView(tickWeb, () =>
                    {
                    });
                }
                else
                {
                    // Horizontal path: the page is told what to show first, then the currently
                    // visible view decides the animation. No visible view, or tickWeb itself, gets
                    // no animation. AnimationIn slides left and AnimationBack slides right, with
                    // tickWeb shown in the completion callback.
                    string params1 = commandUrl.ToString().Replace("winform:tick:jump:nothing:", "");
                    tickWeb.myEvalJavaScript("externalcallShowTick('" + params1 + "')");
                    
                    View  toView = ReturnCurVisibleView(CurViewState);
                    
                    //不同的动画方向决定不同的跳转前的界面返回
                    //如果跳转到自身的话，那么则不需要动画效果
                    if (toView == null)
                    {
                        ShowWebViewWidthKey(WebType.TickWeb);
                    }
                    else if (toView.Equals(tickWeb))
                    {
                        ShowWebViewWidthKey(WebType.TickWeb);
                    }
                    else if (animationType == CustomAnimationType.AnimationIn)
                    {
                        AnimationLeftWithView(tickWeb,toView, () =>
                        {
                            ShowWebViewWidthKey(WebType.TickWeb);
                        });
                    }
                    else if (animationType == CustomAnimationType.AnimationBack)
                    {
                        AnimationRigthWithView(tickWeb, toView, () =>
                        {
                            ShowWebViewWidthKey(WebType.TickWeb);
                        });
                    }
                    else
                    {
                        ShowWebViewWidthKey(WebType.TickWeb);
                    }
                }

               AddHistoryUrl(commandUrl, CurViewState);

            }
            else if (commandUrl.Contains("winform:kline:jump:nothing:"))
            {
                
                if (animationType == CustomAnimationType.AnimationUp)
                {
                    // Mirrors the tick branch: the kline content is captured and raised, and
                    // klineWeb is animated in from the top.
                    backImageView.Source = klineWeb.GetScreenShotImageSourceAtCurViewFun();
                    string param = commandUrl.ToString().Replace("winform:kline:jump:nothing:", "");
                    klineWeb.myEvalJavaScript("externalcallShowKline('" + param + "')");
                    backImageView.IsVisible = true;
                    ABSLayout.RaiseChild(backImageView);
                    AnimationTopWithView(klineWeb, () =>
                    {
                        
                    });
                    
                }
                else if (animationType == CustomAnimationType.AnimationDown)
                {
                    backImageView.Source = klineWeb.GetScreenShotImageSourceAtCurViewFun();
                    string param = commandUrl.ToString().Replace("winform:kline:jump:nothing:", "");
                    klineWeb.myEvalJavaScript("externalcallShowKline('" + param + "')");
                    backImageView.IsVisible = true;
                    ABSLayout.RaiseChild(backImageView);
                    AnimationBottomWithView(klineWeb, () =>
                    {
                    });
                }
                else
                {


                    string params1 = commandUrl.ToString().Replace("winform:kline:jump:nothing:", "");
                    klineWeb.myEvalJavaScript("externalcallShowKline('" + params1 + "')");
                    // Same choice as for tick: no animation when nothing else is visible or
                    // klineWeb is already shown, otherwise left for AnimationIn and right for
                    // AnimationBack.
                    View toView = ReturnCurVisibleView(CurViewState);
                    if (toView == null)
                    {
                        ShowWebViewWidthKey(WebType.KlineWeb);
                    }
                    else if (toView.Equals(klineWeb))
                    {
                        ShowWebViewWidthKey(WebType.KlineWeb);
                    }
                    else if (animationType == CustomAnimationType.AnimationIn)
                    {
                        AnimationLeftWithView(klineWeb, toView, () =>
                        {
                            ShowWebViewWidthKey(WebType.KlineWeb);
                        });
                    }
                    else if (animationType == CustomAnimationType.AnimationBack)
                    {
                        AnimationRigthWithView(klineWeb, toView, () =>
                        {
                            ShowWebViewWidthKey(WebType.KlineWeb);
                        });
                    }
                    else
                    {
                        ShowWebViewWidthKey(WebType.KlineWeb);
                    }
                }
                 AddHistoryUrl(commandUrl, CurViewState);
            }

            else if (commandUrl.Contains("winform:f10:jump:nothing:"))
            {

                f10Web.myLoadUrl("http://" + commandUrl.Replace("winform:f10:jump:nothing:", ""));
                ShowWebViewWidthKey(WebType.F10Web);
               AddHistoryUrl(commandUrl, CurViewState);
            }
            else if (commandUrl.Contains("winform:search:jump:nothing:"))
            {
                // The search overlay is opened before its page loads. No history entry is added,
                // so going back only closes it.
                SetSearchViewVisibleState(true);
                searchWeb.myLoadUrl(GlobleClass.CurUserInfo.SelectHqServerAddress + "/" + commandUrl.Replace("winform:search:jump:nothing:", ""));

            }
            else if (commandUrl.Contains("winform:other:jump:nothing:"))
            {
                // Parameters naming newspage.aspx or quote.aspx are loaded exactly as given; all
                // others are treated as paths on the selected quote server.
                if (commandUrl.Contains("newspage.aspx") || commandUrl.Contains("quote.aspx"))
                {
                    otherWeb.myLoadUrl(commandUrl.Replace("winform:other:jump:nothing:", ""));
                }
                else
                {
                    otherWeb.myLoadUrl(GlobleClass.CurUserInfo.SelectHqServerAddress + "/" + commandUrl.Replace("winform:other:jump:nothing:", ""));
                }
                ShowWebViewWidthKey(WebType.OtherWeb);
                AddHistoryUrl(commandUrl, CurViewState);
            }
        }
        #endregion


        #region 首次进入的时候，弹出提示信息
        /// <summary>
        /// Acts on phones only; on other devices nothing changes. For tick and kline it replaces
        /// the bottom bar with a tip bar. The tip alternates on each call through the parity of
        /// that view's counter: count 0 gives the left/right swipe tip, 1 the up/down tip, 2 the
        /// left/right tip again. Any other web type puts the normal bottom bar back.
        /// </summary>
        public void ShowPicInfo(WebType nWebType)
        {
            if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
            {
                if (nWebType == WebType.TickWeb)
                {         
                    // IntervalCount is reset whenever a tip is shown.
                    IntervalCount = 0;
                    BottomInfoLayout.IsVisible = true;
                    BottomLayout.IsVisible = false;
                    BottomABSLayout.RaiseChild(BottomInfoLayout);
                    if (ShowTickInfoCount % 2 == 0)
                    {
                        BottomInfoImg.Source = ImageSource.FromFile("info_Left_Right.png");
                        BottomLeftInfoLabel.Text = "左滑查看日线";
                        BottomRightInfoLabel.Text = "右滑返回";
                    }
                    else
                    {
                        BottomInfoImg.Source = ImageSource.FromFile("bottomInfo2.png");
                        BottomLeftInfoLabel.Text = "上下滑动切换股票";
                        BottomRightInfoLabel.Text = "右滑返回";
                    }
                    // The count is raised after use, so the next call to this view shows the other
                    // tip.
                    ShowTickInfoCount++;
                }
                else if (nWebType == WebType.KlineWeb)
                {
                    IntervalCount = 0;
                    BottomInfoLayout.IsVisible = true;
                    BottomLayout.IsVisible = false;
                    BottomABSLayout.RaiseChild(BottomInfoLayout);
                    if (ShowKlineInfoCount % 2 == 0)
                    {
                        BottomInfoImg.Source = ImageSource.FromFile("info_Left_Right.png");
                        BottomLeftInfoLabel.Text = "左滑查看F10";
                        BottomRightInfoLabel.Text = "右滑查看分时";
                    }
                    else
                    {
                        BottomInfoImg.Source = ImageSource.FromFile("bottomInfo2.png");
                        BottomLeftInfoLabel.Text = "上下滑动切换股票";
                        BottomRightInfoLabel.Text = "右滑查看分时";
                    }
                    ShowKlineInfoCount++;
                }
                else
                {
                    BottomInfoLayout.IsVisible = false;
                    BottomLayout.IsVisible = true;
                }
            }
        }

        #endregion
	}
}
