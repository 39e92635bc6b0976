/*
 * Drives the page's web views (tick, kline, quote, search, tree, f10 and others) from taps, size
 * changes and load events. Tab taps set CurViewState and replay the newest URL in that state's
 * history list. Refresh reloads the current state's page, and the search toggle pauses or resumes
 * chart timers through script calls. Size changes rebuild the grid rows and pass the new size and
 * orientation to each chart's script. Load-start handlers show the shared hud, and load-finish
 * handlers hide it and recheck the back button. All of this shares the width/height fields,
 * IsShowTreeView and the history lists.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Xml.Serialization;
using Xamarin.Forms;



namespace TestMobileApp
{
	public partial class MainContentPage:ContentPage
	{
		/// <summary>
		/// Showing search pauses the timers in all three chart views. Hiding it turns the timer
		/// back on only in the first visible view, checked in the order tick, kline, quote. If tick
		/// and kline are both visible, only tick resumes; if none is visible, all three stay
		/// paused.
		/// </summary>
		void SetSearchViewVisibleState(bool isVisible)
		{
			if (isVisible)
			{
				searchWeb.IsVisible = true;
				// RaiseChild puts the search view above its siblings in ABSLayout so it covers the
				// chart views while open.
				ABSLayout.RaiseChild(searchWeb);

				try
				{
					tickWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
					klineWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
					quoteWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");

				}
				catch(Exception ex)
				{ }

			}
			else
			{
				searchWeb.IsVisible = false;
				ABSLayout.RaiseChild(searchWeb);

				// The else-if chain gives tick priority over kline, and kline priority over quote.
				if(tickWeb.IsVisible)
				{
					try
					{
						tickWeb.myEvalJavaScript("externalcallSetTimerEnable(true)");
						klineWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
						quoteWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
					}
					catch(Exception ex)
					{}


				}
				else if(klineWeb.IsVisible)
				{
					if(klineWeb.IsVisible)
					{
						try
						{
							tickWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
							klineWeb.myEvalJavaScript("externalcallSetTimerEnable(true)");
							quoteWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
						}
						catch(Exception ex)
						{}
					}

				}
				else if(quoteWeb.IsVisible)
				{
					if(quoteWeb.IsVisible)
					{
						try
						{
							tickWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
							klineWeb.myEvalJavaScript("externalcallSetTimerEnable(false)");
							quoteWeb.myEvalJavaScript("externalcallSetTimerEnable(true)");
						}
						catch(Exception ex)
						{}
					}
				}
			}

		}



		#region override
	
		/// <summary>
		/// A "stock" row marks every unread message as read, refreshes the list, closes the news
		/// view and opens that stock in the tick view. A "mystock" row opens news view page 1, and
		/// any other cell type does nothing.
		/// </summary>
		void NewsListView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			NewsCenterSourceRow selectedItem = (NewsCenterSourceRow)e.Item;
			if (selectedItem.CellType == "stock") {//行情提示点击

				
				//行情消息点击已读
				List<ylHybridMessage> markReadArr = GlobleClass.CurUserInfo.NxMessagaList.Where(q => !q.IsRead).ToList();
				if (markReadArr != null && markReadArr.Count > 0) {
					for (int i = 0; i < markReadArr.Count; i++) {
						markReadArr [i].IsRead = true;
					}
				}

				RefreshMessageList (true, false);




				newsCenterView.DismissNewsView ();


				// The command is colon-separated and ends with the stock id plus a fixed suffix;
				// Stockid 600000 gives "winform:tick:jump:nothing:600000_null_0".
				string js = "winform:tick:jump:nothing:" + selectedItem.IndexDataRowData.Stockid.ToString () + "_null_0";
				ProcessingCommand (js, tickWeb);

			} else if (selectedItem.CellType == "mystock") {
				newsCenterView.ShowNewsView(1);
			}
		}
		/// <summary>
		/// Runs only on non-pad devices, and only when the new size differs from the stored fields,
		/// so repeated allocations of the same size cost nothing. The rows are rebuilt for the
		/// orientation, and the new size is pushed to the quote, tick and kline scripts.
		/// </summary>
		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);


			// The stored size is never filled in from zero here, so this method acts only after
			// width and height already hold a nonzero value.
			if (this.width == 0 || this.height == 0 || GlobleClass.CurDeviceType==CustomDeviceType.pad)
				return;
			if (width != this.width || height != this.height)
			{
				this.width = width;
				this.height = height;

				string fscreenOrientation = "true";
				// Width above height counts as landscape, so 800x480 sets the flag to "false"; a
				// square size counts as portrait, and the flag is "true" there.
				if (width > height)
				{
					fscreenOrientation = "false";
					MainGridLayout.RowDefinitions.Clear ();
			
					// The grid always gets five rows with a Star row in the middle. In landscape
					// the two outer rows shrink to 1 unit and the top and bottom bars are hidden,
					// giving the middle row nearly all the height.
					MainGridLayout.RowDefinitions.Add (new RowDefinition { Height= new GridLength(1, GridUnitType.Absolute) });
					MainGridLayout.RowDefinitions.Add (new RowDefinition { Height= new GridLength(1, GridUnitType.Absolute) });
					MainGridLayout.RowDefinitions.Add (new RowDefinition { Height= new GridLength(1, GridUnitType.Star) });

					MainGridLayout.RowDefinitions.Add (new RowDefinition { Height= new GridLength(1, GridUnitType.Absolute) });
					MainGridLayout.RowDefinitions.Add (new RowDefinition { Height= new GridLength(1, GridUnitType.Absolute) });

					TopGridLayout.IsVisible = false;
					BottomGridLayout.IsVisible = false;
			
				}
				else
				{
					fscreenOrientation = "true";
					MainGridLayout.RowDefinitions.Clear ();
					// In portrait the outer rows get 42 units and the bars are shown again; the
					// 1-unit rows beside the Star row stay the same in both orientations.
					MainGridLayout.RowDefinitions.Add (new RowDefinition { Height= new GridLength(42, GridUnitType.Absolute) });
					MainGridLayout.RowDefinitions.Add (new RowDefinition { Height= new GridLength(1, GridUnitType.Absolute) });
					MainGridLayout.RowDefinitions.Add (new RowDefinition { Height= new GridLength(1, GridUnitType.Star) });

					MainGridLayout.RowDefinitions.Add (new RowDefinition { Height= new GridLength(1, GridUnitType.Absolute) });
					MainGridLayout.RowDefinitions.Add (new RowDefinition { Height= new GridLength(42, GridUnitType.Absolute) });

					TopGridLayout.IsVisible = true;
					BottomGridLayout.IsVisible = true;
				}


				try
				{
					double curWeifth = quoteWeb.Width;
					double curHegith = quoteWeb.Height;
					// The numbers are joined with their default string form and the flag is
					// inserted as a bare script boolean; a 320x400 view gives
					// "exernalcallResizeFunc(320,400,true)".
					quoteWeb.myEvalJavaScript ("exernalcallResizeFunc(" + curWeifth + "," + curHegith + "," + fscreenOrientation + ")");
				}
				catch (Exception ex)
				{ }



				try
				{
					double curWeifth = tickWeb.Width;
					double curHegith = tickWeb.Height;

					tickWeb.myEvalJavaScript ("exernalcallResizeFunc(" + curWeifth + "," + curHegith + "," + fscreenOrientation + ")");
				}
				catch (Exception ex)
				{ }


				try
				{
					double curWeifth = klineWeb.Width;
					double curHegith = klineWeb.Height;

					klineWeb.myEvalJavaScript ("exernalcallResizeFunc(" + curWeifth + "," + curHegith + "," + fscreenOrientation + ")");
				}
				catch (Exception ex)
				{ }

			}




		}
		#endregion
		/// <summary>
		/// On pads only, this toggles IsShowTreeView. Hidden: every content view takes the full
		/// width and the button sits at the left edge. Shown: content views take 0.8 of the width
		/// on the right, the tree sits on the left, and the button moves to x 0.2. Afterward the
		/// new sizes are sent to the chart scripts.
		/// </summary>
		void hiddenBtnGesture_Tapped(object sender, EventArgs e)
		{





			if (GlobleClass.CurDeviceType == CustomDeviceType.pad)
			{

				if (IsShowTreeView)
				{
					IsShowTreeView = false;

					treeWeb.IsVisible = false;
					AbsoluteLayout.SetLayoutFlags(quoteWeb, AbsoluteLayoutFlags.All);
					// With AbsoluteLayoutFlags.All the rectangle is proportional, and x = 1 aligns
					// the view's right edge with the layout's right edge, so width 1 fills the
					// layout.
					AbsoluteLayout.SetLayoutBounds(quoteWeb, new Rectangle(1, 0,1,1));
				
					AbsoluteLayout.SetLayoutFlags(tickWeb, AbsoluteLayoutFlags.All);
					AbsoluteLayout.SetLayoutBounds(tickWeb, new Rectangle(1, 0,1,1));

					AbsoluteLayout.SetLayoutFlags(klineWeb, AbsoluteLayoutFlags.All);
					AbsoluteLayout.SetLayoutBounds(klineWeb, new Rectangle(1, 0,1,1));

					AbsoluteLayout.SetLayoutFlags(f10Web, AbsoluteLayoutFlags.All);
					AbsoluteLayout.SetLayoutBounds(f10Web, new Rectangle(1, 0,1,1));

					AbsoluteLayout.SetLayoutFlags(otherWeb, AbsoluteLayoutFlags.All);
					AbsoluteLayout.SetLayoutBounds(otherWeb, new Rectangle(1, 0,1,1));

					AbsoluteLayout.SetLayoutFlags(backImageView, AbsoluteLayoutFlags.All);
					AbsoluteLayout.SetLayoutBounds(backImageView, new Rectangle(1, 0,1,1));



					// The button uses proportional position with auto size, so (0, 0.5) puts it at
					// the left edge, centred vertically.
					AbsoluteLayout.SetLayoutBounds(hiddenBtn, new Rectangle(0,0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
					AbsoluteLayout.SetLayoutFlags(hiddenBtn, AbsoluteLayoutFlags.PositionProportional);

				}
				else
				{
					IsShowTreeView = true;

					// The tree is raised before it is shown so that it appears above the content
					// views it overlaps.
					ABSLayout.RaiseChild(treeWeb);
					treeWeb.IsVisible = true;
					AbsoluteLayout.SetLayoutFlags(quoteWeb, AbsoluteLayoutFlags.All);
					AbsoluteLayout.SetLayoutBounds(quoteWeb, new Rectangle(1, 0,0.8,1));

					AbsoluteLayout.SetLayoutFlags(tickWeb, AbsoluteLayoutFlags.All);
					AbsoluteLayout.SetLayoutBounds(tickWeb, new Rectangle(1, 0,0.8,1));

					AbsoluteLayout.SetLayoutFlags(klineWeb, AbsoluteLayoutFlags.All);
					AbsoluteLayout.SetLayoutBounds(klineWeb, new Rectangle(1, 0,0.8,1));


					AbsoluteLayout.SetLayoutFlags(f10Web, AbsoluteLayoutFlags.All);
					AbsoluteLayout.SetLayoutBounds(f10Web, new Rectangle(1, 0,0.8,1));


					AbsoluteLayout.SetLayoutFlags(otherWeb, AbsoluteLayoutFlags.All);
					AbsoluteLayout.SetLayoutBounds(otherWeb, new Rectangle(1, 0,0.8,1));

					AbsoluteLayout.SetLayoutFlags(backImageView, AbsoluteLayoutFlags.All);
					AbsoluteLayout.SetLayoutBounds(backImageView, new Rectangle(1,0,0.8,1));


					AbsoluteLayout.SetLayoutBounds(hiddenBtn, new Rectangle(0.2, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
					AbsoluteLayout.SetLayoutFlags(hiddenBtn, AbsoluteLayoutFlags.PositionProportional);
				}

				// Raising the button last keeps it above both the tree and the content views in
				// either state.
				ABSLayout.RaiseChild(hiddenBtn);




				string fscreenOrientation = "true";
				// These are the page's width and height fields, the same ones OnSizeAllocated
				// keeps, not the arguments of a layout pass.
				if (width > height)
				{
					fscreenOrientation = "false";
				}

				try
				{
					double curWeifth = quoteWeb.Width;
					double curHegith = quoteWeb.Height;
					quoteWeb.myEvalJavaScript ("exernalcallResizeFunc(" + curWeifth + "," + curHegith + "," + fscreenOrientation + ")");
				}
				catch (Exception ex)
				{ }



				try
				{
					double curWeifth = tickWeb.Width;
					double curHegith = tickWeb.Height;

					tickWeb.myEvalJavaScript ("exernalcallResizeFunc(" + curWeifth + "," + curHegith + "," + fscreenOrientation + ")");
				}
				catch (Exception ex)
				{ }


				try
				{
					double curWeifth = klineWeb.Width;
					double curHegith = klineWeb.Height;

					klineWeb.myEvalJavaScript ("exernalcallResizeFunc(" + curWeifth + "," + curHegith + "," + fscreenOrientation + ")");
				}
				catch (Exception ex)
				{ }
			}
		}

		/// <summary>
		/// Closing the news center does the same mark-all-read and refresh as tapping a stock row,
		/// so every message counts as read once the view is dismissed.
		/// </summary>
		void NewsCenterViewCloseBtnGestrue_Tapped(object sender, EventArgs e)
		{
			//行情消息点击已读
			List<ylHybridMessage> markReadArr = GlobleClass.CurUserInfo.NxMessagaList.Where(q => !q.IsRead).ToList();
			if (markReadArr != null && markReadArr.Count > 0) {
				for (int i = 0; i < markReadArr.Count; i++) {
					markReadArr [i].IsRead = true;
				}
			}

			RefreshMessageList (true, false);

			newsCenterView.DismissNewsView ();
		}

		/// <summary>
		/// The stock id is the text between "stockid=" and the next "&amp;" (or the end) of the
		/// lowercased f10 URL; "...quote.aspx?stockid=123&amp;sc=phone" yields 123. int.TryParse
		/// writes 0 on failure, so only a URL without "stockid=" keeps -1 and skips the reload.
		/// </summary>
		void F10PcGesture_Tapped(object sender, EventArgs e)
		{
			int stockId = -1;
			string curUrl = f10Web.CurUrl.ToLower ().Trim ();
			if (!string.IsNullOrEmpty (curUrl)) {

				int index=curUrl.IndexOf ("stockid=");
				if (index >= 0) {
					string stockIdStr = curUrl.Substring (index + "stockid=".Length, curUrl.Length - index - "stockid=".Length);
					int index2 = stockIdStr.IndexOf ("&");
					if (index2 >= 0) {
						string curStr=stockIdStr.Substring (0,index2);
						int.TryParse (curStr, out stockId);
					} else {

						int.TryParse (stockIdStr, out stockId);
					}

				}
			}
			if (stockId != -1) {
				// The pc variant sends sc=pad and client=pc, while the phone variant sends
				// sc=phone. A short placeholder page is loaded first so the old page is not left
				// on screen during the load.
				string f10Url = "http://quote.stockinfo.example/quote.aspx?stockid=" + stockId+"&sc=pad&isMenuVisible=false&client=pc";
				f10Web.myLoadHtml ("<div>正在加载中...</div>");
				f10Web.myLoadUrl (f10Url);
			}
		}
		void F10BackGesture_Tapped(object sender, EventArgs e)
		{
			GoBackFunction ();
		}

		void F10PhoneGesture_Tapped(object sender, EventArgs e)
		{
			int stockId = -1;
			string curUrl = f10Web.CurUrl.ToLower ().Trim ();
			if (!string.IsNullOrEmpty (curUrl)) {

				int index=curUrl.IndexOf ("stockid=");
				if (index >= 0) {
					string stockIdStr = curUrl.Substring (index + "stockid=".Length, curUrl.Length - index - "stockid=".Length);
					int index2 = stockIdStr.IndexOf ("&");
					if (index2 >= 0) {
						string curStr=stockIdStr.Substring (0,index2);
						int.TryParse (curStr, out stockId);
					} else {

						int.TryParse (stockIdStr, out stockId);
					}

				}
			}
			if (stockId != -1) {
				string f10Url = "http://quote.stockinfo.example/quote.aspx?stockid=" + stockId+"&isMenuVisible=false&sc=phone";
				f10Web.myLoadHtml ("<div>正在加载中...</div>");
				f10Web.myLoadUrl (f10Url);
			}
		}
		void newsLabelGesture_Tapped(object sender, EventArgs e)
		{
			newsCenterView.ShowNewsView (0);
		}
		void settingGestrue_Tapped(object sender, EventArgs e)
		{
			ShowOptionView();
		}

		/// <summary>
		/// Posted to the main thread because it touches the navigation stack. It calls
		/// InitailServerFunc on the first login page it finds, whether that page is pushed directly
		/// or is the current page of a NavigationPage. The type test is exact, so subclasses of
		/// YlWebLoginPage do not match.
		/// </summary>
		void IntialLoginPage()
		{
			Device.BeginInvokeOnMainThread (() =>
				{

					for (int i = 0; i < this.Navigation.ModalStack.Count; i++) {
						var curPage = this.Navigation.ModalStack [i];
						if (curPage.GetType () == typeof(YlWebLoginPage)) {
							var curYlLoginPage=(curPage as YlWebLoginPage);
							curYlLoginPage.InitailServerFunc();
							break;
						} else if (curPage.GetType () == typeof(NavigationPage)) {


							if((curPage as NavigationPage).CurrentPage.GetType()==typeof(YlWebLoginPage))
							{

								var curYlLoginPage=((curPage as NavigationPage).CurrentPage as YlWebLoginPage);
								curYlLoginPage.InitailServerFunc();
								break;
							}

						}
					}

				}
			);
		}



		/// <summary>
		/// Does nothing unless the user is logged in; the hud stays up for the whole awaited check.
		/// </summary>
		async void EditNxPushMessageFun()
		{
			
			if (GlobleClass.CurUserInfo.IsLogin) {
				hudView.Show ("正在获取资讯...");


				await CheckBellOrVibration();


				hudView.Dismiss ();
			}
		}


		async void EditNxTimerIntervalTimerFun()
		{
			hudView.Show ("正在获取资讯...");

			await CheckGetNxTime ();
			hudView.Dismiss ();

		}



		/// <summary>
		/// The view type is kline if kline is visible. Otherwise it is f10 when the f10 area is
		/// visible, which means F10Grid on phones and f10Web on pads; if neither, it is tick. The
		/// tap then opens search for that view, or closes search if it is already visible.
		/// </summary>
		void searchGestrue_Tapped(object sender, EventArgs e)
		{
			var curViewType = "tick";
			if(klineWeb.IsVisible)
			{
				curViewType="kline";

			}
			else
			{
				if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
				{
					if(F10Grid.IsVisible)
					{
						curViewType = "f10";
					}
				}
				else
				{
					if (f10Web.IsVisible)
					{
						curViewType = "f10";
					}
				}
			}

			if (!searchWeb.IsVisible)
			{

				// The device type is added by its enum name, so a phone on kline gives
				// "...?dtype=phone&clienttype=winform&gotype=kline".
				string js = "winform:search:jump:nothing:ylAutoComplete.html?dtype=" +GlobleClass.CurDeviceType +"&clienttype=winform&gotype="+curViewType;

				
				ProcessingCommand(js, searchWeb);

			}
			else
			{
				SetSearchViewVisibleState(false);
			}


		}
		void refreshGestrue_Tapped(object sender, EventArgs e)
		{
			RefreshFunction();

		}

		/// <summary>
		/// The tapped tab's button turns gray and the other two turn black. On pads, and on phones
		/// when coming from another tab, the newest market URL is replayed. On phones, tapping
		/// Market while already on it resets the history to the root tree command.
		/// </summary>
		void markettGestrue_Tapped(object sender, EventArgs e)
		{
			zendelorImgBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");
			zendelorNxImgBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");
			marketImgBtn.BackgroundImg.Source = ImageSource.FromFile("grayBtn.png");


			if(GlobleClass.CurDeviceType == CustomDeviceType.pad)
			{
				CurViewState = CustomViewState.Market;
				if(MarketHistoryUrlList.Count>0)
				{
					var curUrl=MarketHistoryUrlList[MarketHistoryUrlList.Count-1];
					JumpUrl(curUrl,CustomAnimationType.AnimationNone);
				}

			}
			else
			{
				if(CurViewState==CustomViewState.Market)
				{
					MarketHistoryUrlList=new List<string>();
					MarketHistoryUrlList.Add("winform:tree:jump:nothing:");
					var curUrl = MarketHistoryUrlList[MarketHistoryUrlList.Count - 1];
					JumpUrl(curUrl,CustomAnimationType.AnimationNone);

				}
				else
				{
					CurViewState=CustomViewState.Market;
					if(MarketHistoryUrlList.Count>0)
					{
						var curUrl=MarketHistoryUrlList[MarketHistoryUrlList.Count-1];
						JumpUrl(curUrl,CustomAnimationType.AnimationNone);
					}
				}
			}
			CheckBackBtnState();

		}
		void zendelorNxGestrue_Tapped(object sender, EventArgs e)
		{
			zendelorImgBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");
			zendelorNxImgBtn.BackgroundImg.Source = ImageSource.FromFile("grayBtn.png");
			marketImgBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");

			
			CurViewState = CustomViewState.CFINX;
			int nxCount=CFINXHistoryUrlList.Count;
			// The loop runs backward so that RemoveAt does not shift entries still to be checked;
			// [a, winform:x, b] becomes [a, b].
			for(int i=nxCount-1;i>=0;i--)
			{
				if(CFINXHistoryUrlList[i].Contains("winform:"))
				{
					CFINXHistoryUrlList.RemoveAt(i);
				}
			}

			ShowWebViewWidthKey(WebType.CFINXWeb);
			CheckBackBtnState();


		}
		void zendelorGesture_Tapped(object sender, EventArgs e)
		{
			zendelorImgBtn.BackgroundImg.Source = ImageSource.FromFile("grayBtn.png");
			zendelorNxImgBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");
			marketImgBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");




			// Every branch here starts the ZENDELOR history over. A fresh URL is loaded only when
			// the tab is tapped again and its history is already empty.
			if (CurViewState != CustomViewState.ZENDELOR)
			{

				CurViewState = CustomViewState.ZENDELOR;
				ZENDELORHisyoryUrlList = new List<string>();
				ShowWebViewWidthKey(WebType.ZENDELORWeb);


			}
			else
			{
				if(ZENDELORHisyoryUrlList!=null&&ZENDELORHisyoryUrlList.Count>0)
				{

					CurViewState = CustomViewState.ZENDELOR;
					ZENDELORHisyoryUrlList = new List<string>();
					ShowWebViewWidthKey(WebType.ZENDELORWeb);
				}
				else
				{
					CurViewState = CustomViewState.ZENDELOR;
					ZENDELORHisyoryUrlList = new List<string>();
					// Phones get the mobile site, and every other device type gets the index page
					// with client=pc.
					string tempUrl = "http://www.stockinfo.example/index.aspx?client=pc";
					if(GlobleClass.CurDeviceType==CustomDeviceType.phone)
					{
						tempUrl = "http://m.stockinfo.example";
					}
					cficnWeb.myLoadUrl(tempUrl);
					ShowWebViewWidthKey(WebType.ZENDELORWeb);
				}
			}

			CheckBackBtnState();

		}

		void backGesture_Tapped(object sender, EventArgs e)
		{
			GoBackFunction();
		}

		/// <summary>
		/// Refreshes whatever CurViewState shows. ZENDELOR reloads cficnWeb when its history is
		/// empty and otherwise replays the newest entry. CFINX replays a "winform:" entry as a
		/// command, or reloads a web URL with a timestamp, cookies and headers. Market replays its
		/// newest entry, or does nothing if the history is empty.
		/// </summary>
		void RefreshFunction()
		{
			if(CurViewState==CustomViewState.ZENDELOR)
			{

				if(ZENDELORHisyoryUrlList.Count==0)
				{
					ShowWebViewWidthKey(WebType.ZENDELORWeb);
					cficnWeb.myReload();
				}
				else
				{
					var curUrl = ZENDELORHisyoryUrlList[ZENDELORHisyoryUrlList.Count-1];
					JumpUrl(curUrl,CustomAnimationType.AnimationNone);
				}

			}
			else if(CurViewState==CustomViewState.CFINX)
			{
				// Reads the last CFINX entry, so the CFINX history needs at least one entry
				// whenever CurViewState is CFINX.
				if(CFINXHistoryUrlList[CFINXHistoryUrlList.Count-1].Contains("winform:"))
				{
					var curUrl=CFINXHistoryUrlList[CFINXHistoryUrlList.Count-1];
					JumpUrl(curUrl,CustomAnimationType.AnimationNone);
				}
				else
				{
					ShowWebViewWidthKey(WebType.CFINXWeb);


					var curUrl=CFINXHistoryUrlList[CFINXHistoryUrlList.Count-1];


					// A URL that already has tm= is left as it is, so stamps do not pile up over
					// refreshes. Otherwise "a?id=1" becomes "a?id=1&tm=" plus a 14-digit
					// yyyyMMddHHmmss stamp, giving each reload a different URL.
					if(!curUrl.Contains("tm="))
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


					// Cookies are synced before the load starts so that the request carries the
					// stored login cookies.
					zendelorNxWeb.SynWebviewCookieFun(curUrl,GlobleClass.CurUserInfo.NxLoginCookies);


					// Each header value comes from the current user info, except ostype and dtype,
					// which come from GlobleClass; dtype is the enum name, such as "pad".
					List<KeyValueDataItem> headers=new List<KeyValueDataItem>();
					headers.Add(new KeyValueDataItem{MyKey="netkey",MyValue=GlobleClass.CurUserInfo.NetKey});
					headers.Add(new KeyValueDataItem{MyKey="secstring",MyValue=GlobleClass.CurUserInfo.Secstring});
					headers.Add(new KeyValueDataItem{MyKey="softtype",MyValue=GlobleClass.CurUserInfo.Softtype});
					headers.Add(new KeyValueDataItem{MyKey="version",MyValue=GlobleClass.CurUserInfo.Version});
					headers.Add(new KeyValueDataItem{MyKey="clientype",MyValue=GlobleClass.CurUserInfo.Clientype});
					headers.Add(new KeyValueDataItem{MyKey="softsn",MyValue=GlobleClass.CurUserInfo.Softsn});
					headers.Add(new KeyValueDataItem{MyKey="ostype",MyValue=GlobleClass.OsType});
					headers.Add(new KeyValueDataItem{MyKey="dtype",MyValue=GlobleClass.CurDeviceType.ToString()});  
					zendelorNxWeb.MyLoadUrlWithHeaderFun(curUrl,headers);
					// The stamped URL goes into history, so the next refresh finds tm= in it and
					// does not add a second stamp.
					AddHistoryUrl(curUrl, CustomViewState.CFINX);

				}


			}
			else if(CurViewState==CustomViewState.Market)
			{

				if(MarketHistoryUrlList.Count>0)
				{
					var curUrl = MarketHistoryUrlList[MarketHistoryUrlList.Count-1];
					JumpUrl(curUrl,CustomAnimationType.AnimationNone);
				}



			}


		}










		/// <summary>
		/// Every web view's load-start handler shows the same hud, and each load-finished handler
		/// hides it again.
		/// </summary>
		void cficnWeb_MyLoadStartedEvent(object obj, string url)
		{

			hudView.Show("正在加载...");

		}

		void zendelorNxWeb_MyLoadStartedEvent(object obj, string url)
		{
			hudView.Show("正在加载...");

		}
		void treeWeb_MyLoadStartedEvent(object obj, string url)
		{
			hudView.Show("正在加载...");

		}

		void quoteWeb_MyLoadStartedEvent(object obj, string url)
		{
			hudView.Show("正在加载...");

		}

		void tickWeb_MyLoadStartedEvent(object obj, string url)
		{
			hudView.Show("正在加载...");

		}

		void klineWeb_MyLoadStartedEvent(object obj, string url)
		{

			hudView.Show("正在加载...");


		}

		void f10Web_MyLoadStartedEvent(object obj, string url)
		{
			hudView.Show("正在加载...");

		}

		/// <summary>
		/// After each load, CheckBackBtnState runs again because the view's history may have
		/// changed.
		/// </summary>
		void cficnWeb_MyLoadFinishedEvent(object obj, string url)
		{

			hudView.Dismiss();
			CheckBackBtnState();

		}

		void zendelorNxWeb_MyLoadFinishedEvent(object obj, string url)
		{


			// When the CFINX page finishes, its body HTML is requested and text selection and the
			// long-press callout are turned off through webkit style properties, before the hud is
			// hidden.
			zendelorNxWeb.GetDocumentBodyInnerHtmlFun();


			//设置webview表现的js代码
			string jsStr = "document.documentElement.style.webkitUserSelect=\"none\";";
			zendelorNxWeb.myEvalJavaScript(jsStr);
			string jsStr2 = "document.documentElement.style.webkitUserCallout=\"none\";";
			zendelorNxWeb.myEvalJavaScript(jsStr2);

			hudView.Dismiss();
			CheckBackBtnState();

		}

		void treeWeb_MyLoadFinishedEvent(object obj, string url)
		{
			hudView.Dismiss();
			CheckBackBtnState();


		}

		void quoteWeb_MyLoadFinishedEvent(object obj, string url)
		{
			hudView.Dismiss();
			CheckBackBtnState();

		}

		void tickWeb_MyLoadFinishedEvent(object obj, string url)
		{
			hudView.Dismiss();
			CheckBackBtnState();

		}

		void klineWeb_MyLoadFinishedEvent(object obj, string url)
		{
			hudView.Dismiss();
			CheckBackBtnState();

		}

		void f10Web_MyLoadFinishedEvent(object obj, string url)
		{

			hudView.Dismiss();
			CheckBackBtnState();

		}


	}

}
