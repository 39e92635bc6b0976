/*
 * Holds the current user's state: login details, identity values sent with web requests, server
 * addresses, cookies, notification settings, a message list and two quote lists. IntialUserInfo
 * fills defaults. It fetches the device id, builds a random ten-digit Secstring, copies version
 * and device type, writes the OS name into GlobleClass, and seeds four index entries. It then
 * reads the notification settings from a stored XML config, falling back to defaults.
 * GetEncryptPwd builds a short code from the current year and month plus alternating NetKey and
 * Userid characters of the shared GlobleClass.CurUserInfo.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace TestMobileApp
{
    public class UserInfo
    {
        //本地登录账户的相关内容
        public string UserLoginName { get; set; }
        //登录后设置了用户名即为已登录
        public bool IsLogin { get { return !string.IsNullOrEmpty(UserLoginName); } }
        public string PushMsn{ get; set; }
        public string UserLoginPwd { get; set; }
        public string NetKey { get; set; }
        public string Userid { get; set; }
        public string Secstring { get; set; }
        public string Softtype { get; set; }
        public string Version { get; set; }
        public string Clientype { get; set; }
        public string Softsn { get; set; }

        public string SelectHqServerAddress { get; set; }
        public string SelectNXServerAddress { get; set; }

        //下面是用户返回的Cookies信息包含BBS和中财网的
        public string NxLoginCookies { get; set; }

        //通知中心用户的数据设置项              
        public double IntervalTime { get; set; }
        public bool IsRefrashNxWeb { get; set; }
        public bool IsGetNxMessage { get; set; }

        public bool IsHasSound { get; set; }
        public bool IsHasVibrator { get; set; }
        public bool IsHasNews { get; set; }        //标明有无消息，该消息的作用是找到当有的时候显示未读，红色目标，没有的时候显示 【全部已读】，灰色目标
        public bool IsShowRegister { get; set; }

        public List<ylHybridMessage> NxMessagaList { get; set; }

        public List<IndexData> IndexDataList { get; set; }
        public List<IndexData> MyStockDataList { get; set; }

        //隐藏中财网信息
        public bool IsShowNx { get; set; }
        public void IntialUserInfo()
        {
            this.IsShowNx = false;
            // The literal text "null", not a null reference, so IsNullOrEmpty checks on it return
            // false.
            this.PushMsn = "null";//监听推送消息
            //获取设备的UDID
            Softsn = DependencyService.Get<ICustomDeviceInfo>().GetCustomDeviceUDID();
            //当前修改为每次请求 生成一个可用值
            System.Random random = new Random();
            string tempSecstring = "";
            for (int i = 0; i < 10; i++)
            {
                tempSecstring = tempSecstring + random.Next(1, 9);
            }
            Secstring = tempSecstring;
            Version = GlobleClass.curVersion;
            // Clientype holds the text form of the device type as produced by ToString.
            Clientype = GlobleClass.CurDeviceType.ToString();
            //本地定制的
            Softtype = "cficloud";

            // On any other platform GlobleClass.OsType keeps whatever value it already had.
            if (Device.OS == TargetPlatform.Android)
            {
                GlobleClass.OsType = "android";
            }
            else if (Device.OS == TargetPlatform.iOS)
            {
                GlobleClass.OsType = "ios";
            }
            //保存首页显示的股票数据（上证、深证等指数数据）
            IndexDataList = new List<IndexData>();
            // Stockid values 714, 802, 2613 and 10997 are stored beside their codes, and list
            // order is the order of the Add calls below.
            IndexData sz = new IndexData { Stockid = 714, StockCode = "1A0001", StockName = "上证指数" };
            IndexData sh=new IndexData { Stockid = 802, StockCode = "399001", StockName = "深证成指" };
            IndexData zxb = new IndexData { Stockid = 2613, StockCode = "399005", StockName = "中小板指P" };
            IndexData cyb = new IndexData { Stockid =10997, StockCode = "399006", StockName = "创业板指" };
            IndexDataList.Add(sz);
            IndexDataList.Add(sh);
            IndexDataList.Add(zxb);
            IndexDataList.Add(cyb);
            //保存用户自选股数据（自选股对应所有之前保存的股票数据中包含用户自选的）
            MyStockDataList = new List<IndexData>();

            IsShowRegister = true;

            this.NxMessagaList = new List<ylHybridMessage>();
            IsHasNews = false;
            //读取通知中心用户自定义设置
            string tempConfigPath = DependencyService.Get<ISaveAndLoad>().LoadText(GlobleClass.SettingConfigPath);

            // A value that fails to parse leaves 0, and an explicit "0" also gives 0; both fall
            // back to DefaultNxTimerInterval. For example "30" gives 30 and "abc" gives the
            // default. Negative numbers are kept.
            string strNxTimeInterval = GlobleClass.ReadXmlNode(tempConfigPath, "nxtime");
            if (!string.IsNullOrEmpty(strNxTimeInterval))
            {
                double tempTimeInterval = 0;
                double.TryParse(strNxTimeInterval, out tempTimeInterval);
                if (tempTimeInterval != 0)
                {
                    this.IntervalTime = tempTimeInterval;
                }
                else
                {
                    this.IntervalTime = GlobleClass.DefaultNxTimerInterval;
                }
            }
            else
            {
                //默认刷新通知消息的时间
                this.IntervalTime = GlobleClass.DefaultNxTimerInterval;
            }


            string strRefrash = GlobleClass.ReadXmlNode(tempConfigPath, "isrefrashnxweb");
            if (!string.IsNullOrEmpty(strRefrash))
            {
                bool tempRefrashNxWeb = true;
                // bool.TryParse sets its out value to false when parsing fails, overriding the
                // true initializer. So an unreadable value such as "yes" gives false, while a
                // missing node gives true. The three flags below follow the same pattern.
                bool.TryParse(strRefrash, out tempRefrashNxWeb);
                this.IsRefrashNxWeb = tempRefrashNxWeb;
            }
            else
            {
                this.IsRefrashNxWeb = true;
            }


            string strGetNxMessage = GlobleClass.ReadXmlNode(tempConfigPath, "isgetnxmessage");
            if (!string.IsNullOrEmpty(strGetNxMessage))
            {
                bool tempGetNxMessage = true;
                bool.TryParse(strGetNxMessage, out tempGetNxMessage);
                this.IsGetNxMessage = tempGetNxMessage;
            }
            else
            {
                this.IsGetNxMessage = true;
            }

            //声音
            string strhassond = GlobleClass.ReadXmlNode(tempConfigPath, "ishassound");
            if (!string.IsNullOrEmpty(strhassond))
            {
                bool temphassond = true;
                bool.TryParse(strhassond, out temphassond);
                this.IsHasSound = temphassond;
            }
            else
            {
                this.IsHasSound = true;
            }
            //震动
            string strhasvibrator = GlobleClass.ReadXmlNode(tempConfigPath, "ishasvibrator");
            if (!string.IsNullOrEmpty(strhasvibrator))
            {
                bool temphasvibrator = true;
                bool.TryParse(strhasvibrator, out temphasvibrator);
                this.IsHasVibrator = temphasvibrator;
            }
            else
            {
                this.IsHasVibrator = true;
            }
        }



        //得到加密安全密钥
        public string GetEncryptPwd()
        {
            // Reads GlobleClass.CurUserInfo rather than this instance. It returns "" unless NetKey
            // has at least 9 characters and Userid at least 8, which keeps every Substring below
            // in range.
            if (string.IsNullOrEmpty(GlobleClass.CurUserInfo.NetKey) || string.IsNullOrEmpty(GlobleClass.CurUserInfo.Userid) || GlobleClass.CurUserInfo.NetKey.Length < 9 || GlobleClass.CurUserInfo.Userid.Length < 8)
            {
                return "";
            }
            // The result is 11 characters: the last digit of the four-digit year, then NetKey
            // characters 0, 2, 4, 6 and 8 alternating with Userid characters 1, 3, 5 and 7, then
            // the first digit of the month number. With NetKey "ABCDEFGHI" and Userid "12345678",
            // the middle part is "A2C4E6G8I". Months 10 to 12 give "1", the same as January.
            string encrypt = DateTime.Now.ToString("yyyy").Substring(3, 1)
            + GlobleClass.CurUserInfo.NetKey.Substring(0, 1)
            + GlobleClass.CurUserInfo.Userid.Substring(1, 1)
            + GlobleClass.CurUserInfo.NetKey.Substring(2, 1)
            + GlobleClass.CurUserInfo.Userid.Substring(3, 1)
            + GlobleClass.CurUserInfo.NetKey.Substring(4, 1)
            + GlobleClass.CurUserInfo.Userid.Substring(5, 1)
            + GlobleClass.CurUserInfo.NetKey.Substring(6, 1)
            + GlobleClass.CurUserInfo.Userid.Substring(7, 1)
            + GlobleClass.CurUserInfo.NetKey.Substring(8, 1)
            + DateTime.Now.Month.ToString().Substring(0, 1);

            return encrypt;
        }

    }




}
