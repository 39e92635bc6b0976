/*
 * Unit tests that call GlobleClass's static parsing and serialization helpers directly on
 * hand-built strings, with no device or server involved. Each test pins one helper: the first-node
 * lookup, the id-matched tag lookup, splitting a message list page into ylHybridMessage objects,
 * reading a query parameter from a URL, and a JSON round trip of AppInfoState. The expected values
 * fix the edge cases callers rely on: an absent node or parameter gives an empty string, and null
 * or empty input gives an empty list.
 */
using System;
using System.Collections.Generic;
using TestMobileApp;
using Xunit;

namespace TestMobileApp.Tests
{
    /// <summary>The parsing rules in GlobleClass that the server list, the logins, the messages and the session restore rest on.</summary>
    public class GlobleClassTests
    {
        [Fact]
        public void ReadXmlNodeReadsTheFirstNodeAndGivesEmptyWhenAbsent()
        {
            // Two message nodes are present, and the expected "hi" shows the lookup stops at the
            // first match rather than joining them or taking the last.
            Assert.Equal("hi", GlobleClass.ReadXmlNode("<a><message>hi</message><message>two</message>", "message"));
            // A missing node yields the empty string, not null, so callers can compare the result
            // without a null check.
            Assert.Equal("", GlobleClass.ReadXmlNode("<a><other>hi</other>", "message"));
        }

        [Fact]
        public void ReadXmlNodeByIdTakesEitherQuoteAndSkipsTheRestOfTheTag()
        {
            // The class attribute after the id shows the match skips to the tag's closing bracket
            // before the content begins.
            Assert.Equal("abc", GlobleClass.ReadXmlNodeById("<div id=\"msglist\" class=\"x\">abc</div>", "div", "msglist"));
            // A single-quoted id matches too, and the outer p tag shows the tag need not start the
            // string.
            Assert.Equal("sucess", GlobleClass.ReadXmlNodeById("<p><div id='result'>sucess</div></p>", "div", "result"));
            Assert.Equal("", GlobleClass.ReadXmlNodeById("<div id=\"other\">abc</div>", "div", "result"));
            // The double-quoted id wins even when a single-quoted one comes first.
            Assert.Equal("two", GlobleClass.ReadXmlNodeById("<div id='a'>one</div><div id=\"a\">two</div>", "div", "a"));
        }

        [Fact]
        public void ReturnMessageListWithNxStringReadsEachMessageAndSkipsTextBeforeTheFirst()
        {
            // The text "intro" before the first messageid must not become a message. Each message
            // is the run of nodes that starts at a messageid, and the second one has empty
            // showpara and prdcatid nodes to check that they come back as empty strings.
            string page = "<div id=\"msglist\">intro<messageid>7</messageid><message>hello</message><showpara>600000</showpara><createtime>2026-12-01 09:31:05</createtime><prdcatid>A0</prdcatid>"
                + "<messageid>8</messageid><message>again</message><showpara></showpara><createtime>2026-12-01 10:00:00</createtime><prdcatid></prdcatid></div>";

            List<ylHybridMessage> messages = GlobleClass.ReturnMessageListWithNxString(page);

            // The list keeps the page's order, 7 then 8.
            Assert.Equal(new[] { "7", "8" }, messages.ConvertAll(m => m.messageid));
            Assert.Equal("hello", messages[0].message);
            Assert.Equal("600000", messages[0].showpara);
            Assert.Equal("2026-12-01 09:31:05", messages[0].createtime);
            Assert.Equal("A0", messages[0].prdcatid);
            // No node in the page carries showtype or IsRead, so these fix the defaults that every
            // parsed message gets.
            Assert.All(messages, m => Assert.Equal("msgbox", m.showtype));
            Assert.All(messages, m => Assert.False(m.IsRead));
            // Null input and a message list with no messages both give an empty list rather than
            // null or an exception.
            Assert.Empty(GlobleClass.ReturnMessageListWithNxString(null));
            Assert.Empty(GlobleClass.ReturnMessageListWithNxString("<div id=\"msglist\"></div>"));
        }

        [Fact]
        public void GetUrlHashParamReadsUpToTheNextAmpersand()
        {
            // The value ends at the next ampersand: "600000" comes back without the "&sc=phone"
            // after it.
            Assert.Equal("600000", GlobleClass.GetUrlHashParam("http://quotes.example/quote.aspx?stockid=600000&sc=phone", "stockid"));
            Assert.Equal("sz002594", GlobleClass.GetUrlHashParam("http://x.example/cfidata.aspx?a=1&stockcode=sz002594", "stockcode"));
            Assert.Equal("", GlobleClass.GetUrlHashParam("http://x.example/cfidata.aspx?a=1", "stockid"));
            // Asking for id must not match the tail of stockid, which would give 600000; the
            // expected 9 shows the name is matched as a whole parameter.
            Assert.Equal("9", GlobleClass.GetUrlHashParam("http://x.example/cfidata.aspx?stockid=600000&id=9", "id"));
        }

        [Fact]
        public void AppInfoStateSurvivesObjectToJsonAndJsonToObject()
        {
            var saved = new AppInfoState
            {
                SaveTime = new DateTime(2026, 12, 1, 9, 30, 0, DateTimeKind.Local),
                SaveUserName = "zhangsan",
                ZENDELORWebUrlString = "http://m.portal.example/newspage.aspx?id=3301",
                CFINXWebScrollTop = 120.5,
                ZENDELORHisyoryUrlList = new List<string> { "winform:tick:jump:nothing:600000_null_0" },
                CFINXHistoryUrlList = new List<string> { "http://nx-dx1.example/vip2008.aspx?tm=20261201093000" },
                MarketHistoryUrlList = new List<string> { "winform:tree:jump:nothing:", "winform:kline:jump:nothing:714_day_0" },
                CurViewState = CustomViewState.Market,
            };

            // JsonToObject is passed an empty AppInfoState alongside the JSON and returns object,
            // so the result is cast back.
            var read = (AppInfoState)GlobleClass.JsonToObject(GlobleClass.ObjectToJson(saved), new AppInfoState());

            // The read time is compared after ToLocalTime, so the round trip may return the same
            // instant in another DateTimeKind, and comparing the raw values could fail.
            Assert.Equal(saved.SaveTime, read.SaveTime.ToLocalTime());
            Assert.Equal(saved.SaveUserName, read.SaveUserName);
            Assert.Equal(saved.ZENDELORWebUrlString, read.ZENDELORWebUrlString);
            // A fractional offset of 120.5 checks that doubles keep their fraction through the
            // JSON.
            Assert.Equal(saved.CFINXWebScrollTop, read.CFINXWebScrollTop);
            Assert.Equal(saved.ZENDELORHisyoryUrlList, read.ZENDELORHisyoryUrlList);
            Assert.Equal(saved.CFINXHistoryUrlList, read.CFINXHistoryUrlList);
            Assert.Equal(saved.MarketHistoryUrlList, read.MarketHistoryUrlList);
            Assert.Equal(CustomViewState.Market, read.CurViewState);
        }
    }
}
