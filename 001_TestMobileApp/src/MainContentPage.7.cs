/*
 * Two settings dialogs and a set of view animations for the main page. Each dialog shows an action
 * sheet that marks the current choice with "√", writes the picked option into the shared
 * GlobleClass.CurUserInfo and then saves all five settings through ISaveAndLoad.SaveText at
 * GlobleClass.SettingConfigPath. The animation helpers slide views horizontally inside ABSLayout,
 * or slide backImageView vertically, and invoke a callback once the 300 ms move ends.
 */
using System;
using System.Threading.Tasks;
using System.Text;
using Xamarin.Forms;

namespace TestMobileApp
{
	public partial class MainContentPage : ContentPage
	{

		#region "设置界面的函数======================================"
		/// <summary>
		/// Shows the alert-mode action sheet, applies the chosen mode to CurUserInfo and saves all
		/// settings. Choosing cancel, or dismissing the sheet (null), matches no option, so nothing
		/// changes and nothing is saved.
		/// </summary>
		private async Task CheckBellOrVibration()
		{
			string sPart1 = "接收消息(响铃并震动)";
			string sPart2 = "接收消息(响铃)";
			string sPart3 = "接收消息(震动)";
			string sPart4 = "接收消息(静音)";
			string sPart5 = "不接收消息";

			// Only one label gets "√": mute is checked when messages are on but neither sound nor
			// vibration is set, and "不接收消息" is checked whenever messages are off, whatever the
			// other two flags hold.
			if (GlobleClass.CurUserInfo.IsGetNxMessage == true)
			{
				if (GlobleClass.CurUserInfo.IsHasSound == true && GlobleClass.CurUserInfo.IsHasVibrator == true)
				{
					sPart1 = "接收消息(响铃并震动)√";
					sPart2 = "接收消息(响铃)";
					sPart3 = "接收消息(震动)";
					sPart4 = "接收消息(静音)";
					sPart5 = "不接收消息";
				}
				else if (GlobleClass.CurUserInfo.IsHasSound == true)
				{
					sPart1 = "接收消息(响铃并震动)";
					sPart2 = "接收消息(响铃)√";
					sPart3 = "接收消息(震动)";
					sPart4 = "接收消息(静音)";
					sPart5 = "不接收消息";
				}
				else if (GlobleClass.CurUserInfo.IsHasVibrator == true)
				{
					sPart1 = "接收消息(响铃并震动)";
					sPart2 = "接收消息(响铃)";
					sPart3 = "接收消息(震动)√";
					sPart4 = "接收消息(静音)";
					sPart5 = "不接收消息";
				}
				else
				{
					sPart1 = "接收消息(响铃并震动)";
					sPart2 = "接收消息(响铃)";
					sPart3 = "接收消息(震动)";
					sPart4 = "接收消息(静音)√";
					sPart5 = "不接收消息";
				}
			}
			else
			{
				sPart1 = "接收消息(响铃并震动)";
				sPart2 = "接收消息(响铃)";
				sPart3 = "接收消息(震动)";
				sPart4 = "接收消息(静音)";
				sPart5 = "不接收消息√";
			}



			// Dismissing the sheet returns null, which becomes "" so the StartsWith tests below
			// cannot throw. The cancel text "取消" matches none of them.
			string action = await DisplayActionSheet("消息接收（响铃、震动）设置",
							"取消", null, sPart1, sPart2, sPart3, sPart4, sPart5) ?? "";

			bool isSaveValue = false;

			// StartsWith is used so that a label still matches when it carries the "√" suffix.
			if (action.StartsWith("接收消息(响铃并震动)"))
			{
				isSaveValue = true;

				GlobleClass.CurUserInfo.IsGetNxMessage = true;
				GlobleClass.CurUserInfo.IsHasSound = true;
				GlobleClass.CurUserInfo.IsHasVibrator = true;

				// Plays a short sample of the chosen mode right away, posted to the UI thread.
				Device.BeginInvokeOnMainThread(() =>
				{
					DependencyService.Get<ISaveAndLoad>().PlaySoundWithBell();
					DependencyService.Get<ISaveAndLoad>().PlayVibrate();
				});
			}
			else if (action.StartsWith("接收消息(响铃)"))
			{
				isSaveValue = true;
				GlobleClass.CurUserInfo.IsGetNxMessage = true;
				GlobleClass.CurUserInfo.IsHasSound = true;
				GlobleClass.CurUserInfo.IsHasVibrator = false;

				Device.BeginInvokeOnMainThread(() =>
				{
					DependencyService.Get<ISaveAndLoad>().PlaySoundWithBell();
				});
			}
			else if (action.StartsWith("接收消息(震动)"))
			{
				isSaveValue = true;
				GlobleClass.CurUserInfo.IsGetNxMessage = true;
				GlobleClass.CurUserInfo.IsHasSound = false;
				GlobleClass.CurUserInfo.IsHasVibrator = true;

				Device.BeginInvokeOnMainThread(() =>
				{
					DependencyService.Get<ISaveAndLoad>().PlayVibrate();
				});
			}
			else if (action.StartsWith("接收消息(静音)"))
			{
				isSaveValue = true;
				GlobleClass.CurUserInfo.IsGetNxMessage = true;
				GlobleClass.CurUserInfo.IsHasSound = false;
				GlobleClass.CurUserInfo.IsHasVibrator = false;
			}
			else if (action.StartsWith("不接收消息"))
			{
				isSaveValue = true;
				GlobleClass.CurUserInfo.IsGetNxMessage = false;
				GlobleClass.CurUserInfo.IsHasSound = false;
				GlobleClass.CurUserInfo.IsHasVibrator = false;
			}


			if (isSaveValue == true)
			{
				//保存到配置文件里面
				StringBuilder strbConfig = new StringBuilder();
				// The full settings string is rebuilt every time, not just the changed values, so
				// the saved text holds all five tags. Bools are written via ToString, so they
				// appear as "True" or "False".
				strbConfig.Append("<nxtime>" + GlobleClass.CurUserInfo.IntervalTime + "</nxtime>");

				strbConfig.Append("<isrefrashnxweb>" + GlobleClass.CurUserInfo.IsRefrashNxWeb + "</isrefrashnxweb>");
				strbConfig.Append("<isgetnxmessage>" + GlobleClass.CurUserInfo.IsGetNxMessage + "</isgetnxmessage>");
				strbConfig.Append("<ishassound>" + GlobleClass.CurUserInfo.IsHasSound + "</ishassound>");
				strbConfig.Append("<ishasvibrator>" + GlobleClass.CurUserInfo.IsHasVibrator + "</ishasvibrator>");


				DependencyService.Get<ISaveAndLoad>().SaveText(GlobleClass.SettingConfigPath, strbConfig.ToString());
			}
		}


		/// <summary>
		/// Shows the auto-refresh interval sheet, restarts the refresh timer with the chosen
		/// interval in milliseconds and saves all settings in the same format as
		/// CheckBellOrVibration.
		/// </summary>
		private async Task CheckGetNxTime()
		{
			string sPart1 = "";
			string sPart2 = "";
			string sPart3 = "";
			string sPart4 = "";

			if (GlobleClass.CurUserInfo.IsRefrashNxWeb == true)
			{
				// IntervalTime is in milliseconds, for example 1000 * 60 * 5 = 300000 for five
				// minutes. If refresh is on but the stored value is none of the three, no option
				// gets "√".
				string o11 = GlobleClass.CurUserInfo.IntervalTime == 1000 * 60 * 1 ? "一分钟√" : "一分钟";
				sPart1 = o11;
				string o12 = GlobleClass.CurUserInfo.IntervalTime == 1000 * 60 * 5 ? "五分钟√" : "五分钟";
				sPart2 = o12;
				string o13 = GlobleClass.CurUserInfo.IntervalTime == 1000 * 60 * 10 ? "十分钟√" : "十分钟";
				sPart3 = o13;
				sPart4 = "不自动刷新";
			}
			else
			{
				sPart1 = "一分钟";
				sPart2 = "五分钟";
				sPart3 = "十分钟";
				sPart4 = "不自动刷新√";
			}



			string action = await DisplayActionSheet("选择内线更新时间",
							"取消", null, sPart1, sPart2, sPart3, sPart4) ?? "";

			bool isSaveValue = false;

			if (action.StartsWith("一分钟"))
			{
				// The timer is stopped before the new interval is set and started again
				// afterwards, so the new period starts counting from this moment.
				zendelorNxWeb.StopTimerFun();
				isSaveValue = true;

				GlobleClass.CurUserInfo.IsRefrashNxWeb = true;
				GlobleClass.CurUserInfo.IntervalTime = 1000 * 60 * 1;

				zendelorNxWeb.SetTimerIntervalFun(GlobleClass.CurUserInfo.IntervalTime);
				zendelorNxWeb.StartTimerFun();
			}
			else if (action.StartsWith("五分钟"))
			{
				zendelorNxWeb.StopTimerFun();
				isSaveValue = true;

				GlobleClass.CurUserInfo.IsRefrashNxWeb = true;
				GlobleClass.CurUserInfo.IntervalTime = 1000 * 60 * 5;

				zendelorNxWeb.SetTimerIntervalFun(GlobleClass.CurUserInfo.IntervalTime);
				zendelorNxWeb.StartTimerFun();
			}
			else if (action.StartsWith("十分钟"))
			{
				zendelorNxWeb.StopTimerFun();
				isSaveValue = true;

				GlobleClass.CurUserInfo.IsRefrashNxWeb = true;
				GlobleClass.CurUserInfo.IntervalTime = 1000 * 60 * 10;

				zendelorNxWeb.SetTimerIntervalFun(GlobleClass.CurUserInfo.IntervalTime);
				zendelorNxWeb.StartTimerFun();
			}
			else if (action.StartsWith("不自动刷新"))
			{
				// IntervalTime is left unchanged here, so the saved nxtime still holds the last
				// interval chosen.
				isSaveValue = true;
				GlobleClass.CurUserInfo.IsRefrashNxWeb = false;
			}

			if (isSaveValue == true)
			{
				//保存到配置文件里面
				StringBuilder strbConfig = new StringBuilder();
				strbConfig.Append("<nxtime>" + GlobleClass.CurUserInfo.IntervalTime + "</nxtime>");
				strbConfig.Append("<isrefrashnxweb>" + GlobleClass.CurUserInfo.IsRefrashNxWeb + "</isrefrashnxweb>");
				strbConfig.Append("<isgetnxmessage>" + GlobleClass.CurUserInfo.IsGetNxMessage + "</isgetnxmessage>");
				strbConfig.Append("<ishassound>" + GlobleClass.CurUserInfo.IsHasSound + "</ishassound>");
				strbConfig.Append("<ishasvibrator>" + GlobleClass.CurUserInfo.IsHasVibrator + "</ishasvibrator>");

				DependencyService.Get<ISaveAndLoad>().SaveText(GlobleClass.SettingConfigPath, strbConfig.ToString());
			}
		}
		#endregion


		#region "初始化加载的时候，用导航栏动画效果===================="
		/// <summary>
		/// Slides inView in from the right while outView slides out to the left, both over the same
		/// 300 ms. Because the method is async void, callers learn that it has finished only
		/// through callBackAction.
		/// </summary>
		private async void pagestackInNavigationPage(View inView, View outView, Action callBackAction)
		{
			inView.IsVisible = true;
			outView.IsVisible = true;

			// outView is raised last, so it sits above inView while the two overlap.
			ABSLayout.RaiseChild(inView);
			ABSLayout.RaiseChild(outView);

			double width = inView.Width;

			// The distance moved is taken from inView's current laid-out width, and outView moves
			// the same distance.
			inView.TranslationX = width;
			outView.TranslationX = 0;

			await Task.WhenAll(
				inView.TranslateTo(0, inView.TranslationY, 300, Easing.CubicIn),
				outView.TranslateTo(-width, outView.TranslationY, 300, Easing.CubicIn)
			);

			// The offsets are reset after the move, and both views are left visible. Hiding either
			// one is left to the callback.
			outView.TranslationX = 0;
			inView.TranslationX = 0;
			callBackAction.Invoke();
		}
		/// <summary>
		/// Mirror of pagestackInNavigationPage: inView starts one width to the left, and outView
		/// moves right by the same width.
		/// </summary>
		private async void popViewInNavigationPage(View inView, View outView, Action callBackAction)
		{
			inView.IsVisible = true;
			outView.IsVisible = true;

			ABSLayout.RaiseChild(inView);
			ABSLayout.RaiseChild(outView);

			double width = inView.Width;

			inView.TranslationX = -width;
			outView.TranslationX = 0;

			await Task.WhenAll(
				inView.TranslateTo(0, inView.TranslationY, 300, Easing.CubicIn),
				outView.TranslateTo(width, outView.TranslationY, 300, Easing.CubicIn)
			);

			outView.TranslationX = 0;
			inView.TranslationX = 0;
			callBackAction.Invoke();
		}

		/// <summary>
		/// Moves backImageView down by its own height, measured from 0. It then hides the view,
		/// clears its image and puts its offset and opacity back for the next use.
		/// </summary>
		private async void ViewMoveFromBotttomToTop(Action callBackAction)
		{
			backImageView.TranslationY = 0;
			backImageView.Opacity = 1;

			await Task.WhenAll(
				backImageView.TranslateTo(backImageView.TranslationX, backImageView.Height, 300, Easing.CubicIn)
				);

			backImageView.TranslationY = 0;
			backImageView.Opacity = 1;
			backImageView.IsVisible = false;

			// Clearing Source drops the image after the view is hidden.
			backImageView.Source = null;

			callBackAction.Invoke();
		}
		/// <summary>
		/// Same as ViewMoveFromBotttomToTop, but moves backImageView up by its own height before
		/// hiding and clearing it.
		/// </summary>
		private async void ViewMoveFromTopToBottom(Action callBackAction)
		{
			backImageView.TranslationY = 0;
			backImageView.Opacity = 1;
			await Task.WhenAll(
				backImageView.TranslateTo(backImageView.TranslationX, -backImageView.Height, 300, Easing.CubicIn)
				);
			backImageView.TranslationY = 0;
			backImageView.Opacity = 1;
			backImageView.IsVisible = false;

			backImageView.Source = null;

			callBackAction.Invoke();
		}

		#endregion
	}
}
