// Stand-in for what each outside server answers, in the layouts that the app's own parsing reads:
// the server list (IntialServerInfo), quote records (GlobleClass.GetQlistDataFromRequest and
// GetQnameCodeFromRequest), the logins (HqLoginWebview_GetJSValueCallBackEvent, LoginNxServerFun),
// the members' page (DecryptNxHtml), message lists (GlobleClass.ReturnMessageListWithNxString),
// and plain pages whose links are the winform: commands and quote links the pages handle.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Http;

namespace StandInServers
{
    sealed class Sites
    {
        public const string SessionCookie = "nxsession";

        readonly SiteData data;
        readonly ConcurrentDictionary<string, Member> sessions = new ConcurrentDictionary<string, Member>();

        public Sites(SiteData data)
        {
            this.data = data;
        }

        #region server list
        public Reply ServerList(HttpRequest request)
        {
            if (request.Path != "/ylwebset.htm")
            {
                return NotFound(request);
            }
            var body = new StringBuilder();
            body.Append("<hqserver>" + string.Join(",", data.SiteRows("hq").Select(r => r[1] + "|" + r[2])) + "</hqserver>");
            body.Append("<nxserver>" + string.Join(",", data.SiteRows("nx").Select(r => r[1] + "|" + r[2])) + "</nxserver>");
            body.Append("<div id=\"parament\"><showrgst>" + data.SiteRows("showrgst").Select(r => r[1]).FirstOrDefault() + "</showrgst></div>");
            // An app older than the latest version is sent the address of the update.
            var latest = data.SiteRows("latest").FirstOrDefault();
            Version asking;
            if (latest != null && Version.TryParse(request.Query["version"], out asking) && asking < Version.Parse(latest[1]))
            {
                body.Append("<div id=\"update_url\">" + latest[2] + "</div>");
            }
            return Page("服务器列表", body.ToString());
        }
        #endregion

        #region quote server
        public Reply QuoteServer(HttpRequest request, IFormCollection form)
        {
            string path = request.Path.Value;
            string page = path.Substring(path.LastIndexOf('/') + 1);
            if (path.StartsWith("/ylhttp/web/"))
            {
                switch (page)
                {
                    case "tree.html": return Tree();
                    case "quote.html": return StockList(request.Query["nodekey"]);
                    case "chart_tick.html": return Chart("分时", s => Link(KlineCommand(s), s.Name + " 日K线"));
                    case "chart_day.html": return Chart("日K线", s => Link(TickCommand(s), s.Name + " 分时"));
                    case "ylAutoComplete.html": return Search(request.Query["gotype"]);
                }
            }
            else if (path == "/ylhttp/yl.aspx" && request.Query["tp"] == "xq")
            {
                // A record a stock: id~time^last close^open^high^low^close^volume^amount, after a
                // first segment that the app skips.
                var records = Requested(request.Query["id"]).Select(s => s.Id + "~" + DateTime.Now.ToString("yyyyMMddHHmmss") + "^" + s.Last + "^" + s.Open + "^" + s.High + "^" + s.Low + "^" + s.Close + "^" + s.Volume + "^" + s.Amount);
                return new Reply { Body = string.Join("|", new[] { "xq" }.Concat(records)) };
            }
            else if (path == "/ylhttp/yl.aspx" && request.Query["tp"] == "xqnamecode")
            {
                string market = request.Query["market"];
                var records = Requested(market.StartsWith("stockid") ? market.Substring("stockid".Length) : "").Select(s => s.Id + "~" + s.Group + "~0^" + s.Code + "^" + s.Name);
                return new Reply { Body = "<qnamecode>" + string.Join("|", records) + "</qnamecode>" };
            }
            else if (path == "/ylhttp/xlogin.aspx" && form != null)
            {
                var member = Check(form["userid"], form["en_psw"]);
                return Page("行情登录", "<div id=\"result\">" + (member != null ? "sucess" : "用户名或密码错误") + "</div>");
            }
            return NotFound(request);
        }

        Reply Tree()
        {
            var body = new StringBuilder("<ul>");
            foreach (var group in data.SiteRows("group"))
            {
                body.Append("<li>" + Link("winform:list:jump:nothing:quote.html?nodekey=" + group[1] + "&dtype=phone&clienttype=winform#vtype=list", group[2]) + "</li>");
            }
            var watchlist = data.Stocks.Where(s => s.Watch).Select(s => s.Id);
            body.Append("<li>" + Link("winform:tree:getvalue:nothing:mystock_" + string.Join(",", watchlist), "同步自选股") + "</li></ul>");
            return Page("股票列表", body.ToString());
        }

        Reply StockList(string nodekey)
        {
            var rows = data.Stocks.Where(s => s.Group == nodekey).Select(s => "<tr><td>" + Link(TickCommand(s), s.Name) + "</td><td>" + s.Code + "</td><td>" + s.Close + "</td><td>" + Change(s) + "</td><td>" + Link(KlineCommand(s), "K线") + "</td></tr>");
            return Page("行情列表", "<table>" + string.Concat(rows) + "</table>");
        }

        Reply Chart(string title, Func<Stock, string> otherChart)
        {
            var rows = data.Stocks.Select(s => "<li>" + otherChart(s) + " " + Link("winform:f10:jump:nothing:quote.stockinfo.example/quote.aspx?stockid=" + s.Id + "&isMenuVisible=false&sc=phone", s.Name + " F10") + "</li>");
            return Page(title, "<ul>" + string.Concat(rows) + "</ul>" + Link("winform:goback", "返回"));
        }

        Reply Search(string gotype)
        {
            var rows = data.Stocks.Select(s => "<li>" + Link(gotype == "kline" ? KlineCommand(s) : TickCommand(s), s.Code + " " + s.Name) + "</li>");
            return Page("搜索", "<ul>" + string.Concat(rows) + "</ul>");
        }

        static string TickCommand(Stock stock)
        {
            return "winform:tick:jump:nothing:" + stock.Id + "_null_0";
        }

        static string KlineCommand(Stock stock)
        {
            return "winform:kline:jump:nothing:" + stock.Id + "_day_0";
        }

        static string Change(Stock stock)
        {
            double last = double.Parse(stock.Last), close = double.Parse(stock.Close);
            return ((close - last) / last * 100).ToString("+0.00;-0.00") + "%";
        }

        IEnumerable<Stock> Requested(string ids)
        {
            var wanted = (ids ?? "").Split(',');
            return data.Stocks.Where(s => wanted.Contains(s.Id.ToString()));
        }
        #endregion

        #region members' server
        public Reply MembersServer(HttpRequest request, IFormCollection form)
        {
            Member member;
            sessions.TryGetValue(request.Cookies[SessionCookie] ?? "", out member);
            switch (request.Path.Value)
            {
                case "/xlogin.aspx":
                    return MemberLogin(form);
                case "/vip2008.aspx":
                    return MembersPage(request, member);
                case "/vipnews.aspx":
                    var message = data.MemberMessages.FirstOrDefault(m => member != null && m.Owner == member.Name && m.Id == request.Query["id"]);
                    return message == null ? NotFound(request) : Page("内线消息", "<p>" + Html(message.Text) + "</p><p>" + message.CreateTime + "</p>");
                case "/messageget.aspx":
                    int last;
                    int.TryParse(request.Query["lastmsgid"], out last);
                    return Page("消息", MessageList(data.MemberMessages.Where(m => member != null && m.Owner == member.Name && int.Parse(m.Id) > last), false));
            }
            return NotFound(request);
        }

        Reply MemberLogin(IFormCollection form)
        {
            var member = form == null ? null : Check(form["txuserid"], form["txpassword"]);
            string session = Convert.ToHexString(RandomNumberGenerator.GetBytes(12));
            if (member == null)
            {
                return new Reply { Session = session, Body = Div("divnetkey", "") + Div("divuserid", "") + Div("divmsg", "用户名或密码错误，") };
            }
            sessions[session] = member;
            return new Reply { Session = session, Body = Div("divnetkey", member.NetKey) + Div("divuserid", member.Userid) + Div("divmsg", "登录成功") };
        }

        /// <summary>
        /// The members' page: its content encrypted under the password that the app derives from
        /// the netkey and userid of the session and today's date; empty without a session.
        /// </summary>
        Reply MembersPage(HttpRequest request, Member member)
        {
            string content = "";
            if (member != null)
            {
                var body = new StringBuilder("<h3>" + Html(member.Name) + "的内线</h3><ul>");
                foreach (var message in data.MemberMessages.Where(m => m.Owner == member.Name))
                {
                    var stock = data.Stocks.FirstOrDefault(s => s.Id.ToString() == message.ShowPara);
                    body.Append("<li>" + Link("http://" + request.Host + "/vipnews.aspx?id=" + message.Id, message.Text));
                    if (stock != null)
                    {
                        body.Append(" " + Link("http://quotes.example/quote_" + stock.Code + ".html", stock.Name));
                    }
                    body.Append("</li>");
                }
                content = Encrypt(body.Append("</ul>").ToString(), PagePassword(member));
            }
            return Page("内线", "<div id=\"lbcontent\">" + content + "</div>");
        }

        static string PagePassword(Member member)
        {
            DateTime now = DateTime.Now;
            return now.ToString("yyyy").Substring(3, 1) + member.NetKey[0] + member.Userid[1] + member.NetKey[2] + member.Userid[3] + member.NetKey[4]
                + member.Userid[5] + member.NetKey[6] + member.Userid[7] + member.NetKey[8] + now.Month.ToString().Substring(0, 1);
        }

        /// <summary>AES-128-CBC, PKCS7, the key derived from the password by PBKDF2 (SHA-1, 10 rounds), as base64.</summary>
        static string Encrypt(string content, string password)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), Encoding.UTF8.GetBytes("<salt-placeholder>"), 10, HashAlgorithmName.SHA1, 16);
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(content), Convert.FromHexString("e84ad660c4721ae0e84ad660c4721ae0")));
            }
        }

        /// <summary>The member whose name and password match; the password comes as ClsCryptoForAndroid.EncryptUser makes it.</summary>
        Member Check(string name, string encodedPassword)
        {
            return data.Members.FirstOrDefault(m => m.Name == name && m.Password == DecodePassword(encodedPassword ?? ""));
        }

        /// <summary>
        /// EncryptUser writes each UTF-8 byte after a random one, every byte as three decimal
        /// digits, then swaps each pair of digits; this undoes it.
        /// </summary>
        static string DecodePassword(string encoded)
        {
            var digits = new StringBuilder();
            for (int i = 0; i + 1 < encoded.Length; i += 2)
            {
                digits.Append(encoded[i + 1]).Append(encoded[i]);
            }
            var characters = new StringBuilder();
            for (int i = 0; i + 2 < digits.Length; i += 3)
            {
                characters.Append((char)int.Parse(digits.ToString(i, 3)));
            }
            return Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(characters.ToString().Where((c, i) => i % 2 == 1).ToArray()));
        }
        #endregion

        #region push message server
        public Reply PushMessages(HttpRequest request)
        {
            if (request.Path != "/ylhttp/msgget.aspx" || string.IsNullOrEmpty(request.Query["ensoftsn"]))
            {
                return NotFound(request);
            }
            string msn = request.Query["msn"];
            var messages = data.PushMessages.Where(m => m.Owner == "*" || m.Owner == msn);
            if (request.Query.ContainsKey("messageid"))
            {
                messages = messages.Where(m => m.Id == request.Query["messageid"]);
            }
            else
            {
                int last;
                int.TryParse(request.Query["lastmsgid"], out last);
                messages = messages.Where(m => int.Parse(m.Id) > last);
            }
            return Page("消息", MessageList(messages, true));
        }
        #endregion

        #region portal and news
        public Reply Portal(HttpRequest request)
        {
            string path = request.Path.Value;
            if (path == "/quote.aspx" && request.Host.Host == "quote.stockinfo.example")
            {
                var stock = data.Stocks.FirstOrDefault(s => s.Id.ToString() == request.Query["stockid"]);
                return stock == null ? NotFound(request) : Page(stock.Name + " F10", "<h3>" + stock.Name + " (" + stock.Code + ")</h3><p>最新 " + stock.Close + " 涨跌幅 " + Change(stock) + " 最高 " + stock.High + " 最低 " + stock.Low + " 成交量 " + stock.Volume + "</p>");
            }
            if (path == "/newspage.aspx")
            {
                var news = data.PushMessages.FirstOrDefault(m => m.ShowType == "cfinews" && m.ShowPara == request.Query["id"]);
                return news == null ? NotFound(request) : Page("新闻", "<h3>" + Html(news.Text) + "</h3><p>" + news.CreateTime + "</p>");
            }
            if (path == "/loginpage_sms.aspx" || path == "/register.aspx")
            {
                string title = path == "/register.aspx" ? "用户注册" : "短信找回密码";
                return Page(title, "<h3>" + title + "</h3><form action=\"" + Html(path) + "\" method=\"post\">手机号 <input type=\"text\" name=\"tel\" value=\"\" /> <input type=\"submit\" value=\"" + title + "\" /></form>"
                    + Link(request.Query["backpage"].ToString() == "" ? "/" : "/" + request.Query["backpage"], "返回"));
            }
            var body = new StringBuilder("<h3>" + request.Host.Host + " 财经首页</h3><ul>");
            foreach (var stock in data.Stocks.Where(s => s.Group != "index"))
            {
                body.Append("<li>" + Link("http://quotes.example/quote_" + stock.Code + ".html", stock.Name + " 行情") + " " + Link("/cfidata.aspx?stockid=" + stock.Id, stock.Name + " 数据") + "</li>");
            }
            foreach (var news in data.PushMessages.Where(m => m.ShowType == "cfinews"))
            {
                body.Append("<li>" + Link("/newspage.aspx?id=" + news.ShowPara, news.Text) + "</li>");
            }
            body.Append("<li>" + Link("winform:refresh", "刷新") + "</li></ul>");
            return Page(request.Host.Host, body.ToString());
        }
        #endregion

        /// <summary>Messages in the layout GlobleClass.ReturnMessageListWithNxString reads, with showtype for the push service.</summary>
        static string MessageList(IEnumerable<Message> messages, bool withShowType)
        {
            var list = messages.OrderBy(m => int.Parse(m.Id)).Select(m => "<messageid>" + m.Id + "</messageid><message>" + Html(m.Text) + "</message>"
                + (withShowType ? "<showtype>" + m.ShowType + "</showtype>" : "")
                + "<showpara>" + Html(m.ShowPara) + "</showpara><createtime>" + m.CreateTime + "</createtime><prdcatid>" + m.Category + "</prdcatid>");
            return Div("msglist", string.Concat(list));
        }

        static Reply Page(string title, string body)
        {
            return new Reply { Body = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + Html(title) + "</title></head><body>" + body + "</body></html>" };
        }

        static Reply NotFound(HttpRequest request)
        {
            var reply = Page("404", "<p>" + Html(request.Host + request.Path) + " not found</p>");
            reply.Status = 404;
            return reply;
        }

        static string Div(string id, string content)
        {
            return "<div id=\"" + id + "\">" + content + "</div>";
        }

        static string Link(string href, string text)
        {
            return "<a href=\"" + Html(href) + "\">" + Html(text) + "</a>";
        }

        static string Html(string text)
        {
            return WebUtility.HtmlEncode(text);
        }
    }
}
