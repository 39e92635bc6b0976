/*
 * Builds the app's whole main screen in one constructor: a top bar of section buttons, a stack of
 * MyWebBrowser panes sharing one AbsoluteLayout, overlay views (loading hud, about panel, news
 * center, side toggle) and a bottom message strip. The constructor creates each control, hooks its
 * tap gestures and browser load events to the page's handler methods, then places everything into
 * grids whose shape depends on GlobleClass.CurDeviceType (phone or pad) and on
 * GlobleClass.CurUserInfo.IsShowNx. Both globals must be set, and CurUserInfo non-null, before the
 * page is constructed, because they are read here and nowhere re-read. Inside each AbsoluteLayout
 * the order of Children.Add sets drawing order: later children cover earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace TestMobileApp
{
    public partial class MainContentPage : ContentPage
    {
        /// <summary>
        /// Starts as an empty list, so code that reads it can iterate or count at once without a
        /// null check.
        /// </summary>
        public List<PushMessageData> MessageList = new List<PushMessageData>();
        /// <summary>
        /// The three URL lists, one per top-bar section by name, each start empty rather than null.
        /// </summary>
        private List<string> ZENDELORHisyoryUrlList = new List<string>();
        private List<string> CFINXHistoryUrlList = new List<string>();
        private List<string> MarketHistoryUrlList = new List<string>();
        /// <summary>
        /// Inline HTML page kept as a string; its only link points at the non-web scheme
        /// winform:relogin rather than an http address.
        /// </summary>
        private string outHTML = "<html><head><title></title></head><body> <div style='width:100%;'></div>无法连接到当前页面，请检测网络是否畅通！点击<a    href='winform:relogin'>重新登陆</a>当前页面.</body></html>";

        
        /// <summary>
        /// Set from DateTime.Now, so it holds the local time at which the page object was created.
        /// </summary>
        private DateTime LastDateTime = System.DateTime.Now;
        private int ShowKlineInfoCount = 1;

        /// <summary>
        /// Only builds and wires the view tree; nothing here sets a browser source, so every pane
        /// starts blank until a handler or later call loads it.
        /// </summary>
        public MainContentPage()
        {

            IsIntial = false;
            this.BackgroundColor = Color.White;
            this.backImgBtn = new CustomButton();
            this.backImgBtn.BackgroundImg.Source = ImageSource.FromFile("backBtn.png");
            this.backImgBtn.WidthRequest =80;
            this.backImgBtn.HeightRequest = 42;
            // Each CustomButton reacts through a single-tap TapGestureRecognizer attached to the
            // button view itself; the two F10 buttons built later for phones are plain Buttons and
            // use Clicked instead.
            var backGesture = new TapGestureRecognizer();
            backGesture.NumberOfTapsRequired = 1;
            backGesture.Tapped += backGesture_Tapped;
            this.backImgBtn.GestureRecognizers.Add(backGesture);

            this.zendelorImgBtn = new CustomButton();
            this.zendelorImgBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");

            // Pad screens get 100-unit-wide section buttons, phones 80; on pad these requested
            // widths feed the Auto-sized column that holds the button bar, so changing them
            // changes how much room the bottom strip gets.
            if (GlobleClass.CurDeviceType == CustomDeviceType.pad)
            {
                this.zendelorImgBtn.WidthRequest = 100;
            }
            else
            {
                this.zendelorImgBtn.WidthRequest = 80;
            }
            this.zendelorImgBtn.TextLabel.Text = "ZENDELOR.CN";
         
            this.zendelorImgBtn.HeightRequest = 42;
            this.zendelorImgBtn.TextLabel.TextColor = Color.White;
            var zendelorGesture = new TapGestureRecognizer();
            zendelorGesture.NumberOfTapsRequired = 1;
            zendelorGesture.Tapped += zendelorGesture_Tapped;
            this.zendelorImgBtn.GestureRecognizers.Add(zendelorGesture);


            this.zendelorNxImgBtn = new CustomButton();
            this.zendelorNxImgBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");

            // Same device split as the first section button, but here the label text differs too:
            // pad shows the longer label with the wider button, phone the shorter one at 80.
            if (GlobleClass.CurDeviceType == CustomDeviceType.pad)
            {
                this.zendelorNxImgBtn.TextLabel.Text = "中财内线";
                this.zendelorNxImgBtn.WidthRequest = 100;
            }
            else
            {
                this.zendelorNxImgBtn.TextLabel.Text = "内线";
                this.zendelorNxImgBtn.WidthRequest = 80;
            }
            this.zendelorNxImgBtn.HeightRequest = 42;
            this.zendelorNxImgBtn.TextLabel.TextColor = Color.White;
            var zendelorNxGestrue = new TapGestureRecognizer();
            zendelorNxGestrue.NumberOfTapsRequired = 1;
            zendelorNxGestrue.Tapped += zendelorNxGestrue_Tapped;
            this.zendelorNxImgBtn.GestureRecognizers.Add(zendelorNxGestrue);


            this.marketImgBtn = new CustomButton();
            this.marketImgBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");

            // Third section button follows the same pattern: longer label and width 100 on pad,
            // short label and width 80 on phone.
            if (GlobleClass.CurDeviceType == CustomDeviceType.pad)
            {
                this.marketImgBtn.TextLabel.Text = "市场观察";
                this.marketImgBtn.WidthRequest =100;
            }
            else
            {
                this.marketImgBtn.TextLabel.Text = "市场";
                this.marketImgBtn.WidthRequest = 80;
            }
            this.marketImgBtn.HeightRequest = 42;
            this.marketImgBtn.TextLabel.TextColor = Color.White;
            var markettGestrue = new TapGestureRecognizer();
            markettGestrue.NumberOfTapsRequired = 1;
            markettGestrue.Tapped += markettGestrue_Tapped;
            this.marketImgBtn.GestureRecognizers.Add(markettGestrue);


            // The search button has no text and no device branch, so it is 80 wide and 42 high on
            // both device types.
            searchImgBtn = new CustomButton();
            searchImgBtn.HeightRequest = 42;
            searchImgBtn.WidthRequest = 80;
            this.searchImgBtn.BackgroundImg.Source = ImageSource.FromFile("searchbtn.png");

            var searchGestrue = new TapGestureRecognizer();
            searchGestrue.NumberOfTapsRequired = 1;
            searchGestrue.Tapped += searchGestrue_Tapped;
            this.searchImgBtn.GestureRecognizers.Add(searchGestrue);

            
            //底部消息显示
            this.newsInfoImg = new Image() { WidthRequest = 30, HeightRequest = 25, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
            this.newsInfoImg.Source = ImageSource.FromFile("xinfeng.png");

            // newsLabel1 carries a fixed prompt, while newsLabel2 starts with no text and is the
            // one meant to be filled in.
            this.newsLabel1 = new Label() { VerticalOptions = LayoutOptions.CenterAndExpand };
            this.newsLabel1.TextColor = Color.White;
            this.newsLabel1.Text = "点击查看消息列表!";
            this.newsLabel2 = new Label() { VerticalOptions = LayoutOptions.CenterAndExpand };
            this.newsLabel2.TextColor = Color.White;

            // Stacks the two message labels vertically with zero spacing so they fit together in
            // the text column of the bottom strip.
            StackLayout ContentLayout = new StackLayout()
            {
                Padding = new Thickness(0, 0, 0, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children = 
                {
                    this.newsLabel1,this.newsLabel2
                }
            };

                     
            // Two columns: a fixed 40-unit column for the envelope icon and a star column taking
            // the rest; on a 320-wide strip the labels get 280.
            this.BottomLayout = new Grid()
            {
                Padding = 0,
                ColumnSpacing = 0,
                RowSpacing = 0,
                 BackgroundColor=Color.Black,
           
                RowDefinitions = {
                    new RowDefinition{Height=new GridLength(1,GridUnitType.Star)}
                },
                ColumnDefinitions = {
                    new ColumnDefinition{Width=new GridLength(40,GridUnitType.Absolute)},
                    new ColumnDefinition{Width=new GridLength(1,GridUnitType.Star)}
                }
            };
            // With AbsoluteLayoutFlags.All, the rectangle (0, 0, 1, 1) is proportional, so
            // BottomLayout fills its parent whatever the parent's size.
            AbsoluteLayout.SetLayoutBounds(this.BottomLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(this.BottomLayout, AbsoluteLayoutFlags.All);

            this.BottomLayout.Children.Add(this.newsInfoImg, 0, 0);
            this.BottomLayout.Children.Add(ContentLayout, 1, 0);


            //底部页面简媒体与Kline
            this.BottomInfoLayout = new StackLayout()
            {
                IsVisible=false,
                Padding = new Thickness(0,0,0,0),
                Orientation = StackOrientation.Horizontal
            };
            // BottomInfoLayout gets the same full-size bounds as BottomLayout, so the two occupy
            // exactly the same area; it starts with IsVisible false, leaving BottomLayout showing
            // until something toggles them.
            AbsoluteLayout.SetLayoutBounds(this.BottomInfoLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(this.BottomInfoLayout, AbsoluteLayoutFlags.All);

            this.BottomLeftInfoLabel = new Label()
            {
                FontSize = 16,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.White
            };

            this.BottomInfoImg = new Image()
            {
                Source = ImageSource.FromFile("info_Left_Right.png"),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center
            };

            this.BottomRightInfoLabel = new Label()
            {
                FontSize = 16,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.End,
                TextColor = Color.White
            };

            // Order matters in a horizontal StackLayout: left label, then the arrow image, then
            // the right label, matching their Start, Center and End options.
            this.BottomInfoLayout.Children.Add(this.BottomLeftInfoLabel);
            this.BottomInfoLayout.Children.Add(this.BottomInfoImg);
            this.BottomInfoLayout.Children.Add(this.BottomRightInfoLabel);


            this.BottomABSLayout = new AbsoluteLayout()
            {
                Padding = new Thickness(0,0,0,0),
                 VerticalOptions=LayoutOptions.FillAndExpand,
                 HorizontalOptions=LayoutOptions.FillAndExpand
            };

            // BottomInfoLayout is added after BottomLayout, so when it is made visible it is drawn
            // over the message strip.
            this.BottomABSLayout.Children.Add(this.BottomLayout);
            this.BottomABSLayout.Children.Add(this.BottomInfoLayout);
            //底部信息事件
            var newsLabelGesture = new TapGestureRecognizer();
            // Both overlapping strips route their taps to the same newsLabelGesture_Tapped
            // handler, so a tap behaves the same whichever strip is currently visible.
            newsLabelGesture.NumberOfTapsRequired = 1;
            newsLabelGesture.Tapped += newsLabelGesture_Tapped;
            this.BottomLayout.GestureRecognizers.Add(newsLabelGesture);

            var klineLabelGesture = new TapGestureRecognizer();
            klineLabelGesture.NumberOfTapsRequired = 1;
            klineLabelGesture.Tapped += newsLabelGesture_Tapped;
            this.BottomInfoLayout.GestureRecognizers.Add(klineLabelGesture);

             // settingBtn is a local, not a field; after the constructor the only way to reach it
             // is through BottomGridLayout.
             var settingBtn= new CustomButton()
            {
                HorizontalOptions=LayoutOptions.End,
                HeightRequest=42,
                WidthRequest=80
            };
             settingBtn.BackgroundImg.Source = ImageSource.FromFile("settingBtn.png");


             var settingGestrue = new TapGestureRecognizer();
             settingGestrue.NumberOfTapsRequired = 1;
             settingGestrue.Tapped += settingGestrue_Tapped;
             settingBtn.GestureRecognizers.Add(settingGestrue);

             // cficnWeb hooks four load events; note that its navigation-request event goes to
             // zendelorWeb_MyShouldStartLoadEvent, not a cficnWeb handler, so changing that
             // handler also changes this browser.
             this.cficnWeb = new MyWebBrowser();
             this.cficnWeb.MyLoadErrorEvent += cficnWeb_MyLoadErrorEvent;
             this.cficnWeb.MyShouldStartLoadEvent += zendelorWeb_MyShouldStartLoadEvent;
             this.cficnWeb.MyLoadStartedEvent += cficnWeb_MyLoadStartedEvent;
             this.cficnWeb.MyLoadFinishedEvent += cficnWeb_MyLoadFinishedEvent;

             // zendelorNxWeb is the only browser here that subscribes to GetJSValueCallBackEvent,
             // in addition to the usual four load events.
             this.zendelorNxWeb = new MyWebBrowser();
             this.zendelorNxWeb.MyLoadErrorEvent += zendelorNxWeb_MyLoadErrorEvent;

             this.zendelorNxWeb.MyShouldStartLoadEvent += zendelorNxWeb_MyShouldStartLoadEvent;
             this.zendelorNxWeb.MyLoadFinishedEvent += zendelorNxWeb_MyLoadFinishedEvent;
             this.zendelorNxWeb.MyLoadStartedEvent += zendelorNxWeb_MyLoadStartedEvent;
             this.zendelorNxWeb.GetJSValueCallBackEvent += zendelorNxWeb_GetJSValueCallBackEvent;


            //树形菜单栏目
             this.treeWeb = new MyWebBrowser();
             this.treeWeb.MyLoadErrorEvent += treeWeb_MyLoadErrorEvent;
             this.treeWeb.MyLoadFinishedEvent += treeWeb_MyLoadFinishedEvent;
             this.treeWeb.MyLoadStartedEvent += treeWeb_MyLoadStartedEvent;
             this.treeWeb.MyShouldStartLoadEvent += treeWeb_MyShouldStartLoadEvent;

            //Tick
             this.tickWeb = new MyWebBrowser();
             this.tickWeb.MyLoadErrorEvent += tickWeb_MyLoadErrorEvent;
             this.tickWeb.MyLoadStartedEvent += tickWeb_MyLoadStartedEvent;
             this.tickWeb.MyLoadFinishedEvent += tickWeb_MyLoadFinishedEvent;
             this.tickWeb.MyShouldStartLoadEvent += tickWeb_MyShouldStartLoadEvent;

            //Quote
             this.quoteWeb = new MyWebBrowser();
             this.quoteWeb.MyLoadErrorEvent += quoteWeb_MyLoadErrorEvent;
             this.quoteWeb.MyLoadStartedEvent += quoteWeb_MyLoadStartedEvent;
             this.quoteWeb.MyLoadFinishedEvent += quoteWeb_MyLoadFinishedEvent;
             this.quoteWeb.MyShouldStartLoadEvent += quoteWeb_MyShouldStartLoadEvent;

             this.quoteWeb.VerticalOptions = LayoutOptions.FillAndExpand;
            //Kline

             this.klineWeb = new MyWebBrowser();
             this.klineWeb.BackgroundColor = Color.White;
             this.klineWeb.MyLoadErrorEvent += klineWeb_MyLoadErrorEvent;
             this.klineWeb.MyLoadStartedEvent += klineWeb_MyLoadStartedEvent;
             this.klineWeb.MyLoadFinishedEvent += klineWeb_MyLoadFinishedEvent;
             this.klineWeb.MyShouldStartLoadEvent += klineWeb_MyShouldStartLoadEvent;
            //F10
             this.f10Web = new MyWebBrowser();
             this.f10Web.MyLoadFinishedEvent += f10Web_MyLoadFinishedEvent;
             this.f10Web.MyLoadStartedEvent += f10Web_MyLoadStartedEvent;
             this.f10Web.MyLoadErrorEvent += f10Web_MyLoadErrorEvent;
             this.f10Web.BackgroundColor = Color.White;
             this.f10Web.MyShouldStartLoadEvent += f10Web_MyShouldStartLoadEvent;
             // otherWeb hooks only the error and navigation-request events, so its load start and
             // finish raise nothing on this page.
             this.otherWeb = new MyWebBrowser();
             this.otherWeb.MyLoadErrorEvent += otherWeb_MyLoadErrorEvent;
             this.otherWeb.BackgroundColor = Color.White;
             this.otherWeb.MyShouldStartLoadEvent += otherWeb_MyShouldStartLoadEvent;

            //搜索
             this.searchWeb = new MyWebBrowser();
             this.searchWeb.MyShouldStartLoadEvent += searchWeb_MyShouldStartLoadEvent;
             this.searchWeb.BackgroundColor = Color.White;

             //背景图片
             this.backImageView = new Image();

            //加载动画图层
             this.hudView = new IHudView();
             // Dismissed right after creation so the loading hud starts hidden.
             this.hudView.Dismiss();
             // With PositionProportional, x = (parent width - hud width) * 0.5 and y = (parent
             // height - hud height) * 0.7; a 100x80 hud in a 400x600 area lands at (150, 364),
             // centred and low.
             AbsoluteLayout.SetLayoutBounds(this.hudView, new Rectangle(0.5, 0.7, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
             AbsoluteLayout.SetLayoutFlags(this.hudView, AbsoluteLayoutFlags.PositionProportional);

            //关于我们界面
             this.aboutZENDELORView = new AboutZENDELORPage();
             // The about panel is hidden straight away, as the hud is, so only later calls can
             // bring it up.
             this.aboutZENDELORView.DismissAboutZENDELORView();


            //新闻界面
             this.newsCenterView = new NewsCenterView();
             // News center item taps and its close button are wired before DismissNewsView hides
             // the view, so the handlers are in place whenever it is shown again.
             this.newsCenterView.NewsListView.ItemTapped += NewsListView_ItemTapped;
             var newCenterViewCloseBtnTapped = new TapGestureRecognizer();
             newCenterViewCloseBtnTapped.NumberOfTapsRequired = 1;
             newCenterViewCloseBtnTapped.Tapped += NewsCenterViewCloseBtnGestrue_Tapped;
             this.newsCenterView.CloseBtn.GestureRecognizers.Add(newCenterViewCloseBtnTapped);
             this.newsCenterView.DismissNewsView();



             // hiddenBtn is a 30x90 image that acts as a tap target; its visibility and
             // IsShowTreeView are set together below, both true on pad and both false on phone.
             hiddenBtn = new Image();
             hiddenBtn.Source = ImageSource.FromFile("hiddenimg.png");
             hiddenBtn.Aspect = Aspect.AspectFill;
             hiddenBtn.WidthRequest = 30;
             hiddenBtn.HeightRequest = 90;
             var hiddenBtnGesture = new TapGestureRecognizer();
             hiddenBtnGesture.NumberOfTapsRequired = 1;
             hiddenBtnGesture.Tapped+=hiddenBtnGesture_Tapped;
             hiddenBtn.GestureRecognizers.Add(hiddenBtnGesture);
             if (GlobleClass.CurDeviceType == CustomDeviceType.pad)
             {
                 this.IsShowTreeView = true;
                 this.hiddenBtn.IsVisible = true;
             }
             else
             {
                 this.IsShowTreeView = false;
                 this.hiddenBtn.IsVisible = false;
             }

            #region 线的边框
            // The two gray BoxViews are stored in fields and only placed on phones, where
            // 1-unit-high grid rows turn them into separator lines above and below the content
            // area.
            var TopLineBox = new BoxView() { VerticalOptions = LayoutOptions.FillAndExpand,HorizontalOptions=LayoutOptions.FillAndExpand,BackgroundColor=Color.Gray };
            TopLineBoxView = TopLineBox;

            var BottomLineBox = new BoxView() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Gray };
            BottomLineBoxView = BottomLineBox;
            #endregion

            // On phone every pane fills the whole ABSLayout, so they all overlap and which one is
            // seen depends on IsVisible and child order; f10Web gets no bounds here because on
            // phone it lives inside F10Grid instead.
            if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
            {
                //绝对视图
                AbsoluteLayout.SetLayoutBounds(this.cficnWeb, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(this.cficnWeb, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(this.zendelorNxWeb, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(this.zendelorNxWeb, AbsoluteLayoutFlags.All);


                AbsoluteLayout.SetLayoutBounds(this.treeWeb, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(this.treeWeb, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(this.quoteWeb, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(this.quoteWeb, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(this.tickWeb, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(this.tickWeb, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(this.klineWeb, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(this.klineWeb, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(this.otherWeb, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(this.otherWeb, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(this.searchWeb, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(this.searchWeb, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(this.backImageView, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(this.backImageView, AbsoluteLayoutFlags.All);

                // Proportional bounds centre the news center at 80% width and 85% height; in a
                // 400x600 area it is 320x510 at (40, 45).
                AbsoluteLayout.SetLayoutBounds(this.newsCenterView, new Rectangle(0.5, 0.5, 0.8, 0.85));
                AbsoluteLayout.SetLayoutFlags(this.newsCenterView, AbsoluteLayoutFlags.All);

                // The about panel uses the same centred 80% by 85% box as the news center on
                // phone.
                AbsoluteLayout.SetLayoutBounds(this.aboutZENDELORView, new Rectangle(0.5, 0.5, 0.8, 0.85));
                AbsoluteLayout.SetLayoutFlags(this.aboutZENDELORView, AbsoluteLayoutFlags.All);

               
            }
            else if (GlobleClass.CurDeviceType == CustomDeviceType.pad)
            {
                //绝对视图
                AbsoluteLayout.SetLayoutBounds(this.cficnWeb, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(this.cficnWeb, AbsoluteLayoutFlags.All);

                // On pad cficnWeb and zendelorNxWeb still fill the whole area, while treeWeb takes
                // a 20% strip on the left.
                AbsoluteLayout.SetLayoutBounds(this.zendelorNxWeb, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(this.zendelorNxWeb, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(this.treeWeb, new Rectangle(0, 0, 0.2, 1));

                AbsoluteLayout.SetLayoutFlags(this.treeWeb, AbsoluteLayoutFlags.All);
                // Flags and bounds are attached properties read at layout time, so setting flags
                // before bounds, as these lines do, gives the same result as the other order.
                AbsoluteLayout.SetLayoutFlags(this.quoteWeb, AbsoluteLayoutFlags.All);
             

                // An x of 1 with All flags right-aligns: x = (W - 0.8W) * 1 = 0.2W, so on a
                // 1000-wide screen these panes span 200 to 1000, just right of treeWeb's 0 to 200
                // strip.
                AbsoluteLayout.SetLayoutBounds(this.quoteWeb, new Rectangle(1, 0, 0.8, 1));
                AbsoluteLayout.SetLayoutFlags(this.tickWeb, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(this.tickWeb, new Rectangle(1, 0, 0.8, 1));
                AbsoluteLayout.SetLayoutFlags(this.klineWeb, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(this.klineWeb, new Rectangle(1, 0, 0.8, 1));
                AbsoluteLayout.SetLayoutFlags(this.f10Web, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(this.f10Web, new Rectangle(1, 0, 0.8, 1));
                AbsoluteLayout.SetLayoutFlags(this.otherWeb, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(this.otherWeb, new Rectangle(1, 0, 0.8, 1));

                AbsoluteLayout.SetLayoutFlags(this.searchWeb, AbsoluteLayoutFlags.All);
                // Search is a centred box, half the width and 95% of the height; on 1000x700 it is
                // 500x665 at (250, 17.5).
                AbsoluteLayout.SetLayoutBounds(this.searchWeb, new Rectangle(0.5, 0.5, 0.5, 0.95));
                AbsoluteLayout.SetLayoutFlags(this.backImageView, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(this.backImageView, new Rectangle(1, 0, 0.8, 1));

                // x = (W - 30) * 0.2 puts the 30-wide hiddenBtn at 194 on a 1000-wide screen,
                // straddling the 200-unit edge of treeWeb, vertically centred.
                AbsoluteLayout.SetLayoutBounds(this.hiddenBtn, new Rectangle(0.2, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                AbsoluteLayout.SetLayoutFlags(this.hiddenBtn, AbsoluteLayoutFlags.PositionProportional);
               

                // On pad the news center shrinks to 60% by 70% and the about panel to 60% by 60%,
                // both centred.
                AbsoluteLayout.SetLayoutBounds(this.newsCenterView, new Rectangle(0.5, 0.5, 0.6, 0.7));
                AbsoluteLayout.SetLayoutFlags(this.newsCenterView, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(this.aboutZENDELORView, new Rectangle(0.5, 0.5, 0.6, 0.6));
                AbsoluteLayout.SetLayoutFlags(this.aboutZENDELORView, AbsoluteLayoutFlags.All);
            }


            // Every content pane and overlay shares this one AbsoluteLayout; cficnWeb is added
            // first, so it is the lowest layer.
            this.ABSLayout = new AbsoluteLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
           

            this.ABSLayout.Children.Add(this.cficnWeb);

            // zendelorNxWeb is only put in the tree when the user may see the insider section. Code
            // that shows or loads it must not assume it has a parent.
            if(GlobleClass.CurUserInfo.IsShowNx)
                this.ABSLayout.Children.Add(this.zendelorNxWeb);
           
            // These four panes are added whatever the user settings, after the optional
            // zendelorNxWeb, so they draw above it.
            this.ABSLayout.Children.Add(this.treeWeb);
            this.ABSLayout.Children.Add(this.quoteWeb);
            this.ABSLayout.Children.Add(this.tickWeb);
            this.ABSLayout.Children.Add(this.klineWeb);
            // On pad f10Web goes into ABSLayout directly with the pane bounds set above; on phone
            // it is wrapped in F10Grid together with a 40-unit control bar.
            if (GlobleClass.CurDeviceType == CustomDeviceType.pad)
            {
                this.ABSLayout.Children.Add(this.f10Web);
            }
            else
            {
                this.f10Web.VerticalOptions = LayoutOptions.FillAndExpand;
                this.f10Web.HorizontalOptions = LayoutOptions.FillAndExpand;
                // Four equal star columns, of which only the first three get a child, so the
                // controls sit in the left three quarters; at 360 wide each column is 90 and each
                // 75-wide button is centred in its 90.
                var topGrid = new Grid
                {
                    Padding = 0,
                    
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Black,
                    RowDefinitions = {
                        new RowDefinition {Height = new GridLength(1, GridUnitType.Star) }
                    },
                    ColumnDefinitions = {
                      
                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                         new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) }
                    }
                    
                };
                var img = new Image() { Aspect = Aspect.Fill, Source = ImageSource.FromFile("arrowleft1.png"), HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, WidthRequest = 20, HeightRequest = 20 };
                // The tap is attached to the filling StackLayout, not to the 20x20 arrow, so the
                // whole first cell of the bar responds.
                var backLayoutStack = new StackLayout() { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Children = { img } };
                var backStackTapped = new TapGestureRecognizer();
                backStackTapped.NumberOfTapsRequired = 1;
                backStackTapped.Tapped += F10BackGesture_Tapped;
                backLayoutStack.GestureRecognizers.Add(backStackTapped);
                //0
                topGrid.Children.Add(backLayoutStack, 0, 0);
                // This button and the next are plain Buttons with Clicked handlers,
                // square-cornered through BorderRadius 0 and the same fill color.
                var f10Btn1 = new Button()
                {
                    BackgroundColor = Color.FromRgb(51, 184, 222),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Text = "手机版F10",
                    TextColor = Color.White,
                    FontSize = 12,
                    WidthRequest = 75,
                    HeightRequest = 38,
                    BorderRadius=0
                };
                f10Btn1.Clicked += F10PhoneGesture_Tapped;
                //1
                topGrid.Children.Add(f10Btn1, 1, 0);
                var f10Btn2 = new Button()
                {
                    BorderRadius=0,
                    BackgroundColor = Color.FromRgb(51, 184, 222),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Text = "电脑版F10",
                    TextColor = Color.White,
                    FontSize = 12,
                    WidthRequest = 75,
                    HeightRequest = 38
                };
                f10Btn2.Clicked += F10PcGesture_Tapped;
                //2
                topGrid.Children.Add(f10Btn2, 2, 0);

                // Row 0 (star) holds the browser and row 1 (40 absolute) holds topGrid, so despite
                // its name the control bar sits under the F10 page.
                this.F10Grid = new Grid()
                {
                    Padding = 0,
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    RowDefinitions = {
                        new RowDefinition {Height = new GridLength(1, GridUnitType.Star) },
                        new RowDefinition {Height = new GridLength(40, GridUnitType.Absolute) }
                    },
                    ColumnDefinitions = {
                      
                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) }
                    }
                };
                // F10Grid, not f10Web, carries the full-size proportional bounds on phone.
                AbsoluteLayout.SetLayoutBounds(this.F10Grid, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(this.F10Grid, AbsoluteLayoutFlags.All);
                this.F10Grid.Children.Add(this.f10Web, 0, 0);
                this.F10Grid.Children.Add(topGrid, 0, 1);
                this.ABSLayout.Children.Add(this.F10Grid);
            }
            // searchWeb, otherWeb and backImageView go above the section browsers, then the hud,
            // about panel, news center and hiddenBtn on top, so overlays and the side toggle
            // always cover the panes.
            this.ABSLayout.Children.Add(this.searchWeb);
            this.ABSLayout.Children.Add(this.otherWeb);
            this.ABSLayout.Children.Add(this.backImageView);
            this.ABSLayout.Children.Add(this.hudView);
            this.ABSLayout.Children.Add(this.aboutZENDELORView);
            this.ABSLayout.Children.Add(this.newsCenterView);
            this.ABSLayout.Children.Add(this.hiddenBtn);


            //底层容器
            //topContainer部分
            this.BottomGridLayout = new Grid()
            {
                BackgroundColor=Color.Black,
                Padding = 0,
                
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = {
                        new RowDefinition {Height = new GridLength(1, GridUnitType.Star) }
                    },
                ColumnDefinitions = {
                      
                        new ColumnDefinition{ Width =new GridLength(60, GridUnitType.Absolute) },
                        new ColumnDefinition{ Width =  new GridLength(1, GridUnitType.Star) }
                    }
            };

            
            // settingBtnWidth sizes the first and last top-bar columns (60 phone, 80 pad);
            // BottomGridLayout's settings column above stays at 60 either way.
            double settingBtnWidth = 60;
            if (GlobleClass.CurDeviceType == CustomDeviceType.pad)
            {
                settingBtnWidth = 80;   
            }

            this.BottomGridLayout.Children.Add(settingBtn, 0, 0);
            this.BottomGridLayout.Children.Add(this.BottomABSLayout, 1, 0);



            //顶部区域
            //TopLayout
            if (GlobleClass.CurDeviceType == CustomDeviceType.pad)
            {
                // Pad button bar: settingBtnWidth, two star columns, an optional third star
                // column, then settingBtnWidth again.
                var backbtnLayout = new Grid
                {
                    BackgroundColor = Color.Black,
                    Padding = 0,
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                  
                    RowDefinitions = {
                        new RowDefinition {Height = new GridLength(1, GridUnitType.Star) }
                    },
                    ColumnDefinitions = {
                       new ColumnDefinition{ Width = new GridLength(settingBtnWidth, GridUnitType.Absolute) },
                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                    }
                };
                // The extra star column and the shifted child indices below must change together:
                // with IsShowNx the bar is back, first section, Nx, market, search in columns 0 to
                // 4; without it market moves to 2 and search to 3.
                if (GlobleClass.CurUserInfo.IsShowNx)
                {
                    backbtnLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                }
                backbtnLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(settingBtnWidth, GridUnitType.Absolute) });


                if (GlobleClass.CurUserInfo.IsShowNx)
                {
                    backbtnLayout.Children.Add(this.backImgBtn, 0, 0);
                    backbtnLayout.Children.Add(this.zendelorImgBtn, 1, 0);
                    backbtnLayout.Children.Add(this.zendelorNxImgBtn, 2, 0);
                    backbtnLayout.Children.Add(this.marketImgBtn, 3, 0);
                    backbtnLayout.Children.Add(this.searchImgBtn, 4, 0);
                }
                else
                {
                    backbtnLayout.Children.Add(this.backImgBtn, 0, 0);
                    backbtnLayout.Children.Add(this.zendelorImgBtn, 1, 0);
                    backbtnLayout.Children.Add(this.marketImgBtn,2, 0);
                    backbtnLayout.Children.Add(this.searchImgBtn, 3, 0);
                }

                // On pad the top row holds both the button bar (Auto column, sized from the
                // buttons' requests) and BottomGridLayout (star column), so the message strip and
                // settings button sit beside the buttons rather than at the bottom.
                this.TopGridLayout = new Grid()
                {
                    Padding = 0,
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                 
                    RowDefinitions = {
                        new RowDefinition {Height = new GridLength(1, GridUnitType.Star) }
                    },
                    ColumnDefinitions = {
                        new ColumnDefinition{Width=GridLength.Auto},
                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) }
                    }
                };
                this.TopGridLayout.Children.Add(backbtnLayout,0,0);
                this.TopGridLayout.Children.Add(this.BottomGridLayout, 1, 0);
            }
            else
            {
                // On phone TopGridLayout is itself the button bar, with the same column scheme as
                // the pad bar and a black background.
                this.TopGridLayout = new Grid()
                {
                    BackgroundColor = Color.Black,
                    Padding = 0,
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                  
                    RowDefinitions = {
                        new RowDefinition {Height = new GridLength(1, GridUnitType.Star) }
                    },
                    ColumnDefinitions = {
                      
                        new ColumnDefinition{ Width = new GridLength(settingBtnWidth, GridUnitType.Absolute) },
                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },            
                    }
                };
                // As on pad, the Nx column and the child indices that follow it change in step
                // with IsShowNx.
                if (GlobleClass.CurUserInfo.IsShowNx)
                {
                    this.TopGridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                }
                this.TopGridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(settingBtnWidth, GridUnitType.Absolute) });


                if (GlobleClass.CurUserInfo.IsShowNx)
                {
                    this.TopGridLayout.Children.Add(this.backImgBtn, 0, 0);
                    this.TopGridLayout.Children.Add(this.zendelorImgBtn, 1, 0);
                    this.TopGridLayout.Children.Add(this.zendelorNxImgBtn, 2, 0);
                    this.TopGridLayout.Children.Add(this.marketImgBtn, 3, 0);
                    this.TopGridLayout.Children.Add(this.searchImgBtn, 4, 0);
                }
                else
                {
                    this.TopGridLayout.Children.Add(this.backImgBtn, 0, 0);
                    this.TopGridLayout.Children.Add(this.zendelorImgBtn, 1, 0);
                    this.TopGridLayout.Children.Add(this.marketImgBtn, 2, 0);
                    this.TopGridLayout.Children.Add(this.searchImgBtn, 3, 0);
                }
            }

            //主界面部分
             this.MainGridLayout = new Grid()
            {
                Padding = 0,
                
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
             
            };

             // Phone rows: 42 top bar, 1 separator, star content, 1 separator, 42 bottom bar; on a
             // 640-high page the content row gets 640 - 86 = 554.
             if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
             {
                 this.MainGridLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(42, GridUnitType.Absolute) });
                 this.MainGridLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Absolute) });
                 this.MainGridLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                 this.MainGridLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Absolute) });
                 this.MainGridLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(42, GridUnitType.Absolute) });

                 this.MainGridLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                 this.MainGridLayout.Children.Add(this.TopGridLayout, 0, 0);
                 this.MainGridLayout.Children.Add(this.TopLineBoxView, 0, 1);
                 this.MainGridLayout.Children.Add(this.ABSLayout, 0, 2);
                 this.MainGridLayout.Children.Add(this.BottomLineBoxView, 0, 3);
                 this.MainGridLayout.Children.Add(this.BottomGridLayout, 0, 4);
             }
             else
             {
                 // Pad uses only two rows, the 42-unit bar and the content, because
                 // BottomGridLayout already sits inside the top bar.
                 this.MainGridLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(42, GridUnitType.Absolute) });
                 this.MainGridLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                 this.MainGridLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });


                 // Setting Padding after BottomGridLayout was placed still applies; the 30-unit
                 // left inset spaces the settings button away from the section buttons.
                 this.BottomGridLayout.Padding = new Thickness(30,0,0,0);

                 this.MainGridLayout.Children.Add(this.TopGridLayout, 0, 0);
                 this.MainGridLayout.Children.Add(this.ABSLayout, 0, 1);
             }
           



            // Device.OnPlatform takes iOS, Android and WinPhone values in that order, so only iOS
            // gets a 20-unit top inset, leaving e.g. 620 of 640 for the grid.
            this.Padding = new Thickness(0, Device.OnPlatform(20, 0, 0), 0, 0);
            // Content is assigned last, once the whole tree has been built and wired.
            this.Content = this.MainGridLayout;
        }     
    }
}
