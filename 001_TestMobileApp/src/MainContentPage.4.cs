using System;
using System.Collections.Generic;
using System.Linq;
#if NETFX_CORE
using Windows.Networking;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Controls;
#endif
#if __IOS__
using UIKit;

#endif
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TestMobileApp
{
	public partial class MainContentPage : ContentPage
	{
		#region CFICN
		void cficnWeb_MyLoadErrorEvent(object obj, string url, string strParam)
		{
			hudView.Dismiss();
			cficnWeb.myLoadHtml(outHTML);
		}

		private static string EscapeJsString(string value)
		{
			return value.Replace("\\", "\\\\").Replace("'", "\\'");
		}

		bool zendelorWeb_MyShouldStartLoadEvent(object obj, string urlParam)
		{
			string searchWebOpenUrl = "http://quotes.example/quote.aspx?";


			if (urlParam.Contains("winform:"))
			{
				ProcessingCommand(urlParam, cficnWeb);
				return false;
			}
			else if (System.Text.RegularExpressions.Regex.IsMatch(urlParam, "http://quotes.example/quote_(?<param1>.*?).html"))
			{
				string code = System.Text.RegularExpressions.Regex.Match(urlParam, "http://quotes.example/quote_(?<param1>.*?).html").Groups[1].Value;


				tickWeb.myEvalJavaScript("externalcallGotoTick(null,'" + EscapeJsString(code) + "')");
				return false;

			}
			else if (urlParam.StartsWith(searchWebOpenUrl) || urlParam.Contains("cfidata.aspx?"))
			{
				string id = GlobleClass.GetUrlHashParam(urlParam.ToLower(), "stockid");
				string code = GlobleClass.GetUrlHashParam(urlParam.ToLower(), "stockcode");

				if (!string.IsNullOrEmpty(id))
				{
					tickWeb.myEvalJavaScript("externalcallGotoTick('" + EscapeJsString(id) + "',null)");
					return false;
				}
				else if (!string.IsNullOrEmpty(code))
				{
					tickWeb.myEvalJavaScript("externalcallGotoTick(null,'" + EscapeJsString(code) + "')");
					return false;
				}

				return true;
			}
			else
			{
				return true;
			}
		}

		void cficnWeb_TimerElapsedEvent(object obj)
		{
			Device.BeginInvokeOnMainThread(() =>
			{

				if (App.IsVisibleApp)
				{
					isSaveAppInfo = false;
				}

				DateTime nowTime = DateTime.Now;

				if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
				{
					
					if (GlobleClass.OsType == "ios" || GlobleClass.OsType == "android")
					{
					if (!App.IsVisibleApp)
					{
						if (nowTime.Subtract(App.GoBackTime).TotalMinutes >= 2 && !isSaveAppInfo)
						{
							isSaveAppInfo = true;
							this.SaveAppInfoToDisk();
						}
					}
				}
				}

				if (GlobleClass.CurUserInfo.IsHasNews)
				{
					if (newsInfoImg.IsVisible)
					{
						newsInfoImg.IsVisible = false;
					}
					else
					{
						newsInfoImg.IsVisible = true;
					}
				}
				else
				{
					if (!newsInfoImg.IsVisible)
					{
						newsInfoImg.IsVisible = true;
					}
				}

				if (IntervalIndexData >= 60)
				{
					IntervalIndexData = 0;
					bool isNetAva = Xamarin.Forms.DependencyService.Get<INetWork>().IsNetworkAvailable();
					if (isNetAva)
					{
						// 更新首页指数数据
						GlobleClass.GetQlistDataFromRequest(true, true);
						GlobleClass.GetQnameCodeFromRequest();

						// 已经获取新的响应后，刷新主界面控件（注意一定要在GetQlistDataFromRequest方法后面）
						RefreshMessageList(false, true);
					}

					if (newsCenterView != null && newsCenterView.IsVisible)
					{
						newsCenterView.RefreshNewsView();
					}
				}

				#region 信息栏显示轮换


				if (IntervalCount >= 3)
				{
					if (BottomInfoLayout.IsVisible)
					{
						BottomInfoLayout.IsVisible = false;
					}
					BottomLayout.IsVisible = true;
					IntervalCount = 0;
					if (CurMessageIndex > 2)
					{
						CurMessageIndex = 0;
					}
					if (CurMessageIndex == 0)
					{
						newsLabel1.Text = MessageList[0].MessageString;
						newsLabel1.TextColor = MessageList[0].MessageColor;
						newsLabel2.Text = "";
						newsLabel2.TextColor = Color.White;
					}
					else if (CurMessageIndex == 1)
					{
						newsLabel1.Text = MessageList[1].MessageString;
						newsLabel1.TextColor = MessageList[1].MessageColor;
						newsLabel2.Text = MessageList[2].MessageString;
						newsLabel2.TextColor = MessageList[2].MessageColor;

					}
					else
					{
						newsLabel1.Text = MessageList[3].MessageString;
						newsLabel1.TextColor = MessageList[3].MessageColor;
						newsLabel2.Text = MessageList[4].MessageString;
						newsLabel2.TextColor = MessageList[4].MessageColor;
					}
					CurMessageIndex++;
					if (CurMessageIndex > 2)
					{
						CurMessageIndex = 0;
					}
				}
				IntervalCount++;

				IntervalIndexData++;

				#endregion



			});
		}

		public void RefrashNewsLabelText()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				List<ylHybridMessage> messageList = GlobleClass.CurUserInfo.NxMessagaList.Where(q => q.IsRead == false).ToList();
				if (messageList != null && messageList.Count > 0)
				{
					GlobleClass.CurUserInfo.IsHasNews = true;
					if (messageList.Count == 1)
					{
						newsLabel1.Text = Convert.ToDateTime(messageList[0].createtime).ToString("HH:mm:ss") + " " + messageList[0].message;
					}
					else
					{
						newsLabel1.Text = "您有" + messageList.Count + "条未读消息，点击查看消息列表！";
					}
				}
				else
				{
					GlobleClass.CurUserInfo.IsHasNews = false;
					newsLabel1.Text = "点击查看消息列表！";
				}
			});
		}

		public void RefreshMessageList(bool nxMsg, bool indexMsg)
		{
			if (MessageList.Count == 0)
			{
				nxMsg = true;
				indexMsg = true;
				MessageList.Add(new PushMessageData() { MessageString = "", MessageColor = Color.White });
				MessageList.Add(new PushMessageData() { MessageString = "", MessageColor = Color.White });
				MessageList.Add(new PushMessageData() { MessageString = "", MessageColor = Color.White });
				MessageList.Add(new PushMessageData() { MessageString = "", MessageColor = Color.White });
				MessageList.Add(new PushMessageData() { MessageString = "", MessageColor = Color.White });

			}
			if (nxMsg)
			{
			List<ylHybridMessage> messageList = GlobleClass.CurUserInfo.NxMessagaList.Where(q => q.IsRead == false).ToList();
			if (messageList != null && messageList.Count > 0)
			{
				GlobleClass.CurUserInfo.IsHasNews = true;
				if (messageList.Count == 1)
				{
					MessageList[0].MessageString = Convert.ToDateTime(messageList[0].createtime).ToString("HH:mm:ss") + " " + messageList[0].message;

				}
				else
				{
					MessageList[0].MessageString = "您有" + messageList.Count + "条未读消息，点击查看消息列表！";
				}
			}
			else
			{
				GlobleClass.CurUserInfo.IsHasNews = false;
				MessageList[0].MessageString = "点击查看消息列表！";

			}
			}
				if (indexMsg)
			{


				for (int i = 0; i < GlobleClass.CurUserInfo.IndexDataList.Count; i++)
				{
					IndexData curIndexData = GlobleClass.CurUserInfo.IndexDataList[i];

					string zfjeString = "0.00%";
					string zdjeString = "0";
					// 灰色
					MessageList[i + 1].MessageColor = Color.Gray;
					if (curIndexData.Plast != 0 && curIndexData.Pclose != 0)
					{
						float zdje = curIndexData.Pclose - curIndexData.Plast;
						float zfje = (curIndexData.Pclose - curIndexData.Plast) / curIndexData.Plast;
						if (zfje >= 0)
						{
							MessageList[i + 1].MessageColor = Color.Red;

							zfjeString = "+" + (zfje * 100).ToString("f2") + "%";

							zdjeString = "+" + zdje.ToString("f2");
						}
						else
						{
							MessageList[i + 1].MessageColor = Color.Green;

							zfjeString = (zfje * 100).ToString("f2") + "%";

							zdjeString = zdje.ToString("f2");
						}
					}

					MessageList[i + 1].MessageString = curIndexData.StockName + " " + curIndexData.Pclose.ToString() + " " + zfjeString + " " + zdjeString;

				}
			}



		}
		#endregion

		#region ZENDELOR Neuxer
		void zendelorNxWeb_MyLoadErrorEvent(object obj, string url, string strParam)
		{
			hudView.Dismiss();
			zendelorNxWeb.myLoadHtml(outHTML);
		}



		bool zendelorNxWeb_MyShouldStartLoadEvent(object obj, string urlParam)
		{

			if (urlParam.Contains("winform:relogin") || urlParam.Contains("showpage=login"))
			{
				if (GlobleClass.OsType == "android")
				{
					this.IntialLoginPage();
				}

				if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
				{
					if (GlobleClass.OsType == "ios" || GlobleClass.OsType == "android")
					{
						Xamarin.Forms.DependencyService.Get<ISaveAndLoad>().SaveText(GlobleClass.ZENDELORCloudAppInfoPath, "");
					}
				}

				Navigation.PopModalAsync(true);
				return false;
			}
			else if (urlParam.Contains("winform:"))
			{
				ProcessingCommand(urlParam, zendelorNxWeb);
				return false;
			}
			else
			{
				string zendelorWebUrl = "http://quotes.example/quote.aspx?";

				if (System.Text.RegularExpressions.Regex.IsMatch(urlParam, "http://quotes.example/quote_(?<param1>.*?).html"))
				{
					string code = System.Text.RegularExpressions.Regex.Match(urlParam, "http://quotes.example/quote_(?<param1>.*?).html").Groups[1].Value;


					tickWeb.myEvalJavaScript("externalcallGotoTick(null,'" + EscapeJsString(code) + "')");
					return false;

				}
				else if (urlParam.StartsWith(zendelorWebUrl) || urlParam.Contains("cfidata.aspx?"))
				{
					string id = GlobleClass.GetUrlHashParam(urlParam.ToLower(), "stockid");
					string code = GlobleClass.GetUrlHashParam(urlParam.ToLower(), "stockcode");

					if (!string.IsNullOrEmpty(id))
					{
						tickWeb.myEvalJavaScript("externalcallGotoTick('" + EscapeJsString(id) + "',null)");
						return false;
					}
					else if (!string.IsNullOrEmpty(code))
					{
						tickWeb.myEvalJavaScript("externalcallGotoTick(null,'" + EscapeJsString(code) + "')");
						return false;
					}

					return true;
				}
				else
				{
					// 为了强制刷新，加入tm项
					if (urlParam.Contains("tm="))
					{
						return true;
					}

					// 跳过空白界面
					if (string.IsNullOrEmpty(urlParam) || urlParam.Contains("about:blank"))
					{
						return true;
					}

					if (urlParam.Contains("?"))
					{
						urlParam = urlParam + "&tm=" + System.DateTime.Now.ToString("yyyyMMddHHmmss");
					}
					else
					{
						urlParam = urlParam + "?tm=" + System.DateTime.Now.ToString("yyyyMMddHHmmss");
					}

					string directShowUrl = urlParam;
					// IOS使用js编码功能
					if (Xamarin.Forms.Device.OS == Xamarin.Forms.TargetPlatform.iOS)
					{
						directShowUrl = Xamarin.Forms.DependencyService.Get<INetWork>().
							YlWebUrlEnCodeString(urlParam);
					}
					else
					{
						directShowUrl = urlParam;
					}

					// 将cookie同步到webview中
					zendelorNxWeb.SynWebviewCookieFun(directShowUrl, GlobleClass.CurUserInfo.NxLoginCookies);

					// iOS需要header
					List<KeyValueDataItem> headerList = new List<KeyValueDataItem>();
					headerList.Add(new KeyValueDataItem() { MyKey = "netkey", MyValue = GlobleClass.CurUserInfo.NetKey });
					headerList.Add(new KeyValueDataItem() { MyKey = "secstring", MyValue = GlobleClass.CurUserInfo.Secstring });
					headerList.Add(new KeyValueDataItem() { MyKey = "softtype", MyValue = GlobleClass.CurUserInfo.Softtype });
					headerList.Add(new KeyValueDataItem() { MyKey = "version", MyValue = GlobleClass.CurUserInfo.Version });
					headerList.Add(new KeyValueDataItem() { MyKey = "clientype", MyValue = GlobleClass.CurUserInfo.Clientype });
					headerList.Add(new KeyValueDataItem() { MyKey = "softsn", MyValue = GlobleClass.CurUserInfo.Softsn });
					headerList.Add(new KeyValueDataItem() { MyKey = "ostype", MyValue = GlobleClass.OsType });
					headerList.Add(new KeyValueDataItem() { MyKey = "dtype", MyValue = GlobleClass.CurDeviceType.ToString() });
					zendelorNxWeb.MyLoadUrlWithHeaderFun(directShowUrl, headerList);

					// 添加历史URL记录
					this.AddHistoryUrl(directShowUrl, CustomViewState.CFINX);

					return false;
				}
			}
		}

		void zendelorNxWeb_TimerElapsedEvent(object obj)
		{
			DateTime nowTime = DateTime.Now;

			if (!App.IsVisibleApp && GlobleClass.OsType == "ios")
			{
				TimeSpan interValTime = nowTime.Subtract(App.GoBackTime);
				double intervalSeconds = interValTime.TotalSeconds;
				if (intervalSeconds >= 240)
				{
					this.StopAllTimer();
				}
			}


			bool isNetAva = Xamarin.Forms.DependencyService.Get<INetWork>().IsNetworkAvailable();
			if (isNetAva)
			{
				if (GlobleClass.CurUserInfo.IsShowNx)
				{
					if (GlobleClass.CurUserInfo.IsRefrashNxWeb && App.IsVisibleApp)
					{
						try
						{
							DateTime nowDateTime = DateTime.Now;
							double intervalMSeconds = nowDateTime.Subtract(LastDateTime).TotalMilliseconds;
							if (intervalMSeconds >= GlobleClass.CurUserInfo.IntervalTime && CurViewState == CustomViewState.CFINX)
							{
								LastDateTime = nowDateTime;
								Device.BeginInvokeOnMainThread(() =>
								{
									string curUrl = this.CFINXHistoryUrlList[this.CFINXHistoryUrlList.Count - 1];

									// 为了强制刷新，加入tm项
									if (!curUrl.Contains("tm="))
									{
										if (curUrl.Contains("?"))
										{
											curUrl = curUrl + "&tm=" + System.DateTime.Now.ToString("yyyyMMddHHmmss");
										}
										else
										{
											curUrl = curUrl + "?tm=" + System.DateTime.Now.ToString("yyyyMMddHHmmss");
										}
									}

									zendelorNxWeb.SynWebviewCookieFun(curUrl, GlobleClass.CurUserInfo.NxLoginCookies);
									// iOS需要header
									List<KeyValueDataItem> headerList = new List<KeyValueDataItem>();
									headerList.Add(new KeyValueDataItem() { MyKey = "netkey", MyValue = GlobleClass.CurUserInfo.NetKey });
									headerList.Add(new KeyValueDataItem() { MyKey = "secstring", MyValue = GlobleClass.CurUserInfo.Secstring });
									headerList.Add(new KeyValueDataItem() { MyKey = "softtype", MyValue = GlobleClass.CurUserInfo.Softtype });
									headerList.Add(new KeyValueDataItem() { MyKey = "version", MyValue = GlobleClass.CurUserInfo.Version });
									headerList.Add(new KeyValueDataItem() { MyKey = "clientype", MyValue = GlobleClass.CurUserInfo.Clientype });
									headerList.Add(new KeyValueDataItem() { MyKey = "softsn", MyValue = GlobleClass.CurUserInfo.Softsn });
									headerList.Add(new KeyValueDataItem() { MyKey = "ostype", MyValue = GlobleClass.OsType });
									headerList.Add(new KeyValueDataItem() { MyKey = "dtype", MyValue = GlobleClass.CurDeviceType.ToString() });

									zendelorNxWeb.MyLoadUrlWithHeaderFun(curUrl, headerList);
									// 添加历史URL记录
									this.AddHistoryUrl(curUrl, CustomViewState.CFINX);
								});

							}
						}
						catch (Exception)
						{
						}

					}

					CheckNxMessagaFunction();
				}
			}
		}

		void zendelorNxWeb_GetJSValueCallBackEvent(object obj, string strParam)
		{
			DecryptNxHtml(strParam);
		}

		void CheckNxMessagaFunction()
		{
			if (GlobleClass.CurUserInfo.IsGetNxMessage)
			{
				try
				{
					List<KeyValueDataItem> headerList = new List<KeyValueDataItem>();
					headerList.Add(new KeyValueDataItem() { MyKey = "netkey", MyValue = GlobleClass.CurUserInfo.NetKey });
					headerList.Add(new KeyValueDataItem() { MyKey = "secstring", MyValue = GlobleClass.CurUserInfo.Secstring });
					headerList.Add(new KeyValueDataItem() { MyKey = "softtype", MyValue = GlobleClass.CurUserInfo.Softtype });
					headerList.Add(new KeyValueDataItem() { MyKey = "version", MyValue = GlobleClass.CurUserInfo.Version });
					headerList.Add(new KeyValueDataItem() { MyKey = "clientype", MyValue = GlobleClass.CurUserInfo.Clientype });
					headerList.Add(new KeyValueDataItem() { MyKey = "softsn", MyValue = GlobleClass.CurUserInfo.Softsn });
					headerList.Add(new KeyValueDataItem() { MyKey = "ostype", MyValue = GlobleClass.OsType });
					headerList.Add(new KeyValueDataItem() { MyKey = "dtype", MyValue = GlobleClass.CurDeviceType.ToString() });

					// 读取第一个消息后，将该文件缓存
					string lastMessagaFileName = "nxlastmessgae.cfg";
					string fileText =
					   Xamarin.Forms.DependencyService.Get<ISaveAndLoad>().LoadText(lastMessagaFileName);
					if (string.IsNullOrEmpty(fileText))
					{
						fileText = "0";
					}
					string requestUrl = GlobleClass.CurUserInfo.SelectNXServerAddress + "/messageget.aspx?lastmsgid=" + fileText;

					string messagaListNxString = Xamarin.Forms.DependencyService.Get<INxLoginHelper>().
						GetNxMessagaList(requestUrl, headerList, GlobleClass.CurUserInfo.NxLoginCookies);

					List<ylHybridMessage> messagaList = GlobleClass.ReturnMessageListWithNxString(messagaListNxString);

					var nxMessageCache = GlobleClass.CurUserInfo.NxMessagaList.Concat(messagaList).ToList();
					GlobleClass.CurUserInfo.NxMessagaList =
						// 注意要进行去重复操作
						nxMessageCache.Distinct(new ListComparer<ylHybridMessage>(
							new ListComparer<ylHybridMessage>.EqualsComparer<ylHybridMessage>((p1, p2) => p1.messageid == p2.messageid))).ToList();

					// 消息收取完成，缓存最后一个消息的ID
					if (messagaList.Count > 0)
					{
						Xamarin.Forms.DependencyService.Get<ISaveAndLoad>().SaveText(lastMessagaFileName,
							messagaList[messagaList.Count - 1].messageid);
					}

					Device.BeginInvokeOnMainThread(() =>
					{
						Xamarin.Forms.DependencyService.Get<INxLoginHelper>().SetLocalNotification(messagaList,
					() => {
						RefreshMessageList(true, false);
					});
					});

					// 本地刷新主界面的消息数据
					RefreshMessageList(true, false);
				}
				catch (Exception)
				{

				}
			}


		}

		void DecryptNxHtml(string bodyHtml)
		{
			// 加入浏览器没回调函数出链接打开自身的情况
			if (bodyHtml.Contains("<span id=\"de\"></span>"))
			{
				return;
			}

			// 没有ID标签
			if (!bodyHtml.Contains("id=\"lbcontent\""))
			{
				return;
			}







			string data = GlobleClass.ReadXmlNodeById(bodyHtml, "div", "lbcontent");

			if (string.IsNullOrEmpty(data))
			{
				string d1 = "数据获取为空，可能为登录超时，<a href=\\\"http://portal.example/winform:relogin\\\">点击此处重新登陆</a>";

				string errStr = "document.getElementById(\"lbcontent\").innerHTML=\"" + d1 + "\";";
				zendelorNxWeb.myEvalJavaScript(errStr);
				zendelorNxWeb.myEvalJavaScript("document.getElementById(\"lbcontent\").style.display='block';");

				return;
			}
			// 加入加载中……
			string loadingStr =
						"<div style=\\\"padding:30px 30px 30px 30px\\\">请稍候.....</div>";
			string errStr2 = "document.getElementById(\"lbcontent\").innerHTML=\"" + loadingStr + "\";";
			zendelorNxWeb.myEvalJavaScript(errStr2);
			zendelorNxWeb.myEvalJavaScript("document.getElementById(\"lbcontent\").style.display='block';");

			data = Xamarin.Forms.DependencyService.Get<IClsCrypto>().Decrypt(data,
					GlobleClass.CurUserInfo.GetEncryptPwd()) + "<span id=\"de\"></span>";

			// 删除充值按钮
			if (!GlobleClass.CurUserInfo.IsShowRegister)
			{
				data = data.
					Replace("<span class=\"vipmenu_m\"><a href=\"http://members.example/index.aspx?catid=A0A1A1728A1790&openwithie=true\" style=\"text:expression(target=\"_blank\")\" target=\"_blank\">续费\\加订</a></span>", "");
			}

			data = data.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("/", "\\/").Replace("\r", "\\r").Replace("\n", "\\n");

			string errStr1 = "document.getElementById(\"lbcontent\").innerHTML=\"" + data + "\";";
			zendelorNxWeb.myEvalJavaScript(errStr1);

			if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
			{
				if (GlobleClass.OsType == "ios" || GlobleClass.OsType == "android")
				{
					if (tempCFINXWebScrollTop != 0)
					{
						zendelorNxWeb.myEvalJavaScript("  window.scrollTo(0, " + tempCFINXWebScrollTop + ");");
						tempCFINXWebScrollTop = 0;
					}

				}
			}
		}
		#endregion

		#region HistoryUrl
		public void AddHistoryUrl(string commandUrl, CustomViewState curState)
		{
			List<string> curCommandUrlList = null;
			curCommandUrlList = ReturnCurCommandUrlListWithCurViewState(curState);

			if (curCommandUrlList != null)
			{
				if (curCommandUrlList.Count > 0)
				{
					int tempIndex = curCommandUrlList.Count - 1;

					// 不重复添加记录(只判定最后一次)
					if (curCommandUrlList[tempIndex] != commandUrl)
					{
						// 特殊处理，k线和tick分时切换，连按后退键造成需要连带删除前项记录
						if (commandUrl.Contains("winform:tick:jump:nothing:"))
						{
							if (curCommandUrlList[tempIndex].Contains("winform:tick:jump:nothing:"))
							{
								curCommandUrlList.RemoveAt(tempIndex);
								if (curCommandUrlList.Count > 0)
								{
									tempIndex = curCommandUrlList.Count - 1;
									if (curCommandUrlList[tempIndex].Contains("winform:kline:jump:nothing:"))
									{
										string[] arr1 = commandUrl.Replace("winform:tick:jump:nothing:",
																		   "").Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
										string str2 = curCommandUrlList[tempIndex];
										int clearIndex = str2.IndexOf("_") + 1;
										str2 = str2.Substring(clearIndex, str2.Length - clearIndex);

										curCommandUrlList[tempIndex] = "winform:kline:jump:nothing:" + arr1[0] + "_" + str2;
									}
								}
							}
							else if (curCommandUrlList[tempIndex].Contains("winform:kline:jump:nothing:"))
							{
								string[] arr1 = commandUrl.Replace("winform:tick:jump:nothing:",
																   "").Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
								string str2 = curCommandUrlList[tempIndex];
								int clearIndex = str2.IndexOf("_") + 1;
								str2 = str2.Substring(clearIndex, str2.Length - clearIndex);

								curCommandUrlList[tempIndex] = "winform:kline:jump:nothing:" + arr1[0] + "_" + str2;
							}
						}
						else if (commandUrl.Contains("winform:kline:jump:nothing:"))
						{

							if (curCommandUrlList[tempIndex].Contains("winform:tick:jump:nothing:"))
							{
								string[] arr1 = commandUrl.Replace("winform:kline:jump:nothing:", "").
									Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
								string str2 = curCommandUrlList[tempIndex];
								int clearIndex = str2.IndexOf("_") + 1;
								str2 = str2.Substring(clearIndex, str2.Length - clearIndex);

								curCommandUrlList[tempIndex] = "winform:tick:jump:nothing:" + arr1[0] + "_" + str2;
							}
							else if (curCommandUrlList[tempIndex].Contains("winform:kline:jump:nothing:"))
							{
								curCommandUrlList.RemoveAt(tempIndex);

								if (curCommandUrlList.Count > 0)
								{
									tempIndex = curCommandUrlList.Count - 1;
									if (curCommandUrlList[tempIndex].Contains("winform:tick:jump:nothing:"))
									{
										string[] arr1 = commandUrl.Replace("winform:kline:jump:nothing:",
																		   "").Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
										string str2 = curCommandUrlList[tempIndex];
										int clearIndex = str2.IndexOf("_") + 1;
										str2 = str2.Substring(clearIndex, str2.Length - clearIndex);

										curCommandUrlList[tempIndex] = "winform:tick:jump:nothing:" + arr1[0] + "_" + str2;
									}
								}
							}
						}

						curCommandUrlList.Add(commandUrl);
					}
				}
				else
				{
					curCommandUrlList.Add(commandUrl);
				}
			}

			// 看情况是否取消后退按钮状态
			CheckBackBtnState();

		}

		public List<string> ReturnCurCommandUrlListWithCurViewState(CustomViewState curViewState)
		{
			List<string> curCommandUrlList = null;
			switch (curViewState)
			{
				case CustomViewState.ZENDELOR:
					curCommandUrlList = ZENDELORHisyoryUrlList;
					break;
				case CustomViewState.CFINX:
					curCommandUrlList = CFINXHistoryUrlList;
					break;
				case CustomViewState.Market:
					curCommandUrlList = MarketHistoryUrlList;
					break;

				default:
					break;
			}

			return curCommandUrlList;
		}

		public MyWebBrowser ReturnCurVisibleView(CustomViewState curViewState)
		{
			if (GlobleClass.CurDeviceType == CustomDeviceType.pad)
			{
				if (cficnWeb.IsVisible)
				{
					return cficnWeb;
				}
				else if (zendelorNxWeb.IsVisible)
				{
					return zendelorNxWeb;
				}
				else if (quoteWeb.IsVisible)
				{
					return quoteWeb;
				}
				else if (tickWeb.IsVisible)
				{
					return tickWeb;
				}
				else if (klineWeb.IsVisible)
				{
					return klineWeb;
				}
			}
			else
			{
				if (cficnWeb.IsVisible)
				{
					return cficnWeb;
				}
				else if (zendelorNxWeb.IsVisible)
				{
					return zendelorNxWeb;
				}
				else if (treeWeb.IsVisible)
				{
					return treeWeb;
				}
				else if (quoteWeb.IsVisible)
				{
					return quoteWeb;
				}
				else if (tickWeb.IsVisible)
				{
					return tickWeb;
				}
				else if (klineWeb.IsVisible)
				{
					return klineWeb;
				}
			}

			return null;
		}
		#endregion

		bool treeWeb_MyShouldStartLoadEvent(object obj, string urlParam)
		{
			if (urlParam.Contains("winform:"))
			{
				ProcessingCommand(urlParam, treeWeb);
				return false;
			}
			else
			{
				return true;
			}
		}

		bool quoteWeb_MyShouldStartLoadEvent(object obj, string urlParam)
		{
			if (urlParam.Contains("winform:"))
			{
				ProcessingCommand(urlParam, quoteWeb);
				return false;
			}
			else
			{
				return true;
			}
		}

		bool tickWeb_MyShouldStartLoadEvent(object obj, string urlParam)
		{
			if (urlParam.Contains("winform:"))
			{
				ProcessingCommand(urlParam, tickWeb);
				return false;
			}
			else
			{
				return true;
			}
		}

		bool klineWeb_MyShouldStartLoadEvent(object obj, string urlParam)
		{
			if (urlParam.Contains("winform:"))
			{
				ProcessingCommand(urlParam, klineWeb);
				return false;
			}
			else
			{
				return true;
			}
		}

		bool f10Web_MyShouldStartLoadEvent(object obj, string urlParam)
		{
			if (urlParam.Contains("winform:"))
			{
				ProcessingCommand(urlParam, f10Web);
				return false;
			}
			else
			{
				return true;
			}
		}

		bool searchWeb_MyShouldStartLoadEvent(object obj, string urlParam)
		{
			if (urlParam.Contains("winform:"))
			{
				ProcessingCommand(urlParam, searchWeb);
				return false;
			}
			else
			{
				return true;
			}
		}

		bool otherWeb_MyShouldStartLoadEvent(object obj, string urlParam)
		{
			if (urlParam.Contains("winform:"))
			{
				ProcessingCommand(urlParam, otherWeb);
				return false;
			}
			else
			{
				return true;
			}
		}


		void otherWeb_MyLoadErrorEvent(object obj, string url, string strParam)
		{
			hudView.Dismiss();
			otherWeb.myLoadHtml(outHTML);
		}

		void f10Web_MyLoadErrorEvent(object obj, string url, string strParam)
		{
			hudView.Dismiss();
			f10Web.myLoadHtml(outHTML);
		}

		void klineWeb_MyLoadErrorEvent(object obj, string url, string strParam)
		{
			hudView.Dismiss();
			klineWeb.myLoadHtml(outHTML);
		}

		void tickWeb_MyLoadErrorEvent(object obj, string url, string strParam)
		{
			hudView.Dismiss();
			tickWeb.myLoadHtml(outHTML);
		}

		void quoteWeb_MyLoadErrorEvent(object obj, string url, string strParam)
		{
			hudView.Dismiss();
			quoteWeb.myLoadHtml(outHTML);
		}

		void treeWeb_MyLoadErrorEvent(object obj, string url, string strParam)
		{
			hudView.Dismiss();
			treeWeb.myLoadHtml(outHTML);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			width = this.Width;
			height = this.Height;

			GlobleClass.GetQlistDataFromRequest(true, false);
			this.RefreshMessageList(true, true);

			hudView.Show("正在加载...");

			if (GlobleClass.OsType != "ios")
			{
				Device.StartTimer(TimeSpan.FromSeconds(3), () =>
				{
					IntialControl();

					zendelorNxWeb.StartTimerFun();

					cficnWeb.StartTimerFun();

					return false;
				});
			}
			else
			{
				IntialControl();

				zendelorNxWeb.StartTimerFun();

				cficnWeb.StartTimerFun();
			}


		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			zendelorNxWeb.StopTimerFun();
			cficnWeb.StopTimerFun();
		}
	}
}
