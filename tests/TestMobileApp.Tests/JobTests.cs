using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using AndroidStandIn;
using StandInDevice;
using StandInServers;
using Xunit;
using static TestMobileApp.Tests.PhoneActions;

namespace TestMobileApp.Tests
{
    /// <summary>One test a job of DESIGN.md, each driving the device's launch of MainActivity as a person would.</summary>
    [Collection(StandInCollection.Name)]
    public class JobTests
    {
        /// <summary>
        /// The collection fixture is shared by every test in the collection, and xUnit runs tests
        /// of one collection one at a time, which the shared static state in GlobleClass and
        /// DeviceState depends on.
        /// </summary>
        readonly StandInFixture fixture;

        public JobTests(StandInFixture fixture)
        {
            this.fixture = fixture;
        }

        Member FirstMember => fixture.Data.Members[0];

        /// <summary>
        /// Column 2 of a site row is the server address and column 1 is its name, as the server
        /// list in Job02 shows. Every quote page expected below sits under this first hq address.
        /// </summary>
        string QuoteServer => fixture.Data.SiteRows("hq").First()[2];

        /// <summary>
        /// The first nx address; the members' page vip2008.aspx is expected under it.
        /// </summary>
        string MembersServer => fixture.Data.SiteRows("nx").First()[2];

        [Fact]
        public void Job01StartShowsTheLoginPageAndSavesTheDeviceId()
        {
            // The phone is built directly with a new data directory and the fixture's proxy, and
            // Launch returns the start-up log lines.
            var phone = new Phone(StandInFixture.NewDataDir(), fixture.Servers.ProxyAddress);

            var lines = phone.Launch();

            Assert.Contains("activity: MainActivity created", lines);
            Assert.Contains("page: YlWebLoginPage 用户登录", lines);
            // The server list request carries a tm parameter, so only the prefix is checked.
            Assert.StartsWith("load: http://serverlist.example/ylwebset.htm?tm=", lines.Line("load: "));
            var id = DeviceState.Identity;
            // The model part of the id is "35" followed by one digit for each build property,
            // namely that property's length mod 10. For example, a Brand of length 12 adds the
            // digit 2.
            string model = "35" + string.Concat(new[] { "Board", "Brand", "CpuAbi", "Device", "Display", "Host", "Id", "Manufacturer", "Model", "Product", "Tags", "Type", "User" }.Select(k => id[k].Length % 10));
            // The expected id is the uppercase hex MD5 of the device id, the model string, the
            // Android id, the Wi-Fi MAC and the Bluetooth MAC, joined in that order with no
            // separator.
            Func<string, string> deviceId = bluetooth => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(id["DeviceId"] + model + id["AndroidId"] + id["WifiMac"] + bluetooth)));
            Func<Phone, string> preferencesOf = p => File.ReadAllText(Path.Combine(p.DataDir, "shared_prefs", "userconfig.xml"));
            string preferences = preferencesOf(phone);
            Assert.Contains("<string name=\"msn\">" + deviceId(id["BluetoothMac"]) + "</string>", preferences);
            Assert.Contains("<string name=\"appversion\">" + GlobleClass.curVersion + "</string>", preferences);

            // A phone without Bluetooth has no adapter; its id is made without that address.
            string bluetooth = id["BluetoothMac"];
            // Removing the key from the shared identity makes the next launch find no Bluetooth
            // adapter, and deviceId("") gives the id expected in that case.
            id.Remove("BluetoothMac");
            try
            {
                var noBluetooth = fixture.Launch();
                Assert.Contains("page: YlWebLoginPage 用户登录", noBluetooth.Log);
                Assert.Contains("<string name=\"msn\">" + deviceId("") + "</string>", preferencesOf(noBluetooth));
            }
            finally
            {
                // The address is put back in finally because later launches read the same shared
                // identity.
                id["BluetoothMac"] = bluetooth;
            }
        }

        [Fact]
        public void Job02ServerListIsSavedAndTheSavedOrBuiltInOneServesWithoutNetwork()
        {
            string dataDir = StandInFixture.NewDataDir();
            // Each saved server entry is name|address, and entries are joined by commas, in the
            // same form serverConfig.cfg is checked against below.
            string hq = string.Join(",", fixture.Data.SiteRows("hq").Select(r => r[1] + "|" + r[2]));
            string nx = string.Join(",", fixture.Data.SiteRows("nx").Select(r => r[1] + "|" + r[2]));
            string hqNames = string.Join(" ", fixture.Data.SiteRows("hq").Select(r => r[1]));

            var phone = fixture.Launch(dataDir);
            // The form lists the hq server names, and an asterisk marks the selected one, which is
            // the first on a first start.
            Assert.Contains("数据服务器: *" + hqNames, phone.Do("screen").Line("web text: "));
            Assert.Equal("<nxserver>" + nx + "</nxserver><hqserver>" + hq + "</hqserver>", phone.File("serverConfig.cfg"));
            phone.Do("quit");

            // With the same data directory and no network, the network alert is answered and the
            // form still lists the servers saved by the first launch.
            var offline = fixture.Launch(dataDir, networkOn: false);
            Assert.Contains("alert: 提示 网络连接异常，请检测网络是否畅通！ [确定]", offline.Log);
            offline.Do("answer 确定");
            Assert.Contains("数据服务器: *" + hqNames, offline.Do("screen").Line("web text: "));
            offline.Do("quit");

            // A new data directory with no network has nothing saved, so the list comes from the
            // servers built into the app, whose names the assertion spells out.
            var firstStart = fixture.Launch(networkOn: false);
            firstStart.Do("answer 确定");
            Assert.Contains("数据服务器: *中国电信1 中国电信2 中国网通1 测试", firstStart.Do("screen").Line("web text: "));
        }

        [Fact]
        public void Job03LoginFormRemembersTheUserAndTheServersChosen()
        {
            string dataDir = StandInFixture.NewDataDir();
            var phone = fixture.Launch(dataDir);
            // A first start ticks the guest box, fills in guest and shows a masked password.
            Assert.Contains("[x] 游客登录 [guest] 密码: [*****]", phone.Do("screen").Line("web text: "));

            // The hq and nx indexes of 1 pick the second row of each list, and the next launch
            // must show both rows selected.
            phone.LogIn(Login(FirstMember.Name, FirstMember.Password, remember: true, hq: 1, nx: 1));
            phone.Do("quit");

            // Relaunching over the same data directory reads the remembered name, password and
            // servers back into the form.
            string form = fixture.Launch(dataDir).Do("screen").Line("web text: ");
            Assert.Contains("*" + fixture.Data.SiteRows("hq").ElementAt(1)[1], form);
            Assert.Contains("*" + fixture.Data.SiteRows("nx").ElementAt(1)[1], form);
            // The guest box is now unticked, and the password is masked with one asterisk per
            // character.
            Assert.Contains("[ ] 游客登录 [" + FirstMember.Name + "] 密码: [" + new string('*', FirstMember.Password.Length) + "]", form);
            Assert.Contains("[x] 是否记住密码", form);
        }

        [Fact]
        public void Job04GuestLoginOpensTheMainScreen()
        {
            var phone = fixture.Launch();

            var lines = phone.LogIn(Guest);

            Assert.Contains("page: MainContentPage ", lines);
            Assert.Contains("loaded: http://m.portal.example/", lines);
            string shown = phone.Do("screen").Line("text: ");
            Assert.Contains("ZENDELOR.CN", shown);
            Assert.Contains("市场", shown);
            // A guest gets the market tab but not the members' tab, whose label appears only after
            // a member login, as in Job05.
            Assert.DoesNotContain("内线", shown);
        }

        [Fact]
        public void Job05MemberLoginPromptsOnEachFailureAndSucceedsWithTheMembersKeys()
        {
            var phone = fixture.Launch();

            // An empty name and password raise an alert of their own, different from the one for a
            // wrong password.
            Assert.Contains("alert: 提示 密码或用户名有误！ [确定]", phone.Run(Login("", ""), "wait 1"));
            phone.Do("answer 确定");
            // A wrong password gives two alerts: one offering to log in again or continue, and one
            // reporting that the quote server login failed.
            var wrong = phone.Run(Login(FirstMember.Name, "wrong"), "wait 1");
            Assert.Contains("alert: 提示 用户名或密码错误，是否重新登陆？ [重新登陆 / 继续]", wrong);
            Assert.Contains("alert: 提示 行情登陆失败，错误:用户名或密码错误 [确定]", wrong);
            // Both alerts are answered and the retry is chosen, then the network is turned off so
            // the next attempt reaches the alert offering offline browsing or cancel.
            phone.Run("answer 确定", "answer 重新登陆", "network off");
            Assert.Contains("alert: 提示 网络连接异常,请检查网络是否畅通!是否继续离线浏览？ [离线浏览 / 取消]", phone.Run(Login(FirstMember.Name, FirstMember.Password), "wait 1"));
            phone.Run("answer 取消", "network on");

            // With the network back on, the right password logs in with no alert, and the member's
            // NetKey and Userid land in the shared GlobleClass.CurUserInfo.
            var lines = phone.LogIn(Login(FirstMember.Name, FirstMember.Password));

            Assert.DoesNotContain(lines, l => l.StartsWith("alert: "));
            Assert.Contains("page: MainContentPage ", lines);
            Assert.Equal(FirstMember.NetKey, GlobleClass.CurUserInfo.NetKey);
            Assert.Equal(FirstMember.Userid, GlobleClass.CurUserInfo.Userid);
            Assert.Contains("内线", phone.Do("screen").Line("text: "));
            // Only the prefix of the saved user config is checked, from the start up to where the
            // password element opens.
            Assert.StartsWith("<username>" + FirstMember.Name + "</username><userpwd>", phone.File("userConfig.cfg"));

            // The last member's name and password hold characters that have a meaning in an address.
            var special = fixture.Data.Members.Last();
            // The settings button's log-in-again choice returns to the form for the second login.
            phone.Run("tap settingBtn.png", "answer 重新登陆");
            lines = phone.LogIn(Login(special.Name, special.Password));
            Assert.DoesNotContain(lines, l => l.StartsWith("alert: "));
            Assert.Equal(special.NetKey, GlobleClass.CurUserInfo.NetKey);
        }

        [Fact]
        public void Job06ForgotPasswordAndRegisterPagesOpenFromTheForm()
        {
            var phone = fixture.Launch();

            // The form's links are winform: commands, and each one opens LoginConfigPage with its
            // own title and address.
            var forgot = phone.Run("click winform:forgetpwd", "wait 1");
            Assert.Contains("page: LoginConfigPage 找回密码", forgot);
            Assert.Contains("loaded: https://dx.portal.example/loginpage_sms.aspx", forgot);
            Assert.Contains("短信找回密码", phone.Do("screen").Line("web text: "));
            // The back arrow returns to the login page.
            Assert.Contains("page: YlWebLoginPage 用户登录", phone.Do("tap ←"));

            var register = phone.Run("click winform:registered", "wait 1");
            Assert.Contains("page: LoginConfigPage 用户注册", register);
            Assert.Contains("loaded: https://vip.portal.example/register.aspx?backpage=basket.aspx?pageid=login", register);
        }

        [Fact]
        public void Job07MainScreenLoadsItsPagesAndTurnsTheBarToTheIndexQuotes()
        {
            var phone = fixture.Launch();

            var lines = phone.LogIn(Guest);
            // Nine rounds of a one-second wait followed by a screen read give the bar time to go
            // through the index quotes, and only the text lines are kept.
            var bar = phone.Run(Enumerable.Repeat(new[] { "wait 1", "screen" }, 9).SelectMany(a => a).ToArray()).Where(l => l.StartsWith("text: ")).ToList();

            // The market tab loads the tree, the tick chart and the day chart of stock 714, and
            // each page address carries the phone and winform hash parameters.
            Assert.Contains("loaded: " + QuoteServer + "/tree.html#dtype=phone&clienttype=winform", lines);
            Assert.Contains("loaded: " + QuoteServer + "/chart_tick.html#stockid=714&st=0&dtype=phone&clienttype=winform", lines);
            Assert.Contains("loaded: " + QuoteServer + "/chart_day.html#stockid=714&ktype=day&st=0&dtype=phone&clienttype=winform", lines);
            Assert.Contains("loaded: http://m.portal.example/", lines);
            foreach (var index in fixture.Data.Stocks.Where(s => s.Group == "index"))
            {
                // Each index quote shows the name, the close, the percent change from last and the
                // absolute change, both to two places, with a plus sign unless the index fell.
                // With close 3100 and last 3000, it reads "3100 +3.33% +100.00".
                float close = float.Parse(index.Close), last = float.Parse(index.Last);
                string sign = close >= last ? "+" : "";
                string quote = index.Name + " " + close + " " + sign + ((close - last) / last * 100).ToString("f2") + "% " + sign + (close - last).ToString("f2");
                Assert.Contains(bar, l => l.Contains(quote));
            }
        }

        [Fact]
        public void Job08MarketTabKeepsItsHistoryForTheBackKeyAndButton()
        {
            var phone = fixture.Launch();
            phone.LogIn(Guest);
            var stock = fixture.Data.Stocks.First(s => s.Group == "sha");

            phone.Do("tap 市场");
            Assert.Equal("web: " + QuoteServer + "/tree.html#dtype=phone&clienttype=winform", phone.Do("screen").Line("web: "));
            // Clicking the link named in column 2 of the sha group row opens the quote list for
            // node sha.
            phone.ClickLink(fixture.Data.SiteRows("group").First(g => g[1] == "sha")[2]);
            string list = phone.Do("screen").Line("web: ");
            Assert.StartsWith("web: " + QuoteServer + "/quote.html?nodekey=sha", list);
            // Tapping a stock on the list calls externalcallShowTick with id_null_0, and a second
            // later the tick chart is showing.
            Assert.Contains("script: externalcallShowTick('" + stock.Id + "_null_0')", phone.ClickLink(stock.Name));
            phone.Do("wait 1");
            Assert.StartsWith("web: " + QuoteServer + "/chart_tick.html", phone.Do("screen").Line("web: "));

            // The back key steps back once through the market history to the list, and the back
            // button steps back once more to the tree.
            phone.Run("back", "wait 1");
            Assert.Equal(list, phone.Do("screen").Line("web: "));
            phone.Run("tap backBtn.png", "wait 1");
            Assert.Equal("web: " + QuoteServer + "/tree.html#dtype=phone&clienttype=winform", phone.Do("screen").Line("web: "));
            phone.Do("tap ZENDELOR.CN");
            var portal = phone.Do("screen");
            Assert.Equal("web: http://m.portal.example/", portal.Line("web: "));
            // Tapping the portal title switches tabs, and the bar then starts with the two buttons
            // followed by the title.
            Assert.StartsWith("text: blackBtn.png | grayBtn.png | ZENDELOR.CN", portal.Line("text: "));
        }

        [Fact]
        public void Job09PageCommandsAndQuoteLinksReachTheApp()
        {
            var phone = fixture.Launch();
            phone.LogIn(Guest);
            var stock = fixture.Data.Stocks.First(s => s.Group != "index");

            // A stock's quote link passes its code as the second argument, while its data link
            // passes its id as the first.
            Assert.Contains("script: externalcallGotoTick(null,'" + stock.Code + "')", phone.ClickLink(stock.Name + " 行情"));
            Assert.Contains("script: externalcallGotoTick('" + stock.Id + "',null)", phone.ClickLink(stock.Name + " 数据"));
            Assert.Contains("load: http://m.portal.example", phone.ClickLink("刷新"));
            phone.Do("tap 市场");
            // Syncing the watchlist writes the watched stock ids to SelfStockidPath,
            // comma-separated in the data's order.
            phone.ClickLink("同步自选股");

            Assert.Equal(string.Join(",", fixture.Data.Stocks.Where(s => s.Watch).Select(s => s.Id)), phone.File(GlobleClass.SelfStockidPath));
        }

        [Fact]
        public void Job10SearchOpensTheChosenStock()
        {
            var phone = fixture.Launch();
            phone.LogIn(Guest);
            var stock = fixture.Data.Stocks.Last();

            // The search button loads the autocomplete page with gotype=tick.
            Assert.Contains("loaded: " + QuoteServer + "/ylAutoComplete.html?dtype=phone&clienttype=winform&gotype=tick", phone.Do("tap searchbtn.png"));
            Assert.Contains("script: externalcallShowTick('" + stock.Id + "_null_0')", phone.ClickLink(stock.Code + " " + stock.Name));
            phone.Do("wait 1");

            Assert.StartsWith("web: " + QuoteServer + "/chart_tick.html", phone.Do("screen").Line("web: "));

            // Closing search starts the timer of the chart or list it covered again.
            phone.Run("click winform:kline:jump:nothing:714_day_0", "wait 1", "tap searchbtn.png");
            // In the line before, the search button was tapped once over the day chart to open
            // search. This second tap closes it, and its log must restart the chart's timer.
            Assert.Contains("script: externalcallSetTimerEnable(true)", phone.Do("tap searchbtn.png"));
            phone.Do("tap 市场");
            // The same check is made over a quote list opened from the first group row.
            phone.ClickLink(fixture.Data.SiteRows("group").First()[2]);
            phone.Do("tap searchbtn.png");
            Assert.Contains("script: externalcallSetTimerEnable(true)", phone.Do("tap searchbtn.png"));
        }

        [Fact]
        public void Job11MembersPageIsDecryptedAndShown()
        {
            var phone = fixture.Launch();

            var lines = phone.LogIn(Login(FirstMember.Name, FirstMember.Password));

            // The members' page address also carries a tm parameter, so only its start is matched.
            Assert.Contains(lines, l => l.StartsWith("loaded: " + MembersServer + "/vip2008.aspx?tm="));
            string shown = lines.Last(l => l.StartsWith("script: document.getElementById(\"lbcontent\").innerHTML="));
            Assert.Contains(FirstMember.Name + "的内线", shown);
            Assert.All(fixture.Data.MemberMessages.Where(m => m.Owner == FirstMember.Name), m => Assert.Contains(m.Text, shown));

            // With a userid too short to make the page's key, the page shows empty.
            GlobleClass.CurUserInfo.Userid = FirstMember.Userid.Substring(0, 4);
            // Refreshing from the settings menu reloads the page with the shortened userid. The
            // expected outcome is no exception and an lbcontent holding only an empty span.
            lines = phone.Run("tap 内线", "tap settingBtn.png", "answer 刷新当前页面", "wait 1");
            Assert.DoesNotContain(lines, l => l.StartsWith("exception: "));
            Assert.Equal("script: document.getElementById(\"lbcontent\").innerHTML=\"<span id=\\\"de\\\"><\\/span>\";", lines.Last(l => l.StartsWith("script: document.getElementById(\"lbcontent\").innerHTML=")));
        }

        [Fact]
        public void Job12MembersMessagesNotifyAndTheMembersPageRefreshesItself()
        {
            var phone = fixture.Launch();

            var lines = phone.LogIn(Login(FirstMember.Name, FirstMember.Password));
            // Setting the refresh time to one minute and opening the members' tab should make the
            // page reload on its own within 61 seconds.
            phone.Run("tap settingBtn.png", "answer 设置内线自动刷新时间", "answer 一分钟", "tap 内线");
            var minuteLater = phone.Do("wait 61");

            // Each of the member's messages raises a notification whose text ends with the
            // members' label and the message, and the notifications come with the system sound and
            // a 500 ms vibration.
            Assert.All(fixture.Data.MemberMessages.Where(m => m.Owner == FirstMember.Name), m => Assert.Contains(lines, l => l.StartsWith("notification: ") && l.EndsWith("内线消息 | " + m.Text)));
            Assert.Contains("sound: content://settings/system/notification_sound", lines);
            Assert.Contains("vibrate: 500 ms", lines);
            Assert.Contains(minuteLater, l => l.StartsWith("load: " + MembersServer + "/vip2008.aspx?tm="));
            // The reload a minute later raises no notification, so messages already notified at
            // login are not announced again.
            Assert.DoesNotContain(minuteLater, l => l.StartsWith("notification: "));
        }

        [Fact]
        public void Job13NewsCentreListsQuotesWatchlistAndMessagesAndClosingMarksThemRead()
        {
            var phone = fixture.Launch();
            phone.LogIn(Login(FirstMember.Name, FirstMember.Password));
            phone.Do("tap 市场");
            phone.ClickLink("同步自选股");
            var watchlist = fixture.Data.Stocks.Where(s => s.Watch).ToList();

            // The news centre lists stock 714 with its close and change, a watchlist row carrying
            // its count, and each member message followed by its creation time.
            phone.TapMessageBar();
            var rows = phone.Do("screen").Where(l => l.StartsWith("row ")).ToList();
            var shanghai = fixture.Data.Stocks.First(s => s.Id == 714);
            Assert.Contains(rows, r => r.Contains(": " + shanghai.Name + " " + float.Parse(shanghai.Close) + " +" + (float.Parse(shanghai.Close) - float.Parse(shanghai.Last)).ToString("f2")));
            Assert.Contains(rows, r => r.Contains(": 自选股（" + watchlist.Count + "）"));
            Assert.All(fixture.Data.MemberMessages.Where(m => m.Owner == FirstMember.Name), m => Assert.Contains(rows, r => r.Contains(m.Text + " | " + m.CreateTime)));
            phone.Do("tap 关闭");
            // Closing the news centre marks every member message in CurUserInfo as read.
            Assert.All(GlobleClass.CurUserInfo.NxMessagaList, m => Assert.True(m.IsRead));

            phone.TapMessageBar();
            // The watchlist row opens a list whose names follow the data's order, and tapping a
            // name shows that stock's tick chart.
            phone.Do("tap 自选股（" + watchlist.Count + "）");
            rows = phone.Do("screen").Where(l => l.StartsWith("row ")).ToList();
            Assert.Equal(watchlist.Select(s => s.Name), rows.Select(r => r.Split(": ")[1].Split(' ')[0]));
            Assert.Contains("script: externalcallShowTick('" + watchlist[0].Id + "_null_0')", phone.Do("tap " + watchlist[0].Name));
        }

        [Fact]
        public void Job14SettingsMenuRefreshesSavesSettingsShowsTheAboutBoxAndLogsInAgain()
        {
            var phone = fixture.Launch();
            phone.LogIn(Guest);

            // Refresh from the settings menu reloads the portal page.
            Assert.Contains("load: http://m.portal.example", phone.Run("tap settingBtn.png", "answer 刷新当前页面"));
            phone.Run("tap settingBtn.png", "answer 设置内线自动刷新时间", "answer 五分钟");
            // Five minutes is stored as 300000 milliseconds, and isrefrashnxweb is set to True.
            Assert.StartsWith("<nxtime>300000</nxtime><isrefrashnxweb>True</isrefrashnxweb>", phone.File(GlobleClass.SettingConfigPath));
            // Choosing vibration only vibrates for 500 ms at once, and the file then ends with
            // ishassound False and ishasvibrator True.
            Assert.Contains("vibrate: 500 ms", phone.Run("tap settingBtn.png", "answer 设置消息接收响铃震动", "answer 接收消息(震动)"));
            Assert.EndsWith("<ishassound>False</ishassound><ishasvibrator>True</ishasvibrator>", phone.File(GlobleClass.SettingConfigPath));
            phone.Run("tap settingBtn.png", "answer 客户服务");
            Assert.Contains("版本号：" + GlobleClass.curVersion, phone.Do("screen").Line("text: "));
            phone.Do("tap 确定");
            Assert.DoesNotContain("版本号", phone.Do("screen").Line("text: "));

            // A sheet dismissed without a choice changes nothing.
            string settings = phone.File(GlobleClass.SettingConfigPath);
            // Each sheet is opened and then dismissed without a choice, and afterwards the
            // settings file must read exactly as before.
            foreach (string sheet in new[] { "设置内线自动刷新时间", "设置消息接收响铃震动" })
            {
                phone.Run("tap settingBtn.png", "answer " + sheet);
                Assert.DoesNotContain(phone.DismissSheet(), l => l.StartsWith("exception: "));
            }
            Assert.Equal(settings, phone.File(GlobleClass.SettingConfigPath));

            // Logging in again returns to the login form and empties the saved session file.
            Assert.Contains("page: YlWebLoginPage 用户登录", phone.Run("tap settingBtn.png", "answer 重新登陆"));
            Assert.Equal("", phone.File(GlobleClass.ZENDELORCloudAppInfoPath));
        }

        [Fact]
        public void Job15GoingToTheBackgroundSavesTheSessionAndTheNextStartOffersIt()
        {
            string dataDir = StandInFixture.NewDataDir();
            var phone = fixture.Launch(dataDir);
            phone.LogIn(Guest);
            phone.Do("tap 市场");
            phone.ClickLink(fixture.Data.SiteRows("group").First(g => g[1] == "sha")[2]);
            // The list address is kept without the "web: " prefix so it can be compared with the
            // saved session.
            string list = phone.Do("screen").Line("web: ").Substring("web: ".Length);

            // After going home and waiting 130 seconds, the session file holds the guest user, the
            // market view and a history ending at the list.
            phone.Run("home", "wait 130");
            var saved = (AppInfoState)GlobleClass.JsonToObject(phone.File(GlobleClass.ZENDELORCloudAppInfoPath), new AppInfoState());
            Assert.Equal("guest", saved.SaveUserName);
            Assert.Equal(CustomViewState.Market, saved.CurViewState);
            // The last market history entry is a winform list command, and its remainder placed
            // after the quote server gives back the list's address.
            Assert.Equal(list, QuoteServer + "/" + saved.MarketHistoryUrlList.Last().Replace("winform:list:jump:nothing:", ""));
            phone.Run("resume", "quit");

            var again = fixture.Launch(dataDir);
            // A login over the same data directory offers to restore the session, and choosing to
            // load reopens the list within six seconds.
            Assert.Contains("alert: 提示  是否恢复您上次使用时访问的页面位置？ [加载 / 取消]", again.LogIn(Guest));
            Assert.Contains("loaded: " + list, again.Run("answer 加载", "wait 6"));
            Assert.Equal("web: " + list, again.Do("screen").Line("web: "));

            // A member's saved session with no members' pages restores them from the start page.
            string memberDir = StandInFixture.NewDataDir();
            Directory.CreateDirectory(Path.Combine(memberDir, "files"));
            // This session is written by hand: a member's state with empty members' history, a
            // market history holding only the tree, and the portal view.
            File.WriteAllText(Path.Combine(memberDir, "files", GlobleClass.ZENDELORCloudAppInfoPath), GlobleClass.ObjectToJson(new AppInfoState
            {
                SaveTime = DateTime.Now,
                SaveUserName = FirstMember.Name,
                ZENDELORWebUrlString = "http://m.portal.example/",
                ZENDELORHisyoryUrlList = new List<string>(),
                CFINXHistoryUrlList = new List<string>(),
                MarketHistoryUrlList = new List<string> { "winform:tree:jump:nothing:" },
                CurViewState = CustomViewState.ZENDELOR,
            }));
            var member = fixture.Launch(memberDir);
            Assert.Contains("alert: 提示  是否恢复您上次使用时访问的页面位置？ [加载 / 取消]", member.LogIn(Login(FirstMember.Name, FirstMember.Password)));
            var restored = member.Run("answer 加载", "wait 6");
            Assert.DoesNotContain(restored, l => l.StartsWith("exception: "));
            // Restoring it is expected to load the members' page from its start address with no
            // exception.
            Assert.Contains(restored, l => l.StartsWith("load: " + MembersServer + "/vip2008.aspx?tm="));
        }

        [Fact]
        public void Job16PushAndMembersNotificationsOpenTheirMessages()
        {
            var phone = fixture.Launch();
            var pushes = fixture.Data.PushMessages;
            // Every push message raises a notification at launch, before any login.
            Assert.All(pushes, p => Assert.Contains(phone.Log, l => l.StartsWith("notification: ") && l.EndsWith("消息提示 | " + p.Text)));
            phone.LogIn(Login(FirstMember.Name, FirstMember.Password));

            var box = pushes.First(p => p.ShowType == "msgbox");
            // A msgbox push opens a dialog with one button, a cfinews push offers to view a news
            // page with showpara as its id, and a redirect push opens showpara in an Android VIEW
            // intent.
            Assert.Contains("dialog: 消息提示: " + box.Text + " [确定]", phone.TapNotification(box.Text));
            phone.Do("answer 确定");
            var news = pushes.First(p => p.ShowType == "cfinews");
            Assert.Contains("dialog: 消息提示: " + news.Text + " [查看 / 取消]", phone.TapNotification(news.Text));
            Assert.Contains("loaded: http://m.news.example/newspage.aspx?id=" + news.ShowPara + "&optype=android", phone.Do("answer 查看"));
            var redirect = pushes.First(p => p.ShowType == "redirect");
            phone.TapNotification(redirect.Text);
            Assert.Contains("intent: android.intent.action.VIEW " + redirect.ShowPara + " ", phone.Do("answer 跳转"));

            var member = fixture.Data.MemberMessages.First(m => m.Owner == FirstMember.Name);
            // A member message is shown with the time part of its creation time, formatted as
            // HH:mm:ss. Tapping it marks that one message read in CurUserInfo.
            string shown = "内线消息:" + DateTime.Parse(member.CreateTime).ToString("HH:mm:ss") + " " + member.Text;
            Assert.Contains("message:  " + shown, phone.TapNotification(member.Text));
            phone.Do("tap " + shown);
            Assert.True(GlobleClass.CurUserInfo.NxMessagaList.Single(m => m.messageid == member.Id).IsRead);
        }

        [Fact]
        public void Job17AnUnhandledExceptionShowsAsAToast()
        {
            var phone = fixture.Launch();

            // An hq index of 9 is beyond the server list, and the exception it raises must appear
            // as a toast naming ArgumentOutOfRangeException.
            var lines = phone.Run(Login("guest", "guest", hq: 9), "wait 1");

            Assert.StartsWith("toast: System.ArgumentOutOfRangeException", lines.Line("toast: "));
        }
    }
}
