/*
 * Fetches push messages from the message server over HTTP and shows each one as a notification
 * that opens MainActivity. GetMessageFromRequest builds the request URL, parses the reply through
 * GlobleClass and adds each message's showtype. CheckPushService reads msn, the version and the
 * last message id from the preferences that UserConfigForAndroid writes. It asks for the messages
 * after that id, notifies each one and stores the newest id. ShowNotification is also used by
 * NxLoginHelperForAndroid.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using Android.App;
using Android.Content;

namespace TestMobileApp.Droid
{
    /// <summary>
    /// 安卓端推送消息的配置：消息服务器请求、通知和推送检查服务
    /// </summary>
    public class ylHybridMsgConfig
    {
        /// <summary>
        /// 推送消息服务器
        /// </summary>
        public const string ServerPath = "msg.example:4080/ylhttp";

        /// <summary>
        /// 文本UTF-8字节的MD5（十六进制）
        /// </summary>
        public static string EncodeMd5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                // The 16 hash bytes print as "AB-CD-…", which becomes a 32-character lowercase hex
                // string.
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }

        /// <summary>
        /// 按messageid获取一条消息，找不到或请求失败时返回空列表
        /// </summary>
        public static List<ylHybridMessage> GetMessageWithMessagaid(string serverPath, string softsn, string enSoftSn, string msn, string messageid, string version)
        {
            return GetMessageFromRequest(serverPath, softsn, enSoftSn, msn, version, "&messageid=" + messageid);
        }

        /// <summary>
        /// 获取本设备在lastMessageid之后的消息
        /// </summary>
        public static List<ylHybridMessage> GetMessageListAfter(string serverPath, string softsn, string enSoftSn, string msn, string lastMessageid, string version)
        {
            return GetMessageFromRequest(serverPath, softsn, enSoftSn, msn, version, "&lastmsgid=" + lastMessageid);
        }

        static List<ylHybridMessage> GetMessageFromRequest(string serverPath, string softsn, string enSoftSn, string msn, string version, string condition)
        {
            // Values are concatenated without URL encoding, so each one must already be safe to
            // place in a query string. A failed request gives "".
            string messageUrl = "http://" + serverPath + "/msgget.aspx?softsn=" + softsn + "&ensoftsn=" + enSoftSn + "&msn=" + msn + "&version=" + version + condition;
            string messageStr = new NetWorkForAndroid().GetHtmlString(messageUrl, null, "", "");
            List<ylHybridMessage> messageList = GlobleClass.ReturnMessageListWithNxString(messageStr);
            // Each message's showtype is read from the text starting at its own messageid tag. For
            // example, with ids 5 and 6, message 5 takes the first showtype after
            // <messageid>5</messageid>.
            foreach (ylHybridMessage message in messageList)
            {
                //每条消息的显示方式在它的messageid之后
                string messageBody = messageStr.Substring(messageStr.IndexOf("<messageid>" + message.messageid + "</messageid>"));
                message.showtype = GlobleClass.ReadXmlNode(messageBody, "showtype");
            }
            return messageList;
        }

        /// <summary>
        /// 启动推送检查服务
        /// </summary>
        public static void StartPushService(Context context)
        {
            // Each StartService call runs OnStartCommand again, even when the service is already
            // running.
            context.StartService(new Intent(context, typeof(CheckPushService)));
        }

        /// <summary>
        /// 显示一条消息通知，点击后带着消息打开MainActivity
        /// </summary>
        public static void ShowNotification(Context context, string title, ylHybridMessage message, string notifyType)
        {
            Intent intent = new Intent(context, typeof(MainActivity));
            // If MainActivity is already on top, the intent goes to that activity's OnNewIntent
            // instead of starting a new instance.
            intent.SetFlags(ActivityFlags.SingleTop);
            intent.PutExtra("message", message.message);
            intent.PutExtra("messageid", message.messageid);
            intent.PutExtra("showtype", message.showtype);
            // The notifytype extra is present only when the caller passes one. CheckPushService
            // passes null, and NxLoginHelperForAndroid passes "cfinx".
            if (notifyType != null)
            {
                intent.PutExtra("notifytype", notifyType);
            }
            int notificationId;
            // A numeric messageid becomes both the notification id and the request code, and a
            // non-numeric one gives 0. Messages with the same id share one notification, and
            // UpdateCurrent replaces the extras of the matching PendingIntent.
            int.TryParse(message.messageid, out notificationId);
            PendingIntent pendingIntent = PendingIntent.GetActivity(context, notificationId, intent, PendingIntentFlags.UpdateCurrent);
            Notification notification = new Notification.Builder(context)
                .SetContentTitle(title)
                .SetContentText(message.message)
                .SetSmallIcon(Android.Resource.Drawable.IcDialogInfo)
                .SetContentIntent(pendingIntent)
                .SetAutoCancel(true)
                .Build();
            NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            notificationManager.Notify(notificationId, notification);
        }
    }

    /// <summary>
    /// 推送检查服务：每次启动获取本设备最新的推送消息并通知
    /// </summary>
    [Service]
    [IntentFilter(new[] { "com.zendelor.service.checkpushservice" })]
    public class CheckPushService : Service
    {
        public override Android.OS.IBinder OnBind(Intent intent)
        {
            // Binding is not offered; the service only runs when started.
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            ISharedPreferences preferences = GetSharedPreferences(UserConfigForAndroid.PreferencesName, FileCreationMode.Private);
            string msn = preferences.GetString("msn", "");
            string version = preferences.GetString("appversion", "");
            // The default "0" means the first run asks for every message after id 0.
            string lastMessageid = preferences.GetString("lastmessageid", "0");
            // Nothing is fetched until an msn has been saved.
            if (!string.IsNullOrEmpty(msn))
            {
                List<ylHybridMessage> messageList = ylHybridMsgConfig.GetMessageListAfter(ylHybridMsgConfig.ServerPath, msn, ylHybridMsgConfig.EncodeMd5("<soft-sn-secret>"), msn, lastMessageid, version);
                foreach (ylHybridMessage message in messageList)
                {
                    ylHybridMsgConfig.ShowNotification(this, "消息提示", message, null);
                }
                // The last message in the list is taken as the newest, which assumes the server
                // returns them in ascending order. With an empty list, lastmessageid stays
                // unchanged.
                if (messageList.Count > 0)
                {
                    //记录最新一条消息的ID
                    preferences.Edit().PutString("lastmessageid", messageList[messageList.Count - 1].messageid).Commit();
                }
            }
            // Sticky asks Android to restart the service if it is killed while running.
            return StartCommandResult.Sticky;
        }
    }
}
