/*
 * A Xamarin.Forms view with no web logic of its own: each public method passes its arguments to a
 * matching event, raising it only when a handler is attached and otherwise doing nothing, so all
 * behaviour comes from the subscribers. Requests such as loading, navigation and script evaluation
 * go out through these events, and load progress, errors and script results can be reported back
 * through the same pattern. CurUrl and MyTimerOut are plain public fields that any holder of the
 * view can read or set. myShouldStartLoad is the one method with branching of its own.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;

namespace TestMobileApp
{
	public  class MyWebBrowser : View
	{
		public  event VoidEventParam1   MySetSupportZoomEvent;//ios中的关于zoom 的开关设置
		public void MySetSupportZoonFun(bool isSupportZoom)
		{
			if (MySetSupportZoomEvent != null)
			{
				MySetSupportZoomEvent(this, isSupportZoom);
			}
		}




		/// <summary>
		/// Starts empty and is never assigned inside this class, so any value comes from outside
		/// code.
		/// </summary>
		public  string CurUrl = "";//仅仅在ios中 使用

		public event VoidEvent MyGoBackEvent;
		public void myGoBack()
		{
			if (MyGoBackEvent != null)
			{
				MyGoBackEvent(this);
			}
		}
		public event VoidEvent MyForwardEvent;
		public void myForward()
		{
			if (MyForwardEvent != null)
			{
				MyForwardEvent(this);
			}
		}

		public event VoidEvent MyReloadEvent;
		public void myReload()
		{
			if (MyReloadEvent != null)
			{
				MyReloadEvent(this);
			}
		}
		public event VoidEvent MyStopLoadingEvent;
		public void myStopLoading()
		{
			if (MyStopLoadingEvent != null)
			{
				MyStopLoadingEvent(this);
			}
		}

		public event VoidEventParam MyLoadhtmlEvent;
		public void myLoadHtml(string htmlStr)
		{
			if (MyLoadhtmlEvent != null)
			{
				MyLoadhtmlEvent(this,htmlStr);
			}
		}
		public event VoidEventParam MyLoadUrlEvent;
		public void myLoadUrl(string url)
		{
			if (MyLoadUrlEvent != null)
			{
				MyLoadUrlEvent(this, url);
			}
		}
		public event VoidEventParam2 MyLoadUrlPostEvent;
		public void MyLoadUrlPostFun(string url, string postDataStr)
		{
			if (MyLoadUrlPostEvent != null)
			{
				MyLoadUrlPostEvent(this, url, postDataStr);
			}
		}
		public event VoidEventParam4 MyLoadUrlWithHeaderEvent;
		public void MyLoadUrlWithHeaderFun(string url, List<KeyValueDataItem> headerData)
		{
			if (MyLoadUrlWithHeaderEvent != null)
			{
				MyLoadUrlWithHeaderEvent(this, url, headerData);
			}
		}
		public event VoidEventParam3 MyLoadUrlPostHeaderEvent;
		public void MyLoadUrlPostHeaderFun(string url, List<KeyValueDataItem> headerData)
		{
			if (MyLoadUrlPostHeaderEvent != null)
			{
				MyLoadUrlPostHeaderEvent(this, url, headerData);
			}
		}
		/// <summary>
		/// Defaults to 60; nothing in this class reads it, so its unit and use depend on the code
		/// that does.
		/// </summary>
		public double MyTimerOut = 60;//这个也是根据平台而具体选择合适的timerout 允许时间

		public event VoidEventParam MyLoadStartedEvent;
		public void myLoadStarted(string url)
		{
			if (MyLoadStartedEvent != null)
			{
				MyLoadStartedEvent(this,url);
			}
		}
		public event VoidEventParam MyLoadFinishedEvent;
		public void myLoadFinished(string url)
		{
			if (MyLoadFinishedEvent != null)
			{
				MyLoadFinishedEvent(this,url);
			}
		}
		public event VoidEventParam2 MyLoadErrorEvent;
		public void myLoadError(string url, string errorStr)
		{
			if (MyLoadErrorEvent != null)
			{
				MyLoadErrorEvent(this,url,errorStr);
			}
		}
		public event VoidEventParam MyEvalJavaScriptEvent;
		public void myEvalJavaScript(string jsStr)
		{
			if (MyEvalJavaScriptEvent != null)
			{
				MyEvalJavaScriptEvent(this,jsStr);
			}
		}




		//关于 OpenWithIe 的属性 主要依赖 OpenWithIe 属性的值
		public event BoolEventParam MyShouldStartLoadEvent;
		/// <summary>
		/// urlParam must be non-null because Contains is called on it directly, and a marked URL
		/// that reaches new Uri must be absolute or a UriFormatException is thrown.
		/// </summary>
		public  bool myShouldStartLoad(string urlParam)
		{
			// Stays true when no handler is attached and the URL is not opened externally, so that
			// is the default result.
			bool isColseWebpage = true;
			if (urlParam.Contains("openwithie=true"))//此处规则是 url 中含有特定的字符串 比如 openwithie=true 还有一个可选参数的
			{//  i=yes/no  其中 i=yes 表示 没有什么条件直接调用ie打开没有回头路  
			 // 如果i=no 那么开启 特定的应用比如说 alipayclient微信等 
	if (Device.OS == TargetPlatform.iOS)
	{
		// Only the parameter i itself counts, not one that ends in i such as "wifi=no".
		if (System.Text.RegularExpressions.Regex.IsMatch(urlParam, "[?&#]i=no"))
		{ //如果参数字符串中含有这个字符串 i 表示如果是我们本地有 调起应用的需求则是 不仅仅需要弹起IE 还要弹起其他的app 应用
			// Example on iOS: a URL ending in ?openwithie=true&i=no matches, so the handler's
			// answer is returned; one ending in &i=yes does not, and the else branch opens it
			// externally and returns false.
			if (MyShouldStartLoadEvent != null)
			{
				// With several handlers attached, only the value from the last one invoked is
				// kept, as with any multicast delegate that returns a value.
				isColseWebpage = MyShouldStartLoadEvent(this, urlParam);
			}
		}
		else
		{
			Device.OpenUri(new Uri(urlParam));//启用手机上的其他应用界面

			isColseWebpage = false;
		}
	}
	else
	{
		// Other platforms skip the i= check, so every URL carrying the marker is opened
		// externally.
		Device.OpenUri(new Uri(urlParam));//启用手机上的其他应用界面
		isColseWebpage = false;

	}
}
else
{
	if (MyShouldStartLoadEvent != null)
	{
		isColseWebpage = MyShouldStartLoadEvent(this, urlParam);
	}
}
			return isColseWebpage;

			
		}

		public event StringEventParam DecryptHtmlCodeFunEvent;
		public String DecryptHtmlCodeFun(string htmlcode, string password)
		{
			string decrytRreturn = "";
			if (DecryptHtmlCodeFunEvent != null)
			{
				// An empty string results both when no handler is attached and when the handler
				// itself returns one.
				decrytRreturn = DecryptHtmlCodeFunEvent(htmlcode, password);
			}
			return decrytRreturn;
		}


		public event VoidEventParam  GetDivValueByHtmlIdEvent;
		public void GetDivValueByHtmlId(string htmlid)
		{
			if (GetDivValueByHtmlIdEvent != null)
			{
				GetDivValueByHtmlIdEvent(this,htmlid);
			}
		}//从webview 中获取带有html id 的值 目前仅仅是关于eleid 的值 用来表示发过来的eleid 的值


		public event VoidEventParam  GetJSValueCallBackEvent;
		public void GetJSValueCallBackFun(string jsReturnValue)
		{
			if (GetJSValueCallBackEvent != null)
			{
				GetJSValueCallBackEvent(this,jsReturnValue);
			}
		}



		public event VoidEvent  GetDocumentBodyInnerHtmlEvent;
		public void GetDocumentBodyInnerHtmlFun()
		{
			if (GetDocumentBodyInnerHtmlEvent != null)
			{
				GetDocumentBodyInnerHtmlEvent(this);
			}
		}

		//目前是获取webview 当前界面的image
		public event CustomImageSourceDelegate  GetScreenShotImageSourceAtCurViewEvent;
		/// <summary>
		/// Returns null when no handler is attached, so callers need a null check before using the
		/// image.
		/// </summary>
		public ImageSource GetScreenShotImageSourceAtCurViewFun()
		{
			ImageSource currentViewScreenShotimageSource = null;
			if (GetScreenShotImageSourceAtCurViewEvent != null)
			{
				currentViewScreenShotimageSource = GetScreenShotImageSourceAtCurViewEvent();
			}
			return currentViewScreenShotimageSource;

		}


		public  event VoidEventParam2   SynWebviewCookieEvent;
		public void SynWebviewCookieFun(string url,string cookieStr)
		{
			if (SynWebviewCookieEvent != null)
			{
				SynWebviewCookieEvent(this,url,cookieStr);
			}
		}






		//支付宝Device 回调中计时器的开始 和结束  
		public event VoidEvent InitialTimerEvent;
		/// <summary>
		/// This and the next four timer methods only forward to handlers; the class keeps no timer
		/// state, so starting, stopping and interval changes all depend on the subscriber.
		/// </summary>
		public void InitialTimerFun()
		{
			if (InitialTimerEvent != null)
			{
				InitialTimerEvent(this);
			}
		}
		public event VoidEvent TimerElapsedEvent;
		public void TimerElapsedFun()
		{
			if (TimerElapsedEvent != null)
			{
				TimerElapsedEvent(this);
			}
		}
		public event VoidEvent StartTimerEvent;
		public void StartTimerFun()
		{
			if (StartTimerEvent != null)
			{
				StartTimerEvent(this);
			}
		}
		public event VoidEvent StopTimerEvent;
		public void StopTimerFun()
		{
			if (StopTimerEvent != null)
			{
				StopTimerEvent(this);
			}
		}
		public event VoidEventParam5 SetTimerIntervalEvent;
		/// <summary>
		/// The interval is forwarded unchanged with no range check, so zero or negative values
		/// reach the handler as given.
		/// </summary>
		public void SetTimerIntervalFun(double intervalTime)
		{
			if (SetTimerIntervalEvent != null)
			{
				SetTimerIntervalEvent(this,intervalTime);
			}
		}
	}
}
