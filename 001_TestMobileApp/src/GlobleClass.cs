/*
 * Shared static helpers for the app: they pull tag contents out of markup by plain text search,
 * read URL parameters, convert objects to and from JSON, and refresh stock fields on the current
 * user object from server replies. The two request methods read stock ids from CurUserInfo and
 * build a URL from its SelectHqServerAddress. They fetch text synchronously through the INetWork
 * dependency service, split the reply on "|", "~" and "^", and write the parsed values into
 * matching list items in place. The file also defines a message DTO, a delegate-driven equality
 * comparer, a cubic Bezier evaluator and a loading overlay that shows or hides half a second after
 * each call.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
namespace TestMobileApp
{
    //用于保存应用程序的配置路径
    public class GlobleClass
    {
        /// <summary>
        /// 解析YLXML文本
        /// </summary>
        /// <param name="configString"></param>
        /// <param name="nodeName"></param>
        /// <returns></returns>
        public static string ReadXmlNode(string configString, string nodeName)
        {
            // The search is plain text, not XML parsing: it takes the first opening tag and the
            // first closing tag in the whole string. Only the exact "<name>" form matches, so a
            // tag with attributes is not found. Example: "<a>hi</a>" with "a" gives nStart 0 and
            // content start 0+1+2=3. nEnd is 5, so the length is 2 and the result is "hi".
            string strXml = configString;
            int nStart = strXml.IndexOf("<" + nodeName + ">");
            // A missing opening tag returns "", so callers always get a string, never null.
            if (nStart > -1)
            {
                int nEnd = strXml.IndexOf("</" + nodeName + ">");
                // Adding nodeName.Length + 2 skips "<", the name and ">" to reach the first
                // character of the content.
                string buff = strXml.Substring(nStart + nodeName.Length + 2, nEnd - (nStart + nodeName.Length + 2));
                return buff;
            }
            return "";
        }


        /// <summary>
        /// Finds the first id="x" anywhere in the text, or id='x' only when no double-quoted form
        /// exists. It returns the text after the end of that tag, up to the next closing tag named
        /// nodeName. The element that carries the id is not checked against nodeName.
        /// </summary>
        public static string ReadXmlNodeById(string configString, string nodeName, string id)
        {
            string strXml = configString;
            string checkNodeDoublequotation = "id=\"" + id + "\"";
            string checkNodeQuotationMark = "id='" + id + "'";
            int nodeIdPosDoublequotation = strXml.IndexOf(checkNodeDoublequotation);
            int nodeIdPosQuotationMark = strXml.IndexOf(checkNodeQuotationMark);
            int nodeIdFirstPos = -1;
            string idString = "";
            if (nodeIdPosDoublequotation > -1)
            {
               nodeIdFirstPos = nodeIdPosDoublequotation;
               idString = checkNodeDoublequotation;
            }
            else if (nodeIdPosQuotationMark > -1)
            {
                nodeIdFirstPos = nodeIdPosQuotationMark;
                idString = checkNodeQuotationMark;
            }
            if (nodeIdFirstPos > -1)
            {
                // The search for the closing tag starts at the id, so closing tags earlier in the
                // text are ignored. A nested element with the same name ends the result at its own
                // closing tag.
                int nEnd = strXml.IndexOf("</" + nodeName + ">", nodeIdFirstPos);
                string buff = strXml.Substring(nodeIdFirstPos + idString.Length, nEnd - (nodeIdFirstPos + idString.Length ));
                // buff begins right after the id attribute, so the rest of the opening tag is
                // still there. Cutting after the first ">" removes it. Example: <div id="msglist"
                // class="x">abc</div> gives buff ` class="x">abc` and the result "abc". With no
                // ">" in buff, IndexOf is -1 and all of buff is returned.
                int checkArr = buff.IndexOf(">");
                string returnBuff = buff.Substring(checkArr + 1);
                return returnBuff;
            }
            return "";
        }

        /// <summary>
        /// 去除HTML标记
        /// </summary>
        public static string striphtml(string strhtml)
        {
            // Null or empty input gives "". Otherwise every run from "<" to the next ">" is
            // deleted. Entities such as &amp; are left as they are.
            if (!string.IsNullOrEmpty(strhtml))
            {
                string strOutput = strhtml;
                Regex regEx = new Regex("<[^>]+>|</[^>]+>");
                strOutput = regEx.Replace(strOutput, "");
                return strOutput;
            }
            return "";
        }

        /// <summary>
        /// Reads messages from the element with id "msglist". Each "&lt;messageid&gt;" starts a
        /// message: the text before "&lt;/messageid&gt;" becomes the id, and ReadXmlNode takes the
        /// other fields from what follows. showtype is always "msgbox" and IsRead is false. The
        /// result is an empty list, never null, when nothing matches.
        /// </summary>
        public static List<ylHybridMessage> ReturnMessageListWithNxString(string nxMessageStr)
        {
            List<ylHybridMessage> messageList = new List<ylHybridMessage>();
            if (!string.IsNullOrEmpty(nxMessageStr))
            {
                string msgListStr = ReadXmlNodeById(nxMessageStr, "div", "msglist");
                if (msgListStr.IndexOf("<messageid>") >= 0)
                {
                    // Text before the first "<messageid>" also becomes a chunk. It is normally
                    // dropped by the check below because it holds no "</messageid>".
                    foreach (var messageStr in msgListStr.Split(new string[] { "<messageid>" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (messageStr.IndexOf("</messageid>") >= 0)
                        {
                            var tempArr = messageStr.Split(new string[] { "</messageid>" }, StringSplitOptions.RemoveEmptyEntries);
                            // Because of RemoveEmptyEntries, a chunk with nothing after
                            // "</messageid>" yields one element and is skipped. Example:
                            // "7</messageid><message>hi</message>" gives ["7",
                            // "<message>hi</message>"], so the id is "7" and the message is "hi".
                            if (tempArr.Length >= 2)
                            {
                                ylHybridMessage ylMessage = new ylHybridMessage();
                                ylMessage.messageid = tempArr[0];
                                ylMessage.message = ReadXmlNode(tempArr[1], "message");
                                ylMessage.showtype = "msgbox";
                                ylMessage.showpara = ReadXmlNode(tempArr[1], "showpara");
                                ylMessage.createtime = ReadXmlNode(tempArr[1], "createtime");
                                ylMessage.prdcatid = ReadXmlNode(tempArr[1], "prdcatid");
                                ylMessage.IsRead = false;
                                messageList.Add(ylMessage);
                            }
                        }
                    }
                }
            }
            return messageList;
        }


        /// <summary>
        /// The name must follow the start, "/", "?", "#" or "&amp;", and the value runs to the next
        /// "&amp;" or the end. Example: "a.aspx?x=1&amp;id=42" with "id" gives "42". The name goes
        /// into the pattern unescaped, so regex characters in it act as pattern syntax. The value
        /// is not URL-decoded, and a missing parameter gives "".
        /// </summary>
        public static string GetUrlHashParam(string url, string name)
        {
            Match m = Regex.Match(url, "(?:^|[/?#&])" + name + "=([^&]*)(?:&|$)");
            if (m.Success)
            {
                return m.Groups[1].Value;
            }
            return "";
        }

        /// <summary>
        /// Collects ids from the index list and/or the my-stock list as the flags choose, then
        /// makes one blocking request for all of them. Element 0 of the "|"-split reply is skipped,
        /// and each later element is one stock record. Matching items in both lists are overwritten
        /// in place.
        /// </summary>
        public static void GetQlistDataFromRequest(bool isIndex, bool isMyStock)
        {
            List<string> stockIdlist = new List<string>();
            if (isIndex && CurUserInfo != null && CurUserInfo.IndexDataList != null)
            {
                for (int i = 0; i < CurUserInfo.IndexDataList.Count; i++)
                {
                    stockIdlist.Add(CurUserInfo.IndexDataList[i].Stockid.ToString());
                }
            }
            if (isMyStock && CurUserInfo != null && CurUserInfo.MyStockDataList != null)
            {
                for (int i = 0; i < CurUserInfo.MyStockDataList.Count; i++)
                {
                    stockIdlist.Add(CurUserInfo.MyStockDataList[i].Stockid.ToString());
                }
            }
            // Distinct keeps the first-seen order. A stock in both lists is requested once but
            // still updated in both loops below.
            stockIdlist = stockIdlist.Distinct().ToList();
            // Ids are only added when CurUserInfo is non-null, so inside this block CurUserInfo is
            // known to be set.
            if (stockIdlist.Count > 0)
            {
                var stockIdstr = string.Join(",", stockIdlist);
                // Keeps everything in SelectHqServerAddress before "/ylhttp/" and appends the
                // quote path. Example: "host/ylhttp/x.aspx" with ids 1 and 2 becomes
                // "host/ylhttp/yl.aspx?tp=xq&id=1,2&t=0". The address must contain "/ylhttp/".
                string stockGuidUrl = CurUserInfo.SelectHqServerAddress.Substring(0, CurUserInfo.SelectHqServerAddress.IndexOf("/ylhttp/")) + "/ylhttp/yl.aspx?tp=xq&id=" + stockIdstr + "&t=0";
                var qlistStr = DependencyService.Get<INetWork>().GetHtmlString(stockGuidUrl, null, "", "");
                if (!string.IsNullOrEmpty(qlistStr))
                {
                    var qlistArr = qlistStr.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                    if (qlistArr.Length > 1)
                    {
                        for (int i = 1; i < qlistArr.Length; i++)
                        {
                            var qlistItemStr = qlistArr[i];
                            if (!string.IsNullOrEmpty(qlistItemStr))
                            {
                                // "~" becomes eight backticks and "^" four, so both act as field
                                // separators. RemoveEmptyEntries collapses each run, so empty
                                // fields disappear and later indices shift. Example:
                                // "600000^1234~10.5" splits to ["600000","1234","10.5"].
                                qlistItemStr = qlistItemStr.Replace("~", "^^^^").Replace("^", "````");
                                var qlistItemArr = qlistItemStr.Split(new string[] { "`" }, StringSplitOptions.RemoveEmptyEntries);
                                // Field 0 is the stock id. int.Parse throws on a non-numeric id
                                // and ends the whole update.
                                int QlistItemStockid = int.Parse(qlistItemArr[0]);
                                if (CurUserInfo.IndexDataList != null && CurUserInfo.IndexDataList.Count > 0)
                                {
                                    // Only the first item with a matching Stockid is updated; any
                                    // duplicates in the list keep their old values.
                                    var tempdata = CurUserInfo.IndexDataList.Where(q => q.Stockid == QlistItemStockid).ToList();
                                    if (tempdata.Count > 0)
                                    {
                                        // Field order is 1 time, 2 last, 3 open, 4 high, 5 low, 6
                                        // close, 7 volume and 8 amount. A field that fails
                                        // TryParse is written as 0. Floats are parsed with the
                                        // current culture.
                                        if (qlistItemArr.Length >= 9)
                                        {
                                            long Ptime = 0;
                                            long.TryParse(qlistItemArr[1], out Ptime);
                                            tempdata[0].Ptime = Ptime;
                                            float Pclose = 0;
                                            float.TryParse(qlistItemArr[6], out Pclose);
                                            tempdata[0].Pclose = Pclose;
                                            float Plast = 0;
                                            float.TryParse(qlistItemArr[2], out Plast);
                                            tempdata[0].Plast = Plast;
                                            float Phigh = 0;
                                            float.TryParse(qlistItemArr[4], out Phigh);
                                            tempdata[0].Phigh = Phigh;
                                            float Plow = 0;
                                            float.TryParse(qlistItemArr[5], out Plow);
                                            tempdata[0].Plow = Plow;
                                            float Popen = 0;
                                            float.TryParse(qlistItemArr[3], out Popen);
                                            tempdata[0].Popen = Popen;
                                            float Pvolumn = 0;
                                            float.TryParse(qlistItemArr[7], out Pvolumn);
                                            tempdata[0].Pvolumn = Pvolumn;
                                            float Pamount = 0;
                                            float.TryParse(qlistItemArr[8], out Pamount);
                                            tempdata[0].Pamount = Pamount;
                                        }
                                    }
                                }
                                // Applies the same field mapping to the my-stock list, so a stock
                                // present in both lists gets identical values.
                                if (CurUserInfo.MyStockDataList != null && CurUserInfo.MyStockDataList.Count > 0)
                                {
                                    var tempdata = CurUserInfo.MyStockDataList.Where(q => q.Stockid == QlistItemStockid).ToList();
                                    if (tempdata.Count > 0)
                                    {
                                        if (qlistItemArr.Length >= 9)
                                        {
                                            long Ptime = 0;
                                            long.TryParse(qlistItemArr[1], out Ptime);
                                            tempdata[0].Ptime = Ptime;
                                            float Pclose = 0;
                                            float.TryParse(qlistItemArr[6], out Pclose);
                                            tempdata[0].Pclose = Pclose;
                                            float Plast = 0;
                                            float.TryParse(qlistItemArr[2], out Plast);
                                            tempdata[0].Plast = Plast;
                                            float Phigh = 0;
                                            float.TryParse(qlistItemArr[4], out Phigh);
                                            tempdata[0].Phigh = Phigh;
                                            float Plow = 0;
                                            float.TryParse(qlistItemArr[5], out Plow);
                                            tempdata[0].Plow = Plow;
                                            float Popen = 0;
                                            float.TryParse(qlistItemArr[3], out Popen);
                                            tempdata[0].Popen = Popen;
                                            float Pvolumn = 0;
                                            float.TryParse(qlistItemArr[7], out Pvolumn);
                                            tempdata[0].Pvolumn = Pvolumn;
                                            float Pamount = 0;
                                            float.TryParse(qlistItemArr[8], out Pamount);
                                            tempdata[0].Pamount = Pamount;
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes StockCode and StockName on my-stock items from a single blocking request. The
        /// reply's &lt;qnamecode&gt; content is split on "|", starting from element 0.
        /// </summary>
        public static void GetQnameCodeFromRequest()
        {
            List<string> stockIdlist = new List<string>();
            if (CurUserInfo != null && CurUserInfo.MyStockDataList != null)
            {
                for (int i = 0; i < CurUserInfo.MyStockDataList.Count; i++)
                {
                    stockIdlist.Add(CurUserInfo.MyStockDataList[i].Stockid.ToString());
                }
            }
            stockIdlist = stockIdlist.Distinct().ToList();
            if (stockIdlist.Count > 0)
            {
                var stockIdstr = string.Join(",", stockIdlist);
                // The server prefix is taken from SelectHqServerAddress in the same way as the
                // quote request. The comma-joined ids follow the literal query text directly.
                string stockGuidUrl = CurUserInfo.SelectHqServerAddress.Substring(0, CurUserInfo.SelectHqServerAddress.IndexOf("/ylhttp/")) + "/ylhttp/yl.aspx?tp=xqnamecode&market=stockid" + stockIdstr;
                var qnamecodeStr = DependencyService.Get<INetWork>().GetHtmlString(stockGuidUrl, null, "", "");
                if (!string.IsNullOrEmpty(qnamecodeStr))
                {
                    // A missing <qnamecode> tag gives "", which splits to an empty array, so
                    // nothing is updated.
                    var qnamecodeArr = ReadXmlNode(qnamecodeStr, "qnamecode").Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                    if (qnamecodeArr.Length > 0)
                    {
                        for (int i = 0; i < qnamecodeArr.Length; i++)
                        {
                            var qnamecodeItemStr = qnamecodeArr[i];
                            if (!string.IsNullOrEmpty(qnamecodeItemStr))
                            {
                                // Uses the same separator handling as the quote reply, so runs of
                                // "~" and "^" collapse into single field breaks.
                                qnamecodeItemStr = qnamecodeItemStr.Replace("~", "^^^^").Replace("^", "````");
                                var qnamecodeItemArr = qnamecodeItemStr.Split(new string[] { "`" }, StringSplitOptions.RemoveEmptyEntries);
                                int QnamecodeItemStockid = int.Parse(qnamecodeItemArr[0]);
                                if (CurUserInfo.MyStockDataList != null && CurUserInfo.MyStockDataList.Count > 0)
                                {
                                    var tempdata = CurUserInfo.MyStockDataList.Where(q => q.Stockid == QnamecodeItemStockid).ToList();
                                    if (tempdata.Count > 0)
                                    {
                                        // Needs at least five fields. Index 3 becomes the code and
                                        // index 4 the name, both trimmed.
                                        if (qnamecodeItemArr.Length >= 5)
                                        {
                                            tempdata[0].StockCode = qnamecodeItemArr[3].Trim();
                                            tempdata[0].StockName = qnamecodeItemArr[4].Trim();
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Serializes with DataContractJsonSerializer for the object's runtime type, copies the
        /// stream into a byte array and decodes it as UTF-8. A null obj throws at GetType.
        /// </summary>
        public static string ObjectToJson(object obj)
        {
            DataContractJsonSerializer userSer = new DataContractJsonSerializer(obj.GetType());
            MemoryStream ms = new MemoryStream();
            userSer.WriteObject(ms, obj);
            byte[] json = new byte[ms.Length];
            ms.Position = 0;
            ms.Read(json, 0, (int)ms.Length);
            return Encoding.UTF8.GetString(json, 0, json.Length);
        }

        /// <summary>
        /// obj only supplies the target type; its contents are ignored. A new object is returned,
        /// and the caller casts it.
        /// </summary>
        public static object JsonToObject(string jsonString,object obj)
        {
            DataContractJsonSerializer userSer = new DataContractJsonSerializer(obj.GetType());
            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));
            return userSer.ReadObject(ms);
        }

        /// <summary>
        /// Loads the saved app info text through ISaveAndLoad and deserializes it. Empty or absent
        /// text gives null. The `as` cast also gives null if the result is not an AppInfoState.
        /// </summary>
        public static AppInfoState ReadAppInfoObject()
        {
            //读取Text文件并解析为对象
            var appinfoStr = DependencyService.Get<ISaveAndLoad>().LoadText(ZENDELORCloudAppInfoPath);
            if (!string.IsNullOrEmpty(appinfoStr))
            {
                AppInfoState appinfo = new AppInfoState();
                appinfo = JsonToObject(appinfoStr, appinfo) as AppInfoState;
                return appinfo;
            }
            return null;
        }

        /// <summary>
        /// 配置文件目录
        /// </summary>
        public static string SettingConfigPath = "settingconfig.cfg";
        /// <summary>
        /// 用户信息文件目录
        /// </summary>
        public static string UserConfigPath = "userConfig.cfg";
        /// <summary>
        /// 服务器配置文件目录
        /// </summary>
        public static string ServerConfigPath = "serverConfig.cfg";
        /// <summary>
        /// 自选股配置文件目录
        /// </summary>
        public static string SelfStockidPath = "mystockidlist.cfg";
        /// <summary>
        ///cfi云打包的应用参数信息
        /// </summary>
        public static string ZENDELORCloudAppInfoPath = "cficloudappinfo.cfg";

        /// <summary>
        /// 当前应用程序版本
        /// </summary>
        public static string curVersion = "4.1";

        /// <summary>
        /// 当前客户端设备类型
        /// </summary>
        public static CustomDeviceType CurDeviceType = CustomDeviceType.phone;
        /// <summary>
        /// 操作系统类型（android，ios，winphone）
        /// </summary>
        public static string OsType = Device.OS.ToString().ToLower();
        /// <summary>
        /// 客户端应用程序类型（android,ios,winform,web）
        /// </summary>
        public static string ClientType = "winform";
        /// <summary>
        /// 当前用户信息
        /// </summary>
        public static UserInfo CurUserInfo
        {
            // Holds the index and my-stock lists that the request methods change in place. It
            // stays null until assigned, and those methods check it before reading the lists.
            get;
            set;
        }
        /// <summary>
        /// 全局页面定时刷新时长（毫秒）
        /// </summary>
        public static double DefaultNxTimerInterval = 600000;
    }

    /// <summary>
    /// 易联的hybrid用到的message对象
    /// </summary>
    public class ylHybridMessage
    {
        /// <summary>
        /// 消息的messageid
        /// </summary>
        public string messageid { get; set; }
        /// <summary>
        /// 消息的显示内容
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 消息的显示方式（msgbox：信息框tips：）
        /// </summary>
        public string showtype { get; set; }
        /// <summary>
        /// 消息的跳转参数（文字就是消息的文本，）
        /// </summary>
        public string showpara { get; set; }
        /// <summary>
        /// 消息的创建时间
        /// </summary>
        public string createtime { get; set; }
        /// <summary>
        /// 消息的分类
        /// </summary>
        public string prdcatid { get; set; }
        /// <summary>
        /// 消息是否已经查看
        /// </summary>
        public bool IsRead { get; set; }
    }

    /// <summary>
    /// List比较排序的接口（实体对象设计时需要轻量级，才不会造成比较时内存超出限制，Android独有的问题）
    /// </summary>
    public class ListComparer<T> : IEqualityComparer<T>
    {
        /// <summary>
        /// Supplies equality for Equals. It is public and can be replaced after construction.
        /// </summary>
        public EqualsComparer<T> equalsComparer;
        public ListComparer(EqualsComparer<T> _euqlsComparer)
        {
            equalsComparer = _euqlsComparer;
        }
        /// <summary>
        /// The nested delegate has its own type parameter F; the constructor requires the form
        /// bound to T.
        /// </summary>
        public delegate bool EqualsComparer<F>(F x, F y);
        /// <summary>
        /// 重要*,List去重时使用
        /// </summary>
        public bool Equals(T x, T y)
        {
            // With no delegate no two items are equal, so Distinct with this comparer keeps every
            // item.
            if (equalsComparer != null)
            {
                return equalsComparer(x, y);
            }
            return false;
        }
        /// <summary>
        /// 重要*,List去重时使用
        /// </summary>
        public int GetHashCode(T obj)
        {
            // The hash comes from ToString, so items the delegate treats as equal must also give
            // equal ToString text, or Distinct may never compare them. Types that keep the default
            // ToString all share one hash, and then the delegate decides every pair. A null item
            // throws here.
            return obj.ToString().GetHashCode();
        }
    }
    /// <summary>
    /// Immutable cubic Bezier segment defined by four control points; Point0 and Point3 are the
    /// ends.
    /// </summary>
    public struct BezierSpline
    {
        /// <summary>
        /// In a struct, : this() sets all backing fields first, so the auto-properties can be
        /// assigned in the constructor.
        /// </summary>
        public BezierSpline(Point point0, Point point1, Point point2, Point point3)
            : this()
        {
            Point0 = point0;
            Point1 = point1;
            Point2 = point2;
            Point3 = point3;
        }
        public Point Point0 { get; private set; }
        public Point Point1 { get; private set; }
        public Point Point2 { get; private set; }
        public Point Point3 { get; private set; }
        /// <summary>
        /// t is not clamped; values in 0..1 lie on the segment. The point uses the cubic Bernstein
        /// weights. Example: t=0 gives Point0, t=1 gives Point3, and t=0.5 gives (P0+3P1+3P2+P3)/8.
        /// </summary>
        public Point GetPointAtFractionLength(double t, out Point tangent)
        {
            double x = (1 - t) * (1 - t) * (1 - t) * Point0.X +
                       3 * t * (1 - t) * (1 - t) * Point1.X +
                       3 * t * t * (1 - t) * Point2.X +
                       t * t * t * Point3.X;
            double y = (1 - t) * (1 - t) * (1 - t) * Point0.Y +
                       3 * t * (1 - t) * (1 - t) * Point1.Y +
                       3 * t * t * (1 - t) * Point2.Y +
                       t * t * t * Point3.Y;
            Point point = new Point(x, y);
            // The tangent is the first derivative and is not normalized. At t=0 it equals
            // 3(Point1-Point0), so its length reflects the curve's speed.
            x = 3 * (1 - t) * (1 - t) * (Point1.X - Point0.X) +
                6 * t * (1 - t) * (Point2.X - Point1.X) +
                3 * t * t * (Point3.X - Point2.X);
            y = 3 * (1 - t) * (1 - t) * (Point1.Y - Point0.Y) +
                6 * t * (1 - t) * (Point2.Y - Point1.Y) +
                3 * t * t * (Point3.Y - Point2.Y);
            tangent = new Point(x, y);
            return point;
        }
    }

    /// <summary>
    /// IHudView的Hud界面的弹出提示加载层对象
    /// </summary>
    public class IHudView : Frame
    {
        /// <summary>
        /// Created once in the constructor, then reused by Show and Dismiss instead of being
        /// rebuilt.
        /// </summary>
        Label textLabel; //信息文本
        ActivityIndicator Indicator;//指示器
        StackLayout mainLayout;//主布局

        /// <summary>
        /// IHudView的Hud界面初始化
        /// </summary>
        public IHudView()
        {
            // The whole frame is 70% opaque, so the label and indicator are also drawn
            // translucent.
            this.BackgroundColor = Color.Black;
            this.Opacity = 0.7;
            //初始化信息文本
            textLabel = new Label()
            {
                TextColor = Color.White,
                FontSize = 18,
                WidthRequest = 200,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            //初始化指示器
            Indicator = new ActivityIndicator()
            {
                HeightRequest = 60,
                Color = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            this.OutlineColor = Color.Silver; //设定颜色
            mainLayout = new StackLayout()
            {
                Spacing = 10.0,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    Indicator,
                    textLabel
                }
            };
            // The indicator sits left of the text in a horizontal row with 10 units between them.
            Content = mainLayout;
        }
        /// <summary>
        /// 显示Hud界面
        /// </summary>
        public void Show(string text)
        {
            //延时0.5秒执行（备份：延时0.5秒执行）
            Task.Delay(500).ContinueWith((t) =>
            {
                //线程调用主线程为UI刷新（备份：线程调用主线程为UI刷新）
                Device.BeginInvokeOnMainThread(() =>
                {
                    // RaiseChild needs an AbsoluteLayout parent. Any other parent type throws on
                    // the cast, the catch ignores it, and the overlay is shown without reordering.
                    if (this.Parent != null)
                    {
                        try
                        {
                            //将当前对象移至最上层（备份：将当前对象移至最上层）
                            ((AbsoluteLayout)this.Parent).RaiseChild(this);
                        }
                        catch (Exception)
                        {

                        }
                    }
                    this.IsVisible = true;//修改当前容器为可见（备份：修改当前容器为可见）
                    mainLayout.IsVisible = true; //修改当前对象的Layout为可见（备份：修改当前对象的Layout为可见）
                    Indicator.IsRunning = true;//启动当前指示器（备份：启动当前指示器）
                    textLabel.Text = text;//设定信息文本（备份：设定信息文本）
                });
            });
        }
        /// <summary>
        /// 隐藏Hud界面
        /// </summary>
        public void Dismiss()
        {
            //延时0.5秒执行（备份：延时0.5秒执行）
            Task.Delay(500).ContinueWith((t) =>
            {
                //线程调用主线程为UI刷新（备份：线程调用主线程为UI刷新）
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Hiding does not change the child order, so the overlay stays wherever Show
                    // last raised it.
                    this.IsVisible = false;//修改当前容器为不可见（备份：修改当前容器为不可见）
                    mainLayout.IsVisible = false;//修改当前对象的Layout为不可见（备份：修改当前对象的Layout为不可见）
                    Indicator.IsRunning = false;//终止当前指示器（备份：终止当前指示器）
                    textLabel.Text = "";//清除信息文本（备份：清除信息文本）
                });
            });
        }
    }
}
