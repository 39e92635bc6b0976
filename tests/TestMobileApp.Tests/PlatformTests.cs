/*
 * Checks how the Android platform helpers fail: a login to the members server, an HTML fetch and a
 * file load. Each test launches a phone through the shared fixture and calls a helper directly. It
 * then turns the phone's network off with a device line and checks that the helper answers with an
 * error text or an empty string instead of a result.
 */
using System.Collections.Generic;
using System.Linq;
using TestMobileApp.Droid;
using Xunit;

namespace TestMobileApp.Tests
{
    /// <summary>The error paths of the Android platform services that the logins, the lists and the saved files rest on.</summary>
    [Collection(StandInCollection.Name)]
    public class PlatformTests
    {
        readonly StandInFixture fixture;

        public PlatformTests(StandInFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void LoginNxAnswersErrorWhenTheMembersServerCannotBeReachedOrFails()
        {
            var phone = fixture.Launch();
            // Column 2 of the first "nx" site row holds the members server's base address.
            string membersServer = fixture.Data.SiteRows("nx").First()[2];
            var helper = new NxLoginHelperForAndroid();

            // A page the server lacks makes LoginNx answer with the status after "error:". With
            // the network off, the answer still starts with "error:".
            Assert.StartsWith("error:404", helper.LoginNx(membersServer + "/nothere.aspx", new List<KeyValueDataItem>(), "txuserid=a"));
            phone.Do("network off");
            Assert.StartsWith("error:", helper.LoginNx(membersServer + "/xlogin.aspx", new List<KeyValueDataItem>(), "txuserid=a"));
            // Neither failed login stores login cookies on the current user.
            Assert.Null(GlobleClass.CurUserInfo.NxLoginCookies);
        }

        [Fact]
        public void GetHtmlStringGivesEmptyForAFailedRequest()
        {
            var phone = fixture.Launch();
            var network = new NetWorkForAndroid();

            // GetHtmlString answers "" both for a missing page and when the network is off.
            Assert.Equal("", network.GetHtmlString(fixture.Data.SiteRows("nx").First()[2] + "/nothere.aspx", null, "", ""));
            phone.Do("network off");
            Assert.Equal("", network.GetHtmlString("http://m.portal.example/", null, "", ""));
            Assert.False(network.IsNetworkAvailable());
        }

        [Fact]
        public void LoadTextGivesEmptyForAMissingFile()
        {
            fixture.Launch();
            var files = new SaveAndLoadForAndroid();

            // A missing file loads as "", and a saved file reads back unchanged.
            Assert.Equal("", files.LoadText("nothere.cfg"));
            files.SaveText("here.cfg", "<a>1</a>");
            Assert.Equal("<a>1</a>", files.LoadText("here.cfg"));
        }
    }
}
