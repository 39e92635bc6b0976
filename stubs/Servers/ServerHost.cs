// Stand-in for the outside servers the app talks to: the server list, the quote servers, the
// members' servers, the portal and news sites and the push message server. One HTTP server on
// 127.0.0.1, which the app reaches through its proxy setting; it answers by the host that each
// request names, and computes every reply from the request and the data files in data/.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace StandInServers
{
    public sealed class ServerHost : IDisposable
    {
        readonly WebApplication app;
        readonly Sites sites;

        ServerHost(WebApplication app, SiteData data)
        {
            this.app = app;
            Data = data;
            sites = new Sites(data);
        }

        /// <summary>The address to give the app as its HTTP proxy.</summary>
        public string ProxyAddress { get; private set; }

        public SiteData Data { get; }

        /// <summary>Starts the servers on 127.0.0.1 (port 0: a free one), answering from dataDir (default: data/ beside this assembly).</summary>
        public static ServerHost Start(int port = 0, string dataDir = null)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));
            var app = builder.Build();
            var host = new ServerHost(app, SiteData.Load(dataDir ?? Path.Combine(AppContext.BaseDirectory, "data")));
            app.Run(host.Handle);
            app.StartAsync().GetAwaiter().GetResult();
            host.ProxyAddress = app.Urls.First();
            return host;
        }

        async Task Handle(HttpContext context)
        {
            var request = context.Request;
            var form = request.HasFormContentType ? await request.ReadFormAsync() : null;
            string host = request.Host.Host.ToLowerInvariant();
            Reply reply;
            if (host == "serverlist.example")
            {
                reply = sites.ServerList(request);
            }
            else if (host == "msg.example")
            {
                reply = sites.PushMessages(request);
            }
            else if (Data.HostsOf("hq").Contains(host))
            {
                reply = sites.QuoteServer(request, form);
            }
            else if (Data.HostsOf("nx").Contains(host))
            {
                reply = sites.MembersServer(request, form);
            }
            else
            {
                reply = sites.Portal(request);
            }
            context.Response.StatusCode = reply.Status;
            context.Response.ContentType = "text/html; charset=utf-8";
            if (reply.Session != null)
            {
                context.Response.Cookies.Append(Sites.SessionCookie, reply.Session, new CookieOptions { Path = "/", HttpOnly = true });
            }
            await context.Response.WriteAsync(reply.Body);
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
        }
    }

    public sealed class Reply
    {
        public int Status = 200;
        public string Body;
        /// <summary>A members' session to set as a cookie.</summary>
        public string Session;
    }

    public sealed class Stock
    {
        public int Id;
        public string Code, Name, Group, Last, Open, High, Low, Close, Volume, Amount;
        public bool Watch;
    }

    public sealed class Member
    {
        public string Name, Password, NetKey, Userid;
    }

    public sealed class Message
    {
        public string Owner, Id, ShowType, Text, ShowPara, CreateTime, Category;
    }

    /// <summary>The data files: site.txt, stocks.txt, users.txt, messages.txt and push.txt.</summary>
    public sealed class SiteData
    {
        public List<string[]> Site;
        public List<Stock> Stocks;
        public List<Member> Members;
        public List<Message> MemberMessages;
        public List<Message> PushMessages;

        public static SiteData Load(string dir)
        {
            return new SiteData
            {
                Site = Rows(dir, "site.txt").ToList(),
                Stocks = Rows(dir, "stocks.txt").Select(r => new Stock
                {
                    Id = int.Parse(r[0]), Code = r[1], Name = r[2], Group = r[3], Last = r[4], Open = r[5], High = r[6],
                    Low = r[7], Close = r[8], Volume = r[9], Amount = r[10], Watch = r[11] == "1",
                }).ToList(),
                Members = Rows(dir, "users.txt").Select(r => new Member { Name = r[0], Password = r[1], NetKey = r[2], Userid = r[3] }).ToList(),
                MemberMessages = Rows(dir, "messages.txt").Select(r => new Message
                {
                    Owner = r[0], Id = r[1], CreateTime = r[2], Text = r[3], ShowPara = r[4], Category = r[5], ShowType = "msgbox",
                }).ToList(),
                PushMessages = Rows(dir, "push.txt").Select(r => new Message
                {
                    Owner = r[0], Id = r[1], ShowType = r[2], Text = r[3], ShowPara = r[4], CreateTime = r[5], Category = "",
                }).ToList(),
            };
        }

        /// <summary>The site.txt rows of one kind (hq, nx, group, showrgst, latest).</summary>
        public IEnumerable<string[]> SiteRows(string kind)
        {
            return Site.Where(r => r[0] == kind);
        }

        public HashSet<string> HostsOf(string kind)
        {
            return new HashSet<string>(SiteRows(kind).Select(r => new Uri(r[2]).Host));
        }

        static IEnumerable<string[]> Rows(string dir, string file)
        {
            return File.ReadAllLines(Path.Combine(dir, file))
                .Where(line => line.Trim().Length > 0 && !line.StartsWith("#"))
                .Select(line => line.Split('|'));
        }
    }
}
