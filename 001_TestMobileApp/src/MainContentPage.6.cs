/*
 * Switches which of the page's web views is shown and on top, slides views in and out with short
 * animations, offers to restore the last session's pages, shows the options menu and calls the
 * platform's bell and vibration services. ShowWebViewWidthKey works on shared fields: the web
 * views, F10Grid, hiddenBtn, backImageView, the IsShowTreeView flag and GlobleClass.CurDeviceType,
 * which picks F10Grid on phones and f10Web elsewhere. OpenOptionChoose asks the user before it
 * restores anything, then writes the saved history lists and view state into page fields and loads
 * pages after a five-second delay. ShowOptionView sends each menu choice to another method of the
 * page.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;

namespace TestMobileApp
{
    public partial class MainContentPage : ContentPage
    {
        /// <summary>
        /// Calls ShowPicInfo, then lets the switch raise the chosen view in ABSLayout, make it
        /// visible, hide the others and give it focus. Each case other than TreeWeb sends
        /// externalcallSetTimerEnable(false) to whichever of tickWeb, klineWeb and quoteWeb it is
        /// not showing. TreeWeb does this only on phones. A type with no matching case gets only
        /// the ShowPicInfo call, because the switch has no default.
        /// </summary>
        public void ShowWebViewWidthKey(WebType type)
        {
            // Runs before the switch for every type, including a type that matches no case.
            ShowPicInfo(type);

            switch (type)
            {
                    #region
                // On a phone the tree takes the whole screen, so every other view is hidden and
                // all three timers are stopped. On other devices only f10Web is hidden. The views
                // that were showing stay visible, and hiddenBtn is raised above the tree.
                case WebType.TreeWeb:
                    // RaiseChild moves the view to the top of ABSLayout's z-order. Setting
                    // IsVisible alone would leave it under any sibling that is still visible and
                    // overlaps it.
                    ABSLayout.RaiseChild(treeWeb);
                    treeWeb.IsVisible = true;

                    if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
                    {
                        quoteWeb.IsVisible = false;
                        tickWeb.IsVisible = false;
                        klineWeb.IsVisible = false;
                        otherWeb.IsVisible = false;
                        zendelorNxWeb.IsVisible = false;
                        cficnWeb.IsVisible = false;
                        backImageView.IsVisible = false;
                        // An exception from any script call is caught and ignored, so the switch
                        // still finishes. A throw on the first call skips the calls after it in
                        // the same block.
                        try
                        {
                            tickWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                            klineWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                            quoteWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                        }
                        catch (Exception objException)
                        {
                        }
                        // F10 content is held by F10Grid on phones and by f10Web on other devices,
                        // and every case hides or shows the one that matches the device.
                        F10Grid.IsVisible = false;
                    }
                    else
                    {
                        f10Web.IsVisible = false;
                        // hiddenBtn is raised after the tree so that it stays above it.
                        ABSLayout.RaiseChild(hiddenBtn);
                    }

                    searchWeb.IsVisible = false;
                    treeWeb.Focus();

                    break;
                    #endregion

                    #region
                // On phones the tree is hidden. Elsewhere it is shown when IsShowTreeView is set,
                // and it is raised before quoteWeb, so quoteWeb ends up above it wherever the two
                // overlap.
                case WebType.QuoteWeb:
                    if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
                    {
                        treeWeb.IsVisible = false;
                    }
                    else
                    {
                        if (IsShowTreeView)
                        {
                            ABSLayout.RaiseChild(treeWeb);
                            treeWeb.IsVisible = true;
                        }
                    }

                    // quoteWeb gets no call here, so its timer state is not changed; only the tick
                    // and kline timers are stopped.
                    try
                    {
                        tickWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                        klineWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                    }
                    catch (Exception objException)
                    {
                    }

                    // Raised before hiddenBtn, so the button stays above the quote view.
                    ABSLayout.RaiseChild(quoteWeb);
                    quoteWeb.IsVisible = true;
                    tickWeb.IsVisible = false;
                    klineWeb.IsVisible = false;
                    searchWeb.IsVisible = false;

                    if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
                    {
                        F10Grid.IsVisible = false;
                    }
                    else
                    {
                        f10Web.IsVisible = false;
                    }

                    otherWeb.IsVisible = false;
                    zendelorNxWeb.IsVisible = false;
                    cficnWeb.IsVisible = false;
                    backImageView.IsVisible = false;

                    // Raised last, so hiddenBtn sits above whichever view this case has just
                    // raised.
                    ABSLayout.RaiseChild(hiddenBtn);
                    quoteWeb.Focus();
                    break;
                    #endregion

                    #region
                // Same steps as QuoteWeb, but tickWeb is shown and the kline and quote timers are
                // stopped.
                case WebType.TickWeb:
                    if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
                    {
                        treeWeb.IsVisible = false;
                    }
                    else
                    {
                        if (IsShowTreeView)
                        {
                            ABSLayout.RaiseChild(treeWeb);
                            treeWeb.IsVisible = true;
                        }
                    }

                    try
                    {
                        klineWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                        quoteWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                    }
                    catch (Exception objException)
                    {
                    }

                    ABSLayout.RaiseChild(tickWeb);
                    quoteWeb.IsVisible = false;
                    tickWeb.IsVisible = true;
                    searchWeb.IsVisible = false;
                    klineWeb.IsVisible = false;

                    if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
                    {
                        F10Grid.IsVisible = false;
                    }
                    else
                    {
                        f10Web.IsVisible = false;
                    }

                    otherWeb.IsVisible = false;
                    zendelorNxWeb.IsVisible = false;
                    cficnWeb.IsVisible = false;
                    backImageView.IsVisible = false;

                    ABSLayout.RaiseChild(hiddenBtn);
                    tickWeb.Focus();
                    break;
                    #endregion

                    #region
                // Same steps as QuoteWeb, but klineWeb is shown and the tick and quote timers are
                // stopped.
                case WebType.KlineWeb:
                    if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
                    {
                        treeWeb.IsVisible = false;
                    }
                    else
                    {
                        if (IsShowTreeView)
                        {
                            ABSLayout.RaiseChild(treeWeb);
                            treeWeb.IsVisible = true;
                        }
                    }

                    try
                    {
                        tickWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                        quoteWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                    }
                    catch (Exception objException)
                    {
                    }

                    ABSLayout.RaiseChild(klineWeb);
                    quoteWeb.IsVisible = false;
                    tickWeb.IsVisible = false;
                    searchWeb.IsVisible = false;
                    klineWeb.IsVisible = true;

                    if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
                    {
                        F10Grid.IsVisible = false;
                    }
                    else
                    {
                        f10Web.IsVisible = false;
                    }

                    otherWeb.IsVisible = false;
                    zendelorNxWeb.IsVisible = false;
                    cficnWeb.IsVisible = false;
                    backImageView.IsVisible = false;

                    ABSLayout.RaiseChild(hiddenBtn);
                    klineWeb.Focus();
                    break;
                    #endregion

                    #region
                // None of the three timed views is shown, so all three timers are stopped. The F10
                // container that is raised depends on the device, as it does in the other cases.
                case WebType.F10Web:
                    if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
                    {
                        treeWeb.IsVisible = false;
                    }
                    else
                    {
                        if (IsShowTreeView)
                        {
                            ABSLayout.RaiseChild(treeWeb);
                            treeWeb.IsVisible = true;
                        }
                    }

                    try
                    {
                        tickWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                        klineWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                        quoteWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                    }
                    catch (Exception objException)
                    {
                    }


                    if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
                    {
                        ABSLayout.RaiseChild(F10Grid);
                        F10Grid.IsVisible = true;
                    }
                    else
                    {
                        ABSLayout.RaiseChild(f10Web);
                        f10Web.IsVisible = true;
                    }
                    searchWeb.IsVisible = false;
                    quoteWeb.IsVisible = false;
                    tickWeb.IsVisible = false;
                    klineWeb.IsVisible = false;
                    f10Web.IsVisible = true;
                    otherWeb.IsVisible = false;
                    zendelorNxWeb.IsVisible = false;
                    cficnWeb.IsVisible = false;
                    backImageView.IsVisible = false;

                    ABSLayout.RaiseChild(hiddenBtn);
                    f10Web.Focus();
                    break;
                    #endregion

                    #region
                // Same steps as the F10 case, but otherWeb is raised and shown and both F10
                // containers stay hidden.
                case WebType.OtherWeb:
                    if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
                    {
                        treeWeb.IsVisible = false;
                    }
                    else
                    {
                        if (IsShowTreeView)
                        {
                            ABSLayout.RaiseChild(treeWeb);
                            treeWeb.IsVisible = true;
                        }
                    }

                    try
                    {
                        tickWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                        klineWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                        quoteWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                    }
                    catch (Exception objException)
                    {
                    }

                    ABSLayout.RaiseChild(otherWeb);
                    quoteWeb.IsVisible = false;
                    tickWeb.IsVisible = false;
                    searchWeb.IsVisible = false;
                    klineWeb.IsVisible = false;
                    if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
                    {
                        F10Grid.IsVisible = false;
                    }
                    else
                    {
                        f10Web.IsVisible = false;
                    }

                    otherWeb.IsVisible = true;
                    zendelorNxWeb.IsVisible = false;
                    cficnWeb.IsVisible = false;
                    backImageView.IsVisible = false;

                    ABSLayout.RaiseChild(hiddenBtn);
                    otherWeb.Focus();
                    break;
                    #endregion

                    #region
                // Here ZENDELORWeb shows cficnWeb and CFINXWeb shows zendelorNxWeb. The type names
                // and field names are crossed, so any change must keep that pairing. Neither case
                // raises hiddenBtn or shows the tree.
                case WebType.ZENDELORWeb:
                    ABSLayout.RaiseChild(cficnWeb);
                    cficnWeb.IsVisible = true;
                    zendelorNxWeb.IsVisible = false;
                    treeWeb.IsVisible = false;
                    quoteWeb.IsVisible = false;
                    tickWeb.IsVisible = false;
                    klineWeb.IsVisible = false;
                    searchWeb.IsVisible = false;
                    // Even with cficnWeb in front, the timers of the hidden quote, tick and kline
                    // views are stopped.
                    try
                    {
                        tickWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                        klineWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                        quoteWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                    }
                    catch (Exception objException)
                    {
                    }

                    if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
                    {
                        F10Grid.IsVisible = false;
                    }
                    else
                    {
                        f10Web.IsVisible = false;
                    }
                    otherWeb.IsVisible = false;
                    backImageView.IsVisible = false;
                    cficnWeb.Focus();
                    break;
                    #endregion

               
                    #region
                // Every view except zendelorNxWeb is hidden, and zendelorNxWeb is raised only
                // after the others are set.
                case WebType.CFINXWeb:
                    treeWeb.IsVisible = false;
                    quoteWeb.IsVisible = false;
                    tickWeb.IsVisible = false;
                    klineWeb.IsVisible = false;
                    try
                    {
                        tickWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                        klineWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                        quoteWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
                    }
                    catch (Exception objException)
                    {
                    }

                    if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
                    {
                        F10Grid.IsVisible = false;
                    }
                    else
                    {
                        f10Web.IsVisible = false;
                    }

                    otherWeb.IsVisible = false;
                    ABSLayout.RaiseChild(zendelorNxWeb);
                    zendelorNxWeb.IsVisible = true;
                    cficnWeb.IsVisible = false;
                    searchWeb.IsVisible = false;
                    backImageView.IsVisible = false;
                    zendelorNxWeb.Focus();

                    break;
                    #endregion
            }
        }

        #region 过场动画

        /// <summary>
        /// Slides inView in from the right and then slides outView out to the left. Each step takes
        /// 300 ms with linear easing, and the second starts only after the first ends, so the whole
        /// run takes 600 ms when outView is visible. For a page 360 wide, inView starts at X 360
        /// and moves to 0, then outView moves from 0 to -360. The method is async void, so the
        /// caller returns at the first await and learns of the end only through callBackAction.
        /// </summary>
        async void AnimationLeftWithView(View inView, View outView, Action callBackAction)
        {
            double screenWidth = this.Width;
            double screenHeith = this.Height;
            inView.TranslationX = screenWidth;
            await inView.TranslateTo(0, 0, 300, Easing.Linear);
            // Resets outView to its resting place, so its slide always starts from 0 even if an
            // earlier animation left it offset.
            outView.TranslationX = 0;
            if (outView.IsVisible)
            {
                await outView.TranslateTo(-screenWidth, 0, 300, Easing.Linear);
            }
            // Runs after both slides, or after the first one alone when outView is hidden.
            if (callBackAction != null)
            {
                callBackAction();
            }
        }

        /// <summary>
        /// The mirror of AnimationLeftWithView. inView starts one page width to the left at -Width
        /// and moves to 0, then a visible outView moves to +Width.
        /// </summary>
        async void AnimationRigthWithView(View inView, View outView, Action callBackAction)
        {
            double screenWidth = this.Width;
            double screenHeith = this.Height;
            inView.TranslationX = -screenWidth;
            await inView.TranslateTo(0, 0, 300, Easing.Linear);
            outView.TranslationX = 0;
            if (outView.IsVisible)
            {
                await outView.TranslateTo(screenWidth, 0, 300, Easing.Linear);
            }
            if (callBackAction != null)
            {
                callBackAction();
            }
        }

        /// <summary>
        /// Toggles a web view below the page. When TranslationY is positive, the view is set to 0
        /// and slid down to the page height. Otherwise it is placed at the page height and slid up
        /// to 0. With a page 640 high, a view at 0 jumps to 640 and rises to 0 over 300 ms. When
        /// the height is not positive, nothing is animated and callBackAction is not called, but
        /// TranslationY has already been set.
        /// </summary>
        async void AnimationBottomWithView(MyWebBrowser needView, Action callBackAction)
        {
            double screenWidth = this.Width;
            double screenHeith = this.Height;
            // needView is already typed MyWebBrowser, so this check is false only for null, and a
            // null view does nothing.
            if (needView is MyWebBrowser)
            {
                // A positive offset means the view sits pushed down, which is taken as hidden
                // below the page.
                if (needView.TranslationY > 0)
                {
                    needView.TranslationY = 0;
                    if (screenHeith > 0)
                    {
                        await needView.TranslateTo(0, screenHeith, 300, Easing.Linear);
                        if (callBackAction != null)
                        {
                            callBackAction();
                        }
                    }
                }
                else
                {
                    needView.TranslationY = screenHeith;
                    if (screenHeith > 0)
                    {
                        await needView.TranslateTo(0, 0, 300, Easing.Linear);
                        if (callBackAction != null)
                        {
                            callBackAction();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves a web view at the top of the page. With a positive TranslationY, the view is
        /// placed at -height and slides down to 0. Otherwise it starts at 0 and slides up to
        /// -height. A view this method moved off the top ends with a negative offset, so a later
        /// call takes the slide-up branch again. A non-positive height skips the animation and the
        /// callback.
        /// </summary>
        async void AnimationTopWithView(MyWebBrowser needView, Action callBackAction)
        {
            double screenWidth = this.Width;
            double screenHeith = this.Height;
            if (needView is MyWebBrowser)
            {
                if (needView.TranslationY > 0)
                {
                    needView.TranslationY = -screenHeith;
                    if (screenHeith > 0)
                    {
                        await needView.TranslateTo(0, 0, 300, Easing.Linear);
                        if (callBackAction != null)
                        {
                            callBackAction();
                        }
                    }
                }
                else
                {
                    needView.TranslationY = 0;
                    if (screenHeith > 0)
                    {
                        await needView.TranslateTo(0, -screenHeith, 300, Easing.Linear);
                        if (callBackAction != null)
                        {
                            callBackAction();
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Does nothing when curAppInfo is null. Otherwise it asks the user whether to restore, and
        /// only on confirm does it copy the saved history lists, view state and CFINX scroll
        /// position into page fields. After that it highlights the matching button, shows the
        /// progress HUD and leaves the page loads to a timer. Cancelling leaves every field as it
        /// was.
        /// </summary>
        async void OpenOptionChoose(AppInfoState curAppInfo)
        {
            if (curAppInfo != null)
            {
                if (await DisplayAlert("提示", " 是否恢复您上次使用时访问的页面位置？", "加载", "取消"))
                {
                    hudView.Show("正在加载...");
                    ZENDELORHisyoryUrlList = curAppInfo.ZENDELORHisyoryUrlList;
                    CFINXHistoryUrlList = curAppInfo.CFINXHistoryUrlList;
                    MarketHistoryUrlList = curAppInfo.MarketHistoryUrlList;
                    CurViewState = curAppInfo.CurViewState;
                    tempCFINXWebScrollTop = curAppInfo.CFINXWebScrollTop;

                    // The selected section's button gets grayBtn.png and the other two get
                    // blackBtn.png. A state that is none of the three leaves all three images
                    // unchanged.
                    if (CurViewState == CustomViewState.ZENDELOR)
                    {
                        zendelorImgBtn.BackgroundImg.Source = "grayBtn.png";
                        zendelorNxImgBtn.BackgroundImg.Source = "blackBtn.png";
                        marketImgBtn.BackgroundImg.Source = "blackBtn.png";
                    }
                    else if (CurViewState == CustomViewState.CFINX)
                    {
                        zendelorImgBtn.BackgroundImg.Source = "blackBtn.png";
                        zendelorNxImgBtn.BackgroundImg.Source = "grayBtn.png";
                        marketImgBtn.BackgroundImg.Source = "blackBtn.png";
                    }
                    else if (CurViewState == CustomViewState.Market)
                    {
                        zendelorImgBtn.BackgroundImg.Source = "blackBtn.png";
                        zendelorNxImgBtn.BackgroundImg.Source = "blackBtn.png";
                        marketImgBtn.BackgroundImg.Source = "grayBtn.png";
                    }

                    // The callback returns false, so it runs once, five seconds later. The HUD
                    // shown above stays up until the callback dismisses it.
                    Device.StartTimer(TimeSpan.FromSeconds(5), () =>
                    {
                        // The saved address is loaded into cficnWeb, following the crossed naming
                        // noted in ShowWebViewWidthKey, unless it equals one of the three portal
                        // start addresses. In that case cficnWeb keeps whatever it already has.
                        if (curAppInfo.ZENDELORWebUrlString != "http://m.portal.example/"
                            && curAppInfo.ZENDELORWebUrlString != "http://www.portal.example/"
                            && curAppInfo.ZENDELORWebUrlString != "http://www.portal.example/index.aspx?client=pc")
                        {
                            cficnWeb.myLoadUrl(curAppInfo.ZENDELORWebUrlString);
                        }

                        // The inner-line page is reloaded here only when the saved view was not
                        // CFINX and the current user has IsShowNx set.
                        if (curAppInfo.CurViewState != CustomViewState.CFINX && GlobleClass.CurUserInfo.IsShowNx)
                        {

                            // Takes the last entry of CFINXHistoryUrlList. An empty saved list
                            // starts again from the members' start page, as a start without a
                            // restore does.
                            if (CFINXHistoryUrlList.Count == 0)
                            {
                                CFINXHistoryUrlList.Add(GlobleClass.CurUserInfo.SelectNXServerAddress + "/vip2008.aspx");
                            }
                            string zendelorNxUrl = CFINXHistoryUrlList[CFINXHistoryUrlList.Count - 1];
                            // Appends a tm timestamp of local time with 14 digits unless the
                            // address already has one. "?" starts the query when there is none,
                            // and "&" is used when one exists, so ".../a.aspx?x=1" becomes
                            // ".../a.aspx?x=1&tm=" plus the digits.
                            if (!zendelorNxUrl.Contains(@"tm="))
                            {
                                if (zendelorNxUrl.Contains(@"?"))
                                {
                                    zendelorNxUrl = zendelorNxUrl + @"&tm=" + DateTime.Now.ToString(@"yyyyMMddHHmmss");
                                }
                                else
                                {
                                    zendelorNxUrl = zendelorNxUrl + @"?tm=" + DateTime.Now.ToString(@"yyyyMMddHHmmss");
                                }
                            }
                            // Puts the login cookies into the web view for this address before the
                            // load, so the request below is sent with them.
                            zendelorNxWeb.SynWebviewCookieFun(zendelorNxUrl, GlobleClass.CurUserInfo.NxLoginCookies);
                            // Collects the user's session values as key/value pairs, which are
                            // handed to MyLoadUrlWithHeaderFun together with the address.
                            List<KeyValueDataItem> pageBodyList = new List<KeyValueDataItem>();
                            pageBodyList.Add(new KeyValueDataItem { MyKey = "netkey", MyValue = GlobleClass.CurUserInfo.NetKey });
                            pageBodyList.Add(new KeyValueDataItem { MyKey = "secstring", MyValue = GlobleClass.CurUserInfo.Secstring });
                            pageBodyList.Add(new KeyValueDataItem { MyKey = "softtype", MyValue = GlobleClass.CurUserInfo.Softtype });
                            pageBodyList.Add(new KeyValueDataItem { MyKey = "version", MyValue = GlobleClass.CurUserInfo.Version });
                            pageBodyList.Add(new KeyValueDataItem { MyKey = "clientype", MyValue = GlobleClass.CurUserInfo.Clientype });
                            pageBodyList.Add(new KeyValueDataItem { MyKey = "softsn", MyValue = GlobleClass.CurUserInfo.Softsn });
                            pageBodyList.Add(new KeyValueDataItem { MyKey = "ostype", MyValue = GlobleClass.OsType });
                            // The device type is sent as the enum name, for example "phone".
                            pageBodyList.Add(new KeyValueDataItem { MyKey = "dtype", MyValue = GlobleClass.CurDeviceType.ToString() });

                            zendelorNxWeb.MyLoadUrlWithHeaderFun(zendelorNxUrl, pageBodyList);
                        }

                        // Both calls run even when neither page load above was started, so the
                        // refresh happens and the HUD closes in every case.
                        RefreshFunction();
                        this.hudView.Dismiss();

                        // Returning false stops the timer after this single run.
                        return false;
                    });

                }
            }
        }

        /// <summary>
        /// Shows the five labels in an action sheet. DisplayActionSheet returns the tapped label,
        /// the cancel label or null, and the switch matches on those same literals, so a label
        /// changed in the array must be changed in its case too. Cancel or a dismissed sheet
        /// matches no case and does nothing.
        /// </summary>
        async void ShowOptionView()
        {
            string[] results = new string[5];
            results[0] = @"刷新当前页面";
            results[1] = @"设置内线自动刷新时间";
            results[2] = @"设置消息接收响铃震动";
            results[3] = @"客户服务";
            results[4] = @"重新登陆";
            // An empty title is passed, and a null destruction button means the sheet shows no
            // destructive entry.
            string action = await DisplayActionSheet("", "取消", default(string), results);

            switch (action)
            {
                case @"刷新当前页面":
                    RefreshFunction();
                    break;
                case @"设置内线自动刷新时间":
                    EditNxTimerIntervalTimerFun();
                    break;
                case @"设置消息接收响铃震动":
                    EditNxPushMessageFun();
                    break;
                case @"客户服务":
                    this.aboutZENDELORView.ShowAboutZENDELORView();
                    break;
                case @"重新登陆":
                    // On Android the login page is set up first; on other systems this step is
                    // skipped.
                    if (GlobleClass.OsType == "android")
                    {
                        IntialLoginPage();
                    }
                    if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
                    {
                        // On iOS or Android phones, the saved cloud app-info file is overwritten
                        // with an empty string, which discards the stored session before leaving.
                        if (GlobleClass.OsType == "ios" || GlobleClass.OsType == "android")//删除云端保存的记录
                        {
                            Xamarin.Forms.DependencyService.Get<ISaveAndLoad>().SaveText(GlobleClass.ZENDELORCloudAppInfoPath, "");
                        }
                    }
                    // The modal page is popped with animation on every platform once the steps
                    // above are done.
                    await Navigation.PopModalAsync(true);

                    break;
            }
        }

        //响铃震动
        static void PlayBellAndVibrate()
        {
            // DependencyService.Get looks up the platform's ISaveAndLoad implementation. It is
            // looked up again for each call, and the bell is started before the vibration.
            Xamarin.Forms.DependencyService.Get<ISaveAndLoad>().PlaySoundWithBell();
            Xamarin.Forms.DependencyService.Get<ISaveAndLoad>().PlayVibrate();
        }

        //播放铃声
        static void PlayBell()
        {
            Xamarin.Forms.DependencyService.Get<ISaveAndLoad>().PlaySoundWithBell();
        }

        //震动
        static void PlayVibrate()
        {
            Xamarin.Forms.DependencyService.Get<ISaveAndLoad>().PlayVibrate();
        }


    }
}
