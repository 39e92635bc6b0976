/*
 * Hosts the Xamarin.Forms application in a single launcher activity. OnCreate initializes Forms,
 * sound, the App instance stored in mainApp, the alert center and the push service. It also
 * schedules a repeating alarm and subscribes to unhandled exceptions, and OnDestroy removes that
 * subscription. Back-key presses and notification intents are passed to the top modal page when it
 * is a MainContentPage. PushMessageHandle decides, by show type, whether to show a dialog, open a
 * news page inside the app, or open a link in the browser.
 */
using System;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using Java.IO;
using Java.Util.Zip;
using Java.Lang;

using Xamarin;
using Xamarin.Forms;

using Android.Telephony;
using Android.Net.Wifi;
using Android.Bluetooth;
using Java.Security;
using Android.Provider;
using Android.Util;
using Java.Lang;
using Android.Graphics;

using Xamarin.Forms.Platform.Android;
using Xamarin.Controls;

namespace TestMobileApp.Droid
{
    /// <summary>
    /// With SingleTask, a relaunch reuses the running instance and arrives through OnNewIntent.
    /// Orientation and screen-size changes do not recreate the activity, so mainApp and the loaded
    /// pages survive rotation.
    /// </summary>
    [Activity(Label = "ralberen"
        , MainLauncher = true
        , LaunchMode = LaunchMode.SingleTask
        , ConfigurationChanges = (global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize))]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        /// <summary>
        /// Set in OnCreate and dereferenced by OnKeyDown, OnNewIntent and PushMessageHandle, so
        /// those paths assume OnCreate has run.
        /// </summary>
        App mainApp;


        /// <summary>
        /// 重写Activity中OnCreate方法
        /// </summary>
        /// <param name="bundle"></param>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Forms must be initialized before App is constructed and passed to LoadApplication.
            Xamarin.Forms.Forms.Init(this, bundle);

            // 初始化声音SOUND
            SoundConfigAndroid.InitialSound();
            // 启动全局信使
            mainApp = new App();
            LoadApplication(mainApp);

            Xamarin.Controls.AlertCenter.Default.Init(this.Application);
            // 主题色
            Xamarin.Controls.AlertCenter.Default.BackgroundColor = Android.Graphics.Color.Rgb(255, 174, 185);
            //开启安卓推送服务
            ylHybridMsgConfig.StartPushService(this);

            //声明AlarmManager,定时启动推送检查服务
            AlarmManager manager = (AlarmManager)global::Android.App.Application.Context.GetSystemService(Context.AlarmService);
            Intent myIntent = new Intent("com.zendelor.service.checkpushservice");
            PendingIntent pendingIntent = PendingIntent.GetService(global::Android.App.Application.Context, 0, myIntent, PendingIntentFlags.CancelCurrent);
            // A trigger time of 0 is already past, so the alarm fires at once and then every
            // 60,000 ms. CancelCurrent replaces any earlier pending intent with the same request
            // code.
            manager.SetRepeating(AlarmType.Rtc, 0, 1000 * 60, pendingIntent);

            // 捕获异常的信息
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // 异常可能来自后台线程，提示在主线程显示
            RunOnUiThread(() =>
            {
                // Shows the full exception text as a long toast centred on screen.
                Toast toast = Toast.MakeText(this, e.ExceptionObject.ToString(), ToastLength.Long);
                toast.SetGravity(global::Android.Views.GravityFlags.Center, 0, 0);
                toast.Show();
            });
        }



        protected override void OnDestroy()
        {
            // Removing the handler stops the app domain from keeping a reference to this destroyed
            // activity.
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
            base.OnDestroy();
        }



        /// <summary>
        /// 安卓便捷键，返回和菜单功能
        /// </summary>
        /// <param name="keyCode"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // Back is always consumed by returning true, even when no MainContentPage is on top.
            // The page's GoBackFunction decides what going back means.
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                if (mainApp.RootNavigate.Navigation.ModalStack != null && mainApp.RootNavigate.Navigation.ModalStack.Count > 0)
                {
                    // The last entry of the modal stack is the page currently shown.
                    Page PageNow = mainApp.RootNavigate.Navigation.ModalStack[mainApp.RootNavigate.Navigation.ModalStack.Count - 1];
                    if (PageNow.GetType() == typeof(MainContentPage))
                    {
                        MainContentPage pagenow = PageNow as MainContentPage;
                        pagenow.GoBackFunction();
                    }
                }
                return true;
            }
            else
                return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// 相应页面跳转
        /// </summary>
        /// <param name="intent"></param>
        protected override void OnNewIntent(Intent intent){
            base.OnNewIntent(intent);
            string message = string.Empty;
            string messageid = string.Empty;
            string showtype = string.Empty;
            string pushtype = string.Empty;
            // Without extras the intent is ignored apart from the base call.
            if (intent.Extras != null)
            {
                message = intent.Extras.GetString("message");
                messageid = intent.Extras.GetString("messageid");
                showtype = intent.Extras.GetString("showtype");
                pushtype = intent.Extras.GetString("notifytype");
                //如果是自有推送
                if (pushtype == "cfinx")
                {
                    if (GlobleClass.CurUserInfo.NxMessagaList != null && GlobleClass.CurUserInfo.NxMessagaList.Count > 0)
                    {

                        // Matches the locally held message by messageid. Its createtime is parsed
                        // with Convert.ToDateTime and shown as hours, minutes and seconds.
                        var findMessage = GlobleClass.CurUserInfo.NxMessagaList.Where(q => q.messageid == messageid).ToList();
                        if (findMessage != null && findMessage.Count > 0)
                        {
                            AlertCenter.Default.PostMessage("内线消息:" + System.Convert.ToDateTime(findMessage[0].createtime).ToString("HH:mm:ss") + " " + findMessage[0].message, "", 0x7f02005e,
                                new Action(() =>
                                {
                                    // The callback given to PostMessage marks the message as read
                                    // and, if the top page is a MainContentPage, refreshes its
                                    // message list.
                                    findMessage[0].IsRead = true;
                                    //跳转页面
                                    if (mainApp.RootNavigate.Navigation.ModalStack != null && mainApp.RootNavigate.Navigation.ModalStack.Count > 0)
                                    {
                                        Page PageNow = mainApp.RootNavigate.Navigation.ModalStack[mainApp.RootNavigate.Navigation.ModalStack.Count - 1];
                                        if (PageNow.GetType() == typeof(MainContentPage))
                                        {
                                            MainContentPage pagenow = PageNow as MainContentPage;
                                            pagenow.RefreshMessageList(true, false);
                                        }
                                    }
                                })
                            );
                        }
                    }
                }
                else
                {
                    // All other notify types are dispatched by show type.
                    PushMessageHandle(showtype, messageid, message);
                }
            }
        }


        /// <summary>
        /// 安卓端的推送消息，推送应该是在全局下
        /// showtype:msgbox 提示框 cfinews 新闻页 redirect 跳转页面
        /// messageid:每一条消息都有唯一编码
        /// message:消息内容
        /// </summary>
        public void PushMessageHandle(string showType, string messageid, string message)
        {
            if (showType == "msgbox")
            {
           
                // The msgbox type only shows the pushed text, and its button simply closes the
                // dialog.
                global::Android.App.AlertDialog.Builder builder = new global::Android.App.AlertDialog.Builder(this);
                builder.SetTitle("消息提示:");
                builder.SetMessage(message);
                builder.SetPositiveButton("确定", (sender, e) => { });
                builder.Show();
            }
            else if (showType == "cfinews")
            {
                if (mainApp.RootNavigate.Navigation.ModalStack != null && mainApp.RootNavigate.Navigation.ModalStack.Count > 0)
                {
                    Page PageNow = mainApp.RootNavigate.Navigation.ModalStack[mainApp.RootNavigate.Navigation.ModalStack.Count - 1];
                    if (PageNow.GetType() == typeof(MainContentPage))
                    {

                        var ServerPath = "msg.example:4080/ylhttp";
                        var enSoftSn = ylHybridMsgConfig.EncodeMd5("<soft-sn-secret>");
                        // Looks up the message record by id. The dialog appears only if at least
                        // one record is returned, and its showpara supplies the news id.
                        var getCurMessage = ylHybridMsgConfig.GetMessageWithMessagaid(ServerPath, GlobleClass.CurUserInfo.Softsn, enSoftSn, GlobleClass.CurUserInfo.Softsn, messageid,GlobleClass.curVersion);
                        if (getCurMessage.Count > 0)
                        {
                            global::Android.App.AlertDialog.Builder builder = new global::Android.App.AlertDialog.Builder(this);
                            builder.SetTitle("消息提示:");
                            builder.SetMessage(message);
                            builder.SetPositiveButton("查看", (sender, e) =>
                            {
                                if (mainApp.RootNavigate.Navigation.ModalStack != null && mainApp.RootNavigate.Navigation.ModalStack.Count > 0)
                                {
                                    Page PageNow = mainApp.RootNavigate.Navigation.ModalStack[mainApp.RootNavigate.Navigation.ModalStack.Count - 1];
                                    if (PageNow.GetType() == typeof(MainContentPage))
                                    {
                                        //跳转页面
                                        string LinkUrl = "winform:other:jump:nothing:http://www.news.example/newspage.aspx?id=" + getCurMessage[0].showpara + "&optype=android";
                                        // Phone devices get a different news host, but the same id
                                        // and optype parameters.
                                        if (GlobleClass.CurDeviceType == CustomDeviceType.phone)
                                        {
                                            LinkUrl = "winform:other:jump:nothing:http://m.news.example/newspage.aspx?id=" + getCurMessage[0].showpara + "&optype=android";
                                        }
                                        MainContentPage pagenow = PageNow as MainContentPage;
                                        pagenow.JumpUrl(LinkUrl, CustomAnimationType.AnimationIn);
                                    }
                                }
                            });
                            builder.SetNegativeButton("取消", (sender, e) => { });
                            builder.Show();
                        }
                    }
                    else
                    {

                        // Reached when the top modal page is not the main page, which this code
                        // treats as not logged in.
                        Toast.MakeText(this, "请先登录！", ToastLength.Long).Show();
                    }
                }
                else
                {
                    Toast.MakeText(this, "请先登录！", ToastLength.Long).Show();
                }
            }
            else if(showType == "redirect"){

                var ServerPath = "msg.example:4080/ylhttp";
                var enSoftSn = ylHybridMsgConfig.EncodeMd5("<soft-sn-secret>");
                // Unlike cfinews, redirect does no page check before looking up the message.
                var getCurMessage = ylHybridMsgConfig.GetMessageWithMessagaid(ServerPath, GlobleClass.CurUserInfo.Softsn, enSoftSn, GlobleClass.CurUserInfo.Softsn, messageid,GlobleClass.curVersion);
                if (getCurMessage.Count > 0)
                {
                    global::Android.App.AlertDialog.Builder builder = new global::Android.App.AlertDialog.Builder(this);
                    builder.SetTitle("消息提示:");
                    builder.SetMessage(message);
                    builder.SetPositiveButton("跳转", (sender, e) =>
                    {
                        // Here showpara is used directly as a URL and handed to ACTION_VIEW, so
                        // the default browser or another matching app opens it.
                        var LinkUrl = getCurMessage[0].showpara;

                        //用默认浏览器打开LinkUrl
                        Intent intent = new Intent();
                        intent.SetAction(Intent.ActionView);
                        Android.Net.Uri content_url = Android.Net.Uri.Parse(LinkUrl);
                        intent.SetData(content_url);
                        StartActivity(intent);
                    });
                    builder.SetNegativeButton("取消", (sender, e) => { });
                    builder.Show();
                }
            }
        }
    }



    public class MyWebBrowserAndroid:global::Android.Webkit.WebView
    {
        public MyWebBrowserAndroid(Context context):base(context)
        {
        }

        /// <summary>
        /// Extends WebView only to change how touches are handled.
        /// </summary>
        public override bool OnTouchEvent(global::Android.Views.MotionEvent e)
        {
            // 滑动时重绘位置，解决滑动视图位置无法变更
            if (e.Action == MotionEventActions.Down)
            {
                // Calling OnScrollChanged with identical old and new positions on each touch-down
                // forces the view to re-process its current scroll position before the normal
                // touch handling runs.
                OnScrollChanged(ScrollX, ScrollY, ScrollX, ScrollY);
            }

            return base.OnTouchEvent(e);
        }
    }
}
