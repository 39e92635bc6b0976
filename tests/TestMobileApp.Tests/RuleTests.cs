/*
 * Checks the rules the main page and the global class keep: the chart history list, back
 * navigation, the message bar, filling quotes from the server, the saved settings and the crypto
 * helper. Most tests launch a phone on the shared servers and log in as guest. They then either
 * call page and GlobleClass members directly or type device lines, and read the result from
 * GlobleClass.CurUserInfo, the saved app-info file or the printed screen. One test starts its own
 * server host over a changed copy of the data files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandInServers;
using TestMobileApp.Droid;
using Xunit;
using static TestMobileApp.Tests.PhoneActions;
using Color = Xamarin.Forms.Color;

namespace TestMobileApp.Tests
{
    /// <summary>The rules the jobs rest on: the histories, the message bar, the quote records, the settings file and the crypto.</summary>
    [Collection(StandInCollection.Name)]
    public class RuleTests
    {
        /// <summary>
        /// This is the collection fixture whose servers every test here shares.
        /// </summary>
        readonly StandInFixture fixture;

        public RuleTests(StandInFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Builds the address a tick-chart link uses for a stock id, for example Tick(600000) gives
        /// "winform:tick:jump:nothing:600000_null_0". Kline builds the day-chart form.
        /// </summary>
        static string Tick(int id)
        {
            return "winform:tick:jump:nothing:" + id + "_null_0";
        }

        static string Kline(int id)
        {
            return "winform:kline:jump:nothing:" + id + "_day_0";
        }

        [Fact]
        public void AddHistoryUrlAddsNoRepeatAndMovesTheOtherChartToTheNewStock()
        {
            fixture.Launch().LogIn(Guest);
            var page = MainScreen();
            // Saves the app info and reads it back, so each check sees the list as persisted, not
            // only as held in memory.
            Func<List<string>> history = () =>
            {
                page.SaveAppInfoToDisk();
                return GlobleClass.ReadAppInfoObject().ZENDELORHisyoryUrlList;
            };

            page.AddHistoryUrl(Tick(600000), CustomViewState.ZENDELOR);
            // Adding the same address a second time leaves a single entry.
            page.AddHistoryUrl(Tick(600000), CustomViewState.ZENDELOR);
            Assert.Equal(new[] { Tick(600000) }, history());
            page.AddHistoryUrl(Kline(600000), CustomViewState.ZENDELOR);
            Assert.Equal(new[] { Tick(600000), Kline(600000) }, history());
            // After Tick(600036) the list is Tick(600000), Kline(600036), Tick(600036). The kline
            // entry now carries the new stock's id, and the new tick is appended.
            page.AddHistoryUrl(Tick(600036), CustomViewState.ZENDELOR);
            Assert.Equal(new[] { Tick(600000), Kline(600036), Tick(600036) }, history());
            page.AddHistoryUrl(Tick(601318), CustomViewState.ZENDELOR);
            Assert.Equal(new[] { Tick(600000), Kline(601318), Tick(601318) }, history());
            // Adding Kline(1) while the last entry is a tick rewrites that tick to Tick(1) and
            // appends Kline(1), so the list grows to four.
            page.AddHistoryUrl(Kline(1), CustomViewState.ZENDELOR);
            Assert.Equal(new[] { Tick(600000), Kline(601318), Tick(1), Kline(1) }, history());
            // Kline(2594) keeps the length at four: the trailing pair becomes Tick(2594),
            // Kline(2594).
            page.AddHistoryUrl(Kline(2594), CustomViewState.ZENDELOR);
            Assert.Equal(new[] { Tick(600000), Kline(601318), Tick(2594), Kline(2594) }, history());
        }

        [Fact]
        public void GoBackFunctionStepsBackInTheMarketPortalAndMembersHistories()
        {
            var member = fixture.Data.Members[0];
            string quoteServer = fixture.Data.SiteRows("hq").First()[2];
            string membersServer = fixture.Data.SiteRows("nx").First()[2];
            var phone = fixture.Launch();
            phone.LogIn(Login(member.Name, member.Password));

            phone.Do("tap 市场");
            phone.ClickLink(fixture.Data.SiteRows("group").First()[2]);
            phone.Run("back", "wait 1");
            // Back from a group page returns to the quote server's tree page. A second back stays
            // on that tree page.
            Assert.Equal("web: " + quoteServer + "/tree.html#dtype=phone&clienttype=winform", phone.Do("screen").Line("web: "));
            phone.Run("back", "wait 1");
            Assert.Equal("web: " + quoteServer + "/tree.html#dtype=phone&clienttype=winform", phone.Do("screen").Line("web: "));

            // In the portal tab, a tick link opens the quote server's chart page, and back returns
            // to the portal's front page.
            phone.Run("tap ZENDELOR.CN", "click " + Tick(600000), "wait 1");
            Assert.StartsWith("web: " + quoteServer + "/chart_tick.html", phone.Do("screen").Line("web: "));
            phone.Run("back", "wait 1");
            Assert.Equal("web: http://m.portal.example/", phone.Do("screen").Line("web: "));

            // A members news page opens with a "&tm=" stamp added. Back reloads the members index
            // with its own "?tm=" stamp, which the phone prints as a "load:" line.
            phone.Run("tap 内线", "click " + membersServer + "/vipnews.aspx?id=101", "wait 1");
            Assert.StartsWith("web: " + membersServer + "/vipnews.aspx?id=101&tm=", phone.Do("screen").Line("web: "));
            var back = phone.Run("back", "wait 1");
            Assert.StartsWith("load: " + membersServer + "/vip2008.aspx?tm=", back.Line("load: "));
            Assert.StartsWith("web: " + membersServer + "/vip2008.aspx?tm=", phone.Do("screen").Line("web: "));
        }

        [Fact]
        public void RefreshMessageListColoursRisesRedFallsGreenAndNoQuoteGray()
        {
            fixture.Launch().LogIn(Guest);
            var page = MainScreen();
            var user = GlobleClass.CurUserInfo;

            // With no messages, row 0 holds the prompt text and the quote rows follow from row 1,
            // hence i + 1 below.
            user.NxMessagaList = new List<ylHybridMessage>();
            // The last row loses its quote, as one the quote server does not answer for.
            var lastRow = user.IndexDataList[user.IndexDataList.Count - 1];
            lastRow.Plast = lastRow.Pclose = 0;
            page.RefreshMessageList(true, true);
            Assert.Equal("点击查看消息列表！", page.MessageList[0].MessageString);
            for (int i = 0; i < user.IndexDataList.Count; i++)
            {
                var index = user.IndexDataList[i];
                var stock = fixture.Data.Stocks.FirstOrDefault(s => s.Id == index.Stockid);
                var shown = page.MessageList[i + 1];
                // A row with no close price is gray with zero change. The other rows are checked
                // against the server's Close and Last fields: red with plus signs when Close is
                // not below Last, otherwise green with minus signs.
                if (index.Pclose == 0)
                {
                    Assert.Equal(Color.Gray, shown.MessageColor);
                    Assert.Equal(index.StockName + " 0 0.00% 0", shown.MessageString);
                }
                else if (float.Parse(stock.Close) >= float.Parse(stock.Last))
                {
                    Assert.Equal(Color.Red, shown.MessageColor);
                    // The pattern is the name, any price, a signed percent with two decimals, then
                    // a signed change with two decimals.
                    Assert.Matches("^" + index.StockName + " \\S+ \\+\\d+\\.\\d\\d% \\+\\d+\\.\\d\\d$", shown.MessageString);
                }
                else
                {
                    Assert.Equal(Color.Green, shown.MessageColor);
                    Assert.Matches("^" + index.StockName + " \\S+ -\\d+\\.\\d\\d% -\\d+\\.\\d\\d$", shown.MessageString);
                }
            }

            user.NxMessagaList = new List<ylHybridMessage> { new ylHybridMessage { messageid = "1", message = "早盘提示", createtime = "2026-12-01 09:31:05" } };
            page.RefreshMessageList(true, false);
            // One unread message is shown as the time part of its createtime followed by its text.
            Assert.Equal("09:31:05 早盘提示", page.MessageList[0].MessageString);
            user.NxMessagaList.Add(new ylHybridMessage { messageid = "2", message = "午盘提示", createtime = "2026-12-01 13:00:00" });
            user.NxMessagaList.Add(new ylHybridMessage { messageid = "3", message = "已读", createtime = "2026-12-01 14:00:00", IsRead = true });
            page.RefreshMessageList(true, false);
            // With several messages the bar shows the unread count instead: the read third message
            // is not counted, so the count is 2.
            Assert.Equal("您有2条未读消息，点击查看消息列表！", page.MessageList[0].MessageString);
        }

        [Fact]
        public void GetQlistDataFromRequestSkipsAShortRecordAndFillsAStockInBothLists()
        {
            // A fresh folder receives edited copies of the server's data files.
            string dataDir = StandInFixture.NewDataDir();
            Directory.CreateDirectory(dataDir);
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data")))
            {
                // Stock 2613 loses its amount, so its record is one field short.
                var lines = File.ReadAllLines(file).Select(l => l.StartsWith("2613|") ? l.Substring(0, l.LastIndexOf('|', l.LastIndexOf('|') - 1)) + "||0" : l);
                File.WriteAllLines(Path.Combine(dataDir, Path.GetFileName(file)), lines);
            }
            // Port 0 is passed to ServerHost.Start, and the host is disposed when the test ends.
            using (var servers = ServerHost.Start(0, dataDir))
            {
                fixture.Launch(servers: servers).LogIn(Guest);
                var user = GlobleClass.CurUserInfo;
                var bank = servers.Data.Stocks.First(s => s.Id == 600000);
                user.IndexDataList = new List<IndexData> { new IndexData { Stockid = 600000 }, new IndexData { Stockid = 2613 } };
                user.MyStockDataList = new List<IndexData> { new IndexData { Stockid = 600000 } };

                // Both flags are true, so the index list and the my-stock list are both filled in
                // one call.
                GlobleClass.GetQlistDataFromRequest(true, true);

                Assert.Equal(float.Parse(bank.Close), user.IndexDataList[0].Pclose);
                Assert.Equal(float.Parse(bank.Last), user.MyStockDataList[0].Plast);
                Assert.Equal(float.Parse(bank.Amount), user.MyStockDataList[0].Pamount);
                // The record with the edited fields is skipped, so stock 2613 keeps a close of 0.
                Assert.Equal(0, user.IndexDataList[1].Pclose);
            }
        }

        [Fact]
        public void SettingsSavedFromBothSheetsAreReadBackAtTheNextStart()
        {
            // Both launches share one data folder, so the settings file written by the first is
            // read by the second.
            string dataDir = StandInFixture.NewDataDir();
            var phone = fixture.Launch(dataDir);
            phone.LogIn(Guest);
            phone.Run("tap settingBtn.png", "answer 设置内线自动刷新时间", "answer 五分钟");
            // Choosing no refresh after five minutes turns refreshing off but leaves the stored
            // interval at 300000.
            phone.Run("tap settingBtn.png", "answer 设置内线自动刷新时间", "answer 不自动刷新");
            // The no-messages choice clears the message, sound and vibration flags together.
            phone.Run("tap settingBtn.png", "answer 设置消息接收响铃震动", "answer 不接收消息");
            phone.Do("quit");

            var again = fixture.Launch(dataDir);
            var user = GlobleClass.CurUserInfo;

            // These values are read at start, before any login.
            Assert.Equal(300000, user.IntervalTime);
            Assert.False(user.IsRefrashNxWeb);
            Assert.False(user.IsGetNxMessage);
            Assert.False(user.IsHasSound);
            Assert.False(user.IsHasVibrator);
            again.LogIn(Guest);
            // Each sheet marks the saved choice with "√".
            Assert.Contains("sheet: 选择内线更新时间 [一分钟 / 五分钟 / 十分钟 / 不自动刷新√ / 取消]", again.Run("tap settingBtn.png", "answer 设置内线自动刷新时间"));
            // "answer 取消" closes the first sheet before the second one is opened.
            Assert.Contains("sheet: 消息接收（响铃、震动）设置 [接收消息(响铃并震动) / 接收消息(响铃) / 接收消息(震动) / 接收消息(静音) / 不接收消息√ / 取消]", again.Run("answer 取消", "tap settingBtn.png", "answer 设置消息接收响铃震动"));
        }

        [Fact]
        public void EncryptUserAndEncryptRoundTrip()
        {
            var crypto = new ClsCryptoForAndroid();

            foreach (string password in new[] { "zs123456", "guest", "a b!~", "张三é" })
            {
                // Round trips cover plain ASCII, spaces with punctuation, and non-ASCII text.
                Assert.Equal(password, crypto.DecryptUser(crypto.EncryptUser(password)));
            }
            // Two encryptions of the same password differ, yet each one decrypts back to it.
            Assert.NotEqual(crypto.EncryptUser("zs123456"), crypto.EncryptUser("zs123456"));

            string secret = crypto.Encrypt("<h3>内线</h3><a href=\"x\">消息</a>", "6K0Q3M5X6B1");
            Assert.Equal("<h3>内线</h3><a href=\"x\">消息</a>", crypto.Decrypt(secret, "6K0Q3M5X6B1"));
            // A different key and an empty input both decrypt to "" instead of throwing.
            Assert.Equal("", crypto.Decrypt(secret, "6K0Q3M5X6B2"));
            Assert.Equal("", crypto.Decrypt("", "6K0Q3M5X6B1"));
        }
    }
}
