/*
 * Holds one push message's text and the color it is shown in.
 */
using Xamarin.Forms;

namespace TestMobileApp
{
    public class PushMessageData
    {
        //封装推送消息实体内容

        public string MessageString { get; set; }

        public Xamarin.Forms.Color MessageColor { get; set; }
    }
}
