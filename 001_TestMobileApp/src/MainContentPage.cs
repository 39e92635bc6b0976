/*
 * Sets up the main page of a Xamarin.Forms app whose screen is made of several web views, a bottom
 * toolbar and a news strip. IntialControl shows the loading overlay, sizes the news labels, starts
 * timers on two web views and sets zoom per view. It then seeds the browsing history lists and
 * loads the list, tick and K-line pages. Last, it uses an app record saved on the device to decide
 * whether to hand off to OpenOptionChoose or to open a start view directly. The controls, hudView
 * included, are used without null checks, so they must exist before IntialControl runs;
 * SynMyStockFunc only touches treeWeb.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using System.Linq;

namespace TestMobileApp
{
	/// <summary>
	/// 应用界面主页
	/// </summary>
	public partial class MainContentPage : ContentPage
	{
        /// <summary>
        /// 是否初始化
        /// </summary>
        public bool IsIntial = false;
        /// <summary>
        /// 当前Web页面状态
        /// </summary>
        public CustomViewState CurViewState = CustomViewState.ZENDELOR;

        /// <summary>
        /// 页面宽度
        /// </summary>
        double width = 0;
        /// <summary>
        /// 页面高度
        /// </summary>
        double height = 0;
        /// <summary>
        /// 定时器执行次数，每当执行推送数据获取请求便会执行一次
        /// </summary>
        int IntervalCount = 0;
        /// <summary>
        /// 数据池索引
        /// </summary>
        int IntervalIndexData = 0;
        /// <summary>
        /// 推送消息维护消息当前执行索引
        /// </summary>
        int CurMessageIndex = 0;

        bool isSaveAppInfo = false;
        /// <summary>
        /// 记录CFINXWeb内部网页滚动条高度
        /// </summary>
        double tempCFINXWebScrollTop = 0;
        /// <summary>
        /// 记录CFINXWeb当前网页滚动高度值
        /// </summary>
        double CFINXWebScrollTopValue = 0;
        /// <summary>
        /// 维护轮循周期内，读取快捷操作显示次数
        /// </summary>
        int ShowTickInfoCount = 0;
        /// <summary>
        /// 最外层页面父容器
        /// </summary>
        Grid MainGridLayout { get; set; }
        /// <summary>
        /// Web容器
        /// </summary>
        Grid TopGridLayout { get; set; }
        /// <summary>
        /// 底部容器
        /// </summary>
        Grid BottomGridLayout { get; set; }
        /// <summary>
        /// 底部快捷操作容器
        /// </summary>
        Grid BottomLayout { get; set; }
        /// <summary>
        /// 底部行情情报容器
        /// </summary>
        StackLayout BottomInfoLayout { get; set; }
        /// <summary>
        /// 底部行情情报容器
        /// </summary>
        AbsoluteLayout BottomABSLayout { get; set; }
        /// <summary>
        /// 顶部分割线
        /// </summary>
        BoxView TopLineBoxView { get; set; }
        /// <summary>
        /// 底部分割线
        /// </summary>
        BoxView BottomLineBoxView { get; set; }
        /// <summary>
        /// 容器中存储了2个Web容器
        /// </summary>
        AbsoluteLayout ABSLayout { get; set; }
        /// <summary>
        /// 股票列表界面
        /// </summary>
        MyWebBrowser treeWeb { get; set; }
        /// <summary>
        /// 行情界面
        /// </summary>
        MyWebBrowser quoteWeb { get; set; }
        /// <summary>
        /// 分时图界面
        /// </summary>
        MyWebBrowser tickWeb { get; set; }
        /// <summary>
        /// K线图界面
        /// </summary>
        MyWebBrowser klineWeb { get; set; }
        /// <summary>
        /// 财富网CFIWeb界面
        /// </summary>
        MyWebBrowser cficnWeb { get; set; }
        /// <summary>
        /// 财富在线CFINXWeb界面
        /// </summary>
        MyWebBrowser zendelorNxWeb { get; set; }
        /// <summary>
        /// 个股详情web界面
        /// </summary>
        MyWebBrowser f10Web { get; set; }
        /// <summary>
        /// 其他页面web界面
        /// </summary>
        MyWebBrowser otherWeb { get; set; }
        /// <summary>
        /// 搜索界面
        /// </summary>
        MyWebBrowser searchWeb { get; set; }
        /// <summary>
        /// 个股详情界面容器
        /// </summary>
        Grid F10Grid { get; set; }

        /// <summary>
        /// 底部快捷操作栏后退按钮
        /// </summary>
        Image backImageView { get; set; }
        /// <summary>
        /// 底部快捷操作栏后退按钮
        /// </summary>
        CustomButton backImgBtn { get; set; }
        /// <summary>
        /// 底部快捷操作栏CFI按钮
        /// </summary>
        CustomButton zendelorImgBtn { get; set; }
        /// <summary>
        /// 底部快捷操作栏CFINX按钮
        /// </summary>
        CustomButton zendelorNxImgBtn { get; set; }
        /// <summary>
        /// 底部快捷操作栏行情按钮
        /// </summary>
        CustomButton marketImgBtn { get; set; }
        /// <summary>
        /// 底部快捷操作栏刷新按钮
        /// </summary>
        CustomButton refreshImgBtn { get; set; }
        /// <summary>
        /// 底部快捷操作栏搜索按钮
        /// </summary>
        CustomButton searchImgBtn { get; set; }

        /// <summary>
        /// 底部行情情报内消息图片
        /// </summary>
        Image newsInfoImg { get; set; }
        /// <summary>
        /// 底部行情情报内文本框1
        /// </summary>
        Label newsLabel1 { get; set; }
        /// <summary>
        /// 底部行情情报内文本框2
        /// </summary>
        Label newsLabel2 { get; set; }

        /// <summary>
        /// 底部行情情报左侧信息文本框
        /// </summary>
        Label BottomLeftInfoLabel { get; set; }
        /// <summary>
        /// 底部行情情报中间消息图片
        /// </summary>
        Image BottomInfoImg { get; set; }
        /// <summary>
        /// 底部行情情报右侧信息文本框
        /// </summary>
        Label BottomRightInfoLabel { get; set; }

        /// <summary>
        /// 底部行情情报最右侧按钮(显示与隐藏底部工具栏)
        /// </summary>
        Image hiddenBtn { get; set; }

        /// <summary>
        /// 当前是否显示表格画面（股票列表界面）
        /// </summary>
        public bool IsShowTreeView { get; set; }

        /// <summary>
        /// 关于页面视图
        /// </summary>
        AboutZENDELORPage aboutZENDELORView { get; set; }
        /// <summary>
        /// 消息中心视图
        /// </summary>
        NewsCenterView newsCenterView { get; set; }
        /// <summary>
        /// 等待弹出层
        /// </summary>
        IHudView hudView { get; set; }

        /// <summary>
        /// 初始化应用界面控件
        /// </summary>
        public void IntialControl()
        {
            // The overlay is shown first, before any page load below starts.
            hudView.Show("正在加载页面,请稍后...");
            // The page width picks the news font size: a width of 320 gets 13, and 375 gets 14.
            if (this.Width <= 320)
            {
                newsLabel2.FontSize = 13; newsLabel1.FontSize = 13;
            }
            else
            {
                newsLabel2.FontSize = 14; newsLabel1.FontSize = 14;
            }
            // Each timer is initialised before its interval is set and its handler attached.
            // cficnWeb ticks every 1000 ms and zendelorNxWeb every 60000 ms.
            cficnWeb.InitialTimerFun();
            cficnWeb.SetTimerIntervalFun(1000);
            cficnWeb.TimerElapsedEvent += new VoidEvent(cficnWeb_TimerElapsedEvent);
            zendelorNxWeb.InitialTimerFun();
            zendelorNxWeb.SetTimerIntervalFun(60000);
            zendelorNxWeb.TimerElapsedEvent += new VoidEvent(zendelorNxWeb_TimerElapsedEvent);
            // The Nx message check runs only when the current user has IsShowNx set.
            if (GlobleClass.CurUserInfo.IsShowNx == true)
                CheckNxMessagaFunction();

            // Zoom is enabled for zendelorNxWeb, cficnWeb and f10Web, and disabled for the other
            // six web views.
            zendelorNxWeb.MySetSupportZoonFun(true);
            cficnWeb.MySetSupportZoonFun(true);
            treeWeb.MySetSupportZoonFun(false);
            tickWeb.MySetSupportZoonFun(false);
            quoteWeb.MySetSupportZoonFun(false);
            klineWeb.MySetSupportZoonFun(false);
            f10Web.MySetSupportZoonFun(true);
            otherWeb.MySetSupportZoonFun(false);
            searchWeb.MySetSupportZoonFun(false);

            //初始化浏览历史网址列表
            ZENDELORHisyoryUrlList = new List<string>();
            // The ZENDELOR and CFINX history lists start empty. The market list gets one starting
            // entry so it always has a base page to return to.
            CFINXHistoryUrlList = new List<string>();
            MarketHistoryUrlList = new List<string>();
            // Phones start the market history at the tree view; every other device type starts at
            // the list-mode quote page, with the device type in the URL.
            if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
            {
                MarketHistoryUrlList.Add("winform:tree:jump:nothing:");
            }
            else
            {
                MarketHistoryUrlList.Add("winform:list:jump:nothing:quote.html?nodekey=mystock&startPage=true&dtype=" + GlobleClass.CurDeviceType + "&clienttype=winform#vtype=list");
            }

            //加载stocklist界面
			string tempTreeWebUrl = GlobleClass.CurUserInfo.SelectHqServerAddress + "/tree.html#dtype=" + GlobleClass.CurDeviceType + "&clienttype=winform";
            // The tree, tick and K-line pages are all built from SelectHqServerAddress, with the
            // device type and client type passed in the hash fragment.
            treeWeb.myLoadUrl(tempTreeWebUrl);

            //加载分时图界面
			string tempTickWebUrl = GlobleClass.CurUserInfo.SelectHqServerAddress + "/chart_tick.html#stockid=714&st=0&dtype=" + GlobleClass.CurDeviceType + "&clienttype=winform";
            tickWeb.myLoadUrl(tempTickWebUrl);

            //加载K线图界面
			string tempKlineUrl = GlobleClass.CurUserInfo.SelectHqServerAddress + "/chart_day.html#stockid=714&ktype=day&st=0&dtype=" + GlobleClass.CurDeviceType + "&clienttype=winform";
            klineWeb.myLoadUrl(tempKlineUrl);

            //加载cficn界面
            string Url = "http://www.portal.example/index.aspx?client=pc";
            // Phones get the mobile portal address in place of the default one.
            if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
                Url = "http://m.portal.example";

            cficnWeb.myLoadUrl(Url);

            // Stays true unless every check below passes. The device must be a phone on ios or
            // android, and a saved record must exist. The record must be less than a day old, and
            // its user must match the logged-in user.
            bool isLoadCurrentPage = true;
            // Stays null unless the phone and OS checks pass and a record was read.
            // isLoadCurrentPage can only become false inside the non-null branch, so
            // OpenOptionChoose never receives null.
            AppInfoState curAppInfo = null;
            if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
            {
                if (GlobleClass.OsType == "ios" || GlobleClass.OsType == "android")
                {
                    curAppInfo = GlobleClass.ReadAppInfoObject();
                    if (curAppInfo != null)
                    {
                        DateTime tempdt = DateTime.Now;
                        // The age check uses fractional days. A record saved 20 hours ago gives
                        // 0.83 and passes; one saved 30 hours ago gives 1.25 and fails.
                        if (tempdt.Subtract(curAppInfo.SaveTime).TotalDays < 1 && curAppInfo.SaveUserName == GlobleClass.CurUserInfo.UserLoginName)
                        {
                            // The saved name is lowered and trimmed before the guest comparison. A
                            // guest record always leads to OpenOptionChoose. Any other user's
                            // record does so only when IsShowNx is true.
                            if (curAppInfo.SaveUserName.ToLower().Trim() != "guest")
                            {
                                if (GlobleClass.CurUserInfo.IsShowNx == true)
                                {
                                    isLoadCurrentPage = false;
                                }
                            }
                            else
                            {
                                isLoadCurrentPage = false;
                            }
                        }
                    }
                }
            }         
            // The saved record is overwritten with empty text right after it has been read.
            // Because of this, the next start does not see the same record again.
            DependencyService.Get<ISaveAndLoad>().SaveText(GlobleClass.ZENDELORCloudAppInfoPath, "");

            if (isLoadCurrentPage == false) //每次重新启动进行判断一次
            {
                OpenOptionChoose(curAppInfo);
            }
            else
            {
                //不加载收藏历史，直接加载当前页面
                if (GlobleClass.CurUserInfo.IsShowNx == true)
                {
                    // The tm query value comes from the current time to the second, so loads made
                    // in different seconds use different URLs.
                    string tempUrl = GlobleClass.CurUserInfo.SelectNXServerAddress + "/vip2008.aspx?tm=" + DateTime.Now.ToString("yyyyMMddHHmmss");
                    zendelorNxWeb.IsVisible = true;

                    // Cookies are synced for the target URL before the page loads, so the first
                    // request already carries the Nx login cookies.
                    zendelorNxWeb.SynWebviewCookieFun(tempUrl, GlobleClass.CurUserInfo.NxLoginCookies);
                    // Eight key/value pairs are sent as request headers, taken from the user info
                    // plus the OS type and device type. The device type is turned into a string by
                    // concatenating it with an empty string.
                    List<KeyValueDataItem> ltv = new List<KeyValueDataItem>();
                    ltv.Add(new KeyValueDataItem { MyKey = "netkey", MyValue = GlobleClass.CurUserInfo.NetKey });
                    ltv.Add(new KeyValueDataItem { MyKey = "secstring", MyValue = GlobleClass.CurUserInfo.Secstring });
                    ltv.Add(new KeyValueDataItem { MyKey = "softtype", MyValue = GlobleClass.CurUserInfo.Softtype });
                    ltv.Add(new KeyValueDataItem { MyKey = "version", MyValue = GlobleClass.CurUserInfo.Version });
                    ltv.Add(new KeyValueDataItem { MyKey = "clientype", MyValue = GlobleClass.CurUserInfo.Clientype });
                    ltv.Add(new KeyValueDataItem { MyKey = "softsn", MyValue = GlobleClass.CurUserInfo.Softsn });
                    ltv.Add(new KeyValueDataItem { MyKey = "ostype", MyValue = GlobleClass.OsType });
                    ltv.Add(new KeyValueDataItem { MyKey = "dtype", MyValue = GlobleClass.CurDeviceType + "" });
                    zendelorNxWeb.MyLoadUrlWithHeaderFun(tempUrl, ltv);
                    // The start URL is recorded under the CFINX state so the back navigation has a
                    // first entry.
                    AddHistoryUrl(tempUrl, CustomViewState.CFINX);
                }

                // Only a pad with IsShowNx opens on the CFINX view. Every phone, and a pad without
                // Nx, opens on the ZENDELOR view.
                if (GlobleClass.CurDeviceType == CustomDeviceType.pad)
                {
                    if (GlobleClass.CurUserInfo.IsShowNx == true)
                    {
                        // CurViewState is set before the view is switched. The button for the
                        // active view gets grayBtn and the other two get blackBtn.
                        CurViewState = CustomViewState.CFINX;
                        ShowWebViewWidthKey(WebType.CFINXWeb);
                        zendelorImgBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");
                        zendelorNxImgBtn.BackgroundImg.Source = ImageSource.FromFile("grayBtn.png");
                        marketImgBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");
                    }
                    else
                    {
                        CurViewState = CustomViewState.ZENDELOR;
                        ShowWebViewWidthKey(WebType.ZENDELORWeb);
                        zendelorImgBtn.BackgroundImg.Source = ImageSource.FromFile("grayBtn.png");
                        zendelorNxImgBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");
                        marketImgBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");
                    }
                }
                else
                {
                    CurViewState = CustomViewState.ZENDELOR;
                    ShowWebViewWidthKey(WebType.ZENDELORWeb);
                    zendelorImgBtn.BackgroundImg.Source = ImageSource.FromFile("grayBtn.png");
                    zendelorNxImgBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");
                    marketImgBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");
                }
            }
        }
        /// <summary>
        /// 使界面股票列表界面更新收藏的股票信息
        /// </summary>
        public void SynMyStockFunc()
        {
            // The call is skipped when treeWeb has not been created yet.
            if (treeWeb != null)
            {
                // Any exception from the script call is swallowed, so a failed refresh leaves the
                // list as it was and does not reach the caller.
                try
                {
                    this.treeWeb.myEvalJavaScript("externalcallSynMyStockFunc();");
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
